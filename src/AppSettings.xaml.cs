namespace RENNERIX
{
    public static class AppSettings
    {
        public static string BaseAddress = "http://203.0.113.10:8081";
        public static int UserID = 1;
        public static string UserName = "admin";
        public static string Password = "YOUR_PASSWORD";
    }

}
