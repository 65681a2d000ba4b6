/*
 * Backs the side menu. Each navigation command runs HideSideNavigationAction if one is set, then
 * asks the navigation service for the page by its key. The stored contact is loaded by
 * InitializeAsync and again whenever a NorvedexContactChangedMessage arrives; its fields feed the
 * bound labels and the mail and call commands. Legal pages are built from HTML read out of this
 * assembly's resources and passed to the web view page as a WebViewListItem.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using RalmeRia.Common;
using RalmeRia.Dtos;
using RalmeRia.Messages;
using RalmeRia.Services;
using RalmeRia.Services.Interfaces;
using Xamarin.Essentials;

namespace RalmeRia.ViewModels
{
    /// <summary>
    /// The side menu: settings, the legal texts shipped with the app, the stored contact and the
    /// app version. Each navigation closes the menu first.
    /// </summary>
    public class SideNavigationViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IStorageService _storageService;
        private readonly IVersionService _versionService;
        /// <summary>
        /// Never null: it starts empty and LoadContactAsync falls back to an empty instance, so the
        /// contact getters need no null check.
        /// </summary>
        private NorvedexContactInformation _contact = new NorvedexContactInformation();

        public SideNavigationViewModel(INavigationService navigationService, IStorageService storageService, IVersionService versionService)
        {
            _navigationService = navigationService;
            _storageService = storageService;
            _versionService = versionService;

            SettingsCommand = new RelayCommand(() => Navigate("SettingsPage"));
            // The HTML is read again from the resource each time the command runs.
            ImpressumCommand = new RelayCommand(() => Navigate("WebviewPage", StaticHtmlItem("Legal Notice", "LegalNotice.html")));
            TermsOfUseCommand = new RelayCommand(() => Navigate("WebviewPage", StaticHtmlItem("Terms of use", "TermsOfUse.html")));
            EditContactNorvedexCommand = new RelayCommand(() => Navigate("NorvedexContactPage"));
            // Opens the mail composer addressed only to the stored contact e-mail.
            MailContactCommand = new RelayCommand(async () =>
                await Email.ComposeAsync(new EmailMessage { To = new List<string> { ContactEmail } }));
            CallContactCommand = new RelayCommand(() => PhoneDialer.Open(ContactNumber));

            // The handler ignores the message content and reloads the contact from storage.
            Messenger.Default.Register<NorvedexContactChangedMessage>(this, async _ => await LoadContactAsync());
        }

        public Action HideSideNavigationAction { get; set; }

        public RelayCommand SettingsCommand { get; }
        public RelayCommand ImpressumCommand { get; }
        public RelayCommand TermsOfUseCommand { get; }
        public RelayCommand EditContactNorvedexCommand { get; }
        public RelayCommand MailContactCommand { get; }
        public RelayCommand CallContactCommand { get; }

        public string ContactName => _contact.Name;
        public string ContactEmail => _contact.Email;
        public string ContactNumber => _contact.Number;

        /// <summary>
        /// True when at least one of the three fields has text, so a contact with only a phone
        /// number counts.
        /// </summary>
        public bool HasContactData =>
            !string.IsNullOrEmpty(ContactName) || !string.IsNullOrEmpty(ContactEmail) || !string.IsNullOrEmpty(ContactNumber);

        public string AppVersion => _versionService.GetVersion();

        public Task InitializeAsync()
        {
            // AppVersion is computed on each read, and this notice makes bindings fetch it once
            // setup runs.
            RaisePropertyChanged(nameof(AppVersion));
            return LoadContactAsync();
        }

        private async Task LoadContactAsync()
        {
            // A null result from storage is replaced by an empty contact.
            _contact = await _storageService.ReadObjectFromFile<NorvedexContactInformation>(AppConstants.SettingsFolder, AppConstants.NorvedexContactFilename)
                       ?? new NorvedexContactInformation();
            RaisePropertyChanged(nameof(ContactName));
            RaisePropertyChanged(nameof(ContactEmail));
            RaisePropertyChanged(nameof(ContactNumber));
            // HasContactData derives from the three fields, so its change is raised with theirs.
            RaisePropertyChanged(nameof(HasContactData));
        }

        private void Navigate(string pageKey, object parameter = null)
        {
            // When no action is set, navigation still happens.
            HideSideNavigationAction?.Invoke();
            _navigationService.NavigateTo(pageKey, parameter);
        }

        /// <summary>
        /// The legal texts ship as embedded HTML resources of this assembly.
        /// </summary>
        private static WebViewListItem StaticHtmlItem(string name, string fileName)
        {
            var assembly = typeof(SideNavigationViewModel).GetTypeInfo().Assembly;
            // First throws when no resource name ends with a dot and the file name;
            // "TermsOfUse.html" matches whatever namespace prefix the resource has.
            var resourceName = assembly.GetManifestResourceNames().First(n => n.EndsWith("." + fileName));
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(resourceName)))
            {
                return new WebViewListItem(name, reader.ReadToEnd(), true);
            }
        }
    }
}
