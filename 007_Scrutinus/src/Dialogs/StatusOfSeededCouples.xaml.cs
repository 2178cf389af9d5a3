/*
 * Loads a competition's seeded couples (Star above zero), highest star first and then by start
 * number. Each is paired with whether it has a qualification entry for the given round, for a list
 * the Close button dismisses.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataModel.Models;

namespace Scrutinus.Dialogs
{
    /// <summary>
    /// The seeded couples (with stars) of a competition: their state and whether they are in the
    /// given round.
    /// </summary>
    public partial class StatusOfSeededCouples : Page
    {
        public StatusOfSeededCouples(int competitionId, int roundId)
        {
            using (var context = new ScrutinusContext())
            {
                // The first ToList runs the query. The Qualifieds check then runs in memory,
                // inside the using block, so it reads Qualifieds while the context is still open.
                SeededCouples = context.Participants
                    .Where(p => p.Competition.Id == competitionId && p.Star > 0)
                    .OrderByDescending(p => p.Star).ThenBy(p => p.Number)
                    .Include(p => p.Couple)
                    .ToList()
                    .Select(p => Tuple.Create(p, p.Qualifieds.Any(q => q.Round.Id == roundId)))
                    .ToList();
            }

            InitializeComponent();
            DataContext = this;
        }

        public List<Tuple<Participant, bool>> SeededCouples { get; }

        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}
