/*
 * Starts the app on a Login page hosted in a NavigationPage.
 */
namespace RENNERIX
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new NavigationPage(new Login());
           
        }


    }
}
