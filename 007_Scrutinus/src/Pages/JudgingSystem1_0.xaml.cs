/*
 * Drives one judging-system round page. It builds a score view model for each dance and qualified
 * couple and a total for each couple, shows them in grids built in code, and keeps totals and
 * places current through PropertyChanged handlers. A change to a dance score runs UpdateTotal,
 * which sums that couple's dance totals into its total model, and a Total change runs
 * UpdatePlaces, which ranks every couple again. Markings come in from Result_*.txt files in the
 * folder the eJudge export writes to, and they replace the round's stored markings. Moving on
 * writes totals and places back to the database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DataModel;
using DataModel.Export;
using DataModel.Models;
using General.Extensions;
using MahApps.Metro.Controls.Dialogs;
using Scrutinus.Localization;
using Scrutinus.Localization.Annotations;
using Scrutinus.ViewModels;
using Text = Scrutinus.Localization.Text;
using Scrutinus.Properties;

namespace Scrutinus.Pages
{
    /// <summary>
    /// Interaktionslogik für JudgingSystem1_0.xaml
    /// </summary>
	public partial class JudgingSystem1_0 : ScrutinusPage
	{
        /// <summary>
        /// One entry per qualified couple, holding the sum over all dances and the resulting place
        /// range; OnNextInternal saves these values.
        /// </summary>
        List<TotalViewModel> _totalList = new List<TotalViewModel>();
        /// <summary>
        /// One entry per dance and qualified couple, so 3 dances and 8 couples give 24 entries.
        /// </summary>
        List<JudgingSystem1ViewModel> _viewData = new List<JudgingSystem1ViewModel>();

		public JudgingSystem1_0(int competitionId, int roundId) : base(competitionId, roundId, false)
		{
			InitializeComponent();
            // Must run before ShowView, because the grids take their items from the lists built
            // here.
            BuildDataModel();
            ShowView();
			// Points at the folder BtnExportEjudge writes into, so ImportData finds result files
			// placed next to the exported data.txt.
			ImportPath.Text = Settings.Default.NewJudgingSystemInputFolder + "\\" + competitionId + "_" + CurrentRound.Number;
		}
        /// <summary>
        /// Answers the question, whether user can proceed to the next page
        /// </summary>
        /// <returns>True if user can proceed, false otherwise</returns>
        public override bool AllowToLeave()
        {
            return true;
        }
        /// <summary>
        /// Answers the question whether advance to the next round is allowed
        /// </summary>
        /// <returns>True if allowed, false otherwise</returns>
        public override bool CanMoveNext()
        {
            // The expected count is one marking per couple, judge and dance, so 6 couples, 5
            // judges and 2 dances give 60.
            int shouldMarkings = GetCurrentRound().Qualifieds.Count * GetCurrentRound().Competition.GetJudges().Count *
                                 GetCurrentRound().DancesInRound.Count;
            int areMarkings = context.Markings.Count(m => m.Round.Id == currentRoundId);
            // Too few markings only raise a warning, and only a negative answer stops the move.
            if (areMarkings < shouldMarkings)
            {
                if (MainWindow.MainWindowHandle.ShowMessage(string.Format(LocalizationService.Resolve(() => Text.MarkingsShouldButIs),
                        shouldMarkings, areMarkings), "Continue",
                        MessageDialogStyle.AffirmativeAndNegative) ==
                    MessageDialogResult.Negative) return false;
            }
            return true;
        }
        /// <summary>
        /// Stores the totals and places of the round
        /// </summary>
        protected override void OnNextInternal()
        {
            var round = GetCurrentRound();
            foreach (var participant in _totalList)
            {
                // The totals list holds participants, so the matching qualified row of this round
                // is looked up to receive points and places; a couple without one is skipped.
                var qualified = context.Qualifieds.SingleOrDefault(q => q.Participant.Id == participant.Participant.Id && q.Round.Id == currentRoundId);
                if (qualified != null)
                {
                    qualified.Points = participant.Total;
                    qualified.PlaceFrom = participant.PlaceFrom;
                    qualified.PlaceTo = participant.PlaceTo;
                    // The same values are copied onto the participant itself, so it carries the
                    // result of the latest round.
                    qualified.Participant.Points = participant.Total;
                    qualified.Participant.PlaceFrom = participant.PlaceFrom;
                    qualified.Participant.PlaceTo = participant.PlaceTo;
                    // In the final round each couple with a result is marked as finaled, and the
                    // competition itself is marked further down.
                    if (round.RoundType.Id == (int)RoundTypes.Final)
                    {
                        qualified.Participant.State = CoupleState.Finaled;
                    }
                }
            }

            if (CurrentRound.RoundType.IsFinal) GetCompetition().State = CompetitionState.Finaled;
            // One save commits the qualified, participant and competition changes together.
            context.SaveChanges();
        }
		#region 1.0
		/// <summary>
		/// Sets the viewmodel - View does not work with viewmodels but with _viewData
		/// </summary>
        protected override void SetViewModel()
        {
        }

        private void BtnExportEjudge_OnClick(object sender, RoutedEventArgs e)
        {
			// The folder is the input folder plus <competition id>_<round number>, created when
			// absent; the constructor shows the same path for import.
			var dirPath = Settings.Default.NewJudgingSystemInputFolder + $"\\{Competition.Id}_{CurrentRound.Number}";
			if (!Directory.Exists(dirPath))
			{
				Directory.CreateDirectory(dirPath);
			}
			var writer = new StreamWriter(dirPath + "\\data.txt");
            // data.txt starts with a version line, a fixed line, the component count and one line
            // per component sorted by Order, followed by the competition line.
            writer.WriteLine("V1");
            writer.WriteLine("Final;0");
            writer.WriteLine(Competition.CompetitionType.JudgingComponents.Count);
            foreach (var component in Competition.CompetitionType.JudgingComponents.OrderBy(o => o.Order))
            {
                writer.WriteLine("{0};{1};{2}", component.Code, component.Weight, component.Description);
            }
            writer.WriteLine("{0};{1};{2};{3}", Competition.ExternalId, Competition.Id, CurrentRound.Number, Competition.Title);
            // All dances go on one line as short-name and name pairs, each followed by a
            // semicolon, and the empty WriteLine ends that line.
            foreach (var danceRound in CurrentRound.DancesInRound)
            {
                writer.Write(danceRound.Dance.ShortName + ";");
                writer.Write(danceRound.Dance.DanceName + ";");
            }

            writer.WriteLine("");
            foreach (var judge in Competition.GetJudges().OrderBy(j => j.Sign))
            {
                // The sign is written twice, so it fills two fields of the judge line.
                writer.WriteLine("Judge;{0};{1};{2};{3};{4}", 
                    judge.Sign,
                    judge.Sign,
                    judge.NiceName,
                    judge.Club,
                    judge.MIN);
            }

            // A line holding only a semicolon separates the judge block from the couple block, and
            // another one ends the couple block.
            writer.WriteLine(";");
            foreach (var qualified in CurrentRound.Qualifieds)
            {
                // When a country code entry matches the couple's country name, its IOC code is
                // written; otherwise the country name itself is written.
                var countryCode = context.CountryCodes.SingleOrDefault(c => c.LongName == qualified.Participant.Couple.Country);
                var couple = qualified.Participant.Couple;
                // Names are written as First_Last/First_Last, with the man first.
                var names = couple.FirstMan + "_" + couple.LastMan + "/" + couple.FirstWoman + "_" + couple.LastWoman;
                writer.WriteLine("{0};{1};{2};{3}", qualified.Participant.Number, names, countryCode != null ? countryCode.IocCode : qualified.Participant.Couple.Country, qualified.Participant.Couple.ExternalId);
            }

            writer.WriteLine(";");
            writer.Close();
            #region heats
            // heats.txt is written only when the round has heats.
            var heats = DataModel.ModelHelper.HeatsHelper.GetHeats(context, currentRoundId);
            if (heats.Count > 0)
            {
                writer = new StreamWriter(dirPath + "\\heats.txt");
                foreach (var danceInRound in CurrentRound.DancesInRound)
                {
                    // Each dance line holds the short name, the heat count, then the size and
                    // numbers of each heat, so two heats of couples 1, 2, 3 and 4, 5 give
                    // X;2;3;1;2;3;2;4;5.
                    writer.Write(danceInRound.Dance.ShortName);
                    // Every dance of the round must be a key of the heats dictionary.
                    var list = heats[danceInRound];
                    writer.Write(";{0}", list.Count);
                    foreach (var list1 in list)
                    {
                        writer.Write(";{0}", list1.Count);
                        foreach (var participant in list1)
                        {
                            writer.Write(";{0}", participant.Number);
                        }
                    }
                    writer.WriteLine("");
                }
                writer.Close();
            }

            #endregion
        }

		private void BtnExportWDSG_Click(object sender, RoutedEventArgs e)
		{
			// Runs on a background task that is started but not awaited, so the click handler
			// returns at once.
			var task = new Task(() =>
			{
				var round = GetCurrentRound();
				// The first round exports itself; any later round exports the round numbered one
				// lower in the same competition.
				if (round.Number == 1)
					ExportWDSG.ExportWDSGFile(context, round.Id, Settings.Default.WDSGExportFolder);
				else
				{
					var lastRound =
						context.Rounds.SingleOrDefault(r => r.Competition.Id == round.Competition.Id && r.Number == round.Number - 1);
					ExportWDSG.ExportWDSGFile(context, lastRound.Id, Settings.Default.WDSGExportFolder);
				}
			});
			task.Start();
		}

		private void BtnWdsfApi_OnClick(object sender, RoutedEventArgs e)
		{
			// Connects to the live endpoint with the credentials from settings, and the sending
			// runs on a background task that is not awaited.
			var client = new Wdsf.Api.Client.Client(Settings.Default.WDSFApiUser, Settings.Default.WDSFApiPassword, Wdsf.Api.Client.WdsfEndpoint.Live);
			var helper = new General.WdsfApi.WdsfResultSender(client, context, MainWindow.MainWindowHandle);
			var task = new Task(() =>
			{
				helper.SendResult(CurrentRound.Id);
			});
			task.Start();
        }

        private void BuildDataModel()
        {
            var round = GetCurrentRound();
            // Both lists are replaced rather than cleared, so a grid bound earlier would keep the
            // old instances.
            _viewData = new List<JudgingSystem1ViewModel>();
            _totalList = new List<TotalViewModel>();
            // Totals are built before the dance models so that the Single lookup in UpdateTotal
            // finds an entry for each participant.
            foreach (var qualified in round.Qualifieds)
            {
                var model = new TotalViewModel()
                {
                    Participant = qualified.Participant,
                    Total = 0,
                    PlaceFrom = 0,
                    PlaceTo = 0
                };
                _totalList.Add(model);
                // A change to a couple's Total ranks every couple again through UpdatePlaces.
                model.PropertyChanged += UpdatePlaces;
            }
            // The components, sorted by Order, give each dance model its set of components; the
            // eJudge export uses the same order.
            var judgingComponents = Competition.CompetitionType.JudgingComponents.OrderBy(o => o.Order).ToList();
            foreach (var danceRound in round.DancesInRound)
            {
                foreach (var qualified in round.Qualifieds)
                {
                    var viewModel = new JudgingSystem1ViewModel(judgingComponents)
                    {
                        ComponentA = 0,
                        ComponentB = 0,
                        ComponentC = 0,
                        ComponentD = 0,
                        Dance = danceRound.Dance,
                        Participant = qualified.Participant
                    };
                    _viewData.Add(viewModel);
                    // Any change to a dance model recomputes that couple's total through
                    // UpdateTotal.
                    viewModel.PropertyChanged += UpdateTotal;
                    // Stored markings for this round and dance are loaded into the new model, so a
                    // page reopened after an import shows them again.
                    if (context.Markings.Any(m => m.Dance.Id == danceRound.Dance.Id && m.Round.Id == currentRoundId))
                    {
                        var markings = context.Markings.Where(m =>
                            m.Dance.Id == danceRound.Dance.Id &&
                            m.Round.Id == currentRoundId &&
                            m.Participant.Id == qualified.Participant.Id);
                        foreach (var marking in markings)
                        {
                            viewModel.AddMarking(marking);
                        }
                    }
                }
            }
        }

        private void ImportData_OnClick(object sender, RoutedEventArgs e)
        {
            if (!Directory.Exists(ImportPath.Text))
            {
                MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.ImportFolderDoesNotExist));
                return;
            }
            // Import replaces rather than merges: the view models and the stored markings of this
            // round are cleared first, so importing twice creates no duplicates.
            foreach (var model in _viewData)
            {
                model.ClearMarking();
            }
            var markingsForRound = context.Markings.Where(m => m.Round.Id == currentRoundId).ToList();
            foreach (var marking in markingsForRound)
            {
                context.Markings.Remove(marking);
            }

            // The deletions are saved before any file is read, which keeps them apart from the
            // additions that each ImportFile saves.
            context.SaveChanges();
            // Every Result_*.txt in the folder is read; a file that fails stops at its bad line,
            // and the next file is still imported.
            var files = Directory.GetFiles(ImportPath.Text, "Result_*.txt");
            foreach (var file in files)
            {
                ImportFile(file);
            }

            #region calculate all viewmodels

            // Each model is recalculated once all files are in, so its totals reflect every
            // imported marking.
            foreach (var model in _viewData)
            {
                model.Recalculate();
            }

            #endregion calculate all viewmodels
        }

        private void ImportFile(string file)
        {
            var reader = new StreamReader(file);
            var judges = Competition.GetJudges();
            while (!reader.EndOfStream)
            {
                var text = reader.ReadLine();
                // Each line must hold judge sign;dance short name;couple number;five marks, which
                // is at least eight fields.
                var parts = text.Split(';');
                if (parts.Length < 8)
                {
                    MainWindow.MainWindowHandle.ShowMessage(String.Format(LocalizationService.Resolve(() => Text.FileHasWrongFormat), file));
                    reader.Close();
                    return;
                }
                var sign = parts[0];
                var danceSign = parts[1];
                // The judge is looked up among this competition's judges, the dance among all
                // dances, and the couple by number within this competition.
                var judge = judges.SingleOrDefault(o => o.Sign == sign);
                var dance = context.Dances.SingleOrDefault(d => d.ShortName == danceSign);
                // The third field must be an integer.
                var number = int.Parse(parts[2]);
                var participant = context.Participants.SingleOrDefault(p => p.Number == number && p.Competition.Id == competitionId);
                // Any failed lookup shows a message, closes the reader and gives up on the rest of
                // this file.
                if (participant == null)
                {
                    MainWindow.MainWindowHandle.ShowMessage(String.Format(LocalizationService.Resolve(() => Text.ParticipantWithNumberNotFound), number));
                    reader.Close();
                    return;
                }
                if (judge == null)
                {
                    MainWindow.MainWindowHandle.ShowMessage(String.Format(LocalizationService.Resolve(() => Text.JudgeWithSignNotFound), sign));
                    reader.Close();
                    return;
                }
                if (dance == null)
                {
                    MainWindow.MainWindowHandle.ShowMessage(String.Format(LocalizationService.Resolve(() => Text.DanceWithShortNameNotFound), danceSign));
                    reader.Close();
                    return;
                }
                // Only a couple that dances this dance in this round has a view model.
                var model = _viewData.SingleOrDefault(p => p.Participant.Number == number && p.Dance.Id == dance.Id);
                if (model == null)
                {
                    MainWindow.MainWindowHandle.ShowMessage(String.Format(LocalizationService.Resolve(() => Text.ParticipantWithNumberNotFound), number));
                    reader.Close();
                    return;
                }

                // The marking goes both into the context and into the dance model, so the grid and
                // the database hold the same data.
                var marking = new Marking(participant, CurrentRound, dance, judge)
                {
                    Created = DateTime.Now,
                    MarkA = parts[3].SafeParse(),
                    MarkB = parts[4].SafeParse(),
                    MarkC = parts[5].SafeParse(),
                    MarkD = parts[6].SafeParse(),
                    MarkE = parts[7].SafeParse()
                };
                context.Markings.Add(marking);
                model.AddMarking(marking);
            }
            // The file is saved once, and only when every line succeeded.
            context.SaveChanges();
            reader.Close();
        }

        private void ShowView()
        {
            // Each dance gets a label and a read-only grid, and one grid of totals follows at the
            // end.
            var stackPanel = Results;
            var round = GetCurrentRound();
            foreach (var danceRound in round.DancesInRound)
            {
                stackPanel.Children.Add(new Label() {Content = danceRound.Dance.DanceName});
                var grid = new DataGrid()
                {
                    AutoGenerateColumns = false,
                    CanUserAddRows = false,
                    CanUserDeleteRows = false
                };
                stackPanel.Children.Add(grid);
                grid.Columns.Add(new DataGridTextColumn()
                {
                    IsReadOnly = true,
                    Header = "No.",
                    Binding = new Binding("Participant.Number")
                });
                grid.Columns.Add(new DataGridTextColumn()
                {
                    IsReadOnly = true,
                    Header = "A",
                    Binding = new Binding("ComponentA")
                });
                grid.Columns.Add(new DataGridTextColumn()
                {
                    IsReadOnly = true,
                    Header = "B",
                    Binding = new Binding("ComponentB")
                });
                grid.Columns.Add(new DataGridTextColumn()
                {
                    IsReadOnly = true,
                    Header = "C",
                    Binding = new Binding("ComponentC")
                });
                grid.Columns.Add(new DataGridTextColumn()
                {
                    IsReadOnly = true,
                    Header = "D",
                    Binding = new Binding("ComponentD")
                });
                grid.Columns.Add(new DataGridTextColumn()
                {
                    IsReadOnly = true,
                    Header = "Total",
                    Binding = new Binding("Total")
                });
                grid.Columns.Add(new DataGridTextColumn()
                {
                    IsReadOnly = true,
                    Header = "Place",
                    Binding = new Binding("Place")
                });
                // The rows are this dance's models sorted by couple number, and their cells
                // refresh through the models' change notifications.
                grid.ItemsSource = _viewData.Where(v => v.Dance.Id == danceRound.Dance.Id).OrderBy(o => o.Participant.Number);
            }
            stackPanel.Children.Add(new Label(){Content = "Total"});
            var grid1 = new DataGrid()
            {
                AutoGenerateColumns = false,
                CanUserAddRows = false,
                CanUserDeleteRows = false
            };
            stackPanel.Children.Add(grid1);
            grid1.Columns.Add(new DataGridTextColumn()
            {
                IsReadOnly = true,
                Header = "No.",
                Binding = new Binding("Participant.Number")
            });
            grid1.Columns.Add(new DataGridTextColumn()
            {
                IsReadOnly = true,
                Header = "Total",
                Binding = new Binding("Total")
            });
            grid1.Columns.Add(new DataGridTextColumn()
            {
                IsReadOnly = true,
                Header = "Place",
                Binding = new Binding("Place")
            });
            // The totals grid lists couples in list order, not by place.
            grid1.ItemsSource = _totalList;
        }

        private void UpdatePlaces(object sender, PropertyChangedEventArgs args)
        {
            // Only Total changes trigger a new ranking; all other notifications are ignored.
            if (args.PropertyName != "Total")
                return;
            // A higher total is better, so couples are sorted in descending order and their places
            // are reset to 0, which marks them as unassigned.
            var sortedList = _totalList.OrderByDescending(t => t.Total).ToList();
            var curPlace = 1;
            foreach (var participant in sortedList)
            {
                participant.PlaceFrom = 0;
                participant.PlaceTo = 0;
            }
            // Tied couples share a place range, so totals 10, 10, 8 give 1-2, 1-2 and 3. The loop
            // stops before the last entry, which is handled below.
            for (var i = 0; i < sortedList.Count - 1; i++)
            {
                sortedList[i].PlaceFrom = curPlace;
                sortedList[i].PlaceTo = curPlace;
                if (sortedList[i + 1].Total == sortedList[i].Total)
                {
                    //found a tie
                    var endOfTie = i + 1;
                    var tieCount = 1;
                    // endOfTie ends one past the last tied entry and tieCount counts the tied
                    // couples; for 10, 10, 8 at i 0 both end at 2.
                    while (endOfTie < sortedList.Count && sortedList[i].Total == sortedList[endOfTie].Total)
                    {
                        endOfTie++;
                        tieCount++;
                    }
                    for (int j = i; j < endOfTie; j++)
                    {
                        sortedList[j].PlaceFrom = curPlace;
                        sortedList[j].PlaceTo = curPlace + tieCount - 1;
                    }

                    // Skips past the tie, and together with the loop's i++ and curPlace++ the next
                    // couple gets the place after the range.
                    i = endOfTie - 1;
                    curPlace += (tieCount - 1);
                }
                curPlace++;
            }
            // The last couple still has 0 only if it was not part of a tie, so it takes the next
            // place.
            if (sortedList[sortedList.Count - 1].PlaceFrom == 0)
            {
                sortedList[sortedList.Count - 1].PlaceFrom = curPlace;
                sortedList[sortedList.Count - 1].PlaceTo = curPlace;
            }
            
        }

        private void UpdateTotal(object sender, PropertyChangedEventArgs e)
        {
            var model = sender as JudgingSystem1ViewModel;
            if (model == null)
                return;
            // A couple's total is the sum of its dance totals, and setting it is what UpdatePlaces
            // reacts to.
            var total = _viewData.Where(p => p.Participant.Id == model.Participant.Id).Sum(v => v.Total);
            _totalList.Single(t => t.Participant.Id == model.Participant.Id).Total = total;
        }
        #endregion
    }
}
