/*
 * Runs the license dialog, which accepts a license either from a .skm file or as a typed serial
 * and checks it through the licensing service. On success, both paths copy the status into the
 * shared license manager's details, publish ApplicationLicenseInfoChanged, and close the dialog
 * with OK. The file path also stores the chosen file in application settings and registers the
 * license with the web API. The serial path instead shows the key and offers to save it to a file.
 * IsLicenseError carries the outcome, and when the dialog closes it decides whether the
 * application shuts down.
 */
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Threading.Tasks;
using System.Windows;
using LorreVel.APIClient;
using LorreVel.Shared.Events;
using LorreVel.Shared.Interfaces.Licensing;

namespace LorreVel.ShellWindow.ViewModels
{
    public class LicenseWindowViewModel : BindableBase, IDialogAware
    {
        readonly ILicensingService _licensingService = null;
        readonly ILorreVelWebApi _apiClient = null;
        readonly IEventAggregator _eventAggregator = null;
        readonly IApplicationLicenseManager _licenseManager = null;

        private readonly string title;
        public string Title => title;

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Three states: null until a command has run, false while checking or after success, and
        /// true after a failure; OnDialogClosed treats both null and true as a reason to shut down.
        /// </summary>
        bool? isLicenseError;
        public bool? IsLicenseError
        {
            get { return isLicenseError; }
            set { SetProperty(ref isLicenseError, value); }
        }

        bool isChecking = false;
        public bool IsChecking
        {
            get { return isChecking; }
            set { SetProperty(ref isChecking, value); }
        }

        string errorMessage;
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { SetProperty(ref errorMessage, value); }
        }

        DelegateCommand verifyKeyCommand;
        public DelegateCommand VerifyKeyCommand
        {
            get { return verifyKeyCommand; }
            set { verifyKeyCommand = value; }
        }

        DelegateCommand importKeyFromFileCommand;
        public DelegateCommand ImportKeyFromFileCommand
        {
            get { return importKeyFromFileCommand; }
            set { importKeyFromFileCommand = value; }
        }

        DelegateCommand forgotLicenseCommand;
        public DelegateCommand ForgotLicenseCommand
        {
            get { return forgotLicenseCommand; }
            set { forgotLicenseCommand = value; }
        }

