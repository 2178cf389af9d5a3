/*
 * Checks the check-in program's SQL provider against a fresh database for each test: editing a
 * start book through the climb-up table, and reading a start book from a scanned barcode. Each
 * test builds its data with CreateProvider, which gives the provider a new temporary file and
 * seeds it through plain contexts. Results are read back through new contexts.
 */
using System;
using System.IO;
using System.Linq;
using CheckIn.ServiceProvider;
using CheckIn.ViewModel;
using DataModel;
using DataModel.Models;
using Xunit;

namespace Scrutinus.Tests
{
    public class CheckInTests
    {
        /// <summary>
        /// A check-in database: the seeded sections 1-2 and classes 1-7 (as the barcode numbers them), a couple of
        /// region North with a Standard book in class 4 and a registered participant, and the climb-up
        /// row from class 3 to 2.
        /// </summary>
        private static SQLServerServiceProvider CreateProvider(out int coupleId)
        {
            // A new file per call keeps the tests apart. The seeding below relies on contexts
            // created without arguments reaching the database this provider was given.
            var provider = new SQLServerServiceProvider(null, Path.Combine(Path.GetTempPath(), "checkin-tests-" + Guid.NewGuid() + ".db"), null, null);
            using (var context = new ScrutinusContext())
            {
                // Sorted by id, so each index is the number minus one: sections[0] is section 1,
                // classes[3] is class 4, classes[2] is class 3 and classes[1] is class 2.
                var sections = context.Sections.OrderBy(s => s.Id).ToList();
                var classes = context.Classes.OrderBy(c => c.Id).ToList();
                var ageGroup = context.AgeGroups.Add(new AgeGroup { ShortName = "ADU" });
                var couple = context.Couples.Add(new Couple { FirstMan = "Max", Region = "North" });
                context.Startbuecher.Add(new Startbuch { Couple = couple, Section = sections[0], AgeGroup = ageGroup, Class = classes[3], NextClass = classes[2] });
                context.ClimbUpTables.Add(new ClimbUpTable { Section = sections[0], AgeGroup = ageGroup, LTV = "North", Class = classes[2], TargetClass = classes[1], Points = 200, Placings = 7, MinimumPlace = 3, MinPoints = 50 });
                var competition = new Competition { Title = "Adults Standard", Section = sections[0], AgeGroup = ageGroup, Class = classes[3] };
                context.Participants.Add(new Participant { Couple = couple, Competition = competition, Class = classes[3], AgeGroup = ageGroup, Number = 7, State = CoupleState.Registered });
                context.SaveChanges();
                coupleId = couple.Id;
            }

            return provider;
        }

        [Fact]
        public void StartBookUpdateMovesTheClassThroughTheClimbUpTableAndLeavesNoHalfEditWhenNoRowFits()
        {
            var provider = CreateProvider(out var coupleId);
            var bookId = provider.GetStartbuchsForCouple(coupleId).Single().Id;

            // No climb-up row leads to class 5; the next save of the provider must not store a half edit.
            Assert.Throws<InvalidOperationException>(() => provider.UpdateStartbuchData(bookId, 99, 9, 5));
            // UpdateParticipantState is that next save. The book's points must still be 0 after
            // it.
            provider.UpdateParticipantState(provider.GetParticipants().Single().Id, CoupleState.Registered);
            using (var context = new ScrutinusContext())
            {
                Assert.Equal(0, context.Startbuecher.Single().OriginalPoints);
            }

            // Class 3 has a climb-up row (to class 2, 200 points, 7 placings, place 3, 50 minimum
            // points), so this edit succeeds and takes its targets from that row.
            provider.UpdateStartbuchData(bookId, 120, 4, 3);

            using (var context = new ScrutinusContext())
            {
                var book = context.Startbuecher.Single();
                var participant = context.Participants.Single();
                // The book gets the row's target class, points, placings, minimum place and
                // minimum points, is marked for printing, and keeps the 120 points and 4 placings
                // given. The couple's participant gets the same class and targets.
                Assert.Equal(new object[] { 3, 2, 200, 7, 3, 50, true, 120, 4 },
                    new object[] { book.Class.Id, book.NextClass.Id, book.TargetPoints, book.TargetPlacings, book.PlacingsUpto, book.MinimumPoints, book.PrintLaufzettel, book.OriginalPoints, book.OriginalPlacings });
                Assert.Equal(new object[] { 3, 2, 200, 7, 120, 4 },
                    new object[] { participant.Class.Id, participant.TargetClass.Id, participant.TargetPoints, participant.TargetPlacings, participant.OriginalPoints, participant.OriginalPlacings });
            }
        }

        [Fact]
        public void BarcodeGivesTheCouplesBookWithClassPointsAndPlacingsOrAMessage()
        {
            var provider = CreateProvider(out var coupleId);
            var couple = provider.GetCouples().Single();
            // Setting Barcode parses it at once, so Message and Startbuch are read right after. An
            // empty Message means the scan was accepted.
            var model = new ScanBarcodeDialogViewModel(provider, couple) { Barcode = "$1312340520$" };

            Assert.Equal("", model.Message);
            // The scan fills the couple's existing book rather than a new one: section 1, class 3,
            // 1234 points, 5 placings, next class 2, and the age group the book already had.
            Assert.Equal(new object[] { couple.Startbooks.Single().Id, 1, 3, 1234, 5, 2, "ADU" },
                new object[] { model.Startbuch.Id, model.Startbuch.Section.Id, model.Startbuch.Class.Id, model.Startbuch.OriginalPoints, model.Startbuch.OriginalPlacings, model.Startbuch.NextClass.Id, model.Startbuch.AgeGroup.ShortName });

            // Class 9 is outside the seeded classes 1-7, so the message names it.
            model.Barcode = "1912340503";
            Assert.Contains("Klasse 9", model.Message);
            // This code is refused as well, with a non-empty message.
            model.Barcode = "2312340503";
            Assert.NotEmpty(model.Message);
        }
    }
}
