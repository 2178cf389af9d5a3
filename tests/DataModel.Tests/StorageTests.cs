/*
 * Stores entities through ScrutinusContext in a new SQLite file and reads them back, covering the
 * schema, references between entities, queries the program uses, parameters, log entries and
 * refreshing. Most tests write with one context and check with a second, so values come from the
 * file and not from objects the first context still tracks. One theory computes round names
 * without any database. The Database collection runs these tests one after another with the other
 * tests of that collection.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using DataModel.Models;
using Xunit;

namespace DataModel.Tests
{
    [Collection("Database")]
    public class StorageTests
    {
        [Fact]
        public void EveryEntitySetMatchesTheSchemaOfANewFile()
        {
            using (new TestDatabase())
            using (var context = new ScrutinusContext())
            {
                // Reading a set selects every mapped column: a column missing in Schema.sql fails here.
                foreach (var set in typeof(ScrutinusContext).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
                {
                    context.Set(set.PropertyType.GetGenericArguments()[0]).Load();
                }

                // A new file comes with seven round types, which the other tests look up by id
                // with Find.
                Assert.Equal(7, context.RoundTypes.Local.Count);
            }
        }

        [Fact]
        public void CompetitionWithRoundsParticipantsMarkingsAndQualifiedsIsStoredAndLoaded()
        {
            using (new TestDatabase())
            {
                // Kept outside the first context so the second one can find the competition again
                // by its id.
                int competitionId;
                using (var context = new ScrutinusContext())
                {
                    var competition = new Competition { Title = "Cup", Section = new Section { SectionName = "Latin" } };
                    var round = new Round { Number = 1, Competition = competition, RoundType = context.RoundTypes.Find(1) };
                    competition.Rounds.Add(round);
                    var participant = new Participant { Number = 7, Competition = competition, Couple = new Couple { FirstMan = "Max" } };
                    competition.Participants.Add(participant);
                    var dance = new Dance { DanceName = "Samba" };
                    round.DancesInRound.Add(new DanceInRound { Dance = dance, Round = round, SortOrder = 1 });
                    // The marking is added only to the context's set; after loading, it is found
                    // again through the round's Markings.
                    context.Markings.Add(new Marking(participant, round, dance, new Official { Sign = "A" }) { Mark = 1 });
                    round.Qualifieds.Add(new Qualified { Participant = participant, Round = round, Points = 1.5 });
                    context.Competitions.Add(competition);
                    context.SaveChanges();
                    // A new round becomes current once both rows exist, as the program does it.
                    competition.CurrentRound = round;
                    context.SaveChanges();
                    competitionId = competition.Id;
                }

                using (var context = new ScrutinusContext())
                {
                    // Without Include, the navigation properties used below are loaded on first
                    // access from this second context.
                    var competition = context.Competitions.Single(c => c.Id == competitionId);
                    var round = competition.Rounds.Single();
                    Assert.Equal(round.Id, competition.CurrentRound.Id);
                    Assert.Equal("Latin", competition.Section.SectionName);
                    Assert.Equal("Max", competition.Participants.Single().Couple.FirstMan);
                    Assert.Equal("Samba", round.DancesInRound.Single().Dance.DanceName);
                    var marking = round.Markings.Single();
                    Assert.Equal(new[] { 1, 7 }, new[] { marking.Mark, marking.Participant.Number });
                    Assert.Equal("A", marking.Judge.Sign);
                    Assert.Equal(1.5, round.Qualifieds.Single().Points);
                }
            }
        }

        [Fact]
        public void ARoundAndASplitCompetitionAreStoredWithTheCompetitionGivenLast()
        {
            using (new TestDatabase())
            {
                using (var context = new ScrutinusContext())
                {
                    var first = new Competition { Title = "First" };
                    var second = new Competition { Title = "Second" };
                    var split = new Competition { Title = "Split", ParentCompetition = first };
                    var round = new Round { Number = 1, Competition = first, RoundType = context.RoundTypes.Find(1) };
                    // Both references are changed after their first assignment and before anything
                    // is attached, so the saved rows must hold only the last values, Second for
                    // both.
                    split.ParentCompetition = second;
                    round.Competition = second;
                    // Only the split competition and the round are added; the competitions they
                    // point to are inserted along with them.
                    context.Competitions.Add(split);
                    context.Rounds.Add(round);
                    context.SaveChanges();
                }

                using (var context = new ScrutinusContext())
                {
                    Assert.Equal("Second", context.Competitions.Single(c => c.Title == "Split").ParentCompetition.Title);
                    Assert.Equal("Second", context.Rounds.Single().Competition.Title);
                }
            }
        }

        /// <summary>
        /// A round type 0 is a round whose type is not set yet; round type 2 is the redance.
        /// </summary>
        [Theory]
        [InlineData(new[] { 1, 1, 0 }, "1 2")]
        [InlineData(new[] { 1, 1, 2, 1 }, "1 2 R 3")]
        public void WdsfNamesCountARedanceForTheRoundsAfterIt(int[] types, string names)
        {
            var competition = new Competition();
            foreach (var type in types)
            {
                // Number follows the insertion order 1, 2, 3 and so on. A type 0 round gets no
                // RoundType, and type 2 also marks the round as a redance.
                competition.Rounds.Add(new Round { Number = competition.Rounds.Count + 1, Competition = competition, RoundType = type > 0 ? new RoundType { Id = type } : null, IsRedanceRound = type == 2 });
            }

            // Untyped rounds are filtered out before joining. For 1, 1, 2, 1 the names are 1, 2, R
            // and 3: the redance is named R, and the round after it gets 3, not 4.
            Assert.Equal(names, string.Join(" ", competition.Rounds.Where(r => r.RoundType != null).Select(r => r.WdsfName)));
        }

        [Fact]
        public void OfficialsWithRolesAndCompetitionsAreStoredAndLoaded()
        {
            using (new TestDatabase())
            {
                using (var context = new ScrutinusContext())
                {
                    // The new database brings the built-in roles: 1 adjudicator, 2 chairman.
                    var judge = context.Roles.Find(1);
                    var chairman = context.Roles.Find(2);
                    var competition = new Competition { Title = "Cup" };
                    // The club is set here so that the raw query at the end can check which column
                    // holds it.
                    var anna = new Official { Sign = "A", Firstname = "Anna", Club = "TSC", Nationality = new CountryCode { LongName = "Germany", IocCode = "GER" } };
                    anna.Roles.Add(judge);
                    anna.Roles.Add(chairman);
                    competition.Officials.Add(new OfficialInCompetition { Competition = competition, Official = anna, Role = judge });
                    // Official B is chairman only for this competition and has nothing in its own
                    // Roles collection.
                    competition.Officials.Add(new OfficialInCompetition { Competition = competition, Official = new Official { Sign = "B" }, Role = chairman });
                    context.Competitions.Add(competition);
                    context.SaveChanges();
                }

                using (var context = new ScrutinusContext())
                {
                    // Judges are the officials with role 1, the first role stored.
                    var judges = context.Competitions.Single().GetJudges();
                    // Only A is returned, since B is linked to the competition with the chairman
                    // role.
                    Assert.Equal("A", judges.Single().Sign);
                    // RolesAsString joins the short names of all of A's own roles, not just its
                    // role in this competition.
                    Assert.Equal("ADJ, CH", judges.Single().RolesAsString);
                    Assert.Equal("GER", judges.Single().Nationality.IocCode);
                    // The chairman role lists only A, since B holds that role through the
                    // competition and not through its Roles.
                    Assert.Equal("A", context.Roles.Single(r => r.RoleShort == "CH").Officials.Single().Sign);
                    // OfficialMap keeps the club in the column named Country.
                    Assert.Equal("TSC", context.Database.SqlQuery<string>("SELECT Country FROM Official WHERE Sign = 'A'").Single());
                }
            }
        }

        [Fact]
        public void StartBooksClimbUpTablesAndTeamsAreStoredAndLoaded()
        {
            using (new TestDatabase())
            {
                using (var context = new ScrutinusContext())
                {
                    var section = new Section { SectionName = "Standard" };
                    var ageGroup = new AgeGroup { AgeGroupName = "Adult" };
                    var d = new Class { ClassShortName = "D" };
                    var c = new Class { ClassShortName = "C" };
                    var couple = new Couple { FirstMan = "Max" };
                    couple.Startbooks.Add(new Startbuch { Couple = couple, Section = section, AgeGroup = ageGroup, Class = d, NextClass = c, OriginalPoints = 120 });
                    context.Couples.Add(couple);
                    context.ClimbUpTables.Add(new ClimbUpTable { Section = section, AgeGroup = ageGroup, Class = d, TargetClass = c, Points = 200, Placings = 7 });
                    var team = new Team { TeamName = "Formation" };
                    // Stored as Gender.W and expected back as Gender.Female below, so both names
                    // must share one value.
                    team.TeamMembers.Add(new Person { FirstName = "Eva", Gender = Gender.W });
                    context.Teams.Add(team);
                    context.SaveChanges();
                }

                using (var context = new ScrutinusContext())
                {
                    var book = context.Couples.OfType<Couple>().Single(c => c.FirstMan == "Max").Startbooks.Single();
                    Assert.Equal(new[] { "D", "C", "Standard" }, new[] { book.Class.ClassShortName, book.NextClass.ClassShortName, book.Section.SectionName });
                    Assert.Equal(120, book.OriginalPoints);
                    // Finds the climb-up row by the ids of the start book's class and section.
                    var row = context.ClimbUpTables.Single(t => t.Class.Id == book.Class.Id && t.Section.Id == book.Section.Id);
                    Assert.Equal(new[] { "C", "200", "7" }, new[] { row.TargetClass.ClassShortName, row.Points.ToString(), row.Placings.ToString() });
                    Assert.Equal(Gender.Female, context.Teams.Single().TeamMembers.Single().Gender);
                    // Max and the team are both counted, so the team is stored in the couples set.
                    Assert.Equal(2, context.Couples.Count());
                }
            }
        }

        [Fact]
        public void QueriesAsTheProgramWritesThemRunOnSqlite()
        {
            using (new TestDatabase())
            {
                using (var context = new ScrutinusContext())
                {
                    foreach (var state in new[] { CompetitionState.Finalized, CompetitionState.Marking, CompetitionState.Open })
                    {
                        var competition = new Competition { Title = state.ToString(), State = state };
                        competition.Rounds.Add(new Round { Competition = competition, RoundType = context.RoundTypes.Find(1) });
                        context.Competitions.Add(competition);
                    }

                    context.SaveChanges();
                    // Finalized and Marking get a current round; Open keeps none.
                    foreach (var competition in context.Competitions.Where(c => c.State != CompetitionState.Open).ToList())
                    {
                        competition.CurrentRound = competition.Rounds.First();
                    }

                    context.SaveChanges();
                }

                using (var context = new ScrutinusContext())
                {
                    // Of the three competitions, only Marking is not finalized and has a current
                    // round.
                    var running = context.Competitions.Where(c => c.State != CompetitionState.Finalized && c.CurrentRound != null).ToList();
                    Assert.Equal(CompetitionState.Marking.ToString(), running.Single().Title);
                    // Only Open has rounds but no current round; the Include and the Any over
                    // Rounds both have to run as SQL.
                    var open = context.Competitions.Include(c => c.Rounds).Where(c => c.Rounds.Any() && c.CurrentRound == null).Select(c => c.Title).ToList();
                    Assert.Equal(new List<string> { CompetitionState.Open.ToString() }, open);
                    // The TPS import looks up age groups by short name in any case and couples by id text.
                    context.AgeGroups.Add(new AgeGroup { ShortName = "Sen I" });
                    context.Couples.Add(new Couple { ExternalId = "42" });
                    context.SaveChanges();
                    var shortName = "SEN I";
                    var tpsCouple = new { Id = 42 };
                    Assert.NotNull(context.AgeGroups.FirstOrDefault(a => a.ShortName.ToLower() == shortName.ToLower()));
                    // The int id is turned into text inside the query, so 42 matches the
                    // ExternalId "42".
                    Assert.NotNull(context.Couples.First(c => c.ExternalId == tpsCouple.Id.ToString()));
                }
            }
        }

        [Fact]
        public void ParametersLogEntriesAndDeletedQualifiedsReachTheDatabase()
        {
            using (new TestDatabase())
            {
                using (var context = new ScrutinusContext())
                {
                    Assert.True(context.GetParameter("MarkingInputEnabled", true));
                    // The parameter is set twice under the same name, yet it is counted once at
                    // the end: two parameters in all, with the final value true.
                    context.SetParameter("MarkingInputEnabled", false);
                    context.SetParameter("MarkingInputEnabled", true);
                    context.SetParameter("NancyServerControl.ChairmanPassword", "secret");
                    // WriteLogEntry is static and is not given this context; the second context
                    // still finds its entry with the exception's message.
                    ScrutinusContext.WriteLogEntry(new System.InvalidOperationException("broken"));

                    var competition = new Competition();
                    var round = new Round { Competition = competition, RoundType = context.RoundTypes.Find(1) };
                    var participant = new Participant { Competition = competition, Couple = new Couple() };
                    round.Qualifieds.Add(new Qualified { Round = round, Participant = participant });
                    context.Rounds.Add(round);
                    context.SaveChanges();
                    // The qualified is gone once the next SaveChanges runs, and the second context
                    // finds none.
                    context.DeleteQualified(round.Qualifieds.Single());
                    context.SaveChanges();

                    // Changes the title through a separate context, so the competition tracked
                    // here is out of date until it is refreshed.
                    System.Action<string> change = title =>
                    {
                        using (var other = new ScrutinusContext())
                        {
                            other.Competitions.Single().Title = title;
                            other.SaveChanges();
                        }
                    };
                    change("A");
                    // Both Refresh calls, one through object and one with the typed competition,
                    // must pick up the new title.
                    context.Refresh((object)competition);
                    Assert.Equal("A", competition.Title);
                    change("B");
                    context.Refresh(competition);
                    Assert.Equal("B", competition.Title);
                    change("C");
                    // A local change made just before RefreshAll survives it while the title
                    // written elsewhere is pulled in, and the next save stores that change.
                    round.EjudgeEnabled = true;
                    context.RefreshAll();
                    Assert.Equal("C", competition.Title);
                    Assert.True(round.EjudgeEnabled);
                    context.SaveChanges();
                }

                using (var context = new ScrutinusContext())
                {
                    // The default is now false, so a true result can only come from the stored
                    // value.
                    Assert.True(context.GetParameter("MarkingInputEnabled", false));
                    Assert.Equal("secret", context.Parameters.Single(p => p.Name == "NancyServerControl.ChairmanPassword").Value);
                    Assert.Equal(2, context.Parameters.Count());
                    Assert.Equal("broken", context.LogEntries.Single().Message);
                    Assert.Empty(context.Qualifieds);
                    Assert.True(context.Rounds.Single().EjudgeEnabled);
                }
            }
        }
    }
}
