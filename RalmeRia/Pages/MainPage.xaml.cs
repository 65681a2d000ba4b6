/*
 * Builds the master-detail shell, with a side navigation menu as master and a white-bar navigation
 * stack starting at the home page as detail.
 */
using RalmeRia.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage : MasterDetailPage
	{
		public MainPage()
		{
			InitializeComponent();
			Title = "Main";
			// The menu gets a callback so it can close the drawer after a choice.
			Master = new SideNavigationPage(() => HideMenu()); 
			Detail = new NavigationPage(new HomePage())
			{
				BarBackgroundColor = Color.White,
				BarTextColor = Color.Black
			};
		}

		private void HideMenu()
		{
			this.IsPresented = false;
		}
	}

}
