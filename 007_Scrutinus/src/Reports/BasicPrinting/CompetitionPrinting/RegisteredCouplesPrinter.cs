/*
 * Prints the participants of one or more competitions into a single document, with one table and
 * one count line per competition. The constructor drives the process directly. It calls
 * CreateDocument once, then for each competition sets Competition and the titles and calls
 * CreateCustomContent, and finally calls FinalizeDocument once. A selection predicate and an
 * optional title let callers print a subset, e.g. the seeded couples. The defaults print everyone
 * under the registered couples or registered teams title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using DataModel;
using DataModel.Models;
using GalaSoft.MvvmLight.Ioc;
using Scrutinus.Localization;
using Scrutinus.Reports.Attributes;
using Scrutinus.Reports.BasicPrinting;

namespace Scrutinus.Reports.BasicPrinting.CompetitionPrinting
{
    /// <summary>
    /// Print the registered couples
    /// </summary>
    [CanPrintBeforeFirstRound(true)]
    [CanPrintBeforeQualificationRound(true)]
    [CanPrintBeforeFinalRound(true)]
    public class RegisteredCouplesPrinter : GenericTablePrinter<Participant>
    {
        private FixedPage page;
        /// <summary>
        /// Filter applied to each competition's participants; the constructor ensures it is never
        /// null.
        /// </summary>
        private readonly Func<Participant, bool> selection;

        /// <summary>
        /// Create a printer; a title and a selection print some of the couples with their state
        /// (e.g. the seeded couples)
        /// </summary>
        public RegisteredCouplesPrinter(IEnumerable<Competition> competitions, string title = null, Func<Participant, bool> selection = null)
        {
            // Without a selection, every participant is accepted.
            this.selection = selection ?? (p => true);

            ShowComplexHeader = false;
            ShowSimpleHeader = true;
            CreateDocument();

            foreach (var competition in competitions)
            {
                Competition = competition;
                CompetitionTitle = competition.Title;
                RoundTitle = "";
                // A competition with no Section counts as couples, not teams.
                if (competition.Section != null && competition.Section.IsTeam)
                {
                    DocumentTitle = LocalizationService.Resolve(() => Printing.RegisteredTeams);
                }
                else
                {
                    DocumentTitle = LocalizationService.Resolve(() => Printing.RegisteredCouples); 
                } 
                // A title passed by the caller overrides both default titles for every
                // competition.
                DocumentTitle = title ?? DocumentTitle;
                // Called once per competition. Each call starts its own page with CreatePage, so
                // the competitions are printed in the order given.
                CreateCustomContent();
            }

            FinalizeDocument();

        }
    

    protected override void CreateCustomContent()
        {
            // Filtered first, then ordered by Number.
            dataList = Competition.Participants.Where(selection).OrderBy(p => p.Number).ToList();
            columns = new List<ColumnDescriptor<Participant>>()
            {
                new ColumnDescriptor<Participant>()
                {
                    // The Auto width sizes the star column to its content, and the other five
                    // columns share the rest in the ratio 1:5:2:1:2.
                    Header ="",
                    ValueFunc = (Participant p) => p.StarString,
                    Width = new GridLength(1,GridUnitType.Auto)
                },
                new ColumnDescriptor<Participant>()
                {
                    Header ="",
                    ValueFunc = (Participant p) => p.Number,
                    Width = new GridLength(1,GridUnitType.Star)
                },
                new ColumnDescriptor<Participant>()
                {
                    Header ="",
                    ValueFunc = (Participant p) => p.Couple.NiceName,
                    Width = new GridLength(5,GridUnitType.Star)
                },
                new ColumnDescriptor<Participant>()
                {
                    Header ="",
                    ValueFunc = (Participant p) => p.Couple.Country,
                    Width = new GridLength(2,GridUnitType.Star)
                },
                new ColumnDescriptor<Participant>()
                {
                    Header ="",
                    ValueFunc = (Participant p) => p.Couple.Region,
                    Width = new GridLength(1,GridUnitType.Star)
                },
                new ColumnDescriptor<Participant>()
                {
                    Header ="",
                    ValueFunc = (Participant p) => p.StateString,
                    Width = new GridLength(2,GridUnitType.Star)
                }
            };
            DoCreateHeader = false;
            // The extra 0.5 cm plus 30 dots is added to CurrentTopInDots before CreatePage.
            CurrentTopInDots += AbstractPrinter.DotsFromCm(0.5) + 30;
            page = CreatePage();
            // Keeps the page the table starts on. PrintTable may return a later page, and the
            // count line belongs on this first page.
            var firstPage = page;
            page = PrintTable(page, false);
            // The count is written only when the document has pages; it is placed at a fixed 2.0
            // cm from the top of firstPage.
            if (Doc.Pages.Any())
            {
                // The first number is all couples printed; the second counts only those in
                // CoupleState.Normal.
                AddText(firstPage, 
                    string.Format(LocalizationService.Resolve(() => Text.NumberCouples),
                        dataList.Count,
                        dataList.Count(p => p.State == CoupleState.Normal)), 2.0,LeftPageMargin, 12);
            }
        }

    }
}
