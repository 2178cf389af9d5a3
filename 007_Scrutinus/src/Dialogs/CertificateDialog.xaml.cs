/*
 * Fills the certificate print view model from the page's markup with the given participants, then
 * the printer and round.
 */
using System.Collections.Generic;
using Scrutinus.Dialogs.DialogViewModels;
using DataModel.Models;

namespace Scrutinus.Dialogs
{
    public partial class CertificateDialog 
    {
        public CertificateDialog(IEnumerable<Participant> participants, Round round, string printer)
        {
            InitializeComponent();

            // The view model comes from the markup, so it can only be read after
            // InitializeComponent.
            var model = DataContext as PrintCertificateDialogViewModel;

            foreach (var participant in participants)
            {
                model.Participants.Add(participant);
            }

            model.Printer = printer;
            model.Round = round;
        }
    }
}
