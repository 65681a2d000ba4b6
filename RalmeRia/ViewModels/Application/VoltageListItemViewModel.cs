/*
 * Extends the kV command row with a power-boost mapping on top of the base validation and storage.
 */
using System.Threading.Tasks;
using RalmeRia.Common;
using RalmeRia.Common.Services;
using RalmeRia.Dtos;
using RalmeRia.ViewModels.DeviceList;

namespace RalmeRia.ViewModels.Application
{
    /// <summary>
    /// The kV row. A unit whose kV maximum reaches the power-boost hardware value (101) supports
    /// power boost; its 101 is shown as 110, and 110 entered is written as 101.
    /// </summary>
    public class VoltageListItemViewModel : CommandValueListItem
    {
        /// <summary>
        /// Input must match this text exactly to be treated as power boost.
        /// </summary>
        private static readonly string PowerBoostDisplayText = AppConstants.PowerBoostDisplayValue.ToString();

        public VoltageListItemViewModel(INorvedexDialogService dialogService, NorvedexSettings settings,
            DeviceListItemGroup deviceListItemGroup, string characteristicId, string iconName, string labelText, string unitString)
            : base(dialogService, settings, deviceListItemGroup, characteristicId, iconName, labelText, unitString)
        {
        }

        public bool SupportsPowerboost => CommandValue.Max >= AppConstants.PowerBoostKvHwValue;

        public override async Task InitAsync()
        {
            await base.InitAsync();
            // SupportsPowerboost reads CommandValue.Max, so bindings are told to re-read it once
            // base.InitAsync has run.
            RaisePropertyChanged(nameof(SupportsPowerboost));

            // OldValue is set together with Value, so both hold the display text rather than the
            // hardware number.
            if (SupportsPowerboost && CommandValue.Value == AppConstants.PowerBoostKvHwValue)
                OldValue = Value = PowerBoostDisplayText;
        }

        protected override string InterceptValue(string valueToIntercept)
        {
            // Any other input, and every input on a unit without power boost, goes through the
            // normal base handling.
            if (!SupportsPowerboost || valueToIntercept != PowerBoostDisplayText)
                return base.InterceptValue(valueToIntercept);

            // The display text is not parsed: the invalid flag is cleared and the hardware value
            // is stored directly, while the row keeps the typed text.
            IsInvalid = false;
            CommandValue.Value = AppConstants.PowerBoostKvHwValue;
            return valueToIntercept;
        }
    }
}
