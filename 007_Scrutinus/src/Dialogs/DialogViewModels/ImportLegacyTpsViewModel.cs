/*
 * Imports a legacy TPS data set into the local database on a background task: it loads the TPS
 * model from the two configured paths, then adds couples, officials and competitions in that
 * order. The order matters because competitions find their participants' couples by external id
 * and their officials by sign, so those rows must already be saved. All steps share one context
 * and the tpsModel field, which is set at the start of the task. Competitions reach the navigation
 * list through the dispatcher captured at construction, and a faulted import clears the status
 * report and shows the innermost error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using GalaSoft.MvvmLight.Command;

using MahApps.Metro.Controls.Dialogs;

using DataModel;
using DataModel.Models;
using Scrutinus.Localization;

/*
 * Create an instance of the TPS model
 * Fill the local database:
 * 1. Couples (Contestant list from TPS Model)
 * 4. Competitions
 *  a. Competition Timetable and basic Competition attributes
 *  b. Participants
 *  c. Officials
 */

namespace Scrutinus.Dialogs.DialogViewModels
{
    public class ImportLegacyTpsViewModel
    {
        public ICommand CloseCommand { get; set; }
        public ICommand ImportLegacyTpsCommand { get; set; }

        /// <summary>
        /// One context serves every import step; each step saves before a later step queries the
        /// rows it added.
        /// </summary>
        private readonly ScrutinusContext context;
        /// <summary>
        /// Captured on the thread that creates the view model, so the navigation list is updated on
        /// that thread while the import itself runs on a worker thread.
        /// </summary>
        private readonly Dispatcher dispatcher;

        /// <summary>
        /// Set at the start of each import run; every Import method reads from it, so none of them
        /// may run before ImportLegacyTpsAsync has created it.
        /// </summary>
        private TPSModel.Model tpsModel;
        public string TpsCompetitionPath { get; set; }
        public string TpsInfPath { get; set; }


        public ImportLegacyTpsViewModel()
        {
            context = new ScrutinusContext();
            dispatcher = Dispatcher.CurrentDispatcher;
            ImportLegacyTpsCommand = new RelayCommand(ImportLegacyTps, false);
            CloseCommand = new RelayCommand(Close, false);
            // Default folder for the TPS info files; TpsCompetitionPath has no default and is
            // passed to the model as given.
            TpsInfPath = @"c:\TPS7\DatFiles";
        }

        private void Close()
        {
            MainWindow.MainWindowHandle?.CloseDialog();
        }



        /// <summary>
        /// Matches the short name ignoring case, so "abc" finds "ABC"; with no match it falls back
        /// to the age group with Id 7, and First throws if that row is missing.
        /// </summary>
        private AgeGroup GetAgeGroup(string shortName)
        {
            AgeGroup ageGroup = context.AgeGroups.FirstOrDefault(a => a.ShortName.ToLower() == shortName.ToLower());
            if (ageGroup == null)
            {
                ageGroup = context.AgeGroups.First(g => g.Id == 7);
            }
            return ageGroup;
        }

        /// <summary>
        /// Unlike GetAgeGroup the match is case-sensitive; with no match the class with Id 8 is
        /// used, and First throws if that row is missing.
        /// </summary>
        private Class GetClass(string shortClass)
        {
            Class clazz = context.Classes.FirstOrDefault(c => c.ClassShortName == shortClass);
            if (clazz == null)
            {
                clazz = context.Classes.First(c => c.Id == 8);
            }
            return clazz;
        }

        /// <summary>
        /// Maps the TPS role text to a role row by fixed Id; any other text, null included, falls
        /// back to the same role as "Scrutineer" (Id 3). Single throws unless exactly one row has
        /// the Id.
        /// </summary>
        private Role GetRoleFromTpsString(string tpsRole)
        {
            switch (tpsRole)
            {
                case "Judge":
                    return context.Roles.Single(r => r.Id == (int)BuiltInRoleType.Judge);

                case "Scrutineer":
                    return context.Roles.Single(r => r.Id == 3);

                case "Associate":
                    return context.Roles.Single(r => r.Id == 4);

                case "Speaker":
                    return context.Roles.Single(r => r.Id == 5);
            }

            return context.Roles.Single(r => r.Id == 3);
        }


        private Section GetSection(string section)
        {
            // Falls back to the first section when the name is not found; First throws if the
            // table is empty.
            return context.Sections.FirstOrDefault(s => s.SectionName == section) ?? context.Sections.First();
        }


