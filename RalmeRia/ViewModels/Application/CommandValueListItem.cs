/*
 * Row for a numeric command value that is read from and written to a device characteristic.
 * InitAsync reads the value with its min and max from the lowest-numbered device, converts all
 * three into the row's unit and sets the shown text. InterceptValue parses and range-checks typed
 * text and updates CommandValue.Value. Saving converts that value back to the device unit, encodes
 * it and passes it to WriteValue for every device.
 */
using System;
using System.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using RalmeRia.Common;
using RalmeRia.Common.Extensions;
using RalmeRia.Common.Services;
using RalmeRia.Dtos;
using RalmeRia.Helpers;
using RalmeRia.Properties;
using RalmeRia.ViewModels.DeviceList;
using Xamarin.Forms;

namespace RalmeRia.ViewModels.Application
{
    public class CommandValueListItem : ApplicationDetailListItemViewModel
    {
        protected readonly NorvedexSettings Settings;
        private float _min;
        private float _max;

        public CommandValueListItem(
            INorvedexDialogService dialogService,
            NorvedexSettings settings,
            DeviceListItemGroup deviceListItemGroup,
            string characteristicId,
            string iconName,
            string labelText,
            string unitString,
            string decimalFormat = "0") 
            : base(dialogService, deviceListItemGroup, characteristicId, iconName, labelText, unitString, decimalFormat)
        {
            Settings = settings;
        }

        public override async Task InitAsync()
        {
            // Set before Value is assigned below, so that first assignment already goes through
            // parsing and the range check against the converted min and max.
            IsInitialized = true;

            // Only the device with the lowest number is read, and its value and range are used for
            // the whole group.
            var device = _devices
                .OrderBy(x => x.DeviceNumber).First();

            await device.Connect().ToTask().ConfigureAwait(true);

            var characteristicHelper = new CharacteristicHelper(device, Guid.Parse(AppConstants.CommandValueServiceId));

            var value = await characteristicHelper.GetCommandValue(CharacteristicId);

            // The device reports in its base unit. The value and its range are converted once here
            // for display, and the value is converted back on save.
            value.Value = GetValueInCurrentUnit(value.Value);
            _min = GetValueInCurrentUnit(value.Min);
            _max = GetValueInCurrentUnit(value.Max);

            CommandValue = value;

            OldValue = Value = value.Value.ToString(_decimalFormat);

            ErrorText = string.Format(AppResourceStrings.Value_Validation_Message, _min, _max);
        }

        private float GetValueInCurrentUnit(float value)
        {
            // Units outside the air-unit set, and the NmH unit, keep the device value unchanged;
            // other air units are converted through Nm3ToScfm.
            if (!Settings.AirUnits.Contains(UnitString))
            {
                return value;
            }

            return UnitString == AppConstants.NmH ?
                value :
                ConversionHelper.Nm3ToScfm(value);
        }

        private float SetValueInCurrentUnit()
        {
            if (!Settings.AirUnits.Contains(UnitString))
            {
                return CommandValue.Value;
            }

            if (UnitString == AppConstants.NmH)
            {
                return CommandValue.Value;
            }

            var result = ConversionHelper.ScfmToNm3(CommandValue.Value);

            // Infinite results are clamped to the float limits before the value is encoded.
            if (float.IsPositiveInfinity(result))
            {
                result = float.MaxValue;
            }
            else if (float.IsNegativeInfinity(result))
            {
                result = float.MinValue;
            }

            return result;
        }

        /// <summary>
        /// OldValue takes the current text, not the new number, as the value a failed single-device
        /// write restores.
        /// </summary>
        public void SetDefaultValues(float value)
        {
            CommandValue.Value = value;
            OldValue = Value;
        }

        public CommandValueStruct CommandValue;

        protected override void OnSaveCommand()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;

                    // Set the value in the original unit, on a copy so a second save converts
                    // from the shown unit again
                    var commandValue = CommandValue;
                    commandValue.Value = SetValueInCurrentUnit();

                    var value = commandValue.ToByteArray();

                    // IsBusy stays true for the whole write, which keeps SaveCommand disabled
                    // until the finally block runs.
                    await WriteValue(value).WithLoadingIndicator(_dialogService);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        protected override string InterceptValue(string valueToIntercept)
        {
            // Before InitAsync starts, text passes through with no checks and CommandValue is left
            // unchanged.
            if (!IsInitialized)
            {
                return valueToIntercept;
            }

            // Unparsable text is kept as typed and marked invalid, which disables save.
            IsInvalid = !float.TryParse(valueToIntercept, out var newValue);

            if (IsInvalid)
            {
                return valueToIntercept;
            }

            // A value of almost exactly zero on the Kv characteristic is always accepted, even
            // when zero lies outside the range.
            if (CharacteristicId == AppConstants.CommandValueKvId && Math.Abs(newValue) < 1e-05)
            {
                IsInvalid = false;
                CommandValue.Value = newValue;
                return valueToIntercept;
            }

            // Example: with min 0 and max 10, "12" stays on screen and is marked invalid while
            // CommandValue keeps its previous number; "7.5" is accepted and stored.
            if (newValue < _min || newValue > _max)
            {
                IsInvalid = true;
                return valueToIntercept;
            }

            IsInvalid = false;
            CommandValue.Value = newValue;

            return valueToIntercept;
        }
    }
}
