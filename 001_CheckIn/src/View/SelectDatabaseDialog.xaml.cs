using System.Windows;

namespace CheckIn.View
{
  /// <summary>
  /// Asks for the database to work on, starting from the one in the settings. With SQLite standing in
  /// for the SQL server, the database is the database file.
  /// </summary>
  public partial class SelectDatabaseDialog : Window
  {
    public SelectDatabaseDialog()
    {
      Server = CheckInSettings.Default.SQLServer;
      SelectedDatabase = CheckInSettings.Default.DatabaseName;
      User = CheckInSettings.Default.DatabaseUser;
      Owner = MainWindow.Instance;
      InitializeComponent();
      PasswordBox.Password = CheckInSettings.Default.DatabasePassword;
      DataContext = this;
    }

    public string Server { get; set; }

    public string SelectedDatabase { get; set; }

    public string User { get; set; }

    public string Password { get; set; }

    private void Ok_OnClick(object sender, RoutedEventArgs e)
    {
      Password = PasswordBox.Password;
      DialogResult = true;
    }
  }
}