        /// <summary>
        /// Reuses the first stored event, or creates one when the table is empty, so every imported
        /// competition hangs off that single event.
        /// </summary>
        private void ImportCompetitions()
        {
            Event importEvent;
            if (context.Events.Any())
            {
                importEvent = context.Events.First();
            }
            else
            {
                importEvent = new Event() { Title = "Sample Cup 2015", Executor = "Sample Town / Sample Club" };
                context.Events.Add(importEvent);
            }
            context.SaveChanges();

            MainWindow.MainWindowHandle?.ReportStatus("Couples", 0, tpsModel.Competitions.Count);
            int index = 0;

            foreach (TPSModel.Competition tpsCompetition in tpsModel.Competitions)
            {
                MainWindow.MainWindowHandle?.ReportStatus("Competitions... ", index, tpsModel.Competitions.Count);
                index++;

                // The TPS id becomes a zero-padded external id, e.g. 7 gives "0007" while 12345
                // stays "12345"; every competition starts with type Id 1, 12 couples per heat, TPS
                // marking and a skating final.
                Competition competition = new Competition
                {
                    Event = importEvent,
                    Title = tpsCompetition.Title,
                    AgeGroup = GetAgeGroup(tpsCompetition.AgeGroup),
                    Section = GetSection(tpsCompetition.Section),
                    Class = GetClass(tpsCompetition.StartClassGerman),
                    CompetitionType = context.CompetitionTypes.Single(c => c.Id == 1),
                    ExternalId = tpsCompetition.Id.ToString("0000"),
                    DefaultCouplesPerHeat = 12,
                    StartTime = tpsCompetition.StartTime,
                    FirstRoundType = (int)RoundTypes.First,
                    MarkingType = MarkingTypes.Tps,
                    FinalType = MarkingTypes.Skating
                };
                context.Competitions.Add(competition);
                // Saved before the competition goes to the navigation list, so it already has its
                // database key there; Invoke blocks the worker until the dispatcher thread has
                // added it.
                context.SaveChanges();
                dispatcher.Invoke(() =>
                    MainWindow.MainWindowHandle?.AddCompetitionToNavigationList(competition));

                // Throws on an unknown dance code, which faults the whole import; rows saved
                // before that point stay in the database.
                IEnumerable<Dance> dances = GetDances(tpsCompetition.Dances);

                foreach (Dance dance in dances)
                {
                    // Each dance takes its DefaultOrder, so the order of the codes in the TPS list
                    // does not decide the dance order.
                    DancesInCompetition danceInCompetition = new DancesInCompetition
                    {
                        Competition = competition,
                        Dance = dance,
                        DanceOrder = dance.DefaultOrder,
                        IsSolo = false
                    };
                    context.DancesCompetition.Add(danceInCompetition);
                }

                context.SaveChanges();

                // Each couple is found by the TPS couple id as text, matching the ExternalId
                // written in ImportCouples; First throws if that couple was not imported. The
                // participant takes the competition's age group and class.
                foreach (TPSModel.Competitor tpsParticipant in tpsCompetition.Couples)
                {
                    Participant participant = new Participant
                    {
                        Couple = context.Couples.First(c => c.ExternalId == tpsParticipant.Couple.Id.ToString()),
                        Number = tpsParticipant.Number,
                        Competition = competition,
                        State = CoupleState.Permitted,
                        AgeGroup = competition.AgeGroup,
                        Class = competition.Class
                    };

                    context.Participants.Add(participant);
                }

                context.SaveChanges();

                // Officials are matched by the sign written in ImportOfficials; the role comes
                // from the TPS role text and is also added to the official's own roles unless a
                // role with the same Id is already there.
                foreach (TPSModel.OfficalWithRole officalWithRole in tpsCompetition.Officals)
                {
                    OfficialInCompetition official = new OfficialInCompetition
                    {
                        Competition = competition,
                        Official = context.Officials.First(o => o.Sign == officalWithRole.Offical.Sign),
                        Role = GetRoleFromTpsString(officalWithRole.Role)
                    };

                    context.OfficialCompetition.Add(official);
                    if (!official.Official.Roles.Any(r => r.Id == official.Role.Id))
                    {
                        official.Official.Roles.Add(official.Role);
                    }
                }

                context.SaveChanges();

                // Judges always get the judge role, whatever their TPS entry says, and it is added
                // to the official's roles the same way as in the loop above.
                foreach (TPSModel.OfficalWithRole officalWithRole in tpsCompetition.Judges)
                {
                    OfficialInCompetition official = new OfficialInCompetition
                    {
                        Competition = competition,
                        Official = context.Officials.First(o => o.Sign == officalWithRole.Offical.Sign),
                        Role = context.Roles.Single(r => r.Id == (int)BuiltInRoleType.Judge)  // This is a judge
                    };
                    if (!official.Official.Roles.Any(r => r.Id == official.Role.Id))
                    {
                        official.Official.Roles.Add(official.Role);
                    }

                    context.OfficialCompetition.Add(official);
                }
            }

            // Saves the judges of the last competition; those of earlier competitions are saved by
            // the next iteration's SaveChanges calls.
            context.SaveChanges();
        }

