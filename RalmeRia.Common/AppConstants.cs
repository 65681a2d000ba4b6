/*
 * Holds the app's fixed identifiers in one place: GUID-format strings grouped by service, page
 * keys used for navigation, storage folder and file names, display units and a few numeric
 * defaults. In the groups that start with 2f6e3968, each member id differs from its service id
 * only in the second block. The service id ends that block in 00 and the members count up from it.
 * The device-information group follows a different pattern.
 */
namespace RalmeRia.Common
{
    /// <summary>
    /// Every member is public and static. All but the last are const, and the class keeps no
    /// instance state.
    /// </summary>
    public class AppConstants
    {
        // declare AppName and all Guids for Norvedex.E-App
        public const string AppName = "Norvedex.E-App";
        /// <summary>
        /// Its format matches the service identifiers below, but no part of it is
        /// meant to be read.
        /// </summary>
        public const string OptistarId = "00000000-0000-0000-0000-000780b4d8f3";

        /// <summary>
        /// The service is 0100, and its two members are 0101 and 0102.
        /// </summary>
        public const string ActualValueServiceId = "2f6e3968-0100-4994-9098-6e9245699fb3";
        public const string ActualValueKvId = "2f6e3968-0101-4994-9098-6e9245699fb3";
        public const string ActualValueUaId = "2f6e3968-0102-4994-9098-6e9245699fb3";

        public const string CommandValueServiceId = "2f6e3968-0200-4994-9098-6e9245699fb3";
        public const string CommandValueKvId = "2f6e3968-0201-4994-9098-6e9245699fb3";
        public const string CommandValueUaId = "2f6e3968-0202-4994-9098-6e9245699fb3";
        public const string CommandValuePowderAmountId = "2f6e3968-0203-4994-9098-6e9245699fb3";
        public const string CommandValueTotalAirId = "2f6e3968-0204-4994-9098-6e9245699fb3";
        public const string CommandValueElectrodeRinsingId = "2f6e3968-0205-4994-9098-6e9245699fb3";
        public const string CommandValueFluidizingAirId = "2f6e3968-0206-4994-9098-6e9245699fb3";
        /// <summary>
        /// Unlike the run 0201 to 0206 above, this id ends its second block in ff, so it does not
        /// follow in sequence.
        /// </summary>
        public const string CommandValueProgramNumberId = "2f6e3968-02ff-4994-9098-6e9245699fb3";

        /// <summary>
        /// The members below are not declared in id order: lifetime is 0a05, annual 0a04, monthly
        /// 0a03, hourly 0a01 and daily 0a02.
        /// </summary>
        public const string ProductivityDataServiceId = "2f6e3968-0a00-4994-9098-6e9245699fb3";
        public const string ProductivityDataDeviceLifetime = "2f6e3968-0a05-4994-9098-6e9245699fb3";
        public const string ProductivityDataAnnual = "2f6e3968-0a04-4994-9098-6e9245699fb3";
        public const string ProductivityDataMonthly = "2f6e3968-0a03-4994-9098-6e9245699fb3";
        public const string ProductivityDataHourly = "2f6e3968-0a01-4994-9098-6e9245699fb3";
        public const string ProductivityDataDaily = "2f6e3968-0a02-4994-9098-6e9245699fb3";

        /// <summary>
        /// The service is 0600, with members 0601 and 0602.
        /// </summary>
        public const string AlarmReportingServiceId = "2f6e3968-0600-4994-9098-6e9245699fb3";
        public const string AlarmReportingPendingAlerts = "2f6e3968-0601-4994-9098-6e9245699fb3";
        public const string AlarmReportingPendingNextUnconfirmedAlarm = "2f6e3968-0602-4994-9098-6e9245699fb3";

