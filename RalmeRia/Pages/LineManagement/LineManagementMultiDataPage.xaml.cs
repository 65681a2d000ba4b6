using System.Collections.Generic;
using RalmeRia.Ble.Interfaces;
using RalmeRia.ViewModels.LineManagement;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Pages.LineManagement
{
    /// <summary>
    /// Coating hours and percent of each unit of a group; a tapped row opens that unit's overview.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LineManagementMultiDataPage : ContentPageBase<LineManagementMultiDataViewModel>
    {
        public LineManagementMultiDataPage(IEnumerable<IBleGattDevice> devices)
        {
            InitializeComponent();
            ViewModel.Initialize(devices);
        }

        private void ItemsList_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            ViewModel.ItemSelected();
            // Deselected so that the same row opens again when tapped after returning.
            ((ListView)sender).SelectedItem = null;
        }
    }
}
