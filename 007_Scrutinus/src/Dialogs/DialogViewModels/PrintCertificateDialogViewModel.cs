/*
 * Holds the couples, the certificate layout, the printer name, round and copy count for the
 * certificate dialog. The layouts are loaded once and the first is preselected. OK can run only
 * while a layout is selected, so a caller that reads Result as OK always finds SelectedDefinition
 * set.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using DataModel.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Scrutinus.Helper;

namespace Scrutinus.Dialogs.DialogViewModels
{
    /// <summary>
    /// Backs the certificate dialog: the couples to print, the certificate layout and the number
    /// of copies. OK and Cancel set Result and close the dialog; the closing handler prints.
    /// </summary>
    public class PrintCertificateDialogViewModel : ViewModelBase
    {
        private WinnerCertificateDefinition selectedDefinition;

        public PrintCertificateDialogViewModel()
        {
            Participants = new ObservableCollection<Participant>();
            Definitions = WinnerCertificateHelper.GetWinnerCertificates().ToList();
            // With no layouts this is null and OK stays disabled.
            selectedDefinition = Definitions.FirstOrDefault();
            Copies = 1;
            // Result starts as Cancel, so closing the dialog any way other than OK reads as a
            // cancel.
            Result = DialogResult.Cancel;

            OkCommand = new RelayCommand(() => Close(DialogResult.OK), () => SelectedDefinition != null);
            CancelCommand = new RelayCommand(() => Close(DialogResult.Cancel));
        }

        public ObservableCollection<Participant> Participants { get; }

        public List<WinnerCertificateDefinition> Definitions { get; }

        public WinnerCertificateDefinition SelectedDefinition
        {
            get { return selectedDefinition; }
            // The setter writes the field and raises CanExecuteChanged, so the OK button enables
            // or disables as soon as the selection changes.
            set
            {
                selectedDefinition = value;
                RaisePropertyChanged(() => SelectedDefinition);
                ((RelayCommand)OkCommand).RaiseCanExecuteChanged();
            }
        }

        public string Printer { get; set; }

        public Round Round { get; set; }

        /// <summary>
        /// Copies defaults to 1.
        /// </summary>
        public int Copies { get; set; }

        public DialogResult Result { get; private set; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        private void Close(DialogResult result)
        {
            Result = result;
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}
