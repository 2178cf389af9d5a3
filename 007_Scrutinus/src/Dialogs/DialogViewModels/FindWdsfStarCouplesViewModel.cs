/*
 * Marks the participants of a competition as star couples by matching them against the current
 * WDSF world ranking. The check command builds an API client from the saved credentials and maps
 * the competition's section and age group onto ranking names. It then fetches the top 50 and walks
 * them in rank order. Every participant whose man and woman MINs both match gets Star set and
 * takes the rank as its placing. The dialog closes and reports the count once NumberOfStars is
 * reached or the ranking runs out.
 */
using System;
using System.Linq;
using System.Windows.Input;
using DataModel.Models;
using GalaSoft.MvvmLight.Command;
using Scrutinus.ViewModels;
using Wdsf.Api.Client;
using Scrutinus.Properties;

namespace Scrutinus.Dialogs.DialogViewModels
{
    public class FindWdsfStarCouplesViewModel : BaseViewModel
    {
        public ICommand CheckCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        public Competition Competition { get; set; }

        /// <summary>
        /// Stop count for the search; a value of 0 or below is never reached, so in that case every
        /// matching ranked couple is marked.
        /// </summary>
        public int NumberOfStars { get; set; }

        public FindWdsfStarCouplesViewModel()
        {
            CheckCommand = new RelayCommand(CheckWdsfApi);
            CancelCommand = new RelayCommand(Cancel);
        }

        public override bool Validate()
        {
            return true;
        }

        private void CheckWdsfApi()
        {
            Client client = new Client(Settings.Default.WDSFApiUser, Settings.Default.WDSFApiPassword , WdsfEndpoint.Production);

            // Any section id other than 1 is queried as Latin.
            String section = this.Competition.Section.Id == 1 ? "Standard" : "Latin";
            String agegroup = "Adult";
            String category = "General";

            // Age group ids not listed here keep the default Adult.
            switch (this.Competition.AgeGroup.Id)
            {
                case 6: agegroup = "Youth"; break;
                case 7: agegroup = "Adult"; break;
                case 10: agegroup = "Senior I"; break;
                case 11: agegroup = "Senior II"; break;
                case 12: agegroup = "Senior III"; break;
            }

            // The ranking is requested as of the first day of the current month, so a call made
            // mid-month still asks for the list dated the 1st.
            DateTime rankingDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

            // Only ranks 1 to 50 are kept, sorted so the best-ranked couples are starred first;
            // with NumberOfStars 3 and matches at ranks 4, 9, 12 and 30, only ranks 4, 9 and 12
            // are marked.
            var rankings = client.GetWorldRanking(section, agegroup, category, rankingDate).Where(r => r.Rank < 51).OrderBy(r => r.Rank);

            int starCount = 0;

            foreach (var r in rankings)
            {
                var participant = this.Competition.Participants.FirstOrDefault(pt => pt.Couple.MINMan == r.ManMin  && pt.Couple.MINWoman == r.WomanMin);

                if(participant != null)
                {
                    participant.Star = 1;
                    participant.OriginalPlacings = r.Rank;
                    starCount++;

                    if (starCount == this.NumberOfStars)
                    {
                        MainWindow.MainWindowHandle.CloseDialog();
                        MainWindow.MainWindowHandle.ShowMessage(String.Format("Found {0} Star-Couples", starCount));
                        return;
                    }
                }
            }

            MainWindow.MainWindowHandle.CloseDialog();
            MainWindow.MainWindowHandle.ShowMessage(String.Format("Found {0} Star-Couples", starCount));
        }

        private void Cancel()
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}
