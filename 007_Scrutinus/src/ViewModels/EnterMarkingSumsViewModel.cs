using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Pages;

namespace Scrutinus.ViewModels
{
    /// <summary>
    /// What a judge's entry is: the number of crosses (Mark) or points (MarkA).
    /// </summary>
    public enum CalculationMode
    {
        Marks,
        Points
    }

    /// <summary>
    /// How the places follow from the sums.
    /// </summary>
    public enum PlaceCalculationMode
    {
        ByPoints
    }

    /// <summary>
    /// Sums-only marking: every judge enters per couple the sum over all dances, one marking row
    /// per judge and couple (without a dance).
    /// </summary>
    public class EnterMarkingSumsViewModel : BaseViewModel
    {
        private readonly Round round;

        private readonly CalculationMode calculationMode;

        private readonly PlaceCalculationMode placeCalculationMode;

        public EnterMarkingSumsViewModel(ScrutinusContext context, int roundId, CalculationMode calculationMode, PlaceCalculationMode placeCalculationMode)
        {
            this.context = context;
            this.calculationMode = calculationMode;
            this.placeCalculationMode = placeCalculationMode;
            round = context.Rounds.Single(r => r.Id == roundId);

            var markings = new List<MarkingViewModel>();
            foreach (var judge in round.Competition.GetJudges())
            {
                // The collection is handed over empty, so that MarkingViewModel follows every mark
                // added to it and keeps the judge's total up to date.
                var couplesMarks = new ObservableCollection<Marking>();
                markings.Add(new MarkingViewModel(calculationMode) { Judge = judge, CouplesMarks = couplesMarks });
                foreach (var qualified in round.Qualifieds)
                {
                    var marking = context.Markings.FirstOrDefault(m => m.Round.Id == round.Id && m.Judge.Id == judge.Id && m.Participant.Id == qualified.Participant.Id && m.Dance == null);
                    if (marking == null)
                    {
                        marking = new Marking(qualified.Participant, round, null, judge);
                        context.Markings.Add(marking);
                    }

                    couplesMarks.Add(marking);
                }
            }

            Markings = markings;
        }

        public IEnumerable<MarkingViewModel> Markings { get; private set; }

        /// <summary>
        /// Writes the couples' sums and places into the round and checks that every judge's total
        /// lies between the marks asked for in each dance times the number of dances.
        /// </summary>
        public override bool Validate()
        {
            var qualifieds = round.Qualifieds.ToList();
            foreach (var qualified in qualifieds)
            {
                var marks = Markings.SelectMany(m => m.CouplesMarks).Where(m => m.Participant.Id == qualified.Participant.Id);
                qualified.Points = marks.Sum(m => calculationMode == CalculationMode.Marks ? m.Mark : m.MarkA);
                qualified.Sum = (int)Math.Round(qualified.Points);
            }

            if (placeCalculationMode == PlaceCalculationMode.ByPoints)
            {
                EnterMarking.CalculatePlaces(qualifieds, round.PlaceOffset);
            }

            if (calculationMode != CalculationMode.Marks)
            {
                return true;
            }

            var danceCount = round.DancesInRound.Count;
            foreach (var marking in Markings)
            {
                if (marking.TotalPoints < round.MarksFrom * danceCount || marking.TotalPoints > round.MarksTo * danceCount)
                {
                    var message = string.Format(LocalizationService.Resolve(() => Text.MarkingsShouldButIs),
                        round.MarksFrom == round.MarksTo ? $"{round.MarksFrom * danceCount}" : $"{round.MarksFrom * danceCount} - {round.MarksTo * danceCount}",
                        marking.TotalPoints);
                    return MainWindow.MainWindowHandle.ShowMessage(marking.Judge.Sign + ": " + message, marking.Judge.NiceName,
                        MahApps.Metro.Controls.Dialogs.MessageDialogStyle.AffirmativeAndNegative) == MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative;
                }
            }

            return true;
        }
    }
}
