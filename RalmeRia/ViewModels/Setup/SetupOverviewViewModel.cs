/*
 * Backs the overview page of one paired device. Initialize stores the device and shows "-"
 * placeholders, and each time the page appears it connects and reads the software revision and the
 * alarm code through the setup service. The single navigation item hands the same device to the
 * firmware page. Sending diagnostic data connects again, reads identity, counters, the alarm
 * report and every setup and configuration parameter, and opens the mail composer with them as
 * plain text. Failures on either path end in an alert, and finally blocks clear the busy flags.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common.Services;
using RalmeRia.Properties;
using RalmeRia.Services;
using Xamarin.Essentials;

namespace RalmeRia.ViewModels.Setup
{
    /// <summary>
    /// Overview of one paired unit: its firmware version and help code, the way to the firmware
    /// update, and the diagnostic data sent by e-mail.
    /// </summary>
    public class SetupOverviewViewModel : BaseViewModel
    {
        private readonly ISetupPageService _setupPageService;
        private readonly INavigationService _navigationService;
        private readonly INorvedexDialogService _dialogService;
        /// <summary>
        /// Set by Initialize, which has to run before the page appears or any command runs.
        /// </summary>
        private IBleGattDevice _device;
        private bool _isBusy;
        /// <summary>
        /// Also gates SendDiagnosticDataCommand, so further taps are refused while a send runs.
        /// </summary>
        private bool _isBusySendingData;
        private string _softwareRevision;
        private string _currentAlarmNumber;

        public SetupOverviewViewModel(ISetupPageService setupPageService,
            INavigationService navigationService,
            INorvedexDialogService dialogService)
        {
            _setupPageService = setupPageService ?? throw new ArgumentNullException(nameof(setupPageService));
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));

            NavigationItems = new List<NavigationItemViewModel>
            {
                new NavigationItemViewModel("Firmware update", "Install a firmware file on the OptiStar", "SetupFirmwarePage")
            };
            // The device goes along as the navigation parameter, so the target page works on the
            // same unit.
            NavigationItemTapCommand = new RelayCommand<NavigationItemViewModel>(
                item => _navigationService.NavigateTo(item.NavigationIdentifier, _device));
            // The can-execute check reads IsBusySendingData, whose setter raises
            // CanExecuteChanged.
            SendDiagnosticDataCommand = new RelayCommand(SendDiagnosticData, () => !IsBusySendingData);
        }

        public List<NavigationItemViewModel> NavigationItems { get; }

        public RelayCommand<NavigationItemViewModel> NavigationItemTapCommand { get; }

        public RelayCommand SendDiagnosticDataCommand { get; }

        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }

        public bool IsBusySendingData
        {
            get => _isBusySendingData;
            set
            {
                Set(ref _isBusySendingData, value);
                // Without this call the bound button would keep its old enabled state.
                SendDiagnosticDataCommand.RaiseCanExecuteChanged();
            }
        }

        public string SoftwareRevision
        {
            get => _softwareRevision;
            set => Set(ref _softwareRevision, value);
        }

        public string CurrentAlarmNumber
        {
            get => _currentAlarmNumber;
            set => Set(ref _currentAlarmNumber, value);
        }

        public void Initialize(IBleGattDevice device)
        {
            _device = device ?? throw new ArgumentNullException(nameof(device));
            Title = device.Name;
            // Placeholders until OnAppearingAsync reads the real values; they stay if reading
            // fails.
            SoftwareRevision = CurrentAlarmNumber = "-";
        }

        public override async Task OnAppearingAsync()
        {
            IsBusy = true;
            try
            {
                // Connect returns an observable; ToTask waits for it to finish and throws if it
                // fails.
                await _device.Connect().ToTask();
                SoftwareRevision = await _setupPageService.GetSoftwareRevision(_device);
                // Only the alarm code is shown here; the full report goes into the diagnostic
                // mail.
                CurrentAlarmNumber = (await _setupPageService.GetAlarmReport(_device)).Code.ToString();
            }
            catch (Exception e)
            {
                // A failed connection or read becomes an alert, and any value read before the
                // failure stays shown.
                await _dialogService.AlertAsync(e.Message, AppResourceStrings.Error_Loading_Failed);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void SendDiagnosticData()
        {
            IsBusySendingData = true;
            try
            {
                await _device.Connect().ToTask();
                var alarm = await _setupPageService.GetAlarmReport(_device);
                // The awaits inside the interpolations run one after another in line order, so the
                // reads never overlap.
                var body = new StringBuilder()
                    .AppendLine($"OptiStar: {_device.Name}")
                    .AppendLine($"Serial number: {await _setupPageService.GetSerialNumber(_device)}")
                    .AppendLine($"Hardware revision: {await _setupPageService.GetHardwareRevision(_device)}")
                    .AppendLine($"Software revision: {await _setupPageService.GetSoftwareRevision(_device)}")
                    .AppendLine($"Operating time: {await _setupPageService.GetOperatingTime(_device)} s")
                    .AppendLine($"Trigger time: {await _setupPageService.GetTriggerTime(_device)} s")
                    .AppendLine($"Alarm report: code {alarm.Code}, affected channels {alarm.AffectedChannels}, reason {alarm.Reason}");

                var setupParameters = await _setupPageService.GetSetupParameter(_device);
                // Parameters are numbered by list position from 0, so the third setup parameter
                // prints as P2.
                for (var i = 0; i < setupParameters.Count; i++)
                {
                    var p = setupParameters[i];
                    body.AppendLine($"P{i}: {p.Value} (min {p.Min}, max {p.Max}, flags {p.Flags})");
                }

                var configurationValues = await _setupPageService.GetConfigurationParameter(_device);
                for (var i = 0; i < configurationValues.Count; i++)
                {
                    var c = configurationValues[i];
                    body.AppendLine($"C{i}: {c.Value} (min {c.Min}, max {c.Max}, flags {c.Flags})");
                }

                // Opens the platform mail composer with a subject and a body but no recipient, so
                // the user picks one.
                await Email.ComposeAsync(new EmailMessage($"Diagnostic data {_device.Name}", body.ToString()));
            }
            catch (Exception e)
            {
                // A failure anywhere before the composer opens ends in this alert, and nothing is
                // composed.
                await _dialogService.AlertAsync(e.Message, AppResourceStrings.Error_Loading_Failed);
            }
            finally
            {
                // Runs on both paths, so the button is enabled again even after an error.
                IsBusySendingData = false;
            }
        }
    }
}
