/*
 * Takes the page, navigation, logging and storage services through its constructor and exposes a
 * busy flag for the powder chart page.
 */
using RalmeRia.Common;
using RalmeRia.Services;
using RalmeRia.Services.Interfaces;
using GalaSoft.MvvmLight.Views;

namespace RalmeRia.ViewModels.LineManagement
{
    public class LineManagementPowderChartViewModel : BaseViewModel
    {
        private readonly ILineManagementPageService _lineManagementPageService;
        private readonly INavigationService _navigationService;
        private readonly ILogger _logger;
        private readonly IStorageService _storageService;

        public LineManagementPowderChartViewModel(ILineManagementPageService lineManagementPageService,
            INavigationService navigationService, ILogger logger, IStorageService storageService)
        {
            _lineManagementPageService = lineManagementPageService;
            _navigationService = navigationService;
            _logger = logger;
            _storageService = storageService;
        }

        /// <summary>
        /// This is a plain auto-property without Set, so changing it raises no property-changed
        /// notification.
        /// </summary>
        public bool IsBusy { get; set; }
    }
}
