/*
 * Shows one list item in a web view, as inline HTML or as a loaded URL, and keeps a shared view
 * model's busy flag in step with navigation. Mail and PDF links are cancelled and handed to the
 * mail composer or the device's URI opener, while other URLs load in place.
 */
using System;
using System.Collections.Generic;
using RalmeRia.Dtos;
using RalmeRia.Helpers;
using RalmeRia.ViewModels.Service;
using CSharpFunctionalExtensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebviewPage
    {
        public WebviewPage(WebViewListItem listItem)
        {
            InitializeComponent();
            Title = listItem.Name;
            // The view model is fetched from the locator on each access rather than being held by
            // the page.
            BindingContext = Vm;
            ListItem = listItem;
            // Initialize reads ListItem, so it must run after the assignment above.
            Initialize();
        }

        private void Initialize()
        {
            // Only URL loads raise the busy flag, which Navigated later clears.
            if (ListItem.IsStaticHtml)
            {
                ContentWebview.Source = new HtmlWebViewSource
                {
                    Html = ListItem.Source
                };
            }
            else
            {
                ContentWebview.Source = ListItem.Source;
                Vm.IsBusy = true;
            }
        }

        public WebViewListItem ListItem { get; set; }


        private ServiceWebviewViewModel Vm => Locator.Instance.ServiceWebview;


        private async void WebView_OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            Vm.IsBusy = true;
            try
            {
                if (e.Url.Contains("mailto:"))
                {
                    // Mail and PDF links go to their apps; the web view does not load them, so
                    // no Navigated follows to clear the spinner.
                    e.Cancel = true;
                    Vm.IsBusy = false;
                    var receiver = e.Url.Substring(7);
                    await Email.ComposeAsync(new Xamarin.Essentials.EmailMessage
                    {
                        To = new List<string> {receiver}
                    });
                    // Reloads the item after the composer returns, which raises the busy flag
                    // again for URL items.
                    Initialize();
                }
                else if (e.Url.Contains(".pdf"))
                {
                    e.Cancel = true;
                    Vm.IsBusy = false;
                    Device.OpenUri(new Uri(e.Url));
                }
            }
            catch (Exception)
            {
                // NOOP
            }
        }

        private void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Clears the flag set by Navigating or Initialize once a load finishes.
            Vm.IsBusy = false;
        }
    }
}
