// The program's user settings (the designer class Visual Studio keeps beside Settings.settings), with their defaults.
namespace Scrutinus.Properties
{
    using System.Configuration;

    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AutoStartNancy
        {
            get { return (bool)this["AutoStartNancy"]; }
            set { this["AutoStartNancy"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool MyHeatsUploadAutomatically
        {
            get { return (bool)this["MyHeatsUploadAutomatically"]; }
            set { this["MyHeatsUploadAutomatically"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool MyHeatsUploadPlaces
        {
            get { return (bool)this["MyHeatsUploadPlaces"]; }
            set { this["MyHeatsUploadPlaces"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool PrintJudgingSheetsOnSinglePage
        {
            get { return (bool)this["PrintJudgingSheetsOnSinglePage"]; }
            set { this["PrintJudgingSheetsOnSinglePage"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ShowCarouselDroppedOut
        {
            get { return (bool)this["ShowCarouselDroppedOut"]; }
            set { this["ShowCarouselDroppedOut"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseInternalMobileControl
        {
            get { return (bool)this["UseInternalMobileControl"]; }
            set { this["UseInternalMobileControl"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool eJudgeHelpmarks1
        {
            get { return (bool)this["eJudgeHelpmarks1"]; }
            set { this["eJudgeHelpmarks1"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool eJudgeHelpmarks2
        {
            get { return (bool)this["eJudgeHelpmarks2"]; }
            set { this["eJudgeHelpmarks2"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool eJudgetshowHelpmarkOverview
        {
            get { return (bool)this["eJudgetshowHelpmarkOverview"]; }
            set { this["eJudgetshowHelpmarkOverview"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool eJudgeallowMultiLastPlaces
        {
            get { return (bool)this["eJudgeallowMultiLastPlaces"]; }
            set { this["eJudgeallowMultiLastPlaces"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool eJudgeshowFinalResults
        {
            get { return (bool)this["eJudgeshowFinalResults"]; }
            set { this["eJudgeshowFinalResults"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool eJudgeshowLift
        {
            get { return (bool)this["eJudgeshowLift"]; }
            set { this["eJudgeshowLift"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool eJudgeshowLanguageSelection
        {
            get { return (bool)this["eJudgeshowLanguageSelection"]; }
            set { this["eJudgeshowLanguageSelection"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool eJudgeshowLastPlaceButtons
        {
            get { return (bool)this["eJudgeshowLastPlaceButtons"]; }
            set { this["eJudgeshowLastPlaceButtons"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("12")]
        public int CarouselMaxCouples
        {
            get { return (int)this["CarouselMaxCouples"]; }
            set { this["CarouselMaxCouples"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("12")]
        public int DefaultCouplesPerHeat
        {
            get { return (int)this["DefaultCouplesPerHeat"]; }
            set { this["DefaultCouplesPerHeat"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("8080")]
        public int NancyServerPort
        {
            get { return (int)this["NancyServerPort"]; }
            set { this["NancyServerPort"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ChairmanPassword
        {
            get { return (string)this["ChairmanPassword"]; }
            set { this["ChairmanPassword"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string CollectedReportDefinition
        {
            get { return (string)this["CollectedReportDefinition"]; }
            set { this["CollectedReportDefinition"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:8099")]
        public string CyrofenApiUrl
        {
            get { return (string)this["CyrofenApiUrl"]; }
            set { this["CyrofenApiUrl"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DataSource
        {
            get { return (string)this["DataSource"]; }
            set { this["DataSource"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string EJudgeLogPath
        {
            get { return (string)this["EJudgeLogPath"]; }
            set { this["EJudgeLogPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("en")]
        public string LanguageLocale
        {
            get { return (string)this["LanguageLocale"]; }
            set { this["LanguageLocale"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MobileControlExchange
        {
            get { return (string)this["MobileControlExchange"]; }
            set { this["MobileControlExchange"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:8092")]
        public string MyHeatsBaseUrl
        {
            get { return (string)this["MyHeatsBaseUrl"]; }
            set { this["MyHeatsBaseUrl"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("127.0.0.1")]
        public string NancyHostNames
        {
            get { return (string)this["NancyHostNames"]; }
            set { this["NancyHostNames"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string NewJudgingSystemInputFolder
        {
            get { return (string)this["NewJudgingSystemInputFolder"]; }
            set { this["NewJudgingSystemInputFolder"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string WDSFApiPassword
        {
            get { return (string)this["WDSFApiPassword"]; }
            set { this["WDSFApiPassword"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string WDSFApiUser
        {
            get { return (string)this["WDSFApiUser"]; }
            set { this["WDSFApiUser"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string WDSGExportFolder
        {
            get { return (string)this["WDSGExportFolder"]; }
            set { this["WDSGExportFolder"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string WinnerCertificateDefinitions
        {
            get { return (string)this["WinnerCertificateDefinitions"]; }
            set { this["WinnerCertificateDefinitions"] = value; }
        }
    }
}
