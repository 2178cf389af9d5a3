/*
 * Turns the ticks of a printing view model into print jobs. DoPrintJob walks the report
 * definitions, and for each one that is both ticked and enabled it builds the report object only
 * then, through a factory delegate. It hands that object, with the definition's printer name,
 * copies and a job name, to a new PrintReportPage. Round-bound reports are tried only when a round
 * is given, and the previous round's marking only when such a round exists. Certificates pass
 * through a dialog first, and the result service reruns the whole mapping with its own
 * definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows.Controls;
using DataModel;
using DataModel.Models;
using Scrutinus.Dialogs;
using Scrutinus.Dialogs.DialogViewModels;
using Scrutinus.Localization;
using Scrutinus.PrintModels;
using Scrutinus.Reports.BasicPrinting;
using Scrutinus.Reports.BasicPrinting.CompetitionPrinting;
using Scrutinus.Reports.BasicPrinting.EventPrinting;
using Scrutinus.Reports.BasicPrinting.RoundPrinting;

namespace Scrutinus.Reports
{
    /// <summary>
    /// Prints the reports ticked on the printing pages, each with its own printer and copies.
    /// </summary>
    public static class PrintHelper
    {
        /// <summary>
        /// The page that started printing; a preview window belongs to its window.
        /// </summary>
        public static Page SourcePage { get; set; }

        /// <summary>
        /// Maps each ticked and enabled report to its printer. Reports of the round before need that
        /// round; the result service prints the collected reports defined under Settings.
        /// </summary>
        public static void DoPrintJob(ScrutinusContext context, Competition competition, Round round, PrintingViewModel model, bool preview)
        {
            // Finds the round numbered one less in the same competition. For round 3 this is round
            // 2; for round 1, or with a null round, it is null and the previous round's marking at
            // the end is skipped.
            var previousRound = round == null ? null : context.Rounds.FirstOrDefault(r => r.Competition.Id == round.Competition.Id && r.Number == round.Number - 1);

            // Every report object is built inside a lambda, so an unticked report's constructor
            // never runs. The cover page falls back to the first event in the database when the
            // competition has none, and First throws if there is no event at all.
            Print(model.CoverPage, () => new CoverPagePrinter(competition.Event ?? context.Events.First(), context), Printing.CoverPage, preview);
            Print(model.Officals, () => new OfficialsPrinter(competition), Printing.Officials, preview);
            Print(model.CYROFENPart1, () => new OfficialsPrinter(competition, true), Printing.CYROFENCompetitionReportPart1, preview);
            Print(model.CYROFENAnnex, () => new CouplesResultPrinter(competition, true, Printing.CYROFENAnnex), Printing.CYROFENAnnex, preview);
            // These three definitions share RegisteredCouplesPrinter over this competition alone.
            // They differ in their job name and, for the couple status, in the title argument
            // passed to the printer.
            Print(model.RegisteredCouples, () => new RegisteredCouplesPrinter(new[] { competition }), Printing.RegisteredCouples, preview);
            Print(model.CorrectedStartList, () => new RegisteredCouplesPrinter(new[] { competition }), Printing.CorrectedStartList, preview);
            Print(model.CoupleState, () => new RegisteredCouplesPrinter(new[] { competition }, Printing.StatusOfCouples), Printing.StatusOfCouples, preview);
            // The extra lambda selects participants whose Star is greater than zero.
            Print(model.SeededCouples, () => new RegisteredCouplesPrinter(new[] { competition }, Printing.SeededCouples, p => p.Star > 0), Printing.SeededCouples, preview);
            // Event-wide reports take every competition in the context ordered by start time, not
            // only the competition passed in.
            Print(model.EventCorrectedStartList, () => new RegisteredCouplesPrinter(context.Competitions.OrderBy(c => c.StartTime).ToList()), Printing.EventCorrectedStartList, preview);
            Print(model.ResultSortedByRegions, () => new ResultOrderedByRegions(competition), Printing.ResultOrderedByRegions, preview);
            Print(model.CouplesResult, () => new CouplesResultPrinter(competition), Printing.CouplesResults, preview);
            Print(model.CouplesResultSorted, () => new CouplesResultPrinter(competition, true), Printing.ResultSortedByPlace, preview);
            Print(model.FinalResult, () => new CouplesResultPrinter(competition), Printing.FinalResult, preview);
            // Event reports use the first event in the context rather than the competition's own
            // event.
            Print(model.OverviewOfCompetitions, () => new CompetitionOverviewPrinter(context.Events.First(), context), Printing.OverviewOfCompetitions, preview);
            Print(model.CompetitionOfJudge, () => new CompetitionsByJudgePrinter(context), Printing.CompetitionOfJudge, preview);
            Print(model.ProgramBook, () => new EventProgramBookPrinter(), Printing.ProgramBook, preview);
            Print(model.StartnumberOverview, () => new EventStartNumberOverviewPrinter(context.Competitions.OrderBy(c => c.StartTime).ToList()), Printing.StartnumberOverview, preview);
            Print(model.EventStatistics, () => new EventStatisticsPrinter(context.Events.First(), context), Printing.EventStatistics, preview);
            Print(model.JudgesWorkPlan, () => new JudgesWorkPlanPrinter(competition, true), Printing.JudgesWorkPlan, preview);
            // The officials passed are all officials in the context holding the built-in judge
            // role, matched by role id.
            Print(model.WdsfChecksumOfEvent, () => new WdsfChecksumsEventPrinter(context.Competitions.ToList(), context.Officials.Where(o => o.Roles.Any(r => r.Id == (int)BuiltInRoleType.Judge)).ToList()), Printing.WdsfChecksumOfEvent, preview);
            Print(model.PinCodeJudges, () => new PinCodePrinter(context), Printing.PinCodeJudges, preview);

            // Everything in this block needs a round. With a null round these definitions print
            // nothing even when ticked.
            if (round != null)
            {
                Print(model.Drawing, () => new RoundDrawingPrinter(round, context), Printing.RoundDrawing, preview);
                Print(model.DrawingCouples, () => new DrawingCouples(round, context), Printing.DrawingCouples, preview);
                Print(model.RoundWithNames, () => new CouplesByHeatPrinter(round, context), Printing.HeatsWithNames, preview);
                Print(model.EmptyJudgingSheets, () => new JudgingSheetsPrinter(competition, round), Printing.EmptyJudgingSheets, preview);
                Print(model.MarkingRound, () => new MarkingRoundPrinter(round, context), Printing.MarkingRound, preview);
                // The marking table picks its printer from the round's input type through
                // CreateMarkingPrinter.
                Print(model.MarkingTableTotal, () => CreateMarkingPrinter(round, context), Printing.MarkingTableTotal, preview);
                Print(model.Qualified, () => new QualifiedCouplesPrinter(round, context), Printing.QualifiedCouples, preview);
                Print(model.CouplesDroppedOut, () => new CouplesDroppedOutPrinter(round, context), Printing.CouplesDroppedOut, preview);
                Print(model.FinalTable, () => new FinalTablePrinter(context, round), Printing.FinalTable, preview);
                Print(model.FinalSkatingTable, () => new FinalSkatingTablePrinter(context, round), Printing.FinalSkatingTable, preview);
                Print(model.WdsfChecksums, () => new WdsfChecksumPrinter(round), Printing.WdsfChecksums, preview);
                // Certificates bypass Print. Only the definition's printer is used, and the layout
                // and copies come from the dialog.
                if (IsTicked(model.WinnerCertificate))
                {
                    PrintCertificates(round, model.WinnerCertificate.Printer);
                }

                // Runs DoPrintJob again with the same context, competition, round and preview
                // flag, but with a printing model built from the collected report definition.
                // Everything ticked in that model, including the previous round's marking, is
                // handled by the nested call.
                if (IsTicked(model.ResultService))
                {
                    DoPrintJob(context, competition, round, model.GetResultService(new DefineResultServiceViewModel().CollectedReportDefinition), preview);
                }
            }

            // Only reached when a round numbered one lower exists in the same competition.
            if (previousRound != null)
            {
                Print(model.MarkingLastRound, () => CreateMarkingPrinter(previousRound, context), Printing.MarkingLastRound, preview);
            }
        }

        /// <summary>
        /// The round's marks in the form they were entered: one sum per couple, or crosses per dance.
        /// </summary>
        private static AbstractPrinter CreateMarkingPrinter(Round round, ScrutinusContext context)
        {
            // Only MarkSumOnly rounds get the sums printer, and every other input type gets the
            // per-dance printer. The cast gives both branches of the conditional the common type
            // AbstractPrinter.
            return round.MarksInputType == DataModel.MarkingTypes.MarkSumOnly ? (AbstractPrinter)new MarkingSumsPrinter(round, context) : new MarkingRoundPrinter(round, context);
        }

        public static void PrintDropedOut(ScrutinusContext context, Round round, string printer, int copies, bool preview)
        {
            // Prints directly with an explicit printer and copy count, so no tick or enabled check
            // applies.
            Print(new CouplesDroppedOutPrinter(round, context), printer, copies, Printing.CouplesDroppedOut, preview);
        }

        public static void PrintLaufzettel(Round round, string printer, int copies, bool preview)
        {
            // Each couple's run sheet becomes its own job, in start-number order.
            foreach (var participant in GetLaufzettelParticipants(round))
            {
                PrintLaufzettel(round.Competition, participant, printer, copies, preview);
            }
        }

        /// <summary>
        /// The couples leaving the competition in this round whose book asks for a run sheet
        /// (books generated by the program get none).
        /// </summary>
        public static List<Participant> GetLaufzettelParticipants(Round round)
        {
            // A couple is included only if it did not go on to the next round and its book exists,
            // asks for a run sheet and is not self-generated. The null check on Startbuch comes
            // first, so a couple without a book is dropped before its flags are read.
            return round.Qualifieds.Where(q => !q.QualifiedNextRound
                                               && q.Participant.Startbuch != null && q.Participant.Startbuch.PrintLaufzettel
                                               && !q.Participant.Startbuch.IsSelfGenerated)
                                  .Select(q => q.Participant).OrderBy(p => p.Number).ToList();
        }

        public static void PrintLaufzettel(Competition competition, Participant participant, string printer, int copies, bool preview)
        {
            // The start number is appended to the job name so each sheet's job can be told apart,
            // for example the run-sheet title followed by " 14".
            Print(new LaufzettelPrinter(competition, participant), printer, copies, Printing.Laufzettel + " " + participant.Number, preview);
        }

        public static void PrintPlacingsOfQualifiedCouples(Round round, string printer, int copies, bool preview)
        {
            Print(new QualifiedResultPrinter(round), printer, copies, Printing.ResultOfRound, preview);
        }

        /// <summary>
        /// Prints (or previews) a report built elsewhere, e.g. the check-in's start numbers; an
        /// empty printer name means the default printer.
        /// </summary>
        public static void PrintReport(string printer, int copies, bool preview, AbstractPrinter report, string jobName, bool landscape)
        {
            // Bypasses PrintReportPage and calls the report itself. Orientation comes from the
            // landscape argument rather than the report, and the input bin is null.
            report.PrintDocument(preview, printer, landscape ? PageOrientation.Landscape : PageOrientation.Portrait, copies, jobName, null);
        }

        private static bool IsTicked(PrintDefinition definition)
        {
            // A definition counts only when it is both ticked and enabled, so a ticked but
            // disabled entry prints nothing.
            return definition.Print && definition.Enabled;
        }

        private static void Print(PrintDefinition definition, Func<AbstractPrinter> createPrinter, string jobName, bool preview)
        {
            // The factory is invoked only after this check, which keeps the construction of
            // unticked reports from happening.
            if (IsTicked(definition))
            {
                Print(createPrinter(), definition.Printer, definition.Copies, jobName, preview);
            }
        }

        private static void Print(AbstractPrinter printer, string printerName, int copies, string jobName, bool preview)
        {
            // A new page is used per job because the page keeps the job's settings in fields and,
            // in preview, becomes the content of its own window. The false argument suppresses the
            // print dialog.
            new PrintReportPage().Print(printer, preview, false, printerName, copies, jobName);
        }

        /// <summary>
        /// Certificates need a layout and copies: the certificate dialog asks for them and prints
        /// when closed with OK.
        /// </summary>
        private static void PrintCertificates(Round round, string printer)
        {
            // Every couple entered in the round is offered to the dialog, together with the round
            // and the definition's printer.
            var dialog = new CertificateDialog(round.Qualifieds.Select(q => q.Participant), round, printer);
            // The call does not wait for the dialog. The callback runs when the dialog closes, and
            // printing happens only then.
            MainWindow.MainWindowHandle.ShowDialog(dialog, closed =>
            {
                // The closed dialog's view model supplies the result, round, layout, couples,
                // printer and copies. If the sender is not a CertificateDialog or has another
                // DataContext, viewModel is null and nothing prints.
                var viewModel = (closed as CertificateDialog)?.DataContext as PrintCertificateDialogViewModel;
                if (viewModel?.Result == System.Windows.Forms.DialogResult.OK)
                {
                    // Certificates always go straight to the printer, because preview is fixed to
                    // false here.
                    Print(new WinnerCertificatePrinter(viewModel.Round, viewModel.SelectedDefinition, viewModel.Participants), viewModel.Printer, viewModel.Copies, Printing.WinnerCertificates, false);
                }
            }, 300, 300);
        }
    }
}
