using RalmeRia.ViewModels.Application;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Pages.Application
{
    /// <summary>
    /// Paired units and groups; the base page starts the scan on appearing and stops it on
    /// disappearing.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplicationPage : ContentPageBase<ApplicationViewModel>
    {
        public ApplicationPage()
        {
            InitializeComponent();
        }
    }
}
