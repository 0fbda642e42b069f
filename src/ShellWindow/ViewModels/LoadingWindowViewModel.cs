/*
 * Drives the loading dialog shown before modules load. On open, it checks the configured license
 * file and, if the check fails, tries to create a trial license. A new trial key is shown to the
 * user, can be saved to a chosen file whose path becomes the stored license path, and is posted
 * through the web API client before the dialog closes itself. If no trial can be created, the
 * LicenseWindow dialog opens, and its result either shuts the app down or closes this dialog.
 */
using Microsoft.Win32;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Threading.Tasks;
using System.Windows;
using LorreVel.APIClient;
using LorreVel.Shared.Interfaces.Licensing;

namespace LorreVel.ShellWindow.ViewModels
{
    public class LoadingWindowViewModel : BindableBase, IDialogAware
    {
        private readonly IDialogService _dialogService;
        private readonly IApplicationLicenseManager _licenseManager;
        private readonly ILicensingService _licensingService;
        private readonly IDiscordWebApiClient _discordWebApiClient;
        private readonly string _title;

        public string Title => _title;
        public LoadingWindowViewModel(IDialogService dialogService, IApplicationLicenseManager licenseManager, ILicensingService licensingService, IDiscordWebApiClient discordWebApiClient)
        {
            this._licenseManager = licenseManager;
            this._dialogService = dialogService;
            _licensingService = licensingService;
            _discordWebApiClient = discordWebApiClient;
        }

        /// <summary>
        /// The dialog service subscribes to this event, and invoking it closes this dialog.
        /// </summary>
        public event Action<IDialogResult> RequestClose;

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual async void OnDialogClosed()
        {
            RaiseRequestClose(new DialogResult());
        }

        public virtual async void OnDialogOpened(IDialogParameters parameters)
        {
            var licFilePath = LorreVel.Shell.Properties.Settings.Default.LicenseFilePath;
            var licKeyState = await this._licenseManager.CheckMachineForLicenseAsync(licFilePath);
            if (licKeyState == false)
            {
                // Creating New Demo License

                var newKeyCreation = await _licenseManager.TryCreateTrialLicenseAsync();

                // Trial creation failed, so control passes to the license dialog. This dialog
                // stays open until ClosingLogic decides what happens.
                if (newKeyCreation == false)
                {
                    _dialogService.ShowDialog("LicenseWindow", new DialogParameters(), ClosingLogic);
                }
                else
                {
                    MessageBox.Show($"Your License Key Is: {_licenseManager.LicenseDetails.Key}. Please write it down in secure location, also select folder where to save license file", "Important!", MessageBoxButton.OK);

                    // Select file where to save the license
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "SKM Files|*.skm";
                    // Only a confirmed save writes the file and updates the stored path.
                    // Cancelling leaves the setting unchanged, so later checks still read the old
                    // path.
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        await _licensingService.SaveLicenseToLocalMachine(_licenseManager.LicenseDetails.Key, saveFileDialog.FileName);

                        LorreVel.Shell.Properties.Settings.Default.LicenseFilePath = saveFileDialog.FileName;
                        LorreVel.Shell.Properties.Settings.Default.Save();
                    }


                    // Any failure of the post is swallowed so the dialog still closes.
                    try
                    {
                        await this._discordWebApiClient.PostDiscordWebhookAsync(new PostDiscordRequest() { content = "Welcome, New LorreVel Demo User! License: " + _licenseManager.LicenseDetails.Key });
                    }
                    catch (Exception)
                    {
                    }


                    await Task.Delay(1000);


                    RaiseRequestClose(new DialogResult());
                }
            }
            else
            {
                // The license is valid: wait one second, then close the dialog.
                await Task.Delay(1000);
                RaiseRequestClose(new DialogResult());
            }
        }

        /// <summary>
        /// Callback for the license dialog. A true IsLicenseError parameter shuts the app down;
        /// otherwise this dialog closes after two seconds.
        /// </summary>
        private async void ClosingLogic(IDialogResult dialogResult)
        {
            // Shut down when the license window reports a license error

            if (dialogResult.Parameters.GetValue<bool>("IsLicenseError"))
            {
                #pragma warning disable RECS0165 // Asynchronous methods should return a Task instead of void

                Application.Current.Shutdown();
                #pragma warning restore RECS0165 // Asynchronous methods should return a Task instead of void
            }
            else
            {
                await Task.Delay(2000);
                RaiseRequestClose(new DialogResult());
            }
        }
    }
}
