/*
 * Shell subclass whose constructor only loads its XAML-defined layout.
 */
using RENNERIX;


namespace RENNERIX
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
        }
    }
}
