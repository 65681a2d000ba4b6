/*
 * Abstract base for view models. It adds a change-notifying Title and no-op hooks for registering
 * messages, initializing, and page appearing or disappearing, which subclasses override as needed.
 */
using System.Threading.Tasks;

using GalaSoft.MvvmLight;

namespace RalmeRia.ViewModels
{
	public abstract class BaseViewModel : ViewModelBase
	{
        private string _title;
        public string Title
        {
            get => _title;
            // Set raises PropertyChanged only when the value differs.
            set => Set(ref _title, value);
        }

        public virtual void RegisterMessages()
        {            
        }

        public virtual void UnregisterMessages()
        {            
        }

        public virtual Task InitializeAsync()
        {
            // Returns an already completed task, so callers can await any override the same way.
            return Task.FromResult(true);
        }

        public virtual Task OnAppearingAsync()
        {
            return Task.FromResult(true);
        }

        public virtual Task OnDisappearingAsync()
        {
            return Task.FromResult(true);
        }
    }
}
