/*
 * Offers a fixed list of service links and navigates to the web view page or to the glossary page
 * when one is chosen. Each navigation method raises IsBusy, clears the selection, queues the
 * NavigateTo call on the UI thread and then lowers IsBusy again.
 */
using System.Collections.Generic;
using RalmeRia.Common.Messages;
using RalmeRia.Dtos;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using Xamarin.Forms;

namespace RalmeRia.ViewModels.Service
{
    public class ServiceViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;
        private bool _isBusy;
        private WebViewListItem _selectedServiceItem;

        public ServiceViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;

            // The two web view items carry an address that NavigateToWebview passes to the web
            // view page, and the last item only has a name, matching the NameListItem parameter of
            // NavigateToGlossary.
            ListItems = new List<IListItem>()
            {
                new WebViewListItem("NORVEDEX Homepage", "http://www.vendor.example/en/"),
                new WebViewListItem("Operation manuals", "http://www.vendor.example/en/support/operation-manuals/"),
                new NameListItem("Glossary")
            };
        }

        public WebViewListItem SelectedServiceItem
        {
            get { return _selectedServiceItem; }
            set { Set(ref _selectedServiceItem, value); }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }

        public List<IListItem> ListItems { get; set; }

        public void NavigateToWebview(WebViewListItem vm)
        {
            // IsBusy is reset right after the navigation is handed to the UI thread, not after the
            // page change finishes.
            IsBusy = true;
            SelectedServiceItem = null;

            Device.BeginInvokeOnMainThread(() =>
            {
                _navigationService.NavigateTo("WebviewPage", vm);
            });

            IsBusy = false;
        }

        public void NavigateToGlossary(NameListItem vm)
        {
            IsBusy = true;
            SelectedServiceItem = null;

            Device.BeginInvokeOnMainThread(() =>
            {
                _navigationService.NavigateTo("GlossaryPage");
            });

            IsBusy = false;
        }
    }
}
