/*
 * Plain data models for the web server's pages, holding only properties, so every value is
 * whatever the code building the model puts in. Most of them carry RunningCompetitions alongside
 * the page's own data, and several implement IHasCompetition. The nested ones follow the helpers
 * that produce their content: Heats has the shape HeatsHelper.GetHeats returns, and SkatingModel,
 * when made by SkatingHelper.CreateViewModel, already holds the calculated places.
 */
using System.Collections.Generic;
using System.Linq;
using DataModel.Models;
using Helpers.Skating;

namespace NancyServer.ViewModels
{
    /// <summary>
    /// The models of the competition and round pages; Floor is set by the carousel only.
    /// </summary>
    public class CompetitionViewModel : IHasCompetition
    {
        public Competition Competition { get; set; }

        public IEnumerable<Competition> RunningCompetitions { get; set; }

        public string Floor { get; set; }
    }

    public class RoundViewModel
    {
        public Round Round { get; set; }
    }

    public class QualifiedViewModel
    {
        public Round Round { get; set; }

        public List<Participant> Participants { get; set; }

        public IEnumerable<Competition> RunningCompetitions { get; set; }
    }

    public class AllRoundsViewModel
    {
        public Competition Competition { get; set; }

        public List<Round> Rounds { get; set; }
    }

    public class DrawingViewModel
    {
        public Round Round { get; set; }

        /// <summary>
        /// For each dance its heats, each heat's couples.
        /// </summary>
        public Dictionary<DanceInRound, List<List<Participant>>> Heats { get; set; }

        public IEnumerable<Competition> RunningCompetitions { get; set; }
    }

    public class ResultViewModel : IHasCompetition
    {
        public Competition Competition { get; set; }

        public List<Participant> Participants { get; set; }

        public IEnumerable<Competition> RunningCompetitions { get; set; }
    }

    public class ResultGroupedViewModel : IHasCompetition
    {
        public Competition Competition { get; set; }

        /// <summary>
        /// Each group's Key is a Round and the group enumerates that round's participants; the
        /// order of groups and of participants is left to whoever fills it.
        /// </summary>
        public IEnumerable<IGrouping<Round, Participant>> ResultGrouped { get; set; }

        public IEnumerable<Competition> RunningCompetitions { get; set; }
    }

    public class ResultGroupedByRegionViewModel : IHasCompetition
    {
        public Competition Competition { get; set; }

        /// <summary>
        /// Each group's Key is the string the participants were grouped on.
        /// </summary>
        public IEnumerable<IGrouping<string, Participant>> ResultGroupedByRegion { get; set; }

        public IEnumerable<Competition> RunningCompetitions { get; set; }
    }

    public class OfficialsViewModel : IHasCompetition
    {
        public Competition Competition { get; set; }

        public IEnumerable<Competition> RunningCompetitions { get; set; }

        /// <summary>
        /// Judges are Official entities, while Officials holds OfficialInCompetition entries, a
        /// separate type, so the two are filled independently.
        /// </summary>
        public IEnumerable<Official> Judges { get; set; }

        public List<OfficialInCompetition> Officials { get; set; }
    }

    public class FinalTableViewModel : IHasCompetition
    {
        public Competition Competition { get; set; }

        public IEnumerable<Competition> RunningCompetitions { get; set; }

        /// <summary>
        /// When built by SkatingHelper.CreateViewModel, the places, PlaceFrom and PlaceTo are
        /// already worked out through the skating rules.
        /// </summary>
        public SkatingViewModel SkatingModel { get; set; }
    }

    public class TotalMarkingTableViewModel : IHasCompetition
    {
        /// <summary>
        /// One entry per row of the table.
        /// </summary>
        public List<TotalMarkingOfParticipant> ParticipantsMarkings { get; set; }

        public Competition Competition { get; set; }

        public IEnumerable<Competition> RunningCompetitions { get; set; }
    }

    /// <summary>
    /// One row of the marking table: a participant's marks and sums per round.
    /// </summary>
    public class TotalMarkingOfParticipant
    {
        public Participant Participant { get; set; }

        /// <summary>
        /// Keyed by Round like Sums, so a round found in one is looked up by the same Round object
        /// in the other.
        /// </summary>
        public Dictionary<Round, List<TotalMarkingViewModel>> Markings { get; set; }

        public Dictionary<Round, double> Sums { get; set; }
    }

    /// <summary>
    /// The mark of one judge in one dance; SumPerDance is -1 where the marking type has none.
    /// </summary>
    public class TotalMarkingViewModel
    {
        public Dance Dance { get; set; }

        public Official Judge { get; set; }

        public string MarkingString { get; set; }

        /// <summary>
        /// A view has to check for -1 before showing it, since -1 is not a sum.
        /// </summary>
        public double SumPerDance { get; set; }
    }
}
