/*
 * Splits one competition into several new ones, each taking a block of places from the current
 * round's results. The user builds a list of place ranges with the add and delete commands. Each
 * add commits the pending range and prepares a new one directly after it. The split command checks
 * that the sorted ranges leave no gap or overlap. It then creates one child competition per range,
 * copying the parent's settings, dances and officials, and copies in the couples qualified within
 * that range. Everything is saved in one call, after which the parent's couples are marked moved,
 * the parent is finished, and SplitPerformed tells the caller the split happened.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Windows.Input;
using DataModel;
using DataModel.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NLog;
using Scrutinus.Localization;

namespace Scrutinus.Dialogs.DialogViewModels
{
    public class SplitCompetitionDialogViewModel : ViewModelBase
    {
        public SplitCompetitionDialogViewModel()
        {

        }
        public SplitCompetitionDialogViewModel(ScrutinusContext context, Competition competition)
        {
            Competition = competition;
            DatabaseContext = context;

            SplittedCompetitions = new ObservableCollection<SplittedCompetition>();
            // The first pending range defaults to places 1 to 6 and is not in SplittedCompetitions
            // until the add command commits it.
            NewSplittedtCompetition = new SplittedCompetition
            {
                CompetitionTitle = Competition.Title + " - A Finale",
                FromPlace = 1,
                ToPlace = 6
            };

            AddSplittedtCompetitionCommand = new RelayCommand(AddSplittedCompetition);
            SplitCompetitionCommand = new RelayCommand(ExecuteSplit);
            DeleteSelectedSplitCommand = new RelayCommand(DeleteSplit);
            CloseDialogCommand = new RelayCommand(CloseDialog);
        }

        public ObservableCollection<SplittedCompetition> SplittedCompetitions { get; set; }
        public SplittedCompetition SelectedSplit { get; set; }
        /// <summary>
        /// Backing field for NewSplittedtCompetition; writes go through the property so the change
        /// notification reaches bound inputs.
        /// </summary>
        private SplittedCompetition splittedtCompetition;
        public ICommand AddSplittedtCompetitionCommand { get; set; }
        public ICommand SplitCompetitionCommand { get; set; }
        public ICommand CloseDialogCommand { get; set; }
        public ICommand DeleteSelectedSplitCommand { get; set; }
        public ScrutinusContext DatabaseContext { get; set; }
        public Competition Competition { get; set; }
        /// <summary>
        /// Set to true only after a successful save in ExecuteSplit, and to false by CloseDialog.
        /// </summary>
        public bool SplitPerformed { get; set; }

        public SplittedCompetition NewSplittedtCompetition
        {
            get { return splittedtCompetition; }
            set
            {
                splittedtCompetition = value;
                RaisePropertyChanged(() => NewSplittedtCompetition);
            }
        }

        /// <summary>
        /// The next pending range starts right after the committed one and spans seven places. For
        /// example, committing 1-6 titled "X - A Finale" leaves 7-13 titled "X - A Finale New"
        /// pending, and committing that leaves 14-20.
        /// </summary>
        private void AddSplittedCompetition()
        {
            var nextSplittedCompetition = new SplittedCompetition
            {
                CompetitionTitle = NewSplittedtCompetition.CompetitionTitle + " New",
                FromPlace = NewSplittedtCompetition.ToPlace + 1,
                ToPlace = NewSplittedtCompetition.ToPlace + 7
            };
            // The pending instance itself goes into the list, so edits to that object are edits to
            // the committed range. The pending slot is then given a fresh object rather than
            // reused.
            SplittedCompetitions.Add(NewSplittedtCompetition);
            NewSplittedtCompetition = nextSplittedCompetition;
        }
        /// <summary>
        /// Only committed ranges are split; a pending range that was never added is ignored.
        /// </summary>
        private void ExecuteSplit()
        {
            if (!ValidateData())
                return;
            foreach (SplittedCompetition splittedCompetitionData in SplittedCompetitions)
            {
                // PlaceOffset is FromPlace minus one, for example 6 for a range 7-13.
                // ParentCompetition links each child back to the competition being split.
                var newCompetition = new Competition
                {
                    Event = Competition.Event,
                    Title = splittedCompetitionData.CompetitionTitle,
                    AgeGroup = Competition.AgeGroup,
                    Section = Competition.Section,
                    Class = Competition.Class,
                    CompetitionType = Competition.CompetitionType,
                    ParentCompetition = Competition,
                    PlaceOffset = splittedCompetitionData.FromPlace - 1,
                    StartTime = Competition.StartTime,
                    DefaultCouplesPerHeat = Properties.Settings.Default.DefaultCouplesPerHeat,
                };

                // New link rows are created that point at the same Dance and Official entities.
                // Each child gets its own assignments without duplicating the dances or officials
                // themselves.
                foreach (var dancesInCompetition in Competition.Dances)
                {
                    var newDanceInCompetition = new DancesInCompetition
                    {
                        Competition = newCompetition,
                        Dance = dancesInCompetition.Dance,
                        DanceOrder = dancesInCompetition.DanceOrder
                    };
                    DatabaseContext.DancesCompetition.Add(newDanceInCompetition);

                }
                foreach (var officialsInCompetition in Competition.Officials)
                {
                    var newOfficialInCompetition = new OfficialInCompetition
                    {
                        Competition = newCompetition,
                        Official = officialsInCompetition.Official,
                        Role = officialsInCompetition.Role,
                    };
                    DatabaseContext.OfficialCompetition.Add(newOfficialInCompetition);
                }
                DatabaseContext.Competitions.Add(newCompetition);
                AddParticipantsToCompetition(newCompetition, splittedCompetitionData.FromPlace, splittedCompetitionData.ToPlace);
                MainWindow.MainWindowHandle.AddCompetitionToNavigationList(newCompetition);
            }

            // This runs after every child is built, so every parent participant is marked moved,
            // including any that fell into no range. The new entities and these state changes are
            // written in a single SaveChanges call.
            foreach (var participant in Competition.Participants)
                participant.State = CoupleState.Moved;
            Competition.State = CompetitionState.Finished;
            DatabaseContext.SaveChanges();
            SplitPerformed = true;
            MainWindow.MainWindowHandle.CloseDialog();
            MainWindow.MainWindowHandle.ShowMessage("This competition has been splitted in new compeitions and this competition will now be finished. Please continue with the newly created competitions", "Competition splitted");
        }


        private bool ValidateData()
        {
            // Without a range nothing would be split, yet the competition would be finished.
            if (!SplittedCompetitions.Any())
            {
                MainWindow.MainWindowHandle.ShowMessage("Please add the new competitions to the list before splitting.", "Split competition");
                return false;
            }
            // Ranges are sorted by FromPlace, so the order they were entered in does not matter;
            // with one range the loop does not run and validation passes.
            List<SplittedCompetition> splittedCompetitions = SplittedCompetitions.OrderBy(s => s.FromPlace).ToList();
            // Each range is compared with the one after it. With ranges 1-6 and 6-12, 6+1=7 is
            // greater than 6, so an overlap is reported. With 1-6 and 8-13, 7 is not greater than
            // 8 but differs from it, so a gap is reported.
            for(int i=0; i< splittedCompetitions.Count -1;i++)
            {
                // The overlap test must come first, since any overlap would also fail the equality
                // test below; the order decides which message is shown.
                if (splittedCompetitions[i].ToPlace + 1 > splittedCompetitions[i + 1].FromPlace)
                {
                    MainWindow.MainWindowHandle.ShowMessage(String.Format(LocalizationService.Resolve(() => Text.OverlappingCompetition), splittedCompetitions[i].CompetitionTitle, splittedCompetitions[i + 1].CompetitionTitle ));
                    return false;
                }
                if(splittedCompetitions[i].ToPlace + 1 != splittedCompetitions[i +1].FromPlace)
                {
                    MainWindow.MainWindowHandle.ShowMessage(String.Format(LocalizationService.Resolve(() => Text.GapBetweenSplittedCompetitions), splittedCompetitions[i].CompetitionTitle, splittedCompetitions[i + 1].CompetitionTitle));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The query projects each matching Qualified record to its Participant. Each match is
        /// copied as a new Participant with the same number, couple, age group and class, attached
        /// to the new competition.
        /// </summary>
        private void AddParticipantsToCompetition(Competition newCompetition, int fromPlace, int toPlace)
        {
            // Only qualified records of the current round whose whole place span lies inside
            // [fromPlace, toPlace] are taken, so a shared place crossing a range boundary, such as
            // 6-7 against ranges 1-6 and 7-13, puts the couple in neither competition.
            var qualifieds = DatabaseContext.Qualifieds.Where(q => q.Round.Id == Competition.CurrentRound.Id && q.PlaceFrom >= fromPlace && q.PlaceTo <= toPlace).Select(q => q.Participant);
            foreach (var participant in qualifieds)
            {
                var newParticipant = new Participant
                {
                    AgeGroup = participant.AgeGroup,
                    Class = participant.Class,
                    Competition = newCompetition,
                    Number = participant.Number,
                    Couple = participant.Couple
                };
                DatabaseContext.Participants.Add(newParticipant);
                // Adding to the collection as well keeps newCompetition.Participants filled in
                // memory before the save.
                newCompetition.Participants.Add(newParticipant);
            }
        }

        private void DeleteSplit()
        {
            // Nothing happens when no row is selected.
            if (SelectedSplit != null)
                SplittedCompetitions.Remove(SelectedSplit);
        }

        /// <summary>
        /// Closes without touching the database; only ExecuteSplit adds to or saves the context.
        /// </summary>
        private void CloseDialog()
        {
            SplitPerformed = false;
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}