        /// <summary>
        /// These ids share the tail 0000-1000-8000-00805f9b34fb and differ in the first block
        /// instead. They also mix letter case (0000180a vs 00002A25), while Guid.ToString() yields
        /// lowercase. Comparing them as strings therefore needs a case-insensitive match, or
        /// parsing both sides as Guid.
        /// </summary>
        public const string DeviceInformationServiceId = "0000180a-0000-1000-8000-00805f9b34fb";
        public const string DeviceInformationSerialNumber = "00002A25-0000-1000-8000-00805f9b34fb";
        public const string DeviceInformationHardwareRevision = "00002A27-0000-1000-8000-00805f9b34fb";
        public const string DeviceInformationSoftwareRevision = "00002A28-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// The service is f000, with the command at f001 and the data at f002.
        /// </summary>
        public const string FirmwareUpdateServiceId = "2f6e3968-f000-4994-9098-6e9245699fb3";
        public const string FirmwareUpdateCommand = "2f6e3968-f001-4994-9098-6e9245699fb3";
        public const string FirmwareUpdateData = "2f6e3968-f002-4994-9098-6e9245699fb3";

        /// <summary>
        /// Its single member jumps straight to 0706.
        /// </summary>
        public const string DiagnosticsDataServiceId = "2f6e3968-0700-4994-9098-6e9245699fb3";
        public const string WearPartMaintenanceCounters = "2f6e3968-0706-4994-9098-6e9245699fb3";
        
        public const string ConfigurationParameterServiceId = "2f6e3968-0400-4994-9098-6e9245699fb3";
        /// <summary>
        /// Each Cn has the id 0401 plus n in hex, so C0 is 0401 and C9 is 040a, which is why the
        /// last one ends in a letter.
        /// </summary>
        public const string ConfigurationParameterC0 = "2f6e3968-0401-4994-9098-6e9245699fb3";
        public const string ConfigurationParameterC1 = "2f6e3968-0402-4994-9098-6e9245699fb3";
        public const string ConfigurationParameterC2 = "2f6e3968-0403-4994-9098-6e9245699fb3";
        public const string ConfigurationParameterC3 = "2f6e3968-0404-4994-9098-6e9245699fb3";
        public const string ConfigurationParameterC4 = "2f6e3968-0405-4994-9098-6e9245699fb3";
        public const string ConfigurationParameterC5 = "2f6e3968-0406-4994-9098-6e9245699fb3";
        public const string ConfigurationParameterC6 = "2f6e3968-0407-4994-9098-6e9245699fb3";
        public const string ConfigurationParameterC7 = "2f6e3968-0408-4994-9098-6e9245699fb3";
        public const string ConfigurationParameterC8 = "2f6e3968-0409-4994-9098-6e9245699fb3";
        public const string ConfigurationParameterC9 = "2f6e3968-040a-4994-9098-6e9245699fb3";

        public const string SetupParameterServiceId = "2f6e3968-0300-4994-9098-6e9245699fb3";
        /// <summary>
        /// Each Pn likewise maps to 0301 plus n in hex. For example, P9 is 030a, P10 is 030b and
        /// P11 is 030c.
        /// </summary>
        public const string SetupParameterP0 = "2f6e3968-0301-4994-9098-6e9245699fb3";
        public const string SetupParameterP1 = "2f6e3968-0302-4994-9098-6e9245699fb3";
        public const string SetupParameterP2 = "2f6e3968-0303-4994-9098-6e9245699fb3";
        public const string SetupParameterP3 = "2f6e3968-0304-4994-9098-6e9245699fb3";
        public const string SetupParameterP4 = "2f6e3968-0305-4994-9098-6e9245699fb3";
        public const string SetupParameterP5 = "2f6e3968-0306-4994-9098-6e9245699fb3";
        public const string SetupParameterP6 = "2f6e3968-0307-4994-9098-6e9245699fb3";
        public const string SetupParameterP7 = "2f6e3968-0308-4994-9098-6e9245699fb3";
        public const string SetupParameterP8 = "2f6e3968-0309-4994-9098-6e9245699fb3";
        public const string SetupParameterP9 = "2f6e3968-030a-4994-9098-6e9245699fb3";
        public const string SetupParameterP10 = "2f6e3968-030b-4994-9098-6e9245699fb3";
        public const string SetupParameterP11 = "2f6e3968-030c-4994-9098-6e9245699fb3";

