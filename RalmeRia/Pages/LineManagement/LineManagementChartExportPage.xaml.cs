/*
 * Builds the page's XAML, then starts view-model initialization with the given BLE device without
 * waiting for it to finish.
 */
using RalmeRia.Ble.Interfaces;
using RalmeRia.ViewModels.LineManagement;
using System;

namespace RalmeRia.Pages.LineManagement
{
    public partial class LineManagementChartExportPage :
        ContentPageBase<LineManagementChartExportViewModel>
    {
        public LineManagementChartExportPage ( IBleGattDevice device )
        {
            InitializeComponent ();

            // A null device throws here, after InitializeComponent but before the view model is
            // touched.
            InitializeViewModel (
                device ?? throw new ArgumentNullException (
                    nameof ( device ) ) );
        }

        /// <summary>
        /// Async void lets the constructor return at Initialize's first await, so the page can
        /// appear before initialization completes.
        /// </summary>
        private async void InitializeViewModel ( IBleGattDevice device )
        {
            await ViewModel.Initialize ( device );
        }
    }
}
