/*
 * Supplies value/display lists for selection controls and the view model behind a competition's
 * result screen. ComboBoxItemSources builds fixed lists of item pairs, mostly with localized text.
 * CompetitionResultViewModel loads the competition of a given round into its own ScrutinusContext
 * and exposes climb-ups, dancing participants and printable slips. Its commands edit climb-ups and
 * disqualifications in that shared context and refresh the CYROFEN checksum. They also upload
 * results to CYROFEN in a separate context and to WDSF on background tasks, each with a fresh
 * context, tracked through one shared task field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Entity.ModelConfiguration.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using General.Rules.PointCalculation;
using Scrutinus.Dialogs;
using Scrutinus.ExternalApi;
using Scrutinus.Localization;
using Scrutinus.PrintModels;
using Scrutinus.Reports;
using DataModel;
using DataModel.Models;
using CyrofenEsvModule;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MahApps.Metro.Controls.Dialogs;
using Scrutinus.Dialogs.DialogViewModels;
using Scrutinus.Properties;

namespace Scrutinus.ViewModels
{
    /// <summary>
    /// Pairs a string value with its display text; GetLocales uses it for language codes.
    /// </summary>
    public class StringItemValue
    {
        public StringItemValue(string value, string text)
        {
            Value = value;
            Display = text;
        }

        public string Display { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Pairs an integer value with its display text, for the numeric selection lists below.
    /// </summary>
    public class ItemValue
    {
        public ItemValue(int value, string text)
        {
            Value = value;
            Display = text;
        }

        public string Display { get; set; }
        public int Value { get; set; }
    }

    /// <summary>
    /// Pairs a MarkingTypes value with its display text for the marking-type list.
    /// </summary>
    public class MarkingTypeItemValue
    {
        public MarkingTypeItemValue(MarkingTypes value, string text)
        {
            Value = value;
            Display = text;
        }

        public string Display { get; set; }
        public MarkingTypes Value { get; set; }
    }

    public class ComboBoxItemSources
    {
        /// <summary>
        /// Gives the first-round options as the codes 1, 2 and 3 with localized labels.
        /// </summary>
        public static IEnumerable<ItemValue> GetFirstRoundType()
        {
            return new List<ItemValue>
            {
                new ItemValue(1, LocalizationService.Resolve(() => Text.OneFirstRound)),
                new ItemValue(2, LocalizationService.Resolve(() => Text.FirstRoundRedance)),
                new ItemValue(3, LocalizationService.Resolve(() => Text.TwoFirstRounds))
            };
        }

        /// <summary>
        /// The language names are fixed literals and are not localized, so each shows in its own
        /// language whatever the current UI language.
        /// </summary>
        public static IEnumerable<StringItemValue> GetLocales()
        {
            return new List<StringItemValue>
            {
                new StringItemValue("en", "English"),
                new StringItemValue("de", "Deutsch")
            };
        }

        /// <summary>
        /// All entries but the last resolve their label through LocalizationService; the Estonia
        /// entry uses a fixed English label.
        /// </summary>
        public static IEnumerable<MarkingTypeItemValue> GetMarkingTypeList()
        {
            return new List<MarkingTypeItemValue>
            {
                new MarkingTypeItemValue(MarkingTypes.Marks, LocalizationService.Resolve(() => Text.Marks)),
                new MarkingTypeItemValue(MarkingTypes.MarksSumOnly, LocalizationService.Resolve(() => Text.MarksSumOnly)),
                new MarkingTypeItemValue(MarkingTypes.PointsJudgingSystem, LocalizationService.Resolve(() => Text.PointsJudgingSystem1)),
                new MarkingTypeItemValue(MarkingTypes.PointsJudgingSystem2, LocalizationService.Resolve(() => Text.PointsJudgingSystem2)),
                new MarkingTypeItemValue(MarkingTypes.Skate, LocalizationService.Resolve(() => Text.Skating)),
                new MarkingTypeItemValue(MarkingTypes.TeamMatch, LocalizationService.Resolve(() => Text.TeamMatch)),
                new MarkingTypeItemValue(MarkingTypes.PointsGeneral, LocalizationService.Resolve(() => Text.PointsGeneral)),
                new MarkingTypeItemValue(MarkingTypes.Estonia, "Beginners Estonia")
            };
        }

        /// <summary>
        /// The next round types SelectQualifiedViewModel.SaveData creates (RoundTypeId); 3 and 4
        /// are not offered here, nor an A/B/C final, for which it creates no rounds.
        /// </summary>
        public static List<ItemValue> GetNextRoundTypes()
        {
            // The values are the integer forms of RoundTypeId, so a selected Value can be cast
            // back to that enum.
            return new List<ItemValue>
            {
                new ItemValue((int)RoundTypeId.Couple1, LocalizationService.Resolve(() => Text.QualificationOrFinalRound)),
                new ItemValue((int)RoundTypeId.Redance, LocalizationService.Resolve(() => Text.Redance)),
                new ItemValue((int)RoundTypeId.BFinal, LocalizationService.Resolve(() => Text.ABFinal)),
                new ItemValue((int)RoundTypeId.SKT, LocalizationService.Resolve(() => Text.Stichrunde))
            };
        }


        /// <summary>
        /// Always starts with the value 0 shown as "-" and adds one entry per allowed star, up to
        /// two. For example, maxStars 1 gives "-" and "*"; 0 or a negative number gives only "-"; 5
        /// gives the same three entries as 2.
        /// </summary>
        public static IEnumerable<ItemValue> GetStarList(int maxStars)
        {
            var stars = new List<ItemValue> { new ItemValue(0, "-") };
            if (maxStars > 0)
                stars.Add(new ItemValue(1, "*"));
            if (maxStars > 1)
                stars.Add(new ItemValue(2, "**"));
            return stars;
        }

        /// <summary>
        /// Offers the star limits 0, 1 and 2 with localized labels.
        /// </summary>
        public static IEnumerable<ItemValue> GetStarTypeList()
        {
            return new List<ItemValue>
            {
                new ItemValue(0, LocalizationService.Resolve(() => Text.NoStars)),
                new ItemValue(1, LocalizationService.Resolve(() => Text.MaxOneStar)),
                new ItemValue(2, LocalizationService.Resolve(() => Text.MaxTwoStar))
            };
        }
    }

    public class CompetitionResultViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared by the climb-up, checksum, save and disqualification code, and passed to the
        /// dialogs it opens, so their changes are persisted by this context's SaveChanges.
        /// </summary>
        private readonly ScrutinusContext context;
        /// <summary>
        /// The last WDSF background task; both WDSF commands check it and return without action
        /// while it is still running.
        /// </summary>
        private Task resultTask;

        /// <summary>
        /// Creates no context, competition or commands, so every property keeps its default null
        /// value.
        /// </summary>
        public CompetitionResultViewModel()
        {
        }

        public CompetitionResultViewModel(int roundId)
        {
            context = new ScrutinusContext();
            // Single throws when no round has this id; the competition is reached through that
            // round's navigation property.
            Competition = context.Rounds.Single(r => r.Id == roundId).Competition;
            // The end time is stamped only the first time the screen opens for an unfinished
            // competition, and saved at once.
            if (!Competition.EndTime.HasValue)
            {
                Competition.EndTime = DateTime.Now;
                context.SaveChanges();
            }
            // The observable copy is separate from Competition.ClimbUps, so additions must go to
            // both, as AddClimbUp does.
            ClimbUps = new ObservableCollection<ClimbUp>(Competition.ClimbUps);
            Classes = context.Classes.ToList();
            Couples = Competition.Participants.OrderBy(p => p.PlaceFrom).Select(p => p.Couple).ToList();
            AddClimbUpCommand = new RelayCommand(AddClimbUp);
            SaveCommand = new RelayCommand(SaveData);
            DeleteClimbUpCommand = new RelayCommand(DeleteClimbUp);
            SendWdsfCommand = new RelayCommand(SendWdsf);
            WdsfCloseCommand = new RelayCommand(WdsfCloseCompetition);
            AddJudgingSheetsCommand = new RelayCommand(AddJudgingSheets);
            SendResultToCyrofenCommand = new RelayCommand(SendResultToCyrofen);
            DisqualifySylabusCommand = new RelayCommand(DisqualifySylabus);
            PrintLaufzettelCommand = new RelayCommand(PrintLaufzettel);
            DisqualifyCommand = new RelayCommand(Disqualify);
            // Only couples that started or ended are listed, best place first;
            // UpdateAfterDisqualification rebuilds the list with the same filter.
            DancingParticipants = new ObservableCollection<Participant>(
                    Competition.Participants.Where(
                        p => p.State == CoupleState.Started || p.State == CoupleState.Ended)
                        .OrderBy(p => p.PlaceFrom));

            // Collects participants whose Startbuch is flagged for a slip. Item1 is the print
            // check box and starts unchecked; Item2 is the display name and Item3 the participant.
            var slips = Competition.Participants.Where(p => p.Startbuch != null && p.Startbuch.PrintLaufzettel)
                .Select(s => new WriteableTuple<bool, string, Participant>(false, s.NiceNameWithNumber, s));
            LaufzettelToPrint = new ObservableCollection<WriteableTuple<bool, string, Participant>>(slips);

            PrintViewModel = new PrintingViewModel();
            // Takes the first available printer, or null when the list is empty.
            SelectedPrinter = PrintViewModel.Printer.FirstOrDefault();
        }

        public ICommand AddClimbUpCommand { get; set; }
        public ICommand AddJudgingSheetsCommand { get; set; }
        public ICommand PrintLaufzettelCommand { get; set; }
        public IEnumerable<Class> Classes { get; set; }
        public ICommand DisqualifyCommand { get; set; }
        /// <summary>
        /// Disqualify reads this grid selection, while AddClimbUp reads SelectedParticipant.
        /// </summary>
        public Participant SelectedParticipantInGrid { get; set; }
        public ObservableCollection<ClimbUp> ClimbUps { get; set; }
        public ObservableCollection<WriteableTuple<bool, string, Participant>> LaufzettelToPrint { get; set; }
        public Competition Competition { get; set; }
        public IEnumerable<Couple> Couples { get; set; }

        public PrintingViewModel PrintViewModel { get; set; }
        public string SelectedPrinter { get; set; }

        public ObservableCollection<Participant> DancingParticipants { get; private set; }
        public ICommand DeleteClimbUpCommand { get; set; }
        public ICommand DisqualifySylabusCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public Class SelectedClass { get; set; }
        public ClimbUp SelectedClimbUp { get; set; }
        public Couple SelectedCouple { get; set; }
        public Participant SelectedParticipant { get; set; }
        public ICommand SendResultToCyrofenCommand { get; set; }
        public ICommand SendWdsfCommand { get; set; }
        public ICommand WdsfCloseCommand { get; set; }

        /// <summary>
        /// Records a manual promotion for SelectedParticipant into its target class and queues a
        /// pre-checked slip for that couple.
        /// </summary>
        private void AddClimbUp()
        {
            if (SelectedParticipant == null)
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.SelectCoupleForClimbup));
                return;
            }

            var climbUp = new ClimbUp
            {
                ClimbupType = ClimbupType.Manual,
                Competition = Competition,
                Couple = SelectedParticipant.Couple,
                NewClass = SelectedParticipant.TargetClass
            };

            SelectedParticipant.ClimbUp = true;
            // Passes the participant's id and target class to the CYROFEN point calculator,
            // working in the shared context.
            CYROFENPointCalculator.UpdateAllParticipants(context, SelectedParticipant.Id, 0, 0, SelectedParticipant.TargetClass, false, true);

            // The climb-up is added to the displayed list, the competition's navigation collection
            // and the context set, so the screen, the entity graph and the database agree.
            ClimbUps.Add(climbUp);
            Competition.ClimbUps.Add(climbUp);
            LaufzettelToPrint.Add(new WriteableTuple<bool, string, Participant>(true, SelectedParticipant.NiceNameWithNumber, SelectedParticipant));
            context.ClimbUps.Add(climbUp);

            // Only under the CYROFEN National rules is the Startbuch (if the couple has one) flagged
            // for a slip and the CYROFEN checksum refreshed, since the checksum covers promotions.
            if (Competition.Event.RuleName == "CYROFEN National")
            {
                if (SelectedParticipant.Startbuch != null)
                {
                    SelectedParticipant.Startbuch.PrintLaufzettel = true;
                }
                RecalculateCheckSum();
            }
            // One save covers the new climb-up, the participant flag, the Startbuch flag and any
            // recomputed checksum.
            context.SaveChanges();
        }


        private void AddJudgingSheets()
        {
            var dlg = new AttachJudgingSheets(Competition.Id);
            MainWindow.MainWindowHandle.ShowDialog(dlg, null, 500, 700);
        }

        /// <summary>
        /// Removes the selected climb-up. Only manual ones may be deleted; generated ones are
        /// refused with a message.
        /// </summary>
        private void DeleteClimbUp()
        {
            if (SelectedClimbUp == null)
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.SelectClimbUpMessage));
                return;
            }
            if (SelectedClimbUp.ClimbupType != ClimbupType.Manual)
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.CannotDeleteGeneratedClimbUps));
                return;
            }
            // The deletion is saved before the displayed list changes.
            context.ClimbUps.Remove(SelectedClimbUp);
            context.SaveChanges();
            ClimbUps.Remove(SelectedClimbUp);
            // The new checksum is written to the competition in the context and stored by the next
            // SaveChanges, for example through SaveData.
            RecalculateCheckSum();
        }

        private void DisqualifySylabus()
        {
            // Uses the final round (round type id 4); First throws when the competition has no
            // such round.
            var finalRound = Competition.Rounds.First(r => r.RoundType.Id == (int)RoundTypes.Final);
            var dlg = new SylabusWarningDialog(context, DancingParticipants, null, finalRound);
            MainWindow.MainWindowHandle.ShowDialog(dlg, null, 300, 300);
        }

        /// <summary>
        /// Continuation for the WDSF tasks. A faulted task carries an AggregateException, so the
        /// loop walks to the innermost exception and shows only its message. Otherwise a fixed
        /// success message is shown.
        /// </summary>
        private void ErrorHandling(Task task)
        {
            if (task.Exception != null)
            {
                Exception e = task.Exception;

                while (e.InnerException != null)
                {
                    e = e.InnerException;
                }

                MainWindow.MainWindowHandle.ShowMessage(e.Message);
            }
            else
            {
                MainWindow.MainWindowHandle.ShowMessage("Task executed successfully!");
            }
        }


        /// <summary>
        /// Recomputes the CYROFEN checksum into the competition. Officials are warned only when a
        /// checksum existed before and its value changed, since printed copies are then out of
        /// date; a first calculation gives no warning.
        /// </summary>
        private void RecalculateCheckSum()
        {
            // The importer gets empty connection values here because only CalculateChecksum is
            // called on it.
            var api = new CyrofenApiImporter("", "", "", context);
            string oldsum = Competition.CyrofenChecksum;
            api.CalculateChecksum(Competition);
            // Example: an old sum of null gives no warning whatever the new value; an old sum that
            // differs from the new one does.
            if (oldsum != null && oldsum != Competition.CyrofenChecksum)
            {
                MainWindow.MainWindowHandle.ShowMessage("Die CYROFEN Checksumme für dieses Turnier hat sich geändert. Falls bereits Checksummen für die Funktionäre gedruckt wurden, müssen diese nun neu gedruckt werden!");
            }
        }

        private void SaveData()
        {
            // The checksum is computed first so that the following save stores it with the other
            // pending changes.
            RecalculateCheckSum();
            context.SaveChanges();
        }

        /// <summary>
        /// Uploads results to the CYROFEN service in a separate context, then judging sheets. A failure
        /// in the sheet upload is shown as a message and does not undo the recorded result upload.
        /// </summary>
        private void SendResultToCyrofen()
        {
            using (var uploadContext = new ScrutinusContext())
            {
                // A fresh context reads the competition as stored, so changes still unsaved in the
                // screen's context are not part of the upload.
                var competition = uploadContext.Competitions.Single(c => c.Id == Competition.Id);
                // The CYROFEN importer is given the WDSFApiUser and WDSFApiPassword settings as
                // credentials.
                var importer = new CyrofenApiImporter(Settings.Default.CyrofenApiUrl, Settings.Default.WDSFApiUser, Settings.Default.WDSFApiPassword, uploadContext);
                var messages = importer.SaveResult(competition);
                // Whatever SaveResult changed is saved first; the upload time and flag are set and
                // saved separately after the messages are shown.
                uploadContext.SaveChanges();
                string msg = string.Join("\r\n", messages);
                MainWindow.MainWindowHandle.ShowMessage(msg);
                competition.LastCyrofenUpload = DateTime.Now;
                competition.CyrofenResultUploaded = true;
                uploadContext.SaveChanges();
                try
                {
                    bool paperSheetsSent = false;
                    bool digitalSheetsSent = false;
                    // Paper sheets count as sent as soon as any are attached and SendJudgingSheets
                    // returns.
                    if (competition.JudgingSheets.Any())
                    {
                        importer.SendJudgingSheets(competition);
                        paperSheetsSent = true;
                    }
                    // A single empty message keeps the later Join valid when only paper sheets are
                    // uploaded.
                    string[] sheetMessages = { "" };
                    // Digital sheets come from the first round's EjudgeData when it has any. If
                    // the competition has no rounds, First throws here and the catch reports it as
                    // a sheet upload error.
                    if (competition.Rounds.First().EjudgeData.Any())
                    {
                        sheetMessages = importer.SendDigitalJudgingSheets(competition);
                        digitalSheetsSent = true;
                    }
                    else if (Directory.Exists(Settings.Default.MobileControlExchange))
                    {
                        // The mobile-control exchange folder is the fallback. It counts as sent
                        // only when the call returns at least one message.
                        sheetMessages = importer.SendDigitalJudgingSheetsFromMobileControl(Settings.Default.MobileControlExchange, competition);
                        digitalSheetsSent = sheetMessages != null && sheetMessages.Length > 0;

                    }

                    // The warning appears only when no sheets of either kind were sent and the
                    // competition is not canceled.
                    if (paperSheetsSent || digitalSheetsSent)
                    {
                        MainWindow.MainWindowHandle.ShowMessage(string.Join("\r\n", sheetMessages),
                            "Wertungsrichterzettel hochgeladen.", MessageDialogStyle.Affirmative);
                    }
                    else
                    {
                        //skip messages for canceled competitions
                        if (!competition.Canceled)
                        {
                            MainWindow.MainWindowHandle.ShowMessage("Achtung! Keine Wertungsrichterzettel hochgeladen!");
                        }
                    }
                }
                catch (Exception ex)
                {
                    MainWindow.MainWindowHandle.ShowMessage("Fehler beim Hochladen der Wertungsrichterzettel!\r\n" + ex.Message);
                }
            }
        }

        private void SendWdsf()
        {
            // A running task blocks a new send; a canceled, completed or faulted one does not.
            if (resultTask != null && !resultTask.IsCanceled && !resultTask.IsCompleted && !resultTask.IsFaulted)
                return;

            // The question is asked on the calling thread before the task starts, and the task
            // captures the answer.
            var shouldIClear = MainWindow.MainWindowHandle.ShowMessage("Should I clear all previously upploaded data before sending the final results?", "Clear Data?",
                MessageDialogStyle.AffirmativeAndNegative);

            resultTask = Task.Factory.StartNew(() =>
            {
                // The background task loads the competition into its own context rather than using
                // the screen's context.
                var context = new ScrutinusContext();
                var competition = context.Competitions.Single(c => c.Id == Competition.Id);

                var client = new WdsfApiClient(context, competition);
                if (shouldIClear == MessageDialogResult.Affirmative)
                {
                    // Teams or couples are cleared according to the type of the first
                    // participant's couple in the screen's competition. First throws when there
                    // are no participants, and ErrorHandling then reports it.
                    if (Competition.Participants.First().Couple is Team)
                    {
                        client.ClearAllTeams();
                    }
                    else
                    {
                        client.ClearAllParticipants();
                    }
                    // The participants' external ids are reset and saved by the SaveChanges at the
                    // end of the task, together with the sent results.
                    foreach (var participant in context.Participants.Where(p => p.Competition.Id == competition.Id))
                    {
                        participant.ExternalId = null;
                    }
                    client.ClearOfficials();
                }
                // Sends the competition's current round, loaded into the task's context.
                client.SendResults(context.Rounds.Single(r => r.Id == competition.CurrentRound.Id));
                // The status is set to "Processing" after the results; WdsfCloseCompetition sets
                // "Closed" separately.
                client.SetStatus("Processing");
                context.SaveChanges();
            });
            // ErrorHandling runs when the task ends, whether it failed or not.
            resultTask.ContinueWith(ErrorHandling);
        }

        private void WdsfCloseCompetition()
        {
            // Uses the same resultTask guard as SendWdsf, so closing cannot start while a send is
            // still running.
            if (resultTask != null && !resultTask.IsCanceled && !resultTask.IsCompleted && !resultTask.IsFaulted)
                return;

            resultTask = Task.Factory.StartNew(() =>
            {
                var localContext = new ScrutinusContext();
                var competition = localContext.Competitions.Single(c => c.Id == Competition.Id);

                var client = new WdsfApiClient(localContext, competition);
                // Only the remote status changes; the task saves nothing locally.
                client.SetStatus("Closed");
            });
            resultTask.ContinueWith(ErrorHandling);
        }


        /// <summary>
        /// Prints one copy of each checked slip on SelectedPrinter.
        /// </summary>
        private void PrintLaufzettel()
        {
            foreach (var tuple in LaufzettelToPrint.Where(t => t.Item1))
            {
                PrintHelper.PrintLaufzettel(Competition, tuple.Item3, SelectedPrinter, 1, false);
            }
        }

        private void Disqualify()
        {
            if (SelectedParticipantInGrid == null)
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.SelectCoupleToDisqualify));
            }
            else
            {
                // The dialog works on the round with the highest Number and gets the shared
                // context, so its changes wait for the save in UpdateAfterDisqualification.
                var round = Competition.Rounds.OrderBy(r => r.Number).Last();
                var dlg =
                    new DisqualifiyCouple(new DisqualifyCoupleViewModel(context, round.Id, SelectedParticipantInGrid.Id));
                MainWindow.MainWindowHandle.ShowDialog(dlg, UpdateAfterDisqualification, 400, 200);
            }
        }

        /// <summary>
        /// Dialog callback: saves what the dialog changed in the shared context, then rebuilds the
        /// dancing list with the constructor's filter and order, so couples whose state is no
        /// longer Started or Ended drop out.
        /// </summary>
        private void UpdateAfterDisqualification(object sender)
        {
            context.SaveChanges();
            var round = Competition.Rounds.OrderBy(r => r.Number).Last();
            DancingParticipants.Clear();
            foreach (var p in Competition.Participants.Where(
                        p => p.State == CoupleState.Started || p.State == CoupleState.Ended)
                        .OrderBy(p => p.PlaceFrom))
            {
                DancingParticipants.Add(p);
            }
        }
    }
}
