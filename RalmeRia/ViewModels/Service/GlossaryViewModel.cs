/*
 * Fills a bindable glossary list from the glossary service's CSV reader and, when nothing was
 * loaded, warns the user and leaves the page. The constructor only stores the services and creates
 * the empty collection, so the list stays empty until Initialize is called.
 */
using RalmeRia.Common.Messages;
using RalmeRia.Dtos;
using RalmeRia.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;


namespace RalmeRia.ViewModels.Service
{
    public class GlossaryViewModel : ViewModelBase
    {
        public ObservableCollection<GlossaryEntry> GlossaryEntries { get; set; }

        private readonly IGlossaryService _glossaryService;
        private readonly INavigationService _navigationService;

        public GlossaryViewModel(IGlossaryService glossaryService, INavigationService navigationService)
        {
            _glossaryService = glossaryService;
            _navigationService = navigationService;

            GlossaryEntries = new ObservableCollection<GlossaryEntry>();
        }

        public void Initialize()
        {
            // Clearing first keeps a repeated Initialize from showing the entries twice.
            GlossaryEntries.Clear();

            var entries = _glossaryService.GetGlossaryEntriesFromCsv();
            foreach (var entry in entries)
            {
                GlossaryEntries.Add(entry);
            }

            // An empty result is treated as a failed load, and the warning message and back
            // navigation are queued on the UI thread.
            if (!GlossaryEntries.Any())
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Messenger.Default.Send(new UserNotifyMessage("Warning", "Failed to load glossary"));
                    _navigationService.GoBack();
                });
            }
        }
    }
}
