/*
 * Lists service entries and, when one is tapped, hands it to the shared view model to navigate
 * according to the entry's type. The selection handler is attached only while the page is visible,
 * and the selection is cleared on each appearance so the same entry can be picked again.
 */
using RalmeRia.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalmeRia.Dtos;
using RalmeRia.ViewModels.Service;


namespace RalmeRia.Pages.Service 
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServicePage 
    {
        public ServicePage() 
        {
            InitializeComponent();
            Title = "Service";
            BindingContext = this.Vm;
        }

        
        /// <summary>
        /// Read from the locator on every access, while the binding context keeps the instance
        /// fetched in the constructor.
        /// </summary>
        public ServiceViewModel Vm => Locator.Instance.Service;
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ServiceList.ItemSelected += ServiceListOnItemSelected;
            // Clearing runs after subscribing, so it may raise ItemSelected with null; the handler
            // ignores null because it matches neither item type.
            ServiceList.SelectedItem = null;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ServiceList.ItemSelected -= ServiceListOnItemSelected;
        }

        private void ServiceListOnItemSelected(object sender, SelectedItemChangedEventArgs selectedItemChangedEventArgs)
        {
            var item = selectedItemChangedEventArgs.SelectedItem as IListItem;
            
            // Selections of any other type are ignored.
            if (item is NameListItem)
            {
                Vm.NavigateToGlossary(item as NameListItem);
            }
            else if (item is WebViewListItem) 
            {
                Vm.NavigateToWebview(item as WebViewListItem);
            }
        }
    }
}
