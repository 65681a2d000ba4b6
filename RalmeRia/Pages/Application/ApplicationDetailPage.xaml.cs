/*
 * Builds the XAML-compiled page, then hands the supplied GATT devices to its view model.
 */
using System.Collections.Generic;
using RalmeRia.Ble.Interfaces;
using RalmeRia.ViewModels.Application;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Pages.Application
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ApplicationDetailPage : ContentPageBase<ApplicationDetailViewModel>
	{
		public ApplicationDetailPage(IEnumerable<IBleGattDevice> devices)
		{
			InitializeComponent();

            // Runs after InitializeComponent, so the page's XAML content already exists when the
            // view model receives the devices.
            ViewModel.Initialize(devices);
        }
	}
}