        /// <summary>
        /// Turns TPS dance codes into dance rows by fixed Id, keeping the input order and any
        /// duplicates; e.g. ["T", "Q"] gives the dances with Ids 2 and 5. Any other code throws.
        /// </summary>
        private IEnumerable<Dance> GetDances(List<string> dances)
        {
            List<Dance> dancesNeeded = new List<Dance>();

            foreach (string tpsDance in dances)
            {
                switch (tpsDance)
                {
                    case "LW":
                        dancesNeeded.Add(context.Dances.Single(dance => dance.Id == 1));
                        break;

                    case "T":
                        dancesNeeded.Add(context.Dances.Single(dance => dance.Id == 2));
                        break;

                    case "WW":
                        dancesNeeded.Add(context.Dances.Single(dance => dance.Id == 3));
                        break;

                    case "SL":
                        dancesNeeded.Add(context.Dances.Single(dance => dance.Id == 4));
                        break;

                    case "Q":
                        dancesNeeded.Add(context.Dances.Single(dance => dance.Id == 5));
                        break;

                    case "S":
                        dancesNeeded.Add(context.Dances.Single(dance => dance.Id == 6));
                        break;

                    case "CC":
                        dancesNeeded.Add(context.Dances.Single(dance => dance.Id == 7));
                        break;

                    case "R":
                        dancesNeeded.Add(context.Dances.Single(dance => dance.Id == 8));
                        break;

                    case "PD":
                        dancesNeeded.Add(context.Dances.Single(dance => dance.Id == 9));
                        break;

                    case "J":
                        dancesNeeded.Add(context.Dances.Single(dance => dance.Id == 10));
                        break;

                    default:
                        throw new Exception("Unknown dance " + tpsDance);
                }
            }

            return dancesNeeded;
        }


        /// <summary>
        /// Adds one couple per TPS couple and saves once at the end; the TPS id is kept as text in
        /// ExternalId for the participant lookup in ImportCompetitions.
        /// </summary>
        private void ImportCouples()
        {
            MainWindow.MainWindowHandle?.ReportStatus("Couples", 0, tpsModel.Couples.Count);

            foreach (TPSModel.Couple tpsCouple in tpsModel.Couples)
            {
                Couple couple = new Couple
                {
                    FirstMan = tpsCouple.FirstNameHe,
                    LastMan = tpsCouple.LastNameHe,
                    FirstWoman = tpsCouple.FirstNameShe,
                    LastWoman = tpsCouple.LastNameShe,
                    Country = tpsCouple.Country,
                    ExternalId = tpsCouple.Id.ToString()
                };
                context.Couples.Add(couple);
            }

            context.SaveChanges();
        }

        private void ImportLegacyTps()
        {
            // A failed import removes the status report and shows its innermost error.
            ImportLegacyTpsAsync().ContinueWith(t =>
            {
                MainWindow.MainWindowHandle?.RemoveStatusReport();
                MainWindow.MainWindowHandle?.ShowMessage(t.Exception.GetBaseException().Message);
            }, TaskContinuationOptions.OnlyOnFaulted);

        }

        /// <summary>
        /// Runs the model load and the three import steps in order on a thread-pool task; the
        /// dialog is closed right after the task starts, without waiting for it. The returned task
        /// faults with the first exception any step throws.
        /// </summary>
        public Task ImportLegacyTpsAsync()
        {
            Task importTask = Task.Factory.StartNew(() =>
            {
                // Built inside the task, so the paths are read as they are when the task runs.
                tpsModel = new TPSModel.Model(TpsCompetitionPath, null, TpsInfPath, 0);
                ImportCouples();
                ImportOfficials();
                ImportCompetitions();
                MainWindow.MainWindowHandle?.RemoveStatusReport();
            });
            Close();
            return importTask;
        }

        /// <summary>
        /// Adds one official per TPS official and saves once; the Sign stored here is the key
        /// ImportCompetitions uses to find officials.
        /// </summary>
        private void ImportOfficials()
        {
            MainWindow.MainWindowHandle?.ReportStatus("Officials", 0, tpsModel.Couples.Count);

            foreach (TPSModel.Offical tpsOfficial in tpsModel.Officals)
            {
                Official official = new Official
                {
                    Firstname = tpsOfficial.FirstName,
                    Lastname = tpsOfficial.LastName,
                    Sign = tpsOfficial.Sign,
                    Club = tpsOfficial.Club
                };
                context.Officials.Add(official);
            }

            context.SaveChanges();
        }
    }
}
