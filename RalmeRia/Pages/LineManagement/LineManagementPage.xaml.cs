using RalmeRia.ViewModels.LineManagement;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Pages.LineManagement
{
    /// <summary>
    /// Paired units and groups; the base page starts the scan on appearing and stops it on
    /// disappearing.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LineManagementPage : ContentPageBase<LineManagementViewModel>
    {
        public LineManagementPage()
        {
            InitializeComponent();
        }
    }
}
