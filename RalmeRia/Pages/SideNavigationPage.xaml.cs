/*
 * Page bound to the shared side-navigation view model from App.Locator; it hands that model the
 * caller's hide callback and initializes it asynchronously whenever the page appears.
 */
using System;
using RalmeRia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Pages
{
  public partial class SideNavigationPage
  {
    public SideNavigationPage (Action hideSideNavigationAction)
    {
      Title = "Hamburger";
      Icon = (FileImageSource) "hamburger.png";

      InitializeComponent ();
      BindingContext = Vm;
      Vm.HideSideNavigationAction = hideSideNavigationAction;
    }

    public SideNavigationViewModel Vm { get { return App.Locator.SideNavigation; } }

    protected override async void OnAppearing ()
    {
      base.OnAppearing ();
      // This runs on every appearance, not only the first.
      await Vm.InitializeAsync ();
    }
  }
}
