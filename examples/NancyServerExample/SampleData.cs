/*
 * Fills a context with a small sample event for the server example. It looks up the built-in roles
 * and round types, creates shared master data and three competitions with officials and couples,
 * then adds rounds with their qualifieds, drawings, markings and eJudge entries. Helper methods
 * build each competition, participant and round in memory and attach them to the context or to
 * their parent, and nothing is stored before the first SaveChanges. The current rounds are
 * assigned only after that save and stored by a second one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using DataModel.Models;

namespace NancyServerExample
{
    /// <summary>
    /// A small event "Spring Cup" on floor A:
    /// "Adults Standard" (couples 11-16; round "1. Round" finished, 15 and 16 out on places 5-6; its
    /// current round "Final" marked in a judges' table: 11 first ... 14 fourth),
    /// "Youth Latin" (couples 21-26; its current round "1. Round" running in two heats per dance) and
    /// "Seniors Standard" (scheduled, not started).
    /// Judges A (PIN 1111; eJudge in both current rounds), B (2222; the final) and C (3333; the youth round).
    /// </summary>
    public static class SampleData
    {
        public static void Fill(ScrutinusContext context)
        {
            // The schema's built-in roles and round types (rounds are named after their type).
            var judgeRole = context.Roles.Single(r => r.Id == (int)BuiltInRoleType.Judge);
            // Single throws if a built-in role or round type is missing or duplicated, so these
            // rows must already exist.
            var chairRole = context.Roles.Single(r => r.Id == (int)BuiltInRoleType.Chairman);
            var qualification = context.RoundTypes.Single(r => r.Id == (int)RoundTypes.First);
            var final = context.RoundTypes.Single(r => r.Id == (int)RoundTypes.Final);

            // The sections, age group and class are shared objects used by every competition that
            // needs them.
            var standard = new Section { SectionName = "Standard", ShortName = "STD" };
            var latin = new Section { SectionName = "Latin", ShortName = "LAT" };
            var adults = new AgeGroup { AgeGroupName = "Adults", ShortName = "ADU" };
            var classA = new Class { ClassLongName = "A class", ClassShortName = "A" };
            var springCup = new Event { Title = "Spring Cup", Place = "Town Hall", DateFrom = new DateTime(2026, 4, 18), DateTo = new DateTime(2026, 4, 18) };
            // Each entry is split on '/' into a name and a short name. The first two dances serve
            // the Standard rounds and the last two the Latin round.
            var dances = new[] { "Waltz/SW", "Tango/TG", "Cha Cha/CC", "Rumba/RU" }
                .Select(d => new Dance { DanceName = d.Split('/')[0], ShortName = d.Split('/')[1] }).ToArray();
            // Each entry is split the same way: the part before '/' becomes both the sign and the
            // last name, and the part after it the PIN code.
            var judges = new[] { "A/1111", "B/2222", "C/3333" }
                .Select(j => new Official { Sign = j.Split('/')[0], Firstname = "Judge", Lastname = j.Split('/')[0], Club = "TSC", PinCode = j.Split('/')[1] }).ToList();
            var chairperson = new Official { Sign = "X", Firstname = "Chair", Lastname = "Person", Club = "TSC", PinCode = "4444" };

            // The second argument is the start hour on the event day.
            var adultsStandard = NewCompetition("Adults Standard", 10, springCup, standard, adults, classA, CompetitionState.Started);
            var youthLatin = NewCompetition("Youth Latin", 12, springCup, latin, adults, classA, CompetitionState.Started);
            var seniors = NewCompetition("Seniors Standard", 14, springCup, standard, adults, classA, CompetitionState.Scheduled);
            context.Competitions.Add(adultsStandard);
            context.Competitions.Add(youthLatin);
            context.Competitions.Add(seniors);
            // All three judges sit in both started competitions. The seniors competition gets only
            // the first judge, and only Adults Standard gets the chairperson.
            foreach (var judge in judges)
            {
                adultsStandard.Officials.Add(new OfficialInCompetition { Official = judge, Role = judgeRole, Competition = adultsStandard });
                youthLatin.Officials.Add(new OfficialInCompetition { Official = judge, Role = judgeRole, Competition = youthLatin });
            }

            adultsStandard.Officials.Add(new OfficialInCompetition { Official = chairperson, Role = chairRole, Competition = adultsStandard });
            seniors.Officials.Add(new OfficialInCompetition { Official = judges[0], Role = judgeRole, Competition = seniors });

            // Start numbers run from 11 to 16 and from 21 to 26. Each helper call also adds the
            // couple's book to the context.
            var adultsCouples = Enumerable.Range(11, 6).Select(n => NewParticipant(context, adultsStandard, n, standard)).ToList();
            var youthCouples = Enumerable.Range(21, 6).Select(n => NewParticipant(context, youthLatin, n, latin)).ToList();

            // Adults Standard: the first round (11-14 qualified), then the final as current round.
            var firstRound = NewRound(context, adultsStandard, 1, qualification, MarkingTypes.Checkbox, dances.Take(2), adultsCouples);
            firstRound.State = CompetitionState.Finished;
            Draw(context, firstRound, adultsCouples);
            foreach (var qualified in firstRound.Qualifieds)
            {
                var number = qualified.Participant.Number;
                // Couples 11 to 14 go on with a sum of 6, which matches their markings below: 3
                // judges times 2 dances with one cross each. Couples 15 and 16 get 0 and share
                // places 5-6 as the last two of six couples.
                qualified.QualifiedNextRound = number <= 14;
                qualified.Sum = number <= 14 ? 6 : 0;
                if (number > 14)
                {
                    qualified.PlaceFrom = qualified.Participant.PlaceFrom = 5;
                    qualified.PlaceTo = qualified.Participant.PlaceTo = 6;
                    // A dropped couple keeps this round as its QualifiedRound, while the finalists
                    // get the final below.
                    qualified.Participant.QualifiedRound = firstRound;
                }
                else
                {
                    foreach (var judge in judges)
                    {
                        foreach (var dance in dances.Take(2))
                        {
                            context.Markings.Add(new Marking { Round = firstRound, Participant = qualified.Participant, Judge = judge, Dance = dance, Mark = 1, Created = DateTime.Now });
                        }
                    }
                }
            }

            // Only the first four couples, 11 to 14, become qualifieds of the final.
            var finalRound = NewRound(context, adultsStandard, 2, final, MarkingTypes.JudgesTable, dances.Take(2), adultsCouples.Take(4));
            finalRound.State = CompetitionState.Finished;
            finalRound.IsPublished = true;
            finalRound.EjudgeEnabled = true;
            foreach (var qualified in finalRound.Qualifieds)
            {
                // The place follows the start number: 11 gives 1 and 14 gives 4. Every judge marks
                // that place in both dances, so the table is unanimous.
                var place = qualified.Participant.Number - 10;
                qualified.PlaceFrom = qualified.PlaceTo = qualified.Participant.PlaceFrom = qualified.Participant.PlaceTo = place;
                qualified.Participant.QualifiedRound = finalRound;
                foreach (var judge in judges)
                {
                    foreach (var dance in dances.Take(2))
                    {
                        context.Markings.Add(new Marking { Round = finalRound, Participant = qualified.Participant, Judge = judge, Dance = dance, Mark = place, Created = DateTime.Now });
                    }
                }
            }

            // Youth Latin: its first round is running; judge A has crossed 21 and 22 in the Cha Cha.
            var youthRound = NewRound(context, youthLatin, 1, qualification, MarkingTypes.Checkbox, dances.Skip(2), youthCouples);
            // The round is started and published with eJudge on. Its dances are the Cha Cha and
            // Rumba taken by Skip(2).
            youthRound.State = CompetitionState.Started;
            youthRound.IsPublished = true;
            youthRound.EjudgeEnabled = true;
            Draw(context, youthRound, youthCouples);
            // Only judge A's crosses for couples 21 and 22 in dances[2] exist, so the round stays
            // partly marked.
            foreach (var participant in youthCouples.Take(2))
            {
                context.Markings.Add(new Marking { Round = youthRound, Participant = participant, Judge = judges[0], Dance = dances[2], Mark = 1, Created = DateTime.Now });
            }

            // Judge A is entered for both current rounds, judge B only for the final and judge C
            // only for the youth round.
            context.EjudgeDatas.Add(new EjudgeData { Round = finalRound, Judge = judges[0] });
            context.EjudgeDatas.Add(new EjudgeData { Round = finalRound, Judge = judges[1] });
            context.EjudgeDatas.Add(new EjudgeData { Round = youthRound, Judge = judges[0] });
            context.EjudgeDatas.Add(new EjudgeData { Round = youthRound, Judge = judges[2] });
            // Everything added so far is stored in this single save.
            context.SaveChanges();

            // The current rounds refer back to their competitions, so they are set once both are stored.
            adultsStandard.CurrentRound = finalRound;
            youthLatin.CurrentRound = youthRound;
            // The second save stores the current-round links of the two started competitions.
            context.SaveChanges();
        }

        private static Competition NewCompetition(string title, int hour, Event springCup, Section section, AgeGroup ageGroup, Class competitionClass, CompetitionState state)
        {
            // The collections are created empty so that the caller can add officials, participants
            // and rounds before saving.
            return new Competition
            {
                Title = title,
                Event = springCup,
                Section = section,
                AgeGroup = ageGroup,
                Class = competitionClass,
                Floor = "A",
                State = state,
                StartTime = new DateTime(2026, 4, 18, hour, 0, 0),
                Officials = new List<OfficialInCompetition>(),
                Participants = new List<Participant>(),
                Rounds = new List<Round>()
            };
        }

        private static Participant NewParticipant(ScrutinusContext context, Competition competition, int number, Section section)
        {
            // Even numbers get GER and North, odd numbers AUT and South, so region-based reports
            // show two groups.
            var couple = new Couple
            {
                FirstMan = "Man" + number,
                LastMan = "Miller",
                FirstWoman = "Woman" + number,
                LastWoman = "Miller",
                Country = number % 2 == 0 ? "GER" : "AUT",
                Region = number % 2 == 0 ? "North" : "South"
            };
            // The book's original points are ten times the start number, for example 110 for
            // couple 11. The next class equals the competition's class.
            context.Startbuecher.Add(new Startbuch { Couple = couple, Section = section, AgeGroup = competition.AgeGroup, Class = competition.Class, NextClass = competition.Class, OriginalPoints = number * 10, OriginalPlacings = 2 });
            // The participant is added only to the competition's list and reaches the context
            // through the competition, which is already added.
            var participant = new Participant { Couple = couple, Competition = competition, Class = competition.Class, AgeGroup = competition.AgeGroup, Number = number, State = CoupleState.CheckedIn };
            competition.Participants.Add(participant);
            return participant;
        }

        private static Round NewRound(ScrutinusContext context, Competition competition, int number, RoundType roundType, MarkingTypes marking, IEnumerable<Dance> dances, IEnumerable<Participant> participants)
        {
            var round = new Round
            {
                Competition = competition,
                Number = number,
                RoundType = roundType,
                MarksInputType = marking,
                DancesInRound = new List<DanceInRound>(),
                Qualifieds = new List<Qualified>(),
                Drawings = new List<Drawing>()
            };
            // The dances get sort orders 1, 2, and so on, in the order given.
            var sortOrder = 1;
            foreach (var dance in dances)
            {
                round.DancesInRound.Add(new DanceInRound { Round = round, Dance = dance, SortOrder = sortOrder++ });
            }

            foreach (var participant in participants)
            {
                // Each participant becomes a qualified with no places or sums yet. Callers fill
                // these in afterwards.
                round.Qualifieds.Add(new Qualified { Round = round, Participant = participant });
            }

            // Only the round is added to the context, and its dances, qualifieds and drawings come
            // with it as part of its graph.
            context.Rounds.Add(round);
            return round;
        }

        /// <summary>
        /// Odd numbers dance in the first heat, even numbers in the second, in every dance.
        /// </summary>
        private static void Draw(ScrutinusContext context, Round round, IEnumerable<Participant> participants)
        {
            foreach (var dance in round.DancesInRound)
            {
                foreach (var participant in participants)
                {
                    // Odd numbers go to heat 0 and even numbers to heat 1. In the youth round, 21,
                    // 23 and 25 dance in heat 0 and 22, 24 and 26 in heat 1, in each dance.
                    round.Drawings.Add(new Drawing { Round = round, DanceRound = dance, Participant = participant, Heat = participant.Number % 2 == 1 ? 0 : 1 });
                }
            }
        }
    }
}
