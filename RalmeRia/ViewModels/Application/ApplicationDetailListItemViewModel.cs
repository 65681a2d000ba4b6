/*
 * Base view model for one editable setting row that can apply to one or more devices. The
 * constructor copies the device list and gets the BLE service and logger from the IoC container.
 * Derived classes load the value in InitAsync, check typed text by overriding InterceptValue, and
 * on save encode the value and call WriteValue. WriteValue writes to each device in turn, records
 * which succeeded and which failed, then on the main thread sends a notification message listing
 * both and raises OnValueSaved. IsBusy and IsInvalid gate SaveCommand, which is re-evaluated each
 * time either one is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RalmeRia.Ble;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common;
using RalmeRia.Common.Extensions;
using RalmeRia.Common.Messages;
using RalmeRia.Common.Services;
using RalmeRia.Helpers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;

namespace RalmeRia.ViewModels.Application
{
    public abstract class ApplicationDetailListItemViewModel : ViewModelBase
    {
        protected readonly IList<IBleGattDevice> _devices;
        protected readonly IBleService BleService;
        protected readonly INorvedexDialogService _dialogService;
        protected readonly string _decimalFormat;
        private readonly ILogger _logger;
        /// <summary>
        /// One-slot semaphore: at most one device connection and write from this item runs at a
        /// time, even if a second WriteValue call overlaps the first.
        /// </summary>
        private readonly SemaphoreSlim _semaphore;
        public RelayCommand SaveCommand { get; }

        private bool _isInvalid;
        private bool _isBusy;
        private string _value;
        private string _errorText;

        /// <summary>
        /// Starts with an empty handler, so the Invoke in WriteValue needs no null check.
        /// </summary>
        public event EventHandler OnValueSaved = (a, c) => { };

        protected ApplicationDetailListItemViewModel(INorvedexDialogService dialogService,
            IEnumerable<IBleGattDevice> devices,
            string characteristicId,
            string iconName,
            string labelText,
            string unitString,
            string decimalFormat = "0")
        {
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            // Copied to a list so the count and iteration stay fixed even if the caller's sequence
            // changes; a null sequence throws.
            _devices = devices?.ToList() ?? throw new ArgumentNullException(nameof(devices));
            _decimalFormat = decimalFormat;
            CharacteristicId = characteristicId;
            IconName = iconName;
            LabelText = labelText;
            UnitString = unitString;
            BleService = SimpleIoc.Default.GetInstance<IBleService>();
            _logger = SimpleIoc.Default.GetInstance<ILogger>();
            _semaphore = new SemaphoreSlim(1, 1);
            // Save is allowed only while no save is running and the current text passed
            // validation.
            SaveCommand = new RelayCommand(OnSaveCommand, () => !IsBusy && !IsInvalid);
        }

        /// <summary>
        /// Implemented by derived view models
        /// </summary>
        public abstract Task InitAsync();

        public string CharacteristicId { get; }
        public string IconName { get; }

        public string LabelText { get; }
        /// <summary>
        /// Fallback text: when the write to a single device fails, WriteValue restores Value from
        /// this.
        /// </summary>
        public string OldValue { get; set; }

        public virtual string Value
        {
            get => _value;
            set
            {
                // Equal text skips InterceptValue, so the validation flags are not recomputed for
                // an unchanged value; the stored text is whatever InterceptValue returns.
                if (_value != value)
                {
                    var check = InterceptValue(value);
                    Set(ref _value, check);
                }
            }
        }

        /// <summary>
        /// Implemented by derived view models
        /// </summary>
        protected abstract void OnSaveCommand();

        public string UnitString { get; set; }

        public string ErrorText
        {
            get => _errorText;
            protected set => Set(ref _errorText, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                Set(ref _isBusy, value);
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsInvalid
        {
            get => _isInvalid;
            set
            {
                Set(ref _isInvalid, value);
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsInitialized { get; protected set; }

        /// <summary>
        /// True with exactly one device. Then a failed write rolls Value back, and the connection
        /// stays open after writing instead of being closed.
        /// </summary>
        protected bool SingleOptistarMode => _devices.Count == 1;

        protected virtual string InterceptValue(string valueToIntercept)
        {
            // The default accepts any text; derived classes replace this with parsing and range
            // checks.
            IsInvalid = false;

            return valueToIntercept;
        }

        protected async Task WriteValue(byte[] value)
        {
            var successList = new List<string>();
            var failList = new List<string>();
            foreach (var device in _devices)
            {
                var success = false;
                var deviceNumber = device.DeviceNumber;
                try
                {
                    // Acquired inside the try, so the finally block releases it on every path,
                    // including the early continue below.
                    await _semaphore.WaitAsync();
                    var connected = await device.ConnectAsync();
                    // A failed connection skips the write, but finally still runs, so the device
                    // ends up in the fail list.
                    if (!connected)
                        continue;

                    var characteristicHelper = new CharacteristicHelper(device, Guid.Parse(AppConstants.CommandValueServiceId));

                    // Validate OK! Write value...
                    success = await characteristicHelper.WriteCharacteristicAsync(Guid.Parse(CharacteristicId), value);

                    if (!SingleOptistarMode)
                        device.Disconnect();
                }
                catch (Exception e)
                {
                    success = false;
                    _logger.Warn($"Failed to communicate with device {Environment.NewLine}{e}");
                    if (!SingleOptistarMode)
                        device.Disconnect();
                }
                finally
                {
                    _semaphore.Release();
                    if (!success)
                    {
                        // With a single device, a failed write puts the shown value back to the
                        // last saved text.
                        if(SingleOptistarMode)
                            Value = OldValue;
                        failList.Add($"{deviceNumber}");
                    }
                    else
                    {
                        successList.Add($"{deviceNumber}");
                    }
                }
            }

            // The report is built on the main thread because it touches UI-bound state. Example:
            // devices 3 and 5 succeed and 7 fails, giving one line listing 3,5 and one listing 7;
            // a line is left out when its list is empty.
            Device.BeginInvokeOnMainThread(() =>
            {
                var sb = new StringBuilder();

                if (successList.Any())
                {
                    sb.AppendLine($"{LabelText} was updated for OptiStar:{Environment.NewLine}{string.Join(",", successList)}");
                }

                if (failList.Any())
                {
                    sb.AppendLine($"{LabelText} update failed or is out of setting range for OptiStar:{Environment.NewLine}{string.Join(",", failList)}");
                }

                _logger.Debug("### FINISHED WRITING TO MULTIPLE OPTISTARS ###");
                Messenger.Default.Send(new UserNotifyMessage("Info", sb.ToString(), false));
                OnValueSaved.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
