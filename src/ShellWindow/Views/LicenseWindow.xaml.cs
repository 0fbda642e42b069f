/*
 * Code-behind that only loads the licence dialog's XAML.
 */
using System.Windows.Controls;

namespace LorreVel.ShellWindow.Views
{
    public partial class LicenseWindow : UserControl
    {
        public LicenseWindow() => this.InitializeComponent();
    }
}