        // configuration for navigation
        public const string HomePage = nameof(HomePage);
        /// <summary>
        /// nameof makes each value equal to its own identifier; for example, ServicePage holds the
        /// string "ServicePage". Renaming one of these constants therefore also changes the key it
        /// carries.
        /// </summary>
        public const string ApplicationPage = nameof(ApplicationPage);
        public const string ApplicationDetailPage = nameof(ApplicationDetailPage);
        public const string ApplicationDetailMultiPage = nameof(ApplicationDetailMultiPage);
        public const string LineManagementPage = nameof(LineManagementPage);
        public const string LineManagementOptiStarOverviewPage = nameof(LineManagementOptiStarOverviewPage);
        public const string LineManagementMaintenanceCountersPage = nameof(LineManagementMaintenanceCountersPage);
        public const string LineManagementPowderChartPage = nameof(LineManagementPowderChartPage);
        public const string LineManagementProductivityChartPage = nameof(LineManagementProductivityChartPage);
        public const string LineManagementChartExportPage = nameof(LineManagementChartExportPage);
        public const string LineManagementPowdercostPerJobPage = nameof(LineManagementPowdercostPerJobPage);
        public const string LineManagementMultiNavigationOverviewPage = nameof(LineManagementMultiNavigationOverviewPage);
        public const string LineManagementMultiDataPage = nameof(LineManagementMultiDataPage);
        public const string LineManagementMultiProductivityPage = nameof(LineManagementMultiProductivityPage);
        public const string LineManagementMultiPowderPage = nameof(LineManagementMultiPowderPage);
        public const string LineManagementMultiPowdercostPerJobPage = nameof(LineManagementMultiPowdercostPerJobPage);
        public const string LineManagementMultiMaintenanceCountersPage = nameof(LineManagementMultiMaintenanceCountersPage);
        public const string LineManagementMultiExportPage = nameof(LineManagementMultiExportPage);
        public const string ServicePage = nameof(ServicePage);
        public const string GlossaryPage = nameof(GlossaryPage);
        public const string SetupPage = nameof(SetupPage);
        public const string SetupPairingPage = nameof(SetupPairingPage);
        public const string SetupOverviewPage = nameof(SetupOverviewPage);
        public const string SetupFirmwarePage = nameof(SetupFirmwarePage);
        public const string WebviewPage = nameof(WebviewPage);
        public const string SettingsPage = nameof(SettingsPage);
        public const string NorvedexContactPage = nameof(NorvedexContactPage);


        /// <summary>
        /// These are bare relative names with no path separators. The settings and contact file
        /// names carry no extension.
        /// </summary>
        public const string PairedDevicesFolder = @"Folder_PairedDevices";
        public const string SettingsFolder = @"Folder_Settings";
        public const string SettingsFilename = "NorvedexSettingsFile";
        public const string NorvedexContactFilename = "NorvedexContactFile";
        public const string FirmwareFolder = "Folder_Firmware";

        /// <summary>
        /// This is a three-letter currency code held as plain text.
        /// </summary>
        public const string Currency = "CHF";
        /// <summary>
        /// It contains the non-ASCII superscript ³, so the source file must stay in an encoding
        /// that preserves that character.
        /// </summary>
        public const string NmH = "Nm³/h";

        /// <summary>
        /// All four wear-part hour values are 0.
        /// </summary>
        public const int InjectorInsertSleeveInHours = 0;
        public const int GunElectrodeHolderInHours = 0;
        public const int GunNozzleInHours = 0;
        public const int PowderHoseInHours = 0;

        /// <summary>
        /// These are two separate constants with different values, 101 and 110.
        /// </summary>
        public const int PowerBoostKvHwValue = 101;
        public const int PowerBoostDisplayValue = 110;

        /// <summary>
        /// Unlike the const members, this is static readonly. Const values are copied into calling
        /// assemblies at compile time, while this one is read at runtime. Its decimal type keeps
        /// cost arithmetic free of binary floating-point rounding.
        /// </summary>
        public static readonly decimal PowdercostPerKilogram = 10;
    }
}
