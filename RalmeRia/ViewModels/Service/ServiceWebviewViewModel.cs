/*
 * Holds the address and busy flag of a web view page as bindable properties, and MVVM Light's Set
 * raises a change notice only when the value differs.
 */
using RalmeRia.Common.Messages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace RalmeRia.ViewModels.Service
{
    public class ServiceWebviewViewModel : ViewModelBase
    {
        private bool _isBusy;
        private string _source;

        public string Source
        {
            get => _source;
            set => Set(ref _source, value);
        }
        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }
    }
}
