/*
 * Merges two competitions that have not started yet into one new competition and then deletes the
 * two originals. The constructor loads the candidates for the dialog, and the bound
 * FirstCompetition and SecondCompetition selections feed Save. Save asks for confirmation,
 * validates the pair and builds the merged competition. It copies the dances and participants into
 * it and removes the originals with their dependent rows. All changes are committed through one
 * context in a single SaveChanges. Result records whether the dialog ended by saving or
 * cancelling.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using DataModel.Models;
using DataModel.Rules;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Scrutinus.Localization;
using MahApps.Metro.Controls.Dialogs;
using System.Windows.Forms;
using Scrutinus.Properties;

namespace Scrutinus.Dialogs.DialogViewModels
{
    /// <summary>
    /// Implements IDataErrorInfo so the view can show the validation message that Save stores in
    /// Error.
    /// </summary>
    public class CombineCompetitionsViewModel : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// The same context supplies the candidate list, runs DanceRules and commits the merge, so
        /// the selected competitions are tracked entities of it.
        /// </summary>
        private readonly ScrutinusContext context;
        private string error;

        /// <summary>
        /// Every bound column reports the same message, so the whole form shows one error rather
        /// than errors per field.
        /// </summary>
        public string this[string columnName] => Error;

        public CombineCompetitionsViewModel() : this(new ScrutinusContext())
        {
        }

        public CombineCompetitionsViewModel(ScrutinusContext context)
        {
            this.context = context;

            // Sorting runs in the database query, but ToList loads the rows before
            // IsCompetitionNotStarted is checked, so that filter runs on loaded objects. Only
            // competitions for which it is true can be picked.
            Competitions = new ObservableCollection<Competition>(
                context.Competitions.OrderBy(c => c.StartTime).ToList().Where(c =>
                    c.IsCompetitionNotStarted));

            CancelCommand = new RelayCommand(Cancel);
            SaveCommand = new RelayCommand(Save);
        }

        public ICommand CancelCommand { get; set; }
        public ObservableCollection<Competition> Competitions { get; set; }

        public string Error
        {
            get { return error; }
            set
            {
                error = value;
                RaisePropertyChanged(() => Error);
            }
        }

        public Competition FirstCompetition { get; set; }
        public DialogResult Result { get; set; }

        public ICommand SaveCommand { get; set; }

        public Competition SecondCompetition { get; set; }

        private void Cancel()
        {
            // Result lets the caller tell a cancel apart from a completed merge after the dialog
            // closes.
            Result = DialogResult.Cancel;
            MainWindow.MainWindowHandle.CloseDialog();
        }

        private void Save()
        {
            // Asks for a yes or no answer to the warning before anything is checked or changed.
            // Both a negative answer and closing the prompt abort with no side effects.
            var result =
                MainWindow.MainWindowHandle.ShowMessage(
                    @"Achtung: Eine Kombination kann nicht mehr Rückgängig gemacht werden! Die beiden Ausgangsturniere werden gelöscht! Kombinieren Sie erst nach dem finalen Download vom CYROFEN Portal! Wenn Sie unsicher sind, machen Sie jetzt ein Backup",
                    "Kombination", MessageDialogStyle.AffirmativeAndNegative);

            if (result == MessageDialogResult.Negative || result == MessageDialogResult.Canceled)
                return;

            // Error is cleared first so that the non-empty test further down sees only messages
            // from this run.
            Error = "";
            if (FirstCompetition == null || SecondCompetition == null)
            {
                Error = LocalizationService.Resolve(() => Text.CombineCompetitionSelectTwo);
                MainWindow.MainWindowHandle.ShowMessageAsync(Error);
                return;
            }
            // A section mismatch does not return at once: the remaining checks still run, and the
            // final Error test stops the merge.
            if (FirstCompetition.Section != SecondCompetition.Section)
            {
                Error = LocalizationService.Resolve(() => Text.CombineCompetitionDifferentSection);
            }
            // A competition with no dances yet gets the default dances for its section, age group
            // and class from DanceRules. This happens before the counts are compared, so an empty
            // side is not rejected for that reason alone.
            if (FirstCompetition.Dances.Count == 0)
            {
                var dances = new DanceRules(context).GetDances(FirstCompetition.Section.Id, 
                    FirstCompetition.AgeGroup.Id, FirstCompetition.Class.Id);
                foreach (var dance in dances)
                {
                    FirstCompetition.Dances.Add(new DancesInCompetition
                    {
                        Dance = dance,
                        DanceOrder = dance.DefaultOrder,
                        Competition = FirstCompetition
                    });
                }
            }
            if (SecondCompetition.Dances.Count == 0)
            {
                var dances = new DanceRules(context).GetDances(SecondCompetition.Section.Id, 
                    SecondCompetition.AgeGroup.Id, SecondCompetition.Class.Id);
                foreach (var dance in dances)
                {
                    SecondCompetition.Dances.Add(new DancesInCompetition
                    {
                        Dance = dance,
                        DanceOrder = dance.DefaultOrder,
                        Competition = SecondCompetition
                    });
                }
            }
            // Merging needs the same number of dances on both sides. If the sections also differ,
            // this message replaces the section message.
            if (FirstCompetition.Dances.Count != SecondCompetition.Dances.Count)
            {
                Error = LocalizationService.Resolve(() => Text.CombineCompetetionDifferentDances);
            }

            if (!string.IsNullOrEmpty(Error))
            {
                MainWindow.MainWindowHandle.ShowMessageAsync(Error);
                return;
            }
            // Age group, class, type, event and start time come from the first competition, and
            // the second's age group and class are kept in the Combined fields. ExternalId joins
            // both ids, so "A1" and "B2" give "A1/B2". Ranking points and late entries stay on
            // only if both sources allow them.
            var newCompetition = new Competition
            {
                Event = FirstCompetition.Event,
                Section = FirstCompetition.Section,
                AgeGroup = FirstCompetition.AgeGroup,
                Class = FirstCompetition.Class,
                CombinedAgeGroup = SecondCompetition.AgeGroup,
                CombinedClass = SecondCompetition.Class,
                CompetitionType = FirstCompetition.CompetitionType,
                ExternalId = FirstCompetition.ExternalId + "/" + SecondCompetition.ExternalId,
                CombinedExternalId = SecondCompetition.ExternalId,
                HasRankingPoints = SecondCompetition.HasRankingPoints && FirstCompetition.HasRankingPoints,
                StartTime = FirstCompetition.StartTime,
                Title =
                    FirstCompetition.CompetitionType.TypeString + " " + FirstCompetition.AgeGroup.ShortName + " " +
                    FirstCompetition.Class.ClassShortName + " / " + SecondCompetition.AgeGroup.ShortName + " " +
                    SecondCompetition.Class.ClassShortName,
                DefaultCouplesPerHeat = Settings.Default.DefaultCouplesPerHeat,
                LateEntriesAllowed = FirstCompetition.LateEntriesAllowed && SecondCompetition.LateEntriesAllowed
            };
            // The merged competition dances the first competition's dances in their order.
            context.Competitions.Add(newCompetition);
            // The merged competition dances the first competition's dances in their order.
            foreach (var d in FirstCompetition.Dances)
            {
                newCompetition.Dances.Add(new DancesInCompetition { Competition = newCompetition, Dance = d.Dance, DanceOrder = d.DanceOrder, IsSolo = d.IsSolo });
            }
            // Each participant is copied rather than moved, and keeps the age group and class of
            // its source competition, so the merged competition still tells the two fields apart.
            // Start numbers are copied unchanged from both sources.
            foreach (var p in FirstCompetition.Participants)
            {
                var participant = new Participant
                {
                    ExternalId = p.ExternalId,
                    AgeGroup = FirstCompetition.AgeGroup,
                    Class = FirstCompetition.Class,
                    Competition = newCompetition,
                    Couple = p.Couple,
                    Number = p.Number,
                    OriginalPoints = p.OriginalPoints,
                    OriginalPlacings = p.OriginalPlacings,
                    TargetClass = p.TargetClass,
                    TargetPlacings = p.TargetPlacings,
                    TargetPoints = p.TargetPoints,
                    MinimumPoints = p.MinimumPoints,
                    PlacingsUpto = p.PlacingsUpto,
                    State = p.State
                };
                context.Participants.Add(participant);
                newCompetition.Participants.Add(participant);
            }
            foreach (var p in SecondCompetition.Participants)
            {
                var participant = new Participant
                {
                    ExternalId = p.ExternalId,
                    AgeGroup = SecondCompetition.AgeGroup,
                    Class = SecondCompetition.Class,
                    Competition = newCompetition,
                    Couple = p.Couple,
                    Number = p.Number,
                    OriginalPoints = p.OriginalPoints,
                    OriginalPlacings = p.OriginalPlacings,
                    TargetClass = p.TargetClass,
                    TargetPlacings = p.TargetPlacings,
                    TargetPoints = p.TargetPoints,
                    MinimumPoints = p.MinimumPoints,
                    PlacingsUpto = p.PlacingsUpto,
                    State = p.State
                };
                context.Participants.Add(participant);
                newCompetition.Participants.Add(participant);
            }
            // Before the originals are removed, their participants, official assignments and dance
            // rows are removed explicitly as well.
            context.Participants.RemoveRange(FirstCompetition.Participants);
            context.Participants.RemoveRange(SecondCompetition.Participants);
            context.OfficialCompetition.RemoveRange(FirstCompetition.Officials);
            context.OfficialCompetition.RemoveRange(SecondCompetition.Officials);
            context.DancesCompetition.RemoveRange(FirstCompetition.Dances);
            context.DancesCompetition.RemoveRange(SecondCompetition.Dances);
            context.Competitions.Remove(FirstCompetition);
            context.Competitions.Remove(SecondCompetition);

            // One SaveChanges commits the new competition, its copies and all deletions together.
            context.SaveChanges();
            MainWindow.MainWindowHandle.ShowMessage(Text.CompetitionCombined, Text.CompetitionCombinedTitle);

            Result = DialogResult.OK;
            MainWindow.MainWindowHandle.CloseDialog();
        }
    }
}
