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
            context.Competitions.Add(new Competition { Title = "Latin Cup", Section = context.Sections.Find(2) });
            context.SaveChanges();

            var model = new EditParticipantsViewModel();
            model.SelectedCouple = model.Couples.Single();
            model.AvailableCompetitions.Single().IsSelected = true;
            model.SaveCommand.Execute(null);

            var participant = new ScrutinusContext().Participants.Single();
            Assert.Equal(new object[] { "Latin Cup", 7, CoupleState.Dancing }, new object[] { participant.Competition.Title, participant.Number, participant.State });

            model.AvailableCompetitions.Single().IsSelected = false;
            model.SaveCommand.Execute(null);
            Assert.Empty(new ScrutinusContext().Participants);
        }
    }
}
