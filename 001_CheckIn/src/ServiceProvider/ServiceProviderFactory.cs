using CheckIn;
using CheckIn.ServiceProvider;

namespace CheckIn.ServiceProvider
{
  /// <summary>
  /// Only the SQL Server provider is returned, whatever the settings hold.
  /// </summary>
  public static class ServiceProviderFactory
  {
    /// <summary>
    ///  evaluates the settings and creates the corresponding service provider
    /// </summary>
    public static IServiceProvider GetServiceProvider()
    {
      return new SQLServerServiceProvider(CheckInSettings.Default.SQLServer, CheckInSettings.Default.DatabaseName,
        CheckInSettings.Default.DatabaseUser, CheckInSettings.Default.DatabasePassword);
    }
  }
}
