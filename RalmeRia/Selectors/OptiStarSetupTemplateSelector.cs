/*
 * Shows the paired or unpaired template for each BLE device row, depending on whether local
 * pairing data exists.
 */
using RalmeRia.ViewModels.Ble;
using Xamarin.Forms;

namespace RalmeRia.Selectors
{
	class OptiStarSetupTemplateSelector : DataTemplateSelector
	{
		public DataTemplate PairedTemplate { get; set; }
		public DataTemplate UnpairedTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			// The cast throws if the item is not a BleDeviceViewModel.
			var vm = (BleDeviceViewModel)item;
			if (vm.HasLocalPairingData) {
				return this.PairedTemplate;
			}
			else {
				return this.UnpairedTemplate;
			}
		}
	}
}
