/*
 * Lists the couples that hold a start book for the competition's section but have no entry in this
 * competition yet, sorted by their event number, and adds the selected one as a late, dancing
 * participant. The constructor builds the list once from the given context. Add picks the start
 * book, builds the Participant from it, saves at once and then takes the couple off the list, so
 * the same dialog cannot add it twice.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DataModel;
using DataModel.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Scrutinus.Dialogs.DialogViewModels
{
    /// <summary>
    /// Late entry: a couple of the event (as the portal import brought it, with its start books) that holds
    /// a start book of the competition's section and is not yet on its start list is added to it with the
    /// start book's class goals.
    /// </summary>
    public class AddCyrofenCoupleToCompetitionViewModel : ViewModelBase
    {
        private readonly ScrutinusContext context;
        private readonly Competition competition;

        public AddCyrofenCoupleToCompetitionViewModel(ScrutinusContext context, Competition competition)
        {
            this.context = context;
            this.competition = competition;
            var sectionId = competition.Section.Id;
            // A couple qualifies when any of its start books is for the section and none of its
            // participants is in this competition. The list is built once, so changes made
            // elsewhere show up only when the view model is created again.
            Couples = new ObservableCollection<Couple>(context.Couples
                .Where(c => c.Startbooks.Any(s => s.Section.Id == sectionId) && !c.Participants.Any(p => p.Competition.Id == competition.Id))
                .OrderBy(c => c.NumberInEvent).ToList());
            AddCommand = new RelayCommand(Add);
            CloseCommand = new RelayCommand(() => MainWindow.MainWindowHandle.CloseDialog());
        }

        public ObservableCollection<Couple> Couples { get; }

        public Couple SelectedCouple { get; set; }

        public ICommand AddCommand { get; }

        public ICommand CloseCommand { get; }

        private void Add()
        {
            // With nothing selected the command does nothing.
            if (SelectedCouple == null)
            {
                return;
            }

            // A start book that matches section and age group is preferred. Because of the ?.
            // operators, a competition without an age group matches a start book without one (null
            // equals null). Otherwise the first start book of the section is used. First cannot
            // fail for listed couples, because the list query required such a start book.
            var startbuch = SelectedCouple.Startbooks.FirstOrDefault(s => s.Section.Id == competition.Section.Id && s.AgeGroup?.Id == competition.AgeGroup?.Id)
                            ?? SelectedCouple.Startbooks.First(s => s.Section.Id == competition.Section.Id);
            // The start number is the couple's event number if it has one. Otherwise it is the
            // highest event number of all couples plus one: with a maximum of 57 that gives 58. If
            // no couple has a number, Max gives null and the result is 0 + 1 = 1.
            context.Participants.Add(new Participant
            {
                Couple = SelectedCouple,
                Competition = competition,
                Startbuch = startbuch,
                Class = competition.Class,
                AgeGroup = competition.AgeGroup,
                TargetClass = startbuch.NextClass,
                Number = SelectedCouple.NumberInEvent ?? (context.Couples.Max(c => c.NumberInEvent) ?? 0) + 1,
                State = CoupleState.Dancing,
                RegistrationFlag = RegistrationFlag.Late,
                OriginalPoints = startbuch.OriginalPoints,
                OriginalPlacings = startbuch.OriginalPlacings,
                TargetPoints = startbuch.TargetPoints,
                TargetPlacings = startbuch.TargetPlacings,
                MinimumPoints = startbuch.MinimumPoints,
                PlacingsUpto = startbuch.PlacingsUpto
            });
            context.SaveChanges();
            // The couple is removed only after the save succeeds, so a failed save leaves it
            // selectable.
            Couples.Remove(SelectedCouple);
        }
    }
}
