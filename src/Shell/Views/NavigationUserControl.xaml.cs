/*
 * Code-behind for the navigation bar, whose hyperlinks are opened outside the app.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace LorreVel.Shell.Views
{
    public partial class NavigationUserControl : UserControl
    {
        public NavigationUserControl()
        {
            this.InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Passes the link's absolute URI to Process.Start. The event is then marked handled so
            // the hyperlink does not also navigate by itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