        /// <summary>
        /// Holds the Serial that VerifyKeyCommand reads; the command reads it when it runs, not
        /// when the model is created.
        /// </summary>
        Models.LicenserModel licenser;
        public Models.LicenserModel Licenser
        {
            get { return licenser; }
            set { licenser = value; }
        }
        public LicenseWindowViewModel(ILicensingService licensingService,
            ILorreVelWebApi apiClient,
            IEventAggregator eventAggregator,
            IApplicationLicenseManager licenseManager)
        {
            _licensingService = licensingService;
            _eventAggregator = eventAggregator;
            _licenseManager = licenseManager;
            _apiClient = apiClient;

            Licenser = new Models.LicenserModel();
            // Each command run starts with IsChecking on and the error flag cleared; a cancelled
            // file dialog, an empty key, an invalid status or an expired license all end in
            // ShowAlert.
            ImportKeyFromFileCommand = new DelegateCommand(async () =>
            {
                IsChecking = true;
                IsLicenseError = false;
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = "SKM Files|*.skm";
                if (ofd.ShowDialog() == true)
                {
                    // The key comes from the chosen file through the licensing service; a null or
                    // empty result counts as a failed import.
                    string key = await _licensingService.CheckLocalMachineForLicenseFileAsync(ofd.FileName);
                    if (!string.IsNullOrEmpty(key))
                    {
                        var machinelicenseStatus = _licensingService.CheckLicense(key);

                        if (machinelicenseStatus.IsValid)
                        {
                            // A license with no expiry passes this check; one whose Expires is at
                            // or before the current UTC time counts as failed, e.g. Expires one
                            // minute ago leads to ShowAlert and an early return.
                            if (machinelicenseStatus.Expires != null && machinelicenseStatus.Expires <= DateTime.UtcNow)
                            {
                                ShowAlert();
                                return;
                            }

                            //publish event
                            _licenseManager.LicenseDetails.IsValid = machinelicenseStatus.IsValid;
                            _licenseManager.LicenseDetails.IsTrial = machinelicenseStatus.TrialActivation;
                            _licenseManager.LicenseDetails.Key = machinelicenseStatus.LicenseKey;
                            _licenseManager.LicenseDetails.MachineCode = machinelicenseStatus.MachineCode;
                            _licenseManager.LicenseDetails.DaysRemaining = machinelicenseStatus.DaysLeft;
                            _licenseManager.LicenseDetails.ExpiresAt = machinelicenseStatus.Expires;
                            _eventAggregator.GetEvent<ApplicationLicenseInfoChanged>().Publish(
                                                   new ApplicationLicenseInfo(machinelicenseStatus.LicenseId,
                                                       machinelicenseStatus.LicenseKey,
                                                       machinelicenseStatus.IsValid,
                                                       machinelicenseStatus.Expires,
                                                       machinelicenseStatus.TrialActivation));

                            // Remembering the file path in user settings and calling Save persists
                            // it beyond this run.
                            Shell.Properties.Settings.Default.LicenseFilePath = ofd.FileName;
                            Shell.Properties.Settings.Default.Save();

                            try
                            {

                                // Any exception from registration is caught and dropped, so the
                                // dialog still closes with OK when the web call fails.
                                await _apiClient.RegisterLicenseAsync(new RegisterLicenseRequest()
                                {
                                    key = machinelicenseStatus.LicenseKey,
                                    machineCode = machinelicenseStatus.MachineCode
                                }, "APP_SECRET_PLACEHOLDER");
                            }
                            catch (Exception ex)
                            {
                            }

                            IsLicenseError = false;
                            // IsLicenseError is false here, so both the returned parameters and
                            // OnDialogClosed treat the dialog as a success.
                            RaiseRequestClose(new DialogResult(ButtonResult.OK, GetDialogParameters()));
                            return;
                        }
                        else
                        {
                            ShowAlert();
                        }
                    }
                    else
                    {
                        ShowAlert();
                    }
                }
                else
                {
                    ShowAlert();
                }

                IsChecking = false;
            });

            VerifyKeyCommand = new DelegateCommand(async () =>
            {
                IsChecking = true;
                IsLicenseError = false;
                // The serial is copied on the calling thread before the background task starts, so
                // the check uses the value present at the moment the command ran.
                var serial = Licenser.Serial;
                // The license check runs on a task pool thread, and the command returns without
                // waiting for it.
                Task.Factory.StartNew(async () =>
                {
                    var machinelicenseStatus = _licensingService.CheckLicense(serial);

                    if (!machinelicenseStatus.IsValid)
                    {
                        IsLicenseError = true;
                        // The service's own message is exposed for display; IsLicenseError true
                        // also makes OnDialogClosed shut down if the user then closes the dialog.
                        ErrorMessage = machinelicenseStatus.ErrorMessage;
                    }
                    else
                    {
                        if (machinelicenseStatus.Expires != null && machinelicenseStatus.Expires <= DateTime.UtcNow)
                        {
                            ShowAlert();
                            return;
                        }

                        //publish event
                        _licenseManager.LicenseDetails.IsValid = machinelicenseStatus.IsValid;
                        _licenseManager.LicenseDetails.IsTrial = machinelicenseStatus.TrialActivation;
                        _licenseManager.LicenseDetails.Key = machinelicenseStatus.LicenseKey;
                        _licenseManager.LicenseDetails.MachineCode = machinelicenseStatus.MachineCode;
                        _licenseManager.LicenseDetails.DaysRemaining = machinelicenseStatus.DaysLeft;
                        _licenseManager.LicenseDetails.ExpiresAt = machinelicenseStatus.Expires;

                        // DuringActivation shows its message box and save dialog before its first
                        // await, so those finish before the event is published. The license file
                        // write itself may complete later.
                        DuringActivation(machinelicenseStatus.LicenseKey);

                        IsLicenseError = false;
                        // Publishing and closing are marshalled to the UI thread with Invoke,
                        // which blocks this task until both have run.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            _eventAggregator.GetEvent<ApplicationLicenseInfoChanged>().Publish(
                                               new ApplicationLicenseInfo(machinelicenseStatus.LicenseId,
                                                   machinelicenseStatus.LicenseKey,
                                                   machinelicenseStatus.IsValid,
                                                   machinelicenseStatus.Expires,
                                                   machinelicenseStatus.TrialActivation));
                            RaiseRequestClose(new DialogResult(ButtonResult.OK, GetDialogParameters()));
                        });

                    }

                    IsChecking = false;
                });

            });

            ForgotLicenseCommand = new DelegateCommand(ForgotLicense);
        }

        /// <summary>
        /// The Prism dialog service listens on RequestClose; raising it closes the dialog and hands
        /// the result to the caller.
        /// </summary>
        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {

        }

        /// <summary>
        /// For example, closing the window before any attempt leaves null and shuts down; closing
        /// after a failed import leaves true and shuts down; after success the value is false and
        /// the application keeps running.
        /// </summary>
        public async void OnDialogClosed()
        {
            if (IsLicenseError == null || (IsLicenseError.HasValue && IsLicenseError.Value))
            {
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Only the flag is set; ErrorMessage keeps whatever value it last had.
        /// </summary>
        void ShowAlert()
        {
            IsLicenseError = true;
        }

        /// <summary>
        /// Passes the current error flag back to whoever opened the dialog under the key
        /// "IsLicenseError".
        /// </summary>
        DialogParameters GetDialogParameters()
        {
            var parameters = new DialogParameters();
            parameters.Add("IsLicenseError", IsLicenseError);
            return parameters;
        }

        /// <summary>
        /// Shows the key, then asks where to save the license file. If the user picks a file, the
        /// service writes it and the path is stored in settings like an imported file's path.
        /// Cancelling saves nothing. A failure in any of these steps sets IsLicenseError to true.
        /// </summary>
        async void DuringActivation(string licenseKey)
        {
            try
            {
                MessageBox.Show($"Your License Key Is: {licenseKey}. Please write it down in secure location, also select folder where to save license file", "Important!", MessageBoxButton.OK);

                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "SKM Files|*.skm";
                if (sfd.ShowDialog() == true)
                {
                    await _licensingService.SaveLicenseToLocalMachine(licenseKey, sfd.FileName);
                    Shell.Properties.Settings.Default.LicenseFilePath = sfd.FileName;
                    Shell.Properties.Settings.Default.Save();
                }
            }
            catch (Exception ex)
            {
                IsLicenseError = true;
            }

        }

        /// <summary>
        /// Fetches this machine's code from the licensing service and shows it in a message box, so
        /// the user can quote it when asking support to recover a license.
        /// </summary>
        async void ForgotLicense()
        {
            var machinecode = await _licensingService.GetMachineCodeAsync();

            MessageBox.Show($"Your Machine Code is: {machinecode}. Please send support ticket to support@helpdesk.example or contact in Discord/Telegram support groups. You Will be asked to provide this code to recover your license", "Important!", MessageBoxButton.OK);
        }
    }
}
