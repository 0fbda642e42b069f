using Prism.Mvvm;
using System;
using System.Diagnostics;
using System.Reflection;

namespace LorreVel.ShellWindow.ViewModels
{
    public class ShellViewModel : BindableBase
    {
        public string ApplicationName
        {
            get => this.appName;
            private set => this.appName = value;
        }

        /// <summary>
        /// For example "LorreVel v.1.2.0.0" when the file version is 1.2.0.0.
        /// </summary>
        public ShellViewModel() => this.ApplicationName = "LorreVel v." + this.GetVersionOfApplication();


        /// <summary>
        /// Reads the file version resource of the executing assembly.
        /// </summary>
        private string GetVersionOfApplication() => FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

        // Application Name With Version
        private string appName;
    }
}
