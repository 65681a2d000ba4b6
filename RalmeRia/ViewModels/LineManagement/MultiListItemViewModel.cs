/*
 * Wraps one device for a multi-device list row, holding name, id text, hours and percentage
 * strings. Both busy flags start true. Each one turns false when its matching value is assigned,
 * so the row shows loading until data arrives.
 */
using RalmeRia.Ble.Interfaces;
using GalaSoft.MvvmLight;

namespace RalmeRia.ViewModels.LineManagement
{
    public class MultiListItemViewModel : ViewModelBase
    {
        private string _hours;
        private string _name;
        private string _percentage;
        private bool _isBusyPercentage;
        private bool _isBusyHours;

        public MultiListItemViewModel(IBleGattDevice device)
        {
            Device = device;
            IsBusyHours = true;
            IsBusyPercentage = true;
            Name = device.Name;
            // Name and Id are read once here. Later changes on the device are not picked up.
            Id = device.Id.ToString();
        }

        public IBleGattDevice Device { get; }

        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public string Hours
        {
            get => _hours;
            set
            {
                Set(ref _hours, value);
                // The busy flag clears on every assignment, even when the value is unchanged or
                // null.
                IsBusyHours = false;
            }
        }

        public string Percentage
        {
            get => _percentage;
            set
            {
                Set(ref _percentage, value);
                // This works like Hours: any assignment ends the percentage loading state.
                IsBusyPercentage = false;
            }
        }

        public string Id { get; set; }

        public bool IsBusyPercentage
        {
            get => _isBusyPercentage;
            set => Set(ref _isBusyPercentage, value);
        }

        public bool IsBusyHours
        {
            get => _isBusyHours;
            set => Set(ref _isBusyHours, value);
        }
    }
}
