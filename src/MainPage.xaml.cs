/*
 * Code-behind for a page that only loads its XAML layout.
 */
using Microsoft.Maui.Controls;

namespace RENNERIX
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
