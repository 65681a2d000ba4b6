/*
 * Takes the page, navigation and logging services through its constructor and exposes a busy flag
 * for the productivity chart page.
 */
using RalmeRia.Common;
using RalmeRia.Services;
using GalaSoft.MvvmLight.Views;

namespace RalmeRia.ViewModels.LineManagement
{
    public class LineManagementProductivityChartViewModel : BaseViewModel
    {
        private readonly ILineManagementPageService _lineManagementPageService;
        private readonly INavigationService _navigationService;
        private readonly ILogger _logger;

        public LineManagementProductivityChartViewModel(ILineManagementPageService lineManagementPageService,
            INavigationService navigationService, ILogger logger)
        {
            _lineManagementPageService = lineManagementPageService;
            _navigationService = navigationService;
            _logger = logger;
        }

        /// <summary>
        /// This is a plain auto-property, so changes raise no property-changed notification.
        /// </summary>
        public bool IsBusy { get; set; }
    }
}
