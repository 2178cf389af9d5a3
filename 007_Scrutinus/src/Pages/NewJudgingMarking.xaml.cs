/*
 * Provides the page for entering and importing marks under the new judging system for one round,
 * and for handing round data to external systems. The constructor clears empty markings and starts
 * a background task. That task builds one view model per qualified participant, holding a marking
 * per dance and judge, and then fills up to ten per-dance grids on the UI thread. Exports write a
 * configuration file and a data file for the judging devices. Imports read result files back into
 * the same view models, save them and recalculate points and places. Other handlers send results
 * to the WDSG export and the WDSF API, and leaving the page copies the results onto the
 * participants.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using DataModel;
using DataModel.Export;
using DataModel.Helpers;
using DataModel.Models;
using DataModel.ModelHelper;
using General.Extensions;
using General.NewJudgingSystem;
using Scrutinus.ExternalApi;
using Scrutinus.Localization;
using Scrutinus.Properties;

namespace Scrutinus.Pages
{
    /// <summary>
    /// Interaction logic for NewJudgingMarking.xaml
    /// </summary>
    public partial class NewJudgingMarking : ScrutinusPage
    {
        /// <summary>
        /// Stays null until GenerateViewData runs in the constructor's task. The grids, ImportData
        /// and ImportFile all use this one list.
        /// </summary>
        private List<NewJudgingMarkingViewModel> viewModels;

        public NewJudgingMarking(int competitionId, int roundId) : base(competitionId, roundId, false)
        {
            InitializeComponent();
            // For competition 42 in round 2 this gives "<input folder>\42_2". It is the same
            // folder ExportEjudgeData writes to when the section postfix is empty.
            ImportPath.Text = Settings.Default.NewJudgingSystemInputFolder + "\\" + competitionId + "_" +
                              GetRoundNumber();
            // The markings of this round that hold no score are deleted before the view data is
            // rebuilt; imported scores stay. GenerateViewData then reuses the kept markings and
            // recreates one zero marking per participant, dance and judge for the others.
            context.Database.ExecuteSqlCommand("DELETE FROM Markings WHERE Round_Id = {0} AND Mark20 = 0 AND MarkA = 0 AND MarkB = 0 AND MarkC = 0 AND MarkD = 0", roundId);
            // The task below and every later handler on this page use this new context.
            context = new ScrutinusContext();
            // Loading and saving the markings runs off the UI thread. Only the grid setup is
            // marshalled back through Dispatcher.Invoke, after GenerateViewData has set
            // viewModels.
            var task = new Task(delegate
            {
                MainWindow.MainWindowHandle.ReportStatus("Removing old Judgments", 0, 100);
                var _round = context.Rounds.Single(r => r.Id == currentRoundId);
                GenerateViewData(_round);
                MainWindow.MainWindowHandle.ReportStatus("Building Grid", 0, 100);
                Dispatcher.Invoke(new Action(() =>
                {
                    // The totals grid starts with the qualifieds as loaded.
                    // CalculatePointsAndPlaces replaces this source after an import.
                    TotalGrid.ItemsSource = _round.Qualifieds;
                    var grids = new List<DataGrid>() { Dance1, Dance2, Dance3, Dance4, Dance5, Dance6, Dance7, Dance8, Dance9, Dance10, };
                    var captions = new List<Label>() { DanceName1, DanceName2, DanceName3, DanceName4, DanceName5, DanceName6, DanceName7, DanceName8, DanceName9, DanceName10, };
                  
                    MainWindow.MainWindowHandle.ReportStatus("Generating Data-Grid", 0, 100);
                    int i = 0;
                    // Each dance gets one grid in SortOrder. Every grid shares the same view model
                    // list, and the columns built for that dance pick its markings through the
                    // converter parameter.
                    foreach (var round in _round.DancesInRound.OrderBy(d => d.SortOrder))
                    {
                        GenerateDataGrid(grids[i], round);
                        grids[i].ItemsSource = viewModels;
                        i++;
                    }

                    // Grids and captions beyond the round's dance count are collapsed. A round
                    // with three dances shows Dance1 to Dance3 and hides the other seven.
                    for (int j = _round.DancesInRound.Count; j < grids.Count; j++)
                    {
                        grids[j].Visibility = Visibility.Collapsed;
                        captions[j].Visibility = Visibility.Collapsed;
                    }
                    MainWindow.MainWindowHandle.ReportStatus("", 0, 100);
                }));
            });
          
            task.Start();
            // This runs on the UI thread while the task may still be running. list[0] requires the
            // round to have at least one dance. The captions follow SortOrder, as the grids do.
            var list = CurrentRound.DancesInRound.OrderBy(d => d.SortOrder).ToList();
            DanceName1.Content = list[0].Dance.DanceName;
            DanceName2.Content = (list.Count > 1 ? list[1].Dance.DanceName : "");
            DanceName3.Content = (list.Count > 2 ? list[2].Dance.DanceName : "");
            DanceName4.Content = (list.Count > 3 ? list[3].Dance.DanceName : "");
            DanceName5.Content = (list.Count > 4 ? list[4].Dance.DanceName : "");
            DanceName6.Content = (list.Count > 5 ? list[5].Dance.DanceName : "");
            DanceName7.Content = (list.Count > 6 ? list[6].Dance.DanceName : "");
            DanceName8.Content = (list.Count > 7 ? list[7].Dance.DanceName : "");
            DanceName9.Content = (list.Count > 8 ? list[8].Dance.DanceName : "");
            DanceName10.Content = (list.Count > 9 ? list[9].Dance.DanceName : "");
        }

       
       
        /// <summary>
        /// Leaving the page is never blocked.
        /// </summary>
        public override bool AllowToLeave()
        {
            return true;
        }

        /// <summary>
        /// Moving on is never blocked, whether or not marks have been imported.
        /// </summary>
        public override bool CanMoveNext()
        {
            bool result = true;

            return result;
        }

        protected override void OnNextInternal()
        {
            //Copy points and places to the participants
            var round = GetCurrentRound();
            // Each participant's points and place range are copied from its qualified entry in
            // this round. In a final, every participant is also set to CoupleState.Final.
            foreach (var qual in round.Qualifieds)
            {
                qual.Participant.Points = qual.Points;
                qual.Participant.PlaceFrom = qual.PlaceFrom;
                qual.Participant.PlaceTo = qual.PlaceTo;
                if (round.RoundType.Id == (int)RoundTypes.Final)
                {
                    qual.Participant.State = CoupleState.Final;
                }
            }

            // A final marks both the round and the competition as finished. All changes are saved
            // together in the one SaveChanges below.
            if (round.RoundType.Id == (int)RoundTypes.Final)
            {
                round.Competition.State = CompetitionState.Finished;
                round.State = CompetitionState.Finished;
            }
            context.SaveChanges();
        }

        /// <summary>
        /// This page sets up its data in the constructor, so this is left empty.
        /// </summary>
        protected override void SetViewModel()
        {
        }

        private void BtnExportEjudge_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Section 3 is exported twice, as two folders split by dance id. Dances 1 to 5 get
            // postfix "S" and dances 6 to 10 get postfix "L". Every other section gets one folder
            // with no postfix and, in effect, no dance filter.
            if (Competition.Section.Id == 3)
            {
                ExportEjudgeData("S",1,5);
                ExportEjudgeData("L", 6, 10);
            }
            else
            {
                ExportEjudgeData("",1,999);
            }
        }

        private void ExportEjudgeData(string section, int minDanceId, int maxDanceId)
        {
            // The folder is named competition id, postfix, underscore, round marker. For
            // competition 42, postfix "S" and round 2 this gives "\42S_2". A final gives "\42S_F".
            string outputPath = Settings.Default.NewJudgingSystemInputFolder +
            string.Format("\\{0}{2}_{1}", Competition.Id, CurrentRound.RoundType.IsFinal ? "F" : GetRoundNumber(),section);
            

            if (!Directory.Exists(outputPath))
            {
                Directory.CreateDirectory(outputPath);
            }

            // Both files land in the same folder: JsConfiguration.xml first, then data.xml.
            WriteJsConfiguration(outputPath);
            WriteXmlData(outputPath, minDanceId, maxDanceId,section);
        }

        private void WriteJsConfiguration(string path)
        {
            // The message does not stop the export. Without components the file is still written,
            // with an empty Components element.
            if (!Competition.CompetitionType.JudgingComponents.Any())
            {
                MainWindow.MainWindowHandle.ShowMessage("No components configures. Select the right competition type or enter components manually in the jsConfiguration.xml file");
            }
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("JSConfiguration");
            doc.AppendChild(root);

            XmlElement version = doc.CreateElement("JSVersion");
            version.SetAttribute("Version", "JS3");
            // IsFormation is "true" only for section ids 6 and 7.
            version.SetAttribute("IsFormation",  Competition.Section.Id == 6 || Competition.Section.Id == 7 ? "true" : "false" );
            version.SetAttribute("Section",Competition.Section.SectionName);
            root.AppendChild(version);

            XmlElement judgingData = doc.CreateElement("JudgingData");
            judgingData.SetAttribute("MinScore","0");
            judgingData.SetAttribute("MaxScore", "10");
            // Devices score from 0 to 10 in steps of 0.25. The cut-off comes from the round and is
            // written with a decimal point, as the interval is.
            judgingData.SetAttribute("Intervall", "0.25");
            judgingData.SetAttribute("CutOff", CurrentRound.Js3CutOffValue.ToString(CultureInfo.InvariantCulture));
            root.AppendChild(judgingData);


            XmlElement components = doc.CreateElement("Components");
            root.AppendChild(components);
            // Components are written in their Order. Weight uses the invariant culture, so it
            // always has a decimal point.
            foreach (var c in Competition.CompetitionType.JudgingComponents.OrderBy(o=>o.Order))
            {
                XmlElement component = doc.CreateElement("Component");
                component.SetAttribute("ShortName",c.Code);
                component.SetAttribute("Name", c.Code);
                component.SetAttribute("Weight",c.Weight.ToString(CultureInfo.InvariantCulture));
                component.InnerText = c.Description;
                components.AppendChild(component);
            }


            // The document holds no declaration node, so only the element tree is written. It is
            // indented with one tab per level.
            var sw = new StreamWriter(path +"\\JsConfiguration.xml");
            var xw = new XmlTextWriter(sw);
            xw.Formatting = Formatting.Indented;
            xw.IndentChar = '\t';
            xw.Indentation = 1;
            doc.WriteContentTo(xw);
            sw.Close();
        }

        private void WriteXmlData(string path, int minDanceId, int maxDanceId, string folderPostfix )
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Data");
            doc.AppendChild(root);

            XmlElement evt = doc.CreateElement("Event");
            root.AppendChild(evt);
            // The event id carries the section postfix, for example "42S". This keeps the two
            // exports of a split section apart.
            evt.SetAttribute("Id",Competition.Id + folderPostfix);
            evt.SetAttribute("WdsfId", Competition.ExternalId);
            evt.SetAttribute("Section", Competition.Section.SectionName);
            evt.AppendChild(CreateXmlElement(doc, "RoundNumber", GetRoundNumber()));
            // IsFinal is read from Competition.CurrentRound here, while RoundNumber and
            // PlaceOffset come from the page's CurrentRound.
            evt.AppendChild(CreateXmlElement(doc, "IsFinal", Competition.CurrentRound.RoundType.IsFinal ? "true" : "false"));
            evt.AppendChild(CreateXmlElement(doc, "Title", Competition.Title));
            evt.AppendChild(CreateXmlElement(doc, "PlaceOffset", CurrentRound.PlaceOffset.ToString()));

            XmlElement dances = doc.CreateElement("Dances");
            root.AppendChild(dances);
            // Only dances whose id lies in the range given by the caller are listed, in SortOrder.
            foreach (var dance in CurrentRound.DancesInRound.Where(d=>d.Dance.Id >= minDanceId && d.Dance.Id <=maxDanceId).OrderBy(d => d.SortOrder))
            {
                XmlElement cDance = doc.CreateElement("Dance");
                dances.AppendChild(cDance);
                cDance.SetAttribute("ShortName", dance.Dance.ShortName);
                cDance.SetAttribute("LongName", dance.Dance.DanceName);
                
            }

            XmlElement judges = doc.CreateElement("Judges");
            root.AppendChild(judges);
            // Judges are sorted by Sign here. The marking grids keep the order returned by
            // GetJudges.
            foreach (var judge in Competition.GetJudges().OrderBy(j => j.Sign))
            {
                XmlElement cJudge = doc.CreateElement("Judge");
                judges.AppendChild(cJudge);
                cJudge.SetAttribute("Name",judge.NiceName);
                cJudge.SetAttribute("Country", judge.Club);
                // A judge without a MIN, or without a PIN, gets an empty attribute rather than a
                // missing one.
                cJudge.SetAttribute("MIN", judge.MIN.HasValue ? judge.MIN.ToString() : "");
                cJudge.SetAttribute("Sign", judge.Sign);
                cJudge.SetAttribute("Pin", judge.PinCode ?? "");
                // WdsfSign repeats the local Sign.
                cJudge.SetAttribute("WdsfSign", judge.Sign);
                
                
            }

            XmlElement couples = doc.CreateElement("Couples");
            root.AppendChild(couples);
            foreach (var qualified in CurrentRound.Qualifieds)
            {
                XmlElement couple = doc.CreateElement("Couple");
                couples.AppendChild(couple);
                string contestantName = "";
                // A team is written as "TeamName|Theme|Trainer". A couple is written as
                // "FirstMan_LastMan/FirstWoman_LastWoman".
                if (qualified.Participant.Couple is Team)
                {
                    var t = qualified.Participant.Couple as Team;
                    contestantName = string.Format("{0}|{1}|{2}", t.TeamName, t.Theme, t.Trainer);
                }
                else
                {
                    contestantName = qualified.Participant.Couple.FirstMan + "_" + qualified.Participant.Couple.LastMan + "/" +
                                     qualified.Participant.Couple.FirstWoman + "_" + qualified.Participant.Couple.LastWoman;
                }

                // The country text is looked up by long name. If no match is found, the stored
                // text is written as is instead of the IOC code. SingleOrDefault throws if two
                // entries share a long name.
                var country = context.CountryCodes.SingleOrDefault(c => c.LongName == qualified.Participant.Couple.Country);

                couple.SetAttribute("Name", contestantName);
                couple.SetAttribute("Country", country != null ? country.IocCode : qualified.Participant.Couple.Country);
                couple.SetAttribute("MIN",qualified.Participant.Couple.Team_Id);
                couple.SetAttribute("Number", qualified.Participant.Number.ToString());
                
            }

            var heats = HeatsHelper.GetHeats(context, currentRoundId);
            // The Heats element is written only when heats exist for the round.
            if (heats.Keys.Count > 0)
            {
            XmlElement allHeats = doc.CreateElement("Heats");
            root.AppendChild(allHeats);           
            foreach (var danceRound in CurrentRound.DancesInRound.Where(d=>d.Dance.Id >= minDanceId && d.Dance.Id <= maxDanceId).OrderBy(d => d.SortOrder))
            {
                // Single requires exactly one heats entry for each exported dance, otherwise it
                // throws. Each heat is written as a comma-separated list of participant numbers,
                // for example "12,15,21".
                var dance = heats.Keys.Single(d => d.Dance.Id == danceRound.Dance.Id);
                foreach (var heat in heats[dance])
                {
                    var numbers = heat.Select(h => h.Number).ToList();
                    string participants = String.Join(",", numbers);
                    XmlElement cHeat = doc.CreateElement("Heat");
                    allHeats.AppendChild(cHeat);
                    cHeat.SetAttribute("Couples", participants);
                    cHeat.SetAttribute("Dance",danceRound.Dance.ShortName);
                }
            }
            }

            // data.xml is written the same way as JsConfiguration.xml.
            var sw = new StreamWriter(path + "\\data.xml");
            var xw = new XmlTextWriter(sw);
            xw.Formatting = Formatting.Indented;
            xw.IndentChar = '\t';
            xw.Indentation = 1;
            doc.WriteContentTo(xw);
            sw.Close();
        }

        /// <summary>
        /// Returns "R" for a redance and "F" for any final round. Otherwise it returns the round
        /// number, less one if any earlier round was a redance. Round 3 after a redance in round 2
        /// gives "2", and without a redance it gives "3".
        /// </summary>
        private string GetRoundNumber()
        {
            if (CurrentRound.RoundType.Id == (int)RoundTypes.Redance)
            {
                return "R";
            }
            else if (CurrentRound.RoundType.IsFinal)
            {
                return "F";
            }
            else
            {
                if (Competition.Rounds.Where(r => r.Number < CurrentRound.Number).Any(r => r.RoundType.Id == (int)RoundTypes.Redance))
                {
                    return (CurrentRound.Number - 1).ToString();
                }
                else
                {
                    return CurrentRound.Number.ToString();
                }
            }
        }

        /// <summary>
        /// Builds an element whose only content is the given text.
        /// </summary>
        private XmlElement CreateXmlElement(XmlDocument doc, string name, string value)
        {
            XmlElement result = doc.CreateElement(name);
            result.InnerText = value;
            return result;
        }
        private void BtnExportWDSG_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var task = new Task(delegate
            {
                var thisRound = GetCurrentRound();

                // In round 1 the overall export is written. In later rounds the previous round,
                // number minus one, is exported. SingleOrDefault can return null there, and then
                // firstRound.Id throws inside the task; the error is shown when the task ends.
                if (thisRound.Number == 1)
                {
                    ExportWDSG.ExportOverall(Settings.Default.WDSGExportFolder, thisRound, context);
                }
                else
                {
                    Round firstRound =
                        context.Rounds.SingleOrDefault(r =>
                            r.Competition.Id == thisRound.Competition.Id && r.Number == thisRound.Number - 1);
                    ExportWDSG.ExportWDSGFile(context, firstRound.Id, Settings.Default.WDSGExportFolder);
                }
            });
            // CheckErrorResult runs when the task ends, whether it succeeded or failed.
            task.Start();
            task.ContinueWith(CheckErrorResult);
        }

        private void BtnWdsfApi_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The status is sent before roundToSend is checked. It is sent even when there is no
            // previous round and the method returns early.
            WdsfApiClient client = new WdsfApiClient(context, Competition);
            client.SetStatus("InProgress");
            // The round sent is the one before the current round. In the first round nothing is
            // found, and the method returns without sending results.
            var roundToSend = context.Rounds.SingleOrDefault(r =>
                   r.Competition.Id == competitionId && r.Number == CurrentRound.Number - 1);
            
            if(roundToSend == null){return;}
            var task = new Task(delegate
            {
                //clear all participants for the first round, or for the second round when a redance round exists
                if (roundToSend.Number == 1 || roundToSend.Number == 2 &&  roundToSend.Competition.Rounds.Any(r=>r.RoundType.Id==2))
                {
                    client.ClearAllParticipants();
                    foreach (var qualified in roundToSend.Qualifieds)
                    {
                        // After the remote list is cleared, each qualified participant's
                        // ExternalId is set to null before the results are sent.
                        qualified.Participant.ExternalId = null;
                    }
                    
                }
                client.SendResults(roundToSend);
            });
            task.Start();
            task.ContinueWith(CheckErrorResult);
        }

        /// <summary>
        /// Task faults arrive wrapped in an AggregateException. The loop walks down to the
        /// innermost exception and shows only its message. A task without an exception shows
        /// nothing.
        /// </summary>
        private void CheckErrorResult(Task task)
        {
            if (task.Exception != null)
            {
                Exception exception = task.Exception;
                while (exception.InnerException != null)
                {
                    exception = exception.InnerException;
                }

                MainWindow.MainWindowHandle.ShowMessage(exception.Message);
            }
        }

        
        /// <summary>
        /// The round is reloaded from the context, so the imported marks saved there are used.
        /// Points and places come from the JS3 calculator with the round's cut-off and the
        /// components in Order. The result becomes the totals grid's source, so this must run on
        /// the UI thread.
        /// </summary>
        private void CalculatePointsAndPlaces()
        {
            var components = Competition.CompetitionType.JudgingComponents.OrderBy(o => o.Order).ToList();
            var round = context.Rounds.Single(r => r.Id == currentRoundId);
            var calculator = PointPlaceCalculatorFactory.GetPointPlaceCalculator(NewJudgingSystemCaluclationType.JS3, round.Js3CutOffValue);
            TotalGrid.ItemsSource = calculator.CalculatePointsAndPlaces(context, round,components);
        }

        /// <summary>
        /// Adds a number column, then one column per judge headed by the judge's Sign. Each judge
        /// column binds the view model's Marking dictionary through ViewModelConverter, with the
        /// dance and judge as the converter parameter.
        /// </summary>
        private void GenerateDataGrid(DataGrid danceGrid, DanceInRound danceInRound)
        {
            var officials = context.Competitions.Single(c => c.Id == competitionId).GetJudges();      

            DataGridTextColumn numberCol = new DataGridTextColumn();
            numberCol.Header = "No.";
            numberCol.Binding = new System.Windows.Data.Binding("Participant.Number");
            danceGrid.Columns.Add(numberCol);
            

            ViewModelConverter converter = new ViewModelConverter();

            foreach (var judge in officials)
            {

                DataGridTextColumn judgeCol = new DataGridTextColumn();
                judgeCol.Header = judge.Sign;

                System.Windows.Data.Binding binding = new System.Windows.Data.Binding("Marking");
                binding.Converter = converter;
                binding.ConverterParameter = (new BindingParameter() { Dance = danceInRound.Dance, Judge = judge });
                judgeCol.Binding = binding;

                danceGrid.Columns.Add(judgeCol);
            }
        }


        /// <summary>
        /// Builds a view model for each qualified participant. Each view model maps each dance in
        /// the round to a map from each judge to that judge's Marking. An existing marking for that
        /// round, participant, judge and dance is reused; otherwise a zero marking is created and
        /// added. With five couples, two dances and seven judges this makes 70 entries.
        /// </summary>
        private void GenerateViewData(Round round)
        {

            viewModels = new List<NewJudgingMarkingViewModel>();
            var qualifieds = round.Qualifieds;
            int i = 0;
            // Automatic change detection is off while many markings are added. It is turned back
            // on only after the explicit DetectChanges and SaveChanges below.
            context.Configuration.AutoDetectChangesEnabled = false;
            foreach(var qual in qualifieds)
            {
                // Progress is reported before each participant, from 0 up to one less than the
                // count.
                MainWindow.MainWindowHandle.ReportStatus("Generatring View - Data", i, qualifieds.Count);
                i++;
                NewJudgingMarkingViewModel vm = new NewJudgingMarkingViewModel()
              { Participant = qual.Participant, Marking =  new Dictionary<Dance, Dictionary<Official, Marking>>() };


                viewModels.Add(vm);
                foreach(var dance in round.DancesInRound)
                {
                    var judgeList = new Dictionary<Official, Marking>();
                    vm.Marking.Add(dance.Dance, judgeList);
                    foreach (var judge in round.Competition.GetJudges())
                    {
                        // SingleOrDefault throws if more than one marking matches the same round,
                        // participant, judge and dance.
                        var existing = context.Markings.SingleOrDefault(m => m.Round.Id == round.Id
                                                                             && m.Participant.Id == qual.Participant.Id &&
                                                                             m.Judge.Id == judge.Id &&
                                                                             m.Dance.Id == dance.Dance.Id);
                        if (existing == null)
                        {
                            existing = new Marking(qual.Participant, round, dance.Dance, judge)
                            {
                                Round = round,
                                Participant = qual.Participant,
                                Dance = dance.Dance,
                                Judge = judge,
                                Mark20 = 0.0
                            };

                        context.Markings.Add(existing);
                        }
                        // Both reused and new markings go into the dictionary that ImportFile
                        // writes to and the grid converter reads.
                        judgeList.Add(judge, existing);
                    }
                }


            }

            MainWindow.MainWindowHandle.ReportStatus("Saving...", 0, 100);
            
            context.ChangeTracker.DetectChanges();
            context.SaveChanges();
            context.Configuration.AutoDetectChangesEnabled = true;

          

        }



    
        /// <summary>
        /// A folder that does not exist returns silently. The file list is read on the UI thread,
        /// and every path containing "Result_" is imported in turn on a background task.
        /// </summary>
        private void ImportData_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!Directory.Exists(ImportPath.Text))
            {
                return;
            }

            var files = Directory.GetFiles(ImportPath.Text);

            var task = new Task(delegate
            {
                try
                {
                    var resultFiles = files.Where(f => f.Contains("Result_")).ToList();
                    int i = 0;
                    foreach (var file in resultFiles)
                    {
                        i++;
                        MainWindow.MainWindowHandle.ReportStatus("Reading File", i, resultFiles.Count);
                        ImportFile(file);
                    }

                    MainWindow.MainWindowHandle.ReportStatus("Calculating Places", 0, 100);
                    // After all files are read, each view model raises its marking event and
                    // points and places are recalculated. Both steps run on the UI thread.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        foreach (var model in viewModels)
                        {
                            model.RaiseMarkingEvent();
                        }
                        CalculatePointsAndPlaces();
                    }));
                    MainWindow.MainWindowHandle.ReportStatus("", 0, 100);
                }
                catch (Exception ex)
                {
                    MainWindow.MainWindowHandle.ShowMessage("Could not import file :" + ex.Message);
                }
            });
            task.Start();
        }

        /// <summary>
        /// Each line holds five fields separated by semicolons: judge sign, dance short name,
        /// participant number, component type, value. For "X;Y;12;2;8.75", the marking of couple 12
        /// in dance Y by judge X gets MarkB = 8.75, Mark20 = 8.75 and MarkingComponent = 2.
        /// </summary>
        private void ImportFile(string file)
        {
            bool couldNotFindAll = false;
            StreamReader reader = new StreamReader(file);
            string error = "";
            while (!reader.EndOfStream)
            {
                string line = reader.ReadLine();
                string[] split = line.Split(';');

                string danceShortName = split[1];
                string judgeSign = split[0];
                // Single throws when the dance short name or the judge sign is not found exactly
                // once in the database. That ends the whole import.
                Dance dance = context.Dances.Single(d => d.ShortName == danceShortName);
                Official judge = context.Officials.Single(o => o.Sign == judgeSign);
                int participant = Int32.Parse(split[2]);
                int type = Int32.Parse(split[3]);
                var valueStr = split[4];
                double result = valueStr.SafeParse();

                // A number with no view model is skipped. After the file is read, one message
                // reports that some couples were not found.
                var resultVm = viewModels.SingleOrDefault(v => v.Participant.Number == participant);
                if (resultVm != null)
                {
                    if (!resultVm.Marking.ContainsKey(dance))
                    {
                        // A dance not in this round is skipped. Only the last such message is kept
                        // and shown once per file.
                        error = LocalizationService.Resolve(()=>Text.DanceNotFound);
                    }
                    else
                    {

                        var judgesResult = resultVm.Marking[dance];

                        // Types 1 to 4 fill MarkA to MarkD. Any other type sets only Mark20 and
                        // MarkingComponent.
                        switch (type)
                        {
                            case 1:
                                judgesResult[judge].MarkA = result;
                                break;
                            case 2:
                                judgesResult[judge].MarkB = result;
                                break;
                            case 3:
                                judgesResult[judge].MarkC = result;
                                break;
                            case 4:
                                judgesResult[judge].MarkD = result;
                                break;
                        }
                        // Mark20 is overwritten by every line for the same judge and dance, so it
                        // ends with the value from the last line read.
                        judgesResult[judge].Mark20 = result;
                        judgesResult[judge].MarkingComponent = type;
                    }
                }
                else
                {
                    couldNotFindAll = true;
                }
            }

            if (error != "")
            {
                MainWindow.MainWindowHandle.ShowMessage(error);
            }
            // Each file is saved on its own, after its lines are processed and before the next
            // file is read.
            context.SaveChanges();
            if (couldNotFindAll)
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(()=>Text.CouldNotFindAllCouples));
            }
        }
    }
}
