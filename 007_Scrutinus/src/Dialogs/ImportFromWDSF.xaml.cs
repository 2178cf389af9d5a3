/*
 * Fetches the WDSF registrations of the competition and adds each couple not yet entered as a
 * dancing participant, with its WDSF start number. A couple is found by WdsfCoupleId; if none is
 * found, it is built from the WDSF couple and person records. All new entries are saved in one
 * SaveChanges after the loop. Imported collects their display names for the page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataModel;
using DataModel.Models;
using Scrutinus.Properties;
using Wdsf.Api.Client;
using Wdsf.Api.Client.Exceptions;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// Brings the couples registered at WDSF for the competition (its ExternalId is the WDSF competition id)
    /// onto its start list with their WDSF start numbers; couples not known yet are created from WDSF's
    /// couple and person data.
    /// </summary>
    public partial class ImportFromWDSF : Page
    {
        private readonly ScrutinusContext context;

        public ImportFromWDSF(ScrutinusContext context, Competition competition)
        {
            this.context = context;
            Competition = competition;
            Imported = new ObservableCollection<string>();
            InitializeComponent();
            DataContext = this;
        }

        public Competition Competition { get; }

        public ObservableCollection<string> Imported { get; }

        private void Import_OnClick(object sender, RoutedEventArgs e)
        {
            int wdsfCompetitionId;
            // An empty or non-numeric ExternalId ends the import without any message.
            if (!int.TryParse(Competition.ExternalId, out wdsfCompetitionId))
            {
                return;
            }

            // The client uses the live WDSF endpoint with the credentials from the settings.
            var client = new Client(Settings.Default.WDSFApiUser, Settings.Default.WDSFApiPassword, WdsfEndpoint.Live);
            try
            {
                // The list gives registrations only. Each one is fetched again to get its couple
                // id and start number, so there is one extra call per registration.
                foreach (var registration in client.GetCoupleParticipants(wdsfCompetitionId))
                {
                    var detail = client.GetCoupleParticipant(registration.Id);
                    var couple = context.Couples.FirstOrDefault(c => c.WdsfCoupleId == detail.CoupleId) ?? CreateCouple(client, detail.CoupleId);
                    // A couple already on the start list is skipped. A couple created in this run
                    // still has Id 0 and never matches, so it always gets an entry.
                    if (Competition.Participants.Any(p => p.Couple.Id == couple.Id && couple.Id != 0))
                    {
                        continue;
                    }

                    var participant = new Participant
                    {
                        Couple = couple,
                        Competition = Competition,
                        Number = detail.StartNumber,
                        State = CoupleState.Dancing,
                        WdsfId = registration.Id.ToString(),
                        Class = Competition.Class,
                        AgeGroup = Competition.AgeGroup
                    };
                    context.Participants.Add(participant);
                    Imported.Add(participant.NiceNameWithNumber);
                }

                // Saving happens once, after all registrations. An ApiException in the middle of
                // the loop skips it, so nothing from that run is saved.
                context.SaveChanges();
            }
            catch (ApiException exception)
            {
                // Only ApiException is caught and shown; any other exception propagates to the
                // caller.
                MainWindow.MainWindowHandle.ShowMessage(exception.Message);
            }
        }

        private Couple CreateCouple(Client client, string wdsfCoupleId)
        {
            // Each new couple needs three calls: the couple, then the man and the woman by their
            // MIN.
            var detail = client.GetCouple(wdsfCoupleId);
            var man = client.GetPerson(detail.ManMin);
            var woman = client.GetPerson(detail.WomanMin);
            var couple = new Couple
            {
                FirstMan = man.Name,
                LastMan = man.Surname,
                FirstWoman = woman.Name,
                LastWoman = woman.Surname,
                MINMan = detail.ManMin.ToString(),
                MINWoman = detail.WomanMin.ToString(),
                Country = detail.Country,
                WdsfCoupleId = detail.Id
            };
            // The new couple gets its database Id only at SaveChanges; until then the Id is 0.
            return context.Couples.Add(couple);
        }

        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}
