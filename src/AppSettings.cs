/*
 * Holds process-wide settings as public static fields, so every caller shares the same values and
 * any assignment changes them for all readers.
 */
namespace RENNERIX
{
    public static class AppSettings
    {
        public static string BaseAddress = "http://203.0.113.10:8081";
        /// <summary>
        /// Uses SQL login credentials instead of Windows authentication, with a 15-second connect
        /// timeout.
        /// </summary>
        public static string ConnectionString = "Data Source=203.0.113.10,1827;Initial Catalog=SOLRETORLive;User ID=sa;Password=YOUR_DB_PASSWORD;Integrated Security=False;Connect Timeout=15;Encrypt=False;Packet Size=4096";
        public static int UserID = 1;
        public static string UserName = "admin";
        public static string Password = "YOUR_PASSWORD";
    }

}
