/*
 * Shows the glossary through a view model from the shared locator, binding the page to it when the
 * page is built and calling its Initialize each time the page appears.
 */
using RalmeRia.Helpers;
using RalmeRia.ViewModels.Service;
using RalmeRia.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Pages.Service
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GlossaryPage : ContentPage
    {
        public GlossaryPage()
        {
            InitializeComponent();
            BindingContext = Vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so returning to the page calls Initialize again.
            Vm.Initialize();
        }

        public GlossaryViewModel Vm => Locator.Instance.Glossary;
        
        private void GlossaryList_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A tap without an item is ignored, and the selection stays as it is.
            if (e.Item == null)
                return;

            ((ListView)sender).SelectedItem = null; //de-select rows after tap
        }
    }
}
