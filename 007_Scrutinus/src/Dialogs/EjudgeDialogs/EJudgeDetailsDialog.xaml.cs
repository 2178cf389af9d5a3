using System.Windows;
using DataModel.Models;
using MahApps.Metro.SimpleChildWindow;

namespace Scrutinus.Dialogs.EjudgeDialogs
{
    /// <summary>
    /// Shows a judge's eJudge data: PIN and device id can be edited; the caller's close command saves them.
    /// </summary>
    public partial class EJudgeDetailsDialog : ChildWindow
    {
        public EJudgeDetailsDialog(ScrutinusContext context, EjudgeData data)
        {
            Data = data;
            InitializeComponent();
        }

        public EjudgeData Data { get; }

        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            CloseButtonCommand?.Execute(CloseButtonCommandParameter);
            Close();
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Ok_OnClick(sender, e);
        }
    }
}
