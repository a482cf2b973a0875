/*
 * Handles sign-in. On load, it restores remembered credentials from a local SQLite table. On the
 * button, it checks them against tblUser through dbConnection, stores the matched user in
 * AppSettings, rewrites the local record and replaces the main page with AppShell. LoginService
 * wraps the local database file, and LoginModel is the row shape it stores.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using SQLite;

namespace RENNERIX;

public partial class Login : ContentPage
{
	LoginService ls = new LoginService();
	public Login()
	{
		InitializeComponent();

		// If there are several saved rows, the last one read sets the checkbox, and the fields are
		// filled only when that row has SavePassword set.
		foreach (LoginModel lm in ls.ReadAll())
		{
			chkSavePassword.IsChecked = lm.SavePassword;
			if (chkSavePassword.IsChecked)
			{
				txtUserName.Text = lm.UserName;
				txtPassword.Text = lm.Password;
			}
		}
	}
	private async void btnLogin_Clicked(object sender, EventArgs e)
	{
		dbConnection db = new dbConnection();
		DataSet ds;
		try
		{
			// The query runs on a worker thread. Single quotes in the inputs are doubled so they
			// stay inside the SQL string literals, and only Active users match.
			ds = await Task.Run(() => db.ExecuteSelectQuery("SELECT [UserId],[UserName],[Password] FROM [tblUser] WHERE [UserName]='" + txtUserName.Text?.Replace("'", "''") + "' AND [Password]='" + txtPassword.Text?.Replace("'", "''") + "' AND [Active]='True'"));
		}
		catch (Exception ex)
		{
			await DisplayAlert("Login", ex.Message, "Cancel");
			return;
		}
		if (ds.Tables[0].Rows.Count>0)
		{
			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				AppSettings.UserID = Convert.ToInt32(dr["UserId"]);
				AppSettings.UserName = dr["UserName"].ToString();
				AppSettings.Password = dr["Password"].ToString();
				// Clearing before each insert leaves one local row, taken from the last matched
				// user.
				ls.ClearAll();
				LoginModel item = new LoginModel()
				{
					UserID = Convert.ToInt32(dr["UserId"]),
					UserName = txtUserName.Text,
					Password = txtPassword.Text,
					SavePassword = chkSavePassword.IsChecked
				};
				ls.Create(item);
			}
			
			Application.Current.MainPage = new AppShell();
		}
		else
		{
			DisplayAlert("Login", "User Name or Password maybe incorrect" ,"Cancel");
		}
	}
}

public class LoginService
{
	private readonly SQLiteConnection _database;
	public LoginService()
	{
		var databasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PRMLive.db");
		_database = new SQLiteConnection(databasePath, storeDateTimeAsTicks: true);
		_database.CreateTable<LoginModel>();
	}
	public List<LoginModel> ReadAll()
	{
		return _database.Table<LoginModel>().ToList();
	}
	public void Create(LoginModel lm)
	{
		_database.Insert(lm);
	}
	public void ClearAll()
	{
		_database.DeleteAll<LoginModel>();
	}
}

public class LoginModel
{
	public int UserID { get; set; }
	public string UserName { get; set; } = string.Empty;
	public string Password { get; set; } = string.Empty;
	public string CompanyCode { get; set; }
	public bool SavePassword { get; set; }
}
