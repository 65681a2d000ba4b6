/*
 * Covers the service menu, the glossary, the settings page and the side menu of the running app.
 * Each test starts a fresh TestEnvironment and app and reaches pages through the locator's home
 * commands or the flyout's view model. The host's output lines for page events, toasts, email and
 * dialling confirm effects that the view models don't show. Stored data is seeded through the
 * app's storage service or checked in the environment's folders. This lets a value saved on one
 * page be read back on another, as the settings test does with the group cost per job.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using RalmeRia.Ble;
using RalmeRia.Dtos;
using RalmeRia.Launcher;
using RalmeRia.Pages;
using RalmeRia.Pages.LineManagement;
using RalmeRia.Pages.Service;
using RalmeRia.Pages.Settings;
using RalmeRia.Pages.Setup;
using RalmeRia.Services;
using RalmeRia.Services.Interfaces;
using RalmeRia.ViewModels;
using RalmeRia.ViewModels.DeviceList;
using RalmeRia.ViewModels.LineManagement;
using Xamarin.Forms;
using Xunit;

namespace RalmeRia.Tests
{
    public class ServiceJobTests
    {
        /// <summary>
        /// Ids of the two units that StorePairing writes into a chosen group.
        /// </summary>
        private static readonly string[] PairedUnits = { "6c1e0f5a-0000-4000-8000-000000000001", "6c1e0f5a-0000-4000-8000-000000000002" };

        private static AppHost Start()
        {
            var app = AppHost.Start();
            // The home page's appearing line marks the point from which commands and navigation
            // can be used.
            app.WaitForOutput("[page] appearing HomePage");
            return app;
        }

        private static T ViewModel<T>(AppHost app) => app.OnMain(() => (T)app.CurrentPage.BindingContext);

        /// <summary>
        /// The side menu's view model is the binding context of the flyout inside the FlyoutPage
        /// that is the app's main page.
        /// </summary>
        private static SideNavigationViewModel Menu(AppHost app) =>
            app.OnMain(() => (SideNavigationViewModel)((FlyoutPage)app.Application.MainPage).Flyout.BindingContext);

        // A tap on a list row, as the list's renderer reports it.
        private static void Tap(AppHost app, ListView list, object item) => app.OnMain(() =>
        {
            var index = list.ItemsSource.Cast<object>().ToList().IndexOf(item);
            // An item missing from ItemsSource gives index -1, and the TemplatedItems lookup then
            // throws.
            list.NotifyRowTapped(index, list.TemplatedItems[index]);
        });

        private static void Back(AppHost app) => app.OnMain(() => app.CurrentPage.Navigation.PopAsync());

        private static ServicePage OpenService(AppHost app)
        {
            app.OnMain(() => App.Locator.Home.NavigateToServiceCommand.Execute(null));
            app.WaitFor(() => app.CurrentPage is ServicePage);
            return app.OnMain(() => (ServicePage)app.CurrentPage);
        }

        private static void Choose(AppHost app, ServicePage page, string name) =>
            Tap(app, page.FindByName<ListView>("ServiceList"), page.Vm.ListItems.Single(x => x.Name == name));

        private static SettingsViewModel OpenSettings(AppHost app)
        {
            var menu = Menu(app);
            app.OnMain(() => menu.SettingsCommand.Execute(null));
            // OldSettings.Currency stays null until the stored or default settings are loaded, so
            // the wait avoids reading blank fields.
            app.WaitFor(() => app.CurrentPage is SettingsPage page && page.Vm.OldSettings.Currency != null);
            return ViewModel<SettingsViewModel>(app);
        }

        private static void StorePairing(AppHost app, DeviceGroup group) => app.OnMain(async () =>
        {
            var storage = SimpleIoc.Default.GetInstance<IStorageService>();
            // Each record is written under its id into Folder_PairedDevices, with the group chosen
            // by the test.
            foreach (var id in PairedUnits)
                await storage.WriteObjectToFile(new OptistarDevice(Guid.Parse(id), "stored", group), "Folder_PairedDevices", id);
        });

        /// <summary>
        /// Glossary service that returns no entries. It is registered in place of the app's own
        /// service to drive the empty-glossary path.
        /// </summary>
        private class EmptyGlossary : IGlossaryService
        {
            public IEnumerable<GlossaryEntry> GetGlossaryEntriesFromCsv() => new GlossaryEntry[0];
        }

        [Fact]
        public void Service_opens_a_web_entry_on_its_address_composes_a_mailto_link_and_opens_the_glossary()
        {
            using var env = new TestEnvironment();
            using var app = Start();
            var service = OpenService(app);

            Choose(app, service, "NORVEDEX Homepage");
            app.WaitFor(() => app.CurrentPage is WebviewPage page && page.Title == "NORVEDEX Homepage");
            var web = app.OnMain(() => app.CurrentPage.FindByName<WebView>("ContentWebview"));
            Assert.Equal("http://www.vendor.example/en/", app.OnMain(() => ((UrlWebViewSource)web.Source).Url));

            // The page's link to the service address, as the web view reports it.
            app.OnMain(() => web.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, "mailto:service@vendor.example")));
            // The mailto link raised by the web view is handed on to the email composer, as the
            // host's email line shows.
            app.WaitForOutput("[email] to=service@vendor.example");

            Back(app);
            app.WaitFor(() => app.CurrentPage is ServicePage);
            Choose(app, service, "Glossary");
            app.WaitFor(() => app.CurrentPage is GlossaryPage page && page.Title == "Glossary");
        }

        [Fact]
        public void Glossary_shows_each_shipped_entry_with_its_key_english_and_german_in_grey()
        {
            using var env = new TestEnvironment();
            using var app = Start();
            Choose(app, OpenService(app), "Glossary");
            app.WaitFor(() => app.CurrentPage is GlossaryPage page && page.Vm.GlossaryEntries.Count > 0);

            var page = app.OnMain(() => (GlossaryPage)app.CurrentPage);
            // The shipped glossary has twelve entries. The first row's three labels are the key,
            // the English text and the German text.
            Assert.Equal(12, page.Vm.GlossaryEntries.Count);
            var labels = app.OnMain(() => ((StackLayout)((ViewCell)page.FindByName<ListView>("GlossaryList").TemplatedItems[0]).View).Children.Cast<Label>().ToList());
            Assert.Equal(new[] { "Pulverbeschichtung", "Electrostatic application of powder paint that is then cured in an oven.",
                "Elektrostatisches Auftragen von Pulverlack, der anschließend im Ofen eingebrannt wird." }, labels.Select(x => x.Text));
            // Only the German text is grey; the English text has a different colour.
            Assert.Equal(Color.FromHex("#9B9B9B"), labels[2].TextColor);
            Assert.NotEqual(labels[2].TextColor, labels[1].TextColor);
        }

        [Fact]
        public void Glossary_without_entries_warns_and_goes_back()
        {
            using var env = new TestEnvironment();
            using var app = Start();
            app.OnMain(() =>
            {
                // The glossary service is swapped before the service page opens, so the glossary
                // page receives the empty one.
                SimpleIoc.Default.Unregister<IGlossaryService>();
                SimpleIoc.Default.Register<IGlossaryService>(() => new EmptyGlossary());
            });

            Choose(app, OpenService(app), "Glossary");

            app.WaitForOutput("[toast] Failed to load glossary");
            // After the toast the glossary page pops itself, which leaves the service page on top.
            app.WaitFor(() => app.CurrentPage is ServicePage && app.Output.Contains("[page] popped GlossaryPage"));
        }

        [Fact]
        public void Settings_open_with_the_defaults_cancel_restores_them_and_save_stores_what_cost_per_job_reads()
        {
            using var env = new TestEnvironment();
            using var app = Start();
            var settings = OpenSettings(app);
            // Defaults when no settings file exists: CHF, 10 per kg, kg, Nm³/h, and zero for each
            // of the four maintenance intervals.
            Assert.Equal(new[] { "CHF", "10", "kg", "Nm³/h", "0", "0", "0", "0" }, new[] { settings.Currency, settings.PowderPrice, settings.SelectedItemWeight,
                settings.SelectedItemAir, settings.InjectorInsertSleeve, settings.GunNozzle, settings.GunElectrodeHolder, settings.PowderHose });

            app.OnMain(() =>
            {
                settings.Currency = "USD";
                settings.PowderPrice = "99";
                settings.CancelCommand.Execute(null);
            });
            // Cancel discards the unsaved edits and keeps the settings page open.
            Assert.Equal(("CHF", "10"), (settings.Currency, settings.PowderPrice));
            Assert.IsType<SettingsPage>(app.OnMain(() => app.CurrentPage));

            app.OnMain(() =>
            {
                settings.Currency = "EUR";
                settings.PowderPrice = "20";
                settings.SelectedItemAir = "scfm";
                settings.GunNozzle = "500";
                settings.SaveCommand.Execute(null);
            });
            app.WaitForOutput("[toast] Settings were saved.");
            // Save writes the same Folder_Settings file that LineManagementJobTests writes
            // directly.
            Assert.True(File.Exists(Path.Combine(env.AppDataFolder, "Folder_Settings", "NorvedexSettingsFile")));

            // Opened again, the page shows what was stored.
            Back(app);
            settings = OpenSettings(app);
            Assert.Equal(new[] { "EUR", "20", "scfm", "500" }, new[] { settings.Currency, settings.PowderPrice, settings.SelectedItemAir, settings.GunNozzle });

            // Cost per job prices the units' 4398.4 kg of powder at 20 EUR per kg.
            Back(app);
            // Both units go into group B, so the list shows them as one group row.
            StorePairing(app, DeviceGroup.B);
            app.OnMain(() => App.Locator.Home.NavigateToLineManagementCommand.Execute(null));
            app.WaitFor(() => app.CurrentPage is LineManagementPage page && page.ViewModel.Items.OfType<DeviceListItemGroup>().Any(g => g.Count == 2));
            var list = app.OnMain(() => (LineManagementPage)app.CurrentPage);
            app.OnMain(() => list.ViewModel.ItemTapCommand.Execute(list.ViewModel.Items.OfType<DeviceListItemGroup>().Single()));
            app.WaitFor(() => app.CurrentPage is LineManagementMultiNavigationOverviewPage);
            var overview = ViewModel<LineManagementMultiNavigationOverviewViewModel>(app);
            // Index 1 of the group menu is the cost-per-job entry, and setting the selection
            // navigates to it.
            app.OnMain(() => overview.SelectedNavigationItem = overview.ListItems[1]);
            app.WaitFor(() => app.CurrentPage is LineManagementMultiPowdercostPerJobPage);
            var job = ViewModel<LineManagementMultiPowdercostPerJobViewModel>(app);
            app.WaitFor(() => !job.IsBusy && job.TotalCost != null);
            // 4398.4 kg × 20 = 87968.00, shown in the saved currency.
            Assert.Equal(("4398.40 kg", "87968.00 EUR"), (job.TotalPowder, job.TotalCost));
        }

        [Fact]
        public void Deleting_the_local_pairing_data_shows_the_units_unpaired_in_setup()
        {
            using var env = new TestEnvironment();
            using var app = Start();
            StorePairing(app, DeviceGroup.A);
            var settings = OpenSettings(app);

            app.OnMain(() => settings.DeletePairingDataCommand.Execute(null));

            app.WaitForOutput("[toast] Local pairing data was deleted.");
            // The toast confirms the deletion, and the folder of pairing records is left empty.
            Assert.Empty(Directory.GetFiles(Path.Combine(env.AppDataFolder, "Folder_PairedDevices")));
            Back(app);
            app.WaitFor(() => app.CurrentPage is HomePage);
            app.OnMain(() => App.Locator.Home.NavigateToSetupCommand.Execute(null));
            // Setup shows four units in total, and the wait ends only when all have been found;
            // the assertion then requires every one of them to be listed as unpaired.
            app.WaitFor(() => app.CurrentPage is SetupPage page && page.ViewModel.OptiStars.Sum(g => g.Count) == 4);
            var groups = app.OnMain(() => ((SetupPage)app.CurrentPage).ViewModel.OptiStars.Select(g => (g.GroupName, g.Count)).ToList());
            Assert.Equal(new[] { ("Unpaired", 4) }, groups);
        }

        [Fact]
        public void Side_menu_opens_the_shipped_legal_texts_and_shows_the_version()
        {
            using var env = new TestEnvironment();
            using var app = Start();
            var menu = Menu(app);
            Assert.Equal("version 1.0(1)", menu.AppVersion);

            foreach (var (command, title) in new[] { (menu.ImpressumCommand, "Legal Notice"), (menu.TermsOfUseCommand, "Terms of use") })
            {
                // The flyout is opened before each command, and each command must close it again.
                app.OnMain(() => ((FlyoutPage)app.Application.MainPage).IsPresented = true);
                app.OnMain(() => command.Execute(null));
                app.WaitFor(() => app.CurrentPage is WebviewPage page && page.Title == title);
                Assert.False(app.OnMain(() => ((FlyoutPage)app.Application.MainPage).IsPresented));
                var html = app.OnMain(() => ((HtmlWebViewSource)app.CurrentPage.FindByName<WebView>("ContentWebview").Source).Html);
                // The page shows HTML that ships with the app, headed by the page's title.
                Assert.Contains($"<h2>{title}</h2>", html);
                Back(app);
                app.WaitFor(() => app.CurrentPage is HomePage);
            }
        }

        [Fact]
        public void Side_menu_shows_the_saved_contact_mails_and_dials_it()
        {
            using var env = new TestEnvironment();
            var app = Start();
            var menu = Menu(app);
            // A fresh environment has no stored contact.
            Assert.False(menu.HasContactData);

            app.OnMain(() => menu.EditContactNorvedexCommand.Execute(null));
            app.WaitFor(() => app.CurrentPage is EditContactNorvedexPage);
            var contact = ViewModel<EditContactNorvedexViewModel>(app);
            app.OnMain(() =>
            {
                contact.ContactName = "Anna Muster";
                contact.ContactEmail = "anna@vendor.example";
                contact.ContactNumber = "+41 00 000 00 00";
                contact.SaveCommand.Execute(null);
            });
            app.WaitForOutput("[toast] Contact information was saved.");
            // Saving updates the side menu's view model, which the wait polls.
            app.WaitFor(() => menu.ContactName == "Anna Muster");
            Assert.Equal(("anna@vendor.example", "+41 00 000 00 00", true), (menu.ContactEmail, menu.ContactNumber, menu.HasContactData));

            // Started again, the menu shows the stored contact.
            app = Start();
            // The second app reads the contact that the first one saved, from the same
            // environment.
            using var _ = app;
            menu = Menu(app);
            app.WaitFor(() => menu.ContactName == "Anna Muster");
            // Mail and call both use the stored contact, and their effects appear as email and
            // dial lines in the host output.
            app.OnMain(() => menu.MailContactCommand.Execute(null));
            app.WaitForOutput("[email] to=anna@vendor.example");
            app.OnMain(() => menu.CallContactCommand.Execute(null));
            app.WaitForOutput("[dial] +41 00 000 00 00");
        }
    }
}
