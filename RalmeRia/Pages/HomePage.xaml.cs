/*
 * Code-behind for a Xamarin.Forms page bound to the home view model from the app locator. It sizes
 * the navigation grid's cells as the page is laid out, disconnects all devices each time the page
 * appears, and clears the view model's navigating flag when the page disappears.
 */
using RalmeRia.ViewModels;
using Xamarin.Forms;

namespace RalmeRia.Pages
{
    public partial class HomePage
    {
        private HomeViewModel Vm => App.Locator.Home;
        
        public HomePage()
        {
            InitializeComponent();
            Title = string.Empty;
            BindingContext = Vm;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            
            var margin = (Thickness) Xamarin.Forms.Application.Current.Resources["ElementMargin"];
            // Half the parent width minus the margin's left and right thickness; e.g. width 400
            // with a margin of 10 on each side gives 200 - 20 = 180.
            var sizeRequest = (ParentGrid.Width / 2 - (margin.HorizontalThickness));

            // Giving every row and column the same size makes each grid cell square.
            foreach (var rowDefinition in NavigationGrid.RowDefinitions)
            {
                rowDefinition.Height = sizeRequest;
            }
            
            foreach (var columnDefinition in NavigationGrid.ColumnDefinitions)
            {
                columnDefinition.Width = sizeRequest;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await Vm.DisconnectAllDevices();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Vm.IsNavigating = false;
        }
    }
}
