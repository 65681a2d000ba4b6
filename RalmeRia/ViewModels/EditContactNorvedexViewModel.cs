/*
 * Edits a contact's name, email and number, stored as one object in a file in the settings folder.
 * InitializeAsync loads the stored object, or a blank one, and copies its fields into the bindable
 * properties. Each property setter also writes through to that object, so SaveCommand writes
 * whatever was last set. Saving reports success or failure through the default messenger and
 * announces a contact change only on success. The class derives from ViewModelBase directly, so
 * InitializeAsync is its own method rather than an override.
 */
using System;
using System.Threading.Tasks;
using RalmeRia.Common;
using RalmeRia.Common.Messages;
using RalmeRia.Messages;
using RalmeRia.Services.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace RalmeRia.ViewModels
{
    public class EditContactNorvedexViewModel : ViewModelBase
    {
        private readonly IStorageService _storageService;

        private string _contactName;
        private string _contactEmail;
        private string _contactNumber;

        /// <summary>
        /// Backing object kept in step with the three properties. InitializeAsync replaces it with
        /// the loaded copy.
        /// </summary>
        private NorvedexContactInformation _norvedexContactInformation;

        public EditContactNorvedexViewModel(IStorageService storageService)
        {
            _storageService = storageService;

            SaveCommand = new RelayCommand(OnSaveCommand);

            // Created here so setters used before InitializeAsync have an object to write to.
            _norvedexContactInformation = new NorvedexContactInformation();

        }

        public RelayCommand SaveCommand { get; set;  }

        public async Task InitializeAsync()
        {
            var norvedexContactInformation =
                await _storageService.ReadObjectFromFile<NorvedexContactInformation>(AppConstants.SettingsFolder, AppConstants.NorvedexContactFilename);

            // A null read falls back to empty contact information.
            _norvedexContactInformation = norvedexContactInformation ?? new NorvedexContactInformation();
            ContactName = _norvedexContactInformation.Name;
            ContactEmail = _norvedexContactInformation.Email;
            ContactNumber = _norvedexContactInformation.Number;
        }

        /// <summary>
        /// Because this is async void, nothing outside can observe its exceptions, so failures are
        /// caught and turned into a user message here.
        /// </summary>
        private async void OnSaveCommand()
        {
            try
            {
                await _storageService.WriteObjectToFile<NorvedexContactInformation>(_norvedexContactInformation, AppConstants.SettingsFolder, AppConstants.NorvedexContactFilename);
                Messenger.Default.Send(new UserNotifyMessage("Info", "Contact information was saved.", true));
                // Sent only after the write succeeds, following the success notification.
                Messenger.Default.Send(new NorvedexContactChangedMessage());
            }
            catch (Exception)
            {
                // Any exception from the write ends here, and no change message is sent.
                Messenger.Default.Send(new UserNotifyMessage("Warning", "Failed to save contact information.", true));
            }
        }

        public string ContactName
        {
            get => _contactName;
            set
            {
                Set(ref _contactName, value);
                // Copied even when Set finds the value unchanged.
                _norvedexContactInformation.Name = value;
            }
        }

        public string ContactEmail
        {
            get => _contactEmail;
            set
            {
                Set(ref _contactEmail, value);
                _norvedexContactInformation.Email = value;
            }
        }

        public string ContactNumber
        {
            get => _contactNumber;
            set
            {
                Set(ref _contactNumber, value);
                _norvedexContactInformation.Number = value;
            }
        }
    }

    /// <summary>
    /// Plain data object written to and read from the contact file.
    /// </summary>
    public class NorvedexContactInformation
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Number { get; set; }
        public NorvedexContactInformation()
        {
            
        }
        public NorvedexContactInformation(string name, string email, string number)
        {
            Name = name;
            Email = email;
            Number = number;
        }
    }
}
