/*
 * Code-behind that only loads the loading dialog's XAML when it is constructed.
 */
using System.Windows.Controls;

namespace LorreVel.ShellWindow.Views
{
    public partial class LoadingWindow : UserControl
    {
        public LoadingWindow() => this.InitializeComponent();
    }
}
