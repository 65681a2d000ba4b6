using GalaSoft.MvvmLight.Ioc;
using RalmeRia.ViewModels;
using Xamarin.Forms;

namespace RalmeRia.Pages
{
    /// <summary>
    /// A page bound to the container's shared instance of its view model, which follows the page's
    /// appearing and disappearing.
    /// </summary>
    public class ContentPageBase<T> : ContentPage where T : BaseViewModel
    {
        public ContentPageBase()
        {
            ViewModel = SimpleIoc.Default.GetInstance<T>();
            BindingContext = ViewModel;
        }

        public T ViewModel { get; }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await ViewModel.OnAppearingAsync();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            await ViewModel.OnDisappearingAsync();
        }
    }
}
