// Stand-in for Xamarin.Forms' FormsAppCompatActivity: hosts the Xamarin.Forms Application. As the
// platform's renderers would, it sends Appearing/Disappearing when pages show or hide (main page,
// flyout detail, NavigationPage push and pop, and, as AppCompat does by default, pause and resume)
// and shows alerts. What it shows goes to standard
// output: "[page] appearing|disappearing|pushed|popped <Type> \"<Title>\"", "[alert] title: message"
// and "[confirm] title: message -> accept" (the accept button is pressed).
using System;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        private Xamarin.Forms.Application _application;
        private bool _started;

        /// <summary>
        /// Kept but never read here; the platform inflates the toolbar and tab layout from these
        /// resource ids.
        /// </summary>
        public static int ToolbarResource { get; set; }
        public static int TabLayoutResource { get; set; }

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.SetCurrentApplication(application);
            // Only alerts are handled; the platform also answers action sheet and prompt requests,
            // which nothing receives here.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
            application.PropertyChanging += OnPropertyChanging;
            application.PropertyChanged += OnPropertyChanged;
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_application == null)
                return;
            if (_started)
            {
                _application.SendResume();
                Show(_application.MainPage);
                return;
            }
            _started = true;
            _application.SendStart();
            Show(_application.MainPage);
        }

        protected override void OnPause()
        {
            base.OnPause();
            _application?.SendSleep();
            if (_started)
                Hide(_application.MainPage);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            if (_application == null)
                return;
            _application.PropertyChanging -= OnPropertyChanging;
            _application.PropertyChanged -= OnPropertyChanged;
        }

        private static void Print(string what, Page page) => Console.WriteLine($"[page] {what} {page.GetType().Name} \"{page.Title}\"");

        private static void OnAlert(Page sender, AlertArguments args) => Device.BeginInvokeOnMainThread(() =>
        {
            var text = string.IsNullOrEmpty(args.Title) ? args.Message : $"{args.Title}: {args.Message}";
            Console.WriteLine(args.Accept == null ? $"[alert] {text}" : $"[confirm] {text} -> {args.Accept}");
            args.SetResult(args.Accept != null);
        });

        private void OnPropertyChanging(object sender, PropertyChangingEventArgs e) => Hide(ChangedPage(sender, e.PropertyName));

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e) => Show(ChangedPage(sender, e.PropertyName));

        // The page that a change of the main page, or of a flyout's detail or flyout, hides or shows once started.
        private Page ChangedPage(object sender, string propertyName) =>
            !_started ? null
            : sender is Xamarin.Forms.Application app && propertyName == nameof(app.MainPage) ? app.MainPage
            : sender is FlyoutPage flyout && propertyName == nameof(FlyoutPage.Detail) ? flyout.Detail
            : sender is FlyoutPage flyoutPage && propertyName == nameof(FlyoutPage.Flyout) ? flyoutPage.Flyout
            : null;

        private void Show(Page page)
        {
            if (page == null)
                return;
            // As its renderer does; a page holds its alerts until then.
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            switch (page)
            {
                case FlyoutPage flyout:
                    flyout.PropertyChanging += OnPropertyChanging;
                    flyout.PropertyChanged += OnPropertyChanged;
                    Show(flyout.Flyout);
                    Show(flyout.Detail);
                    break;
                case NavigationPage navigation:
                    navigation.Pushed += OnPushed;
                    navigation.Popped += OnPopped;
                    navigation.PoppedToRoot += OnPoppedToRoot;
                    Show(navigation.CurrentPage);
                    break;
                default:
                    Print("appearing", page);
                    break;
            }
        }

        private void Hide(Page page)
        {
            switch (page)
            {
                case null:
                    return;
                case FlyoutPage flyout:
                    flyout.PropertyChanging -= OnPropertyChanging;
                    flyout.PropertyChanged -= OnPropertyChanged;
                    Hide(flyout.Detail);
                    Hide(flyout.Flyout);
                    break;
                case NavigationPage navigation:
                    navigation.Pushed -= OnPushed;
                    navigation.Popped -= OnPopped;
                    navigation.PoppedToRoot -= OnPoppedToRoot;
                    Hide(navigation.CurrentPage);
                    break;
                default:
                    Print("disappearing", page);
                    break;
            }
            page.SendDisappearing();
        }

        private void OnPushed(object sender, NavigationEventArgs e)
        {
            var stack = ((NavigationPage)sender).Navigation.NavigationStack;
            if (stack.Count > 1)
                Hide(stack[stack.Count - 2]);
            Print("pushed", e.Page);
            Show(e.Page);
        }

        private void OnPopped(object sender, NavigationEventArgs e)
        {
            Hide(e.Page);
            Print("popped", e.Page);
            Show(((NavigationPage)sender).CurrentPage);
        }

        private void OnPoppedToRoot(object sender, NavigationEventArgs e)
        {
            foreach (var page in ((PoppedToRootEventArgs)e).PoppedPages.Reverse())
            {
                Hide(page);
                Print("popped", page);
            }
            Show(((NavigationPage)sender).CurrentPage);
        }
    }
}
