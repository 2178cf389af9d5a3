// The check-in program's user settings (the designer class Visual Studio keeps beside Settings.settings), with their defaults.
using System.Configuration;

namespace CheckIn
{
  public sealed class CheckInSettings : ApplicationSettingsBase
  {
    private static readonly CheckInSettings defaultInstance = (CheckInSettings)Synchronized(new CheckInSettings());

    public static CheckInSettings Default
    {
      get { return defaultInstance; }
    }

    /// <summary>
    /// The web server's API (e.g. http://127.0.0.1:8080/api); when set, the check-in works through it
    /// instead of the database.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string ApiUrl
    {
      get { return (string)this["ApiUrl"]; }
      set { this["ApiUrl"] = value; }
    }

    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string SQLServer
    {
      get { return (string)this["SQLServer"]; }
      set { this["SQLServer"] = value; }
    }

    /// <summary>
    /// With SQLite standing in for the SQL server, the database file.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string DatabaseName
    {
      get { return (string)this["DatabaseName"]; }
      set { this["DatabaseName"] = value; }
    }

    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string DatabaseUser
    {
      get { return (string)this["DatabaseUser"]; }
      set { this["DatabaseUser"] = value; }
    }

    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string DatabasePassword
    {
      get { return (string)this["DatabasePassword"]; }
      set { this["DatabasePassword"] = value; }
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool PrintNumbers
    {
      get { return (bool)this["PrintNumbers"]; }
      set { this["PrintNumbers"] = value; }
    }
  }
}
