using System.Data.SQLite;
using System.Windows;
using DataModel.Models;

namespace CheckIn
{
  /// <summary>
  /// Starts the check-in with its main window, whose view model opens the database or the API named in
  /// the settings; without a database there it is the desktop program's default one.
  /// </summary>
  public partial class App : Application
  {
    protected override void OnStartup(StartupEventArgs e)
    {
      if (string.IsNullOrEmpty(CheckInSettings.Default.DatabaseName))
      {
        CheckInSettings.Default.DatabaseName = new SQLiteConnectionStringBuilder(ScrutinusContext.CurrentDataSource).DataSource;
      }

      base.OnStartup(e);
    }
  }
}
