using CheckIn;
using CheckIn.ServiceProvider;

namespace CheckIn.ServiceProvider
{
  /// <summary>
  /// With an API URL in the settings the check-in works through the web server's API, otherwise on
  /// the database directly.
  /// </summary>
  public static class ServiceProviderFactory
  {
    /// <summary>
    ///  evaluates the settings and creates the corresponding service provider
    /// </summary>
    public static IServiceProvider GetServiceProvider()
    {
      if (!string.IsNullOrEmpty(CheckInSettings.Default.ApiUrl))
      {
        return new HttpApiServiceProvider();
      }
      return new SQLServerServiceProvider(CheckInSettings.Default.SQLServer, CheckInSettings.Default.DatabaseName,
        CheckInSettings.Default.DatabaseUser, CheckInSettings.Default.DatabasePassword);
    }
  }
}
