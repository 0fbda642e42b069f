/*
 * Code-behind for the main MahApps window, which only loads its XAML.
 */
using MahApps.Metro.Controls;

namespace LorreVel.Shell
{
    public partial class Shell : MetroWindow
    {
        public Shell() => this.InitializeComponent();
    }
}
