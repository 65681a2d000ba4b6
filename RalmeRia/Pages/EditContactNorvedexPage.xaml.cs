/*
 * Binds the page to the container's shared contact-editing view model, taken through App.Locator,
 * and awaits its InitializeAsync each time the page appears.
 */
using RalmeRia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditContactNorvedexPage : ContentPage
    {
        public EditContactNorvedexPage()
        {
            InitializeComponent();
            BindingContext = Vm;
        }

        public EditContactNorvedexViewModel Vm => App.Locator.EditContactNorvedex;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await Vm.InitializeAsync();
        }
    }
}
