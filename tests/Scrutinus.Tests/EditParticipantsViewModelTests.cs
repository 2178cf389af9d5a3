/*
 * Checks that the participant editor enters the selected couple in each ticked competition on save
 * and removes it when unticked. It also checks that a command run after switching couples acts
 * only on the newly selected couple's rows.
 */
using System.Linq;
using DataModel;
using DataModel.Models;
using Scrutinus.ViewModels;
using Xunit;

namespace Scrutinus.Tests
{
    public class EditParticipantsViewModelTests
    {
        [Fact]
        public void TickedCompetitionEntersTheCoupleAndUntickingRemovesIt()
        {
            var context = TestDatabase.Create();
            context.Couples.Add(new Couple { FirstMan = "Max", LastMan = "Muster", NumberInEvent = 7 });
            context.Couples.Add(new Couple { FirstMan = "Tom", LastMan = "Other" });
            context.Competitions.Add(new Competition { Title = "Latin Cup", Section = context.Sections.Find(2) });
            context.SaveChanges();

            // Created after the data is saved, so the model finds both couples and the
            // competition.
            var model = new EditParticipantsViewModel();
            var max = model.Couples.Single(c => c.FirstMan == "Max");
            model.SelectedCouple = max;
            model.AvailableCompetitions.Single().IsSelected = true;
            model.SaveCommand.Execute(null);

            // A new context reads what was stored, not the view model's objects.
            var participant = new ScrutinusContext().Participants.Single();
            // The new participant takes the couple's NumberInEvent, 7, as its number and starts as
            // Dancing.
            Assert.Equal(new object[] { "Latin Cup", 7, CoupleState.Dancing }, new object[] { participant.Competition.Title, participant.Number, participant.State });

            // A row where the newly selected couple is not entered changes no entry of the previous one.
            model.SelectedCouple = max;
            model.SelectedCouple = model.Couples.Single(c => c.FirstMan == "Tom");
            model.SetSingleCompetitionExcusedCommand.Execute(model.AvailableCompetitions.Single().ParticipantId);
            Assert.Equal(CoupleState.Dancing, new ScrutinusContext().Participants.Single().State);

            model.SelectedCouple = max;
            model.AvailableCompetitions.Single().IsSelected = false;
            // Unticking and saving deletes the entry.
            model.SaveCommand.Execute(null);
            Assert.Empty(new ScrutinusContext().Participants);
        }
    }
}
