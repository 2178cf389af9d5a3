/*
 * Builds and runs the print jobs for a round of a competition. GetPrintJobs picks the report
 * definitions whose collection stage fits the round's type, number and marking state. It wraps
 * each one in a view model ticked for printing and removes duplicates with
 * PrintReportDestinctComparer. The caller can untick jobs before passing them to Print. Print
 * chooses the round each job reports on, creates the report class named in the definition by
 * reflection, fills its constructor through GetConstructorArguments, and sends the result to the
 * configured print queue. Winner certificates instead open a dialog, and its close callback prints
 * them.
 */
using DataModel;
using DataModel.Models;
using NLog;
using Scrutinus.Dialogs;
using Scrutinus.Dialogs.DialogViewModels;
using Scrutinus.Pages;
using Scrutinus.Reports;
using Scrutinus.Reports.BasicPrinting;
using Scrutinus.Reports.BasicPrinting.CompetitionPrinting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Scrutinus.Helper
{
    /// <summary>
    /// Two jobs are equal when they share the report type string and the printer name. A job with
    /// no definition or no printer equals nothing, so every such job survives Distinct. GetHashCode
    /// joins the type string and the printer name; with no printer only the type string is hashed.
    /// </summary>
    class PrintReportDestinctComparer : IEqualityComparer<PrintReportViewModel>
    {
        public bool Equals(PrintReportViewModel x, PrintReportViewModel y)
        {
            if (x.PrintDefinition == null || y.PrintDefinition == null)
                return false;

            if (x.PrintDefinition.Printer == null || y.PrintDefinition.Printer == null)
                return false;

            return x.PrintDefinition.PrintReportType.Equals(y.PrintDefinition.PrintReportType) &&
                   x.PrintDefinition.Printer.Name.Equals(y.PrintDefinition.Printer.Name);
        }

        public int GetHashCode(PrintReportViewModel obj)
        {
            return (obj.PrintDefinition.PrintReportType + obj.PrintDefinition.Printer?.Name).GetHashCode();
        }
    }

    public static class PrintManagerHelper
    {
        public static void Print(ScrutinusContext context, Competition competition, Round round, IEnumerable<PrintReportViewModel> printJobs)
        {
            // This is the round numbered one lower in the same competition, e.g. round 2 when
            // round is 3. It is null when no such round exists.
            var prevRound = context.Rounds.FirstOrDefault(r =>
                r.Competition.Id == round.Competition.Id && r.Number == round.Number - 1);

            // One page object is reused for every job and every participant below.
            var printPage = new PrintReportPage();


            foreach (var printJob in printJobs.Where(p => p.Print))
            {
                AbstractPrinter printer;
                var roundToPrint = round;

                // Jobs of the page-against-queued and after-qualification stages report on the
                // previous round when there is one. A final that already has markings keeps the
                // final itself, so its results are printed rather than those of the round before.
                if (printJob.PrintDefinition.PrintCollectionType == PrintCollectionType.PageAgainstQueued ||
                    printJob.PrintDefinition.PrintCollectionType == PrintCollectionType.AfterQualificationRound)
                {
                    if (prevRound != null)
                    {
                        roundToPrint = prevRound;
                    }

                    if (round.RoundType.Id == (int) RoundTypeEnum.Final && round.Markings.Any())
                    {
                        roundToPrint = round;
                    }
                }

                // On a final, qualified participants of roundToPrint are grouped by Points. If
                // every group has one member, e.g. points 1, 2 and 3, the skating table job is
                // skipped. Any two participants with equal points make it print.
                if (printJob.PrintDefinition.PrintReportType.Contains("FinalSkatingTablePrinter") &&
                    round.RoundType.Id == (int)RoundTypeEnum.Final)
                {
                    if(roundToPrint.Qualifieds.GroupBy(q => q.Participant.Points).All(
                        g => g.Count() == 1))
                        continue;
                }

                

                // The dialog gets the qualified participants of round together with roundToPrint
                // and the job's queue name. The actual printing is left to
                // CertificateDialogClosed.
                if (printJob.PrintDefinition.PrintReportType.Contains("WinnerCertificatePrinter"))
                {
                    var dlg = new CertificateDialog(round.Qualifieds.Select(q => q.Participant), roundToPrint,
                        printJob.PrintDefinition.Printer?.PrintQueueName);

                    MainWindow.MainWindowHandle.ShowDialog(dlg, CertificateDialogClosed, 300, 300);
                }
                else
                {
                    // Run sheets are one document per couple of the round that needs one, the other
                    // reports one document each.
                    var participants = printJob.PrintDefinition.PrintReportType.Contains("LaufzettelPrinter")
                        ? PrintHelper.GetLaufzettelParticipants(roundToPrint)
                        : new List<Participant> { null };
                    // For reports other than run sheets, the single null entry makes this loop run
                    // once with no participant.
                    foreach (var participant in participants)
                    {
                        #region Construct Printer

                        // Construction can throw, for example the unknown-type exception from
                        // GetConstructorArguments or an exception from the report's own
                        // constructor. Such a failure is logged and only this document is skipped,
                        // so the other participants and jobs still print.
                        try
                        {
                            printer = ConstructPrinter(printJob.PrintDefinition.PrintReportType, context, competition, roundToPrint, participant);
                        }
                        catch (Exception ex)
                        {

                            ScrutinusContext.WriteLogEntry(ex);
                            continue;
                        }

                        #endregion

                        // ConstructPrinter returns null when the report type name cannot be
                        // resolved to a type.
                        if (printer == null)
                        {
                            continue;
                        }

                        // The job's copies, report name and input bin go with it. The queue name
                        // and input bin are both null when the definition has no printer.
                        printPage.Print(printer, false, false, printJob.PrintDefinition.Printer?.PrintQueueName,
                            printJob.Copies, printJob.PrintDefinition.ReportName, printJob.PrintDefinition.Printer?.InputBin);
                    }
                }
            }
        }


        public static IEnumerable<PrintReportViewModel> GetPrintJobs(ScrutinusContext context, Competition competition,
            Round round, Round previousRound)
        {
            var jobList = new List<PrintReportViewModel>();

            // A null round gives an empty job list. A null previousRound is passed on and only
            // leaves out the stages that depend on it.
            if (round != null)
            {
                jobList.AddRange(GetRoundPrintJobs(context, round, previousRound));
            }

            return jobList;
        }

        private static void CertificateDialogClosed(object obj)
        {
            // Certificates print only when the dialog's view model reports OK. Any other result,
            // or a different DataContext, prints nothing.
            if ((obj as CertificateDialog)?.DataContext is PrintCertificateDialogViewModel viewModel)
            {
                if (viewModel.Result == System.Windows.Forms.DialogResult.OK)
                    PrintCertificate(viewModel);
            }
        }

        private static void PrintCertificate(PrintCertificateDialogViewModel viewModel)
        {
            // One printer covers all the participants chosen in the dialog, using its selected
            // definition, queue and copy count.
            var certPrinter = new WinnerCertificatePrinter(viewModel.Round, viewModel.SelectedDefinition,
                viewModel.Participants);
            var printPage = new PrintReportPage();
            printPage.Print(certPrinter, false, false, viewModel.Printer, viewModel.Copies, "Certificates");
        }

        private static IEnumerable<PrintReportViewModel> GetRoundPrintJobs(ScrutinusContext context, Round round,
            Round previousRound)
        {
            var list = new List<PrintReportViewModel>();

            // The stages the print manager dialog defines: before the first, a later or the final
            // round (no marks yet, with the reports after the previous round), after the final.
            var isFinal = round.RoundType.Id == (int)RoundTypeEnum.Final;
            // For example, round 2 of a qualification with no markings and a previous round gets
            // BeforeQualificationRound and AfterQualificationRound. A final with markings gets
            // only AfterFinalRound. A non-final round with markings gets no stage here.
            var stages = new List<PrintCollectionType>();
            if (!round.Markings.Any())
            {
                stages.Add(round.Number == 1 ? PrintCollectionType.BeforeFirstRound
                    : isFinal ? PrintCollectionType.BeforeFinalRound : PrintCollectionType.BeforeQualificationRound);
                if (previousRound != null)
                {
                    stages.Add(PrintCollectionType.AfterQualificationRound);
                }
            }
            else if (isFinal)
            {
                stages.Add(PrintCollectionType.AfterFinalRound);
            }

            list.AddRange(context.PrintReportDefinitions
                .Where(r => stages.Contains(r.PrintCollectionType))
                .Select(p => new PrintReportViewModel()
                {
                    Print = true,
                    Copies = p.Copies,
                    PrintDefinition = p
                }));

            if (round.RoundType.Id == (int)RoundTypeEnum.Final)
            {
                // If any mark is above zero, certificate jobs are added and the list returns at
                // once. In that case the jury, page-against-queued and pairing jobs are not added
                // and Distinct is not applied. A final with no marks, or only zero marks, gets
                // BeforeRound jobs and continues.
                if (round.Markings.Any(m => m.Mark > 0))
                {
                    list.AddRange(context.PrintReportDefinitions
                        .Where(
                            r => r.PrintCollectionType == PrintCollectionType.PrintCerts)
                        .Select(p => new PrintReportViewModel()
                        {
                            Print = true,
                            Copies = p.Copies,
                            PrintDefinition = p
                        }));
                    return list;
                }
                else
                {
                    list.AddRange(context.PrintReportDefinitions
                        .Where(r => r.PrintCollectionType == PrintCollectionType.BeforeRound)
                        .Select(p => new PrintReportViewModel()
                        {
                            Print = true,
                            Copies = p.Copies,
                            PrintDefinition = p
                        }));

                }
            }

            // Jury jobs are added only before the first round has any markings.
            if (round.Number == 1 && !round.Markings.Any())
            {
                list.AddRange(context.PrintReportDefinitions
                    .Where(
                        r => r.PrintCollectionType == PrintCollectionType.PrintJury)
                    .Select(p => new PrintReportViewModel()
                    {
                        Print = true,
                        Copies = p.Copies,
                        PrintDefinition = p
                    }));
            }

            // These jobs are added whenever a previous round is given, which matches Print sending
            // them to that round.
            if (previousRound != null)
            {
                list.AddRange(context.PrintReportDefinitions
                    .Where(
                        r => r.PrintCollectionType == PrintCollectionType.PageAgainstQueued)
                    .Select(p => new PrintReportViewModel()
                    {
                        Print = true,
                        Copies = p.Copies,
                        PrintDefinition = p
                    }));
            }


            // Pairing jobs belong only to input rounds.
            if(round.RoundType.Id == (int) RoundTypeEnum.InputRound)
            {
                list.AddRange(context.PrintReportDefinitions
                    .Where(
                        r => r.PrintCollectionType == PrintCollectionType.Pairing)
                    .Select(p => new PrintReportViewModel()
                    {
                        Print = true,
                        Copies = p.Copies,
                        PrintDefinition = p
                    }));
            }
            

            // Distinct keeps the first job of each duplicate pair, so the order of the additions
            // above decides which job, and which copy count, survives.
            return list.Distinct(new PrintReportDestinctComparer());
        }

        private static AbstractPrinter ConstructPrinter(string reportType, ScrutinusContext context, Competition competition,
            Round round, Participant participant)
        {
            // reportType must be a namespace-qualified type name, with the assembly name when the
            // class lies outside this assembly and the core library. Print's Contains checks match
            // on parts of this same string.
            var prnType = Type.GetType(reportType);
            if (prnType == null)
            {
                return null;
            }

            // Only public constructors are returned. When there are several, the one used depends
            // on reflection order, which the framework does not guarantee.
            var ctor = prnType.GetConstructors().FirstOrDefault();
            if (ctor == null)
            {
                return (AbstractPrinter)Activator.CreateInstance(prnType);
            }

            return (AbstractPrinter)ctor.Invoke(GetConstructorArguments(ctor, context, competition, round, participant));
        }

        /// <summary>
        /// The arguments of a report's constructor by their types (an optional one keeps its default,
        /// so the report prints in its plain form); a type not known here throws.
        /// </summary>
        public static object[] GetConstructorArguments(System.Reflection.ConstructorInfo ctor, ScrutinusContext context,
            Competition competition, Round round, Participant participant)
        {
            var parameters = ctor.GetParameters();
            var arguments = new List<object>();
            // Arguments are built in parameter order, as ctor.Invoke needs. A defaulted parameter
            // keeps its default even when its type is listed below. Types must match exactly, so a
            // parameter typed List<Competition> or a base class reaches the throw. Every required
            // bool gets true. IEnumerable<Competition> gets a one-item list holding the
            // competition. Participant is null except for run sheets.
            foreach (var param in parameters)
            {
                if (param.HasDefaultValue)
                {
                    arguments.Add(param.DefaultValue);
                }
                else if (param.ParameterType == typeof(ScrutinusContext))
                {
                    arguments.Add(context);
                }
                else if (param.ParameterType == typeof(Competition))
                {
                    arguments.Add(competition);
                }
                else if (param.ParameterType == typeof(Round))
                {
                    arguments.Add(round);
                }
                else if (param.ParameterType == typeof(IEnumerable<Competition>))
                {
                    arguments.Add(new List<Competition>() { competition });
                }
                else if (param.ParameterType == typeof(IEnumerable<Official>))
                {
                    arguments.Add(competition.GetJudges());
                }
                else if (param.ParameterType == typeof(Participant))
                {
                    arguments.Add(participant);
                }
                else if (param.ParameterType == typeof(DataModel.ReportModels.MarkingV2Model))
                {
                    arguments.Add(new DataModel.ReportModels.MarkingV2Model(context, round));
                }
                else if (param.ParameterType == typeof(bool))
                {
                    arguments.Add(true);
                }
                else
                {
                    throw new Exception("Unknown Type " + param.ParameterType + " in PrintManagerHelper");
                }
            }

            return arguments.ToArray();
        }
    }
}
