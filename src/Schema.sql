CREATE TABLE [tblUser] ([UserId] INT PRIMARY KEY, [UserName] NVARCHAR(50), [Password] NVARCHAR(50), [Active] BIT);
CREATE TABLE [tblSales] ([InvID] INT PRIMARY KEY, [InvNo] NVARCHAR(20), [InvDate] DATETIME, [Party] NVARCHAR(100), [Qty] FLOAT, [BillAmt] FLOAT, [UserID] INT);
CREATE TABLE [tblSalesItem] ([InvID] INT, [ItemID] INT, [ItemCode] NVARCHAR(20), [ItemName] NVARCHAR(100), [Qty] FLOAT, [Rate] FLOAT, [Amount] FLOAT, [UserID] INT);
