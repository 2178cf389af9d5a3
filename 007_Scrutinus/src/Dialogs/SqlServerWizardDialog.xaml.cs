/*
 * Sets the typed connection string as the current data source before opening a test connection
 * with a new context. Only a successful open stores it in the settings and closes the dialog; a
 * failure restores the previous source and shows the error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DataModel.Models;
using Scrutinus.Properties;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Points the program at the database the workstations share: the connection string is tried, then
    /// kept in the settings and used by every new context.
    /// </summary>
    public partial class SqlServerWizardDialog : Page
    {
        public SqlServerWizardDialog()
        {
            InitializeComponent();
            DataSourceBox.Text = Settings.Default.DataSource;
        }

        private void Save_OnClick(object sender, RoutedEventArgs e)
        {
            // CurrentDataSource is static, so the old value is kept here. Without restoring it, a
            // failed test would leave every later context on the rejected string.
            var previous = ScrutinusContext.CurrentDataSource;
            ScrutinusContext.CurrentDataSource = DataSourceBox.Text;
            try
            {
                using (var context = new ScrutinusContext())
                {
                    context.Database.Connection.Open();
                }
            }
            catch (Exception exception)
            {
                ScrutinusContext.CurrentDataSource = previous;
                MainWindow.MainWindowHandle.ShowMessage(exception.Message);
                return;
            }

            Settings.Default.DataSource = DataSourceBox.Text;
            Settings.Default.Save();
            MainWindow.MainWindowHandle.CloseDialog();
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}
