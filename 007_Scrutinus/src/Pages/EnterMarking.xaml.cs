/*
 * Lets the scrutineer record each judge's crosses per couple and dance for one round. The crosses
 * are typed into MarkEditor cells or come from eJudge devices, as messenger messages or as
 * exchange files. CreateTabs builds one tab per judge through PopulateTab, which adds a
 * JudgementViewModel per judge, dance and couple to the shared judgements list. FillJudgements
 * then loads the stored marks while doNotSaveJudgements is set. After that, each changed judgement
 * reaches JudgementPropertyChanged, which writes its Marking row and recounts the couple's Points.
 * WriteEjudgeData exports the round for the devices, ReadDataFromFile imports their results, and
 * OnNextInternal sums the marks per couple and ranks the couples with CalculatePlaces.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using DataModel;
using DataModel.Models;
using GalaSoft.MvvmLight.Messaging;
using General;
using MahApps.Metro.Controls.Dialogs;
using MobileControlLib.EjudgeMessages;
using NLog;
using Scrutinus.Controls;
using Scrutinus.Converters;
using Scrutinus.Dialogs;
using Scrutinus.Dialogs.DialogViewModels;
using Scrutinus.ExternalApi;
using Scrutinus.MyHeats;
using Scrutinus.Properties;
using DataModel.ModelHelper;
using DataModel.Export;
using Scrutinus.Localization;
using static Scrutinus.Localization.LocalizationService;
using Settings = Scrutinus.Properties.Settings;

namespace Scrutinus.Pages
{
	/// <summary>
	///     Interaction logic for EnterMarking.xaml
	/// </summary>
	public partial class EnterMarking : ScrutinusPage, INotifyPropertyChanged
	{
		#region ctor

		public EnterMarking(int competitionId, int roundId)
			: base(competitionId, roundId, false)
		{
			// InitializeComponent must come first, because CreateTabs and the lines below use
			// MarkingTab, TxtImportFileName and the buttons.
			InitializeComponent();
			// The stored parameter defaults to true. Every MarkEditor's IsEnabled is bound to this
			// flag in PopulateTab, so setting it to false locks all cells at once.
			MainWindow.MainWindowHandle.ViewModel.MarkingInputEnabled = context.GetParameter("MarkingInputEnabled", true);
			// The list must exist before CreateTabs, which clears it and then fills it through
			// PopulateTab.
			judgements = new List<JudgementViewModel>();
			// CreateTabs only queues the tab building on the dispatcher at Background priority, so
			// the tabs and judgements appear after the constructor has returned.
			CreateTabs(null);

			// For competition 7, round 2, this gives "0007_2_##_Wt.dat". BtnReadData_OnClick
			// replaces "##" with "L" and "S" for section 3 and otherwise uses the name unchanged.
			TxtImportFileName.Text = $"{Competition.Id:0000}_{CurrentRound.Number}_##_Wt.dat";

			// Couples can be added or removed only in the first round, and RemoveCouple checks
			// this again.
			if (CurrentRound.Number > 1)
			{
				QuickAddCoupleButton.Visibility = Visibility.Collapsed;
				RemoveCoupleButton.Visibility = Visibility.Collapsed;
			}

			// Dispose unregisters all three handlers with a single Unregister(this) call.
			Messenger.Default.Register<MarkMessage>(this, OnMarkMessage);
			Messenger.Default.Register<JudgeLogonMessage>(this, OnJudgeLogon);
			Messenger.Default.Register<EjudgeMessage>(this, OnEjudgeMessage);
			// The watcher is set up only when the exchange folder exists. Its filter is built like
			// the import file name, with "_done.dat" as the ending.
			if (Settings.Default.MobileControlExchange != null && fileSystemWatcher != null &&
				Directory.Exists(Settings.Default.MobileControlExchange))
			{
				fileSystemWatcher.Path = Settings.Default.MobileControlExchange;
				fileSystemWatcher.Filter = $"{Competition.Id:0000}_{CurrentRound.Number}_##_done.dat";
				fileSystemWatcher.EnableRaisingEvents = true;
				fileSystemWatcher.Created += EjudgeSignaturesDone;
			}

			// Combined sections write "S" and "L" files, so the "S" start list tells that data exists.
			var filenameData = string.Format("{2}\\{0:0000}_{1}_{3}_Sl.dat", Competition.Id, CurrentRound.Number,
				Settings.Default.MobileControlExchange, Competition.Section.Id == 3 ? "S" : "##");
			// The setter raises PropertyChanged, so bound controls follow the value.
			EjudgeDataExists = File.Exists(filenameData);
			// When no start list exists yet, the exchange files are written at once; a failure
			// here is only logged and does not stop the page from opening.
			if (!EjudgeDataExists && Directory.Exists(Settings.Default.MobileControlExchange))
			{
				try
				{
					BtnWriteData_OnClick(null, null);
				}
				catch (Exception exception)
				{
					ScrutinusContext.WriteLogEntry(exception);
				}
			}

			if (Settings.Default.MyHeatsUploadAutomatically)
			{
				// The round is saved here on the page's thread; the upload itself runs on a task.
				OnSendToMyHeats(null, null);
			}
		}

		private void EjudgeSignaturesDone(object sender, FileSystemEventArgs e)
		{
			// The watcher raises its events on a worker thread, the reading starts from the page.
			Dispatcher.Invoke(() => BtnReadData_OnClick(ButtonReadData, null));
		}

		#endregion

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region eJudge

		/// <summary>
		/// Handles one cross sent by a device. Messages for another round, compared by EjudgeName,
		/// are ignored. First throws when no EjudgeData carries the sender's device id.
		/// </summary>
		private void OnMarkMessage(MarkMessage markMessage)
		{
			if (context == null || markMessage.RoundCode != CurrentRound.EjudgeName)
			{
				return;
			}

			var ejudgedata = CurrentRound.EjudgeData.First(j => j.DeviceId == markMessage.Sender);
			var judgment =
				judgements.FirstOrDefault(
					j => j.Participant.Number == markMessage.Number && j.Dance.SortOrder == markMessage.DanceIndex &&
					     j.Official.Id == ejudgedata.Judge.Id);

			if (judgment != null)
			{
				// Only "X" sets the mark and any other value clears it. Any PropertyChanged that
				// the judgement raises goes to JudgementPropertyChanged, which stores the change.
				judgment.Mark = markMessage.Mark == "X";
				markMessage.IsHandled = true;
			}

			// Points are recounted even when no judgement matched. Single throws if the number is
			// not among Qualifieds.
			var qualified = Qualifieds.Single(q => q.Participant.Number == markMessage.Number);
			qualified.Points =
				judgements.Count(j => j.Participant.Number == qualified.Participant.Number && j.Mark);
			// NumberOfMarks itself never changes; raising it makes the per-dance sum labels
			// convert again.
			RaisePropertyChanged("NumberOfMarks");
		}

		/// <summary>
		/// Applies a judge's full set of crosses. The message is logged before the round filter, so
		/// messages for other rounds are logged too.
		/// </summary>
		private void OnCompleteMarking(CompleteMarkingMessage message)
		{
			EjudgeControl.LogCompleteMarking(message);
			if (context == null || message.RoundCode != CurrentRound.EjudgeName)
			{
				return;
			}

			var stopwatch = new Stopwatch();
			stopwatch.Start();
			var ejudgedata = CurrentRound.EjudgeData.First(j => j.DeviceId == message.Sender);
			// Only this judge's cells are searched, so the lookups below cannot touch another
			// judge's marks.
			var judgList = judgements.Where(j => j.Official.Id == ejudgedata.Judge.Id).ToList();
			foreach (var participant in message.Marks.Keys)
			{
				// The list is indexed by dance position: entry position-1 belongs to the dance
				// whose SortOrder is position. For example, ["X","","X"] for couple 12 sets the
				// dances with SortOrder 1 and 3 and clears 2.
				var marks = message.Marks[participant];
				var position = 1;
				while (position <= marks.Count)
				{
					var judgment =
						judgList.FirstOrDefault(j => j.Participant.Number == participant && j.Dance.SortOrder == position);
					if (judgment != null)
					{
						judgment.Mark = marks[position - 1] == "X";
					}

					position++;
				}
			}

			RaisePropertyChanged("NumberOfMarks");
			message.IsHandled = true;
			stopwatch.Stop();
		}

		/// <summary>
		/// Appends each received tuple as a line segment from (X1,Y1) to (X2,Y2) to the sending
		/// device's EjudgeData and saves at once.
		/// </summary>
		private void OnSignatureMessage(SignatureMessage message)
		{
			if (context == null || message.RoundCode != CurrentRound.EjudgeName)
			{
				return;
			}

			var ejudgeData = CurrentRound.EjudgeData.FirstOrDefault(e => e.DeviceId == message.Sender);
			foreach (var coordinate in message.Coordinates)
			{
				ejudgeData.SignatureCoordinates.Add(new Coordinate
				{
					X1 = coordinate.Item1,
					Y1 = coordinate.Item2,
					X2 = coordinate.Item3,
					Y2 = coordinate.Item4
				});
			}

			context.SaveChanges();
			message.IsHandled = true;
		}

		/// <summary>
		/// Links the logging-on device to the judge's EjudgeData, which is found by judge Sign, but
		/// only for the current round when eJudge is enabled.
		/// </summary>
		private void OnJudgeLogon(JudgeLogonMessage judgeLogonMessage)
		{
			if (context == null || !CurrentRound.EjudgeEnabled)
			{
				return;
			}

			if (judgeLogonMessage.Round.Id != CurrentRound.Id)
			{
				return;
			}

			var eventData = CurrentRound.EjudgeData.FirstOrDefault(e => e.Judge.Sign == judgeLogonMessage.Judge.Sign);
			if (eventData != null)
			{
				var device = MainWindow.MainWindowHandle.ViewModel.Devices.FirstOrDefault(d =>
					d.DeviceId == judgeLogonMessage.DeviceId);
				// A device not yet known to the main window is created with fixed start values and
				// added on the page's dispatcher thread.
				if (device == null)
				{
					device = new Device { BatteryLevel = 10, DeviceId = judgeLogonMessage.DeviceId, IsCharging = true, IsOnline = true };
					Dispatcher.Invoke(() => { MainWindow.MainWindowHandle.ViewModel.Devices.Add(device); });
				}

				if (device != null)
				{
					eventData.Device = device;
					eventData.DeviceId = judgeLogonMessage.DeviceId;
					device.Round = CurrentRound;
					judgeLogonMessage.IsHandled = true;
				}
			}
		}

		/// <summary>
		/// Dispatches by the runtime type of the message. A signature also checks whether the round
		/// is finished.
		/// </summary>
		private void OnEjudgeMessage(EjudgeMessage message)
		{
			if (message is MarkMessage)
			{
				OnMarkMessage((MarkMessage)message);
			}

			if (message is CompleteMarkingMessage)
			{
				OnCompleteMarking((CompleteMarkingMessage)message);
			}

			if (message is SignatureMessage)
			{
				OnSignatureMessage((SignatureMessage)message);
				// When every device of the round is MarkingComplete or Signed, the competition
				// moves to its next state. All also returns true for an empty list.
				if (this.CurrentRound.EjudgeData.All(e =>
					e.Device.DeviceState == mobileControl.Model.DeviceStates.MarkingComplete ||
					e.Device.DeviceState == mobileControl.Model.DeviceStates.Signed))
				{
					MainWindow.MainWindowHandle.NextState(competitionId);
				}
			}
		}

		#endregion

		#region properties

		/// <summary>
		/// The watcher is stopped in OnLeft, so done files written later are ignored.
		/// </summary>
		private readonly FileSystemWatcher fileSystemWatcher = new FileSystemWatcher();
		/// <summary>
		/// Holds one entry per judge, dance and couple cell. It is filled by PopulateTab and read
		/// by the message handlers, the sum converters, CanMoveNext and OnNextInternal.
		/// </summary>
		private readonly List<JudgementViewModel> judgements;
		/// <summary>
		/// Kept only so that Dispose can clear the bindings of the MarkEditors.
		/// </summary>
		private readonly List<Grid> markingGrids = new List<Grid>();
		/// <summary>
		/// Set during bulk loads (FillJudgements, ReadDataFromFile) so that
		/// JudgementPropertyChanged does not write each single change to the database.
		/// </summary>
		private bool doNotSaveJudgements;
		private bool ejudgeDataExists;

		private void RaisePropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#region ActiveRound

		public Round Round => CurrentRound;

		#endregion

		#region NumberOfMarks - property

		/// <summary>
		/// This property is never assigned and stays 0. The PopulateTab bindings only use its
		/// change notifications to run MarksSumPerHeatConverter again over the judgements list.
		/// </summary>
		[SuppressMessage("ReSharper", "UnusedMember.Global")]
		public int NumberOfMarks { get; }

		#endregion

		#region Qualifieds - property

		/// <summary>
		/// CreateTabs reloads this collection without tracking, so the Points set on it are for
		/// display only.
		/// </summary>
		public ObservableCollection<Qualified> Qualifieds { get; set; }

		#endregion

		#region Context

		public ScrutinusContext Context => context;

		#endregion

		#region EjudgeDataExists - property

		public bool EjudgeDataExists
		{
			get => ejudgeDataExists;
			set
			{
				ejudgeDataExists = value;
				RaisePropertyChanged("EjudgeDataExists");
			}
		}

		#endregion

		#endregion

		#region HelperMethods

		/// <summary>
		/// Ranks couples by Sum, highest first, with placeOffset added to every place, and gives
		/// tied couples a shared range. For example, sums 10, 8, 8, 5 with offset 0 give 1–1, 2–3,
		/// 2–3 and 4–4. At least one couple is required, because the final step indexes the last
		/// entry.
		/// </summary>
		public static void CalculatePlaces(List<Qualified> qualifieds, int placeOffset)
		{
			// The places are reset so that the last-entry check below can tell whether a tie has
			// already placed that couple.
			foreach (var couple in qualifieds)
			{
				couple.PlaceFrom = 0;
				couple.PlaceTo = 0;
			}

			// OrderByDescending is stable, so tied couples keep their input order.
			var list = qualifieds.OrderByDescending(q => q.Sum).ToList();
			var place = 1;
			for (var i = 0; i < list.Count - 1; i++)
			{
				list[i].PlaceFrom = place + placeOffset;
				list[i].PlaceTo = place + placeOffset;
				if (list[i + 1].Sum == list[i].Sum)
				{
					// Despite its name, numberOfJudges counts the couples that share this sum,
					// starting at 1 for list[i].
					var j = i + 1;
					var numberOfJudges = 1;
					while (j < list.Count && list[i].Sum == list[j].Sum)
					{
						j++;
						numberOfJudges++;
					}

					for (var k = i; k < j; k++)
					{
						list[k].PlaceFrom = place + placeOffset;
						list[k].PlaceTo = place + numberOfJudges + placeOffset - 1;
					}

					// The loop jumps past the tied group; place then advances by the group size
					// once the following increment is counted.
					i = j - 1;
					place += numberOfJudges - 1;
				}

				place++;
			}

			// The loop stops before the last entry, so the last entry is placed here unless a tie
			// already included it. A single couple gets 1 + placeOffset.
			if (list[list.Count - 1].PlaceFrom == 0)
			{
				list[list.Count - 1].PlaceFrom = place + placeOffset;
				list[list.Count - 1].PlaceTo = place + placeOffset;
			}
		}

		public override bool AllowToLeave()
		{
			return true;
		}

		/// <summary>
		/// Checks every judge and dance against MarksFrom..MarksTo; with MarksTo 12, for example,
		/// 13 crosses triggers the question. The first violation decides on its own: confirming
		/// lets the page move on without checking the rest, and declining keeps the page.
		/// </summary>
		public override bool CanMoveNext()
		{
			foreach (var judge in CurrentRound.Competition.GetJudges())
			{
				foreach (var danceInRound in CurrentRound.DancesInRound)
				{
					var marksInSection = judgements.Count(j =>
						j.Dance.Id == danceInRound.Id && j.Official.Id == judge.Id && j.Mark);
					if (marksInSection > CurrentRound.MarksTo)
					{
						var message = $"{Resolve(() => Text.ErrorJudgeToManyMarks)}";
						message = string.Format(message, judge.Sign, marksInSection, danceInRound.Dance.DanceName);
						if (MainWindow.MainWindowHandle.ShowMessage(message, Resolve(() => Text.WrongNumberOfMarks),
							    MessageDialogStyle.AffirmativeAndNegative) == MessageDialogResult.Affirmative)
						{
							return (true);
						}

						return (false);
					}

					if (marksInSection < CurrentRound.MarksFrom)
					{
						var message = Resolve(() => Text.ErrorJudgeToLessMarks);
						message = string.Format(message, judge.Sign, marksInSection, danceInRound.Dance.DanceName);
						if (MainWindow.MainWindowHandle.ShowMessage(message, Resolve(() => Text.WrongNumberOfMarks),
							    MessageDialogStyle.AffirmativeAndNegative) == MessageDialogResult.Affirmative)
						{
							return (true);
						}

						return (false);
					}
				}
			}

			return (true);
		}

		public override void OnLeft()
		{
			// A done file written after the page was left no longer starts a reading on it.
			fileSystemWatcher.EnableRaisingEvents = false;
			// Once the list is empty, late messages find no judgement to set.
			judgements.Clear();
		}

		/// <summary>
		/// Stores the final marks and places for the round.
		/// </summary>
		protected override void OnNextInternal()
		{
			MainWindow.MainWindowHandle.ReportStatus("Saving data ...", 0, 0);
			// Rows with Mark 0 are deleted by SQL before the pending changes are saved, so only
			// the crosses stay stored.
			context.Database.ExecuteSqlCommand(TransactionalBehavior.EnsureTransaction,
				"Delete from Markings where Round_Id={0} And Mark = 0", currentRoundId);

			// A failed save is logged and shown, but the places are still calculated and saved
			// below.
			try
			{
				context.SaveChanges();
			}
			catch (Exception exception)
			{
				ScrutinusContext.WriteLogEntry(exception);
				MainWindow.MainWindowHandle.ShowMessageAsync(Text.ErrorSavingData);
			}

			var placeOffset = GetCurrentRound().PlaceOffset;
			var stopwatch = new Stopwatch();
			stopwatch.Start();

			MainWindow.MainWindowHandle.ReportStatus("Calculating Places ...", 0, 0);
			// Unlike the Qualifieds property, these rows are tracked, so Sum, Points and places
			// are written by the SaveChanges below.
			var qualifieds = context.Qualifieds.Where(q => q.Round.Id == currentRoundId).ToList();
			foreach (var qualified in qualifieds)
			{
				// Counts the set crosses in memory by participant id. For example, 3 judges × 2
				// dances with crosses on 5 cells give a Sum of 5.
				qualified.Sum = judgements.Count(j => j.Participant.Id == qualified.Participant.Id && j.Mark);
				qualified.Points = qualified.Sum;
			}

			if (Competition.FirstRoundType == (int)RoundTypes.SecondFirst &&
			    CurrentRound.Number == 2)
			{
				// In a SecondFirst competition, round 2 also counts round 1's stored crosses; 5
				// crosses now plus 7 then give a Sum of 12.
				AddMarksFromFirstRound(qualifieds);
			}

			CalculatePlaces(qualifieds, placeOffset);

			try
			{
				context.SaveChanges();
			}
			catch (Exception exception)
			{
				ScrutinusContext.WriteLogEntry(exception);
				MainWindow.MainWindowHandle.ShowMessageAsync(Text.ErrorSavingData);
			}

			MainWindow.MainWindowHandle.ReportStatus("", 0, 0);
		}

		protected override void SetViewModel()
		{
		}

		/// <summary>
		/// Handlers are removed before the view models are disposed, so disposing them cannot
		/// trigger saves.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			foreach (var judge in judgements)
			{
				judge.PropertyChanged -= JudgementPropertyChanged;
				judge.Dispose();
			}

			judgements.Clear();
			foreach (var grid in markingGrids)
			{
				foreach (var control in grid.Children)
				{
					if (control is MarkEditor)
					{
						// Clearing the bindings releases each MarkEditor's link to its judgement
						// and to the main view model.
						BindingOperations.ClearAllBindings(control as MarkEditor);
					}
				}
			}

			Messenger.Default.Unregister(this);
			markingGrids.Clear();
		}

		/// <summary>
		/// Adds each couple's stored round-1 crosses (Mark 1) from the database to its Sum. When no
		/// round 1 exists, a message is shown and the sums keep only this round's marks.
		/// </summary>
		private void AddMarksFromFirstRound(IEnumerable<Qualified> qualifieds)
		{
			var round1 = context.Rounds.SingleOrDefault(r => r.Competition.Id == competitionId && r.Number == 1);
			if (round1 == null)
			{
				MainWindow.MainWindowHandle.ShowMessage(Resolve(() => Text.ErrorFirstRoundNotFound));
				return;
			}

			foreach (var qualified in qualifieds)
			{
				qualified.Sum += context.Markings.Count(m =>
					m.Participant.Id == qualified.Participant.Id && m.Round.Id == round1.Id && m.Mark == 1);
				qualified.Points = qualified.Sum;
			}
		}

		/// <summary>
		/// Imports the devices' results from the exchange folder on a task; the button stays
		/// disabled while the task runs.
		/// </summary>
		private void BtnReadData_OnClick(object sender, RoutedEventArgs e)
		{
			var filename = string.Format("{0}\\{1}", Settings.Default.MobileControlExchange, TxtImportFileName.Text);
			ButtonReadData.IsEnabled = false;

			var task = new Task(() =>
			{
				MainWindow.MainWindowHandle.ReportStatus("Removing existing markings", 0, 100);
				// All stored markings of the round are removed first, because ReadDataFromFile
				// adds a new row for each cross it reads.
				context.Markings.RemoveRange(Round.Markings);
				Round.Markings.Clear();
				context.SaveChanges();

				MainWindow.MainWindowHandle.ReportStatus("Reading marking", 0, 100);
				// For competition 7, round 2, the L file "0007_2_L_Wt.dat" is read first and then
				// the S file.
				if (this.Competition.Section.Id == 3) //latin and standard
				{
					ReadDataFromFile(filename.Replace("##", "L"));
					ReadDataFromFile(filename.Replace("##", "S"));
				}
				else //latin or standard
				{
					ReadDataFromFile(filename);
				}

				context.SaveChanges();

				Dispatcher.Invoke(() =>
				{
					ButtonReadData.IsEnabled = true;
					// Re-enabling the button and advancing the state happen only when the reading
					// has run through.
					MainWindow.MainWindowHandle.NextState(competitionId);
				});
			});

			task.Start();
			// The continuation runs after success or failure, removes the status report and shows
			// the messages of all inner exceptions.
			task.ContinueWith(_ =>
			{
				Dispatcher.Invoke(() =>
				{
					MainWindow.MainWindowHandle.RemoveStatusReport();
					if (task.IsFaulted)
					{
						foreach (var exception in task.Exception.InnerExceptions)
						{
							ScrutinusContext.WriteLogEntry(exception);
						}

						var exceptionMessages = string.Join(", ", task.Exception.InnerExceptions.Select(ex => ex.Message));
						MainWindow.MainWindowHandle.ShowMessage(
							"Reading the eJudge data finished with errors. Please check the logfie for details.\r\n" +
							exceptionMessages);
					}
				});
			});
		}

		/// <summary>
		/// Sends the results of the previous round; in round 1 there is none, and nothing happens.
		/// </summary>
		private void BtnWdsfApi_OnClick(object sender, RoutedEventArgs e)
		{
			var client = new WdsfApiClient(context, Competition);
			var roundToSend =
				context.Rounds.SingleOrDefault(r => r.Competition.Id == competitionId && r.Number == CurrentRound.Number - 1);
			if (roundToSend == null)
			{
				return;
			}

			Task.Factory.StartNew(() =>
			{
				// Before sending round 1, or round 2 when the competition has a Redance round, the
				// officials and participants are cleared at the API and each couple's ExternalId
				// is dropped.
				if (roundToSend.Number == 1 ||
				    (roundToSend.Number == 2 && roundToSend.Competition.Rounds.Any(r => r.RoundType.Id == (int)RoundTypes.Redance)))
				{
					client.ClearOfficials();
					client.ClearAllParticipants();
					foreach (var qualified in roundToSend.Qualifieds)
					{
						qualified.Participant.ExternalId = null;
					}
				}

				client.SendResults(roundToSend);
			}).ContinueWith(CheckTaskError);
		}

		/// <summary>
		/// Section 3 writes an "S" set for dances with Id 1 to 5 and an "L" set for 6 to 10; any
		/// other section writes one "##" set for Ids 1 to 99.
		/// </summary>
		private void BtnWriteData_OnClick(object sender, RoutedEventArgs e)
		{
			if (Competition.Section.Id == 3) //standard and latin
			{
				WriteEjudgeData("S", 1, 5, "Standard");
				WriteEjudgeData("L", 6, 10, "Latin");
			}
			else //standard or latin
			{
				WriteEjudgeData("##", 1, 99, Competition.Section.ShortName);
			}
		}

		/// <summary>
		/// Walks down to the innermost exception and shows only its message.
		/// </summary>
		private void CheckTaskError(Task task)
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
		/// The unused sender parameter lets this method serve as the callback passed to ShowDialog
		/// after adding or removing couples.
		/// </summary>
		private void CreateTabs(object sender)
		{
			var heats = HeatsHelper.GetHeats(context, currentRoundId);
			// Expects at least one dance in heats. The heat count is taken from the first dance.
			var numberOfHeats = heats[heats.Keys.First()].Count;
			// Each dance needs a title row, one row per heat and a sum row; 3 heats and 4 dances
			// give (3 + 2) × 4 = 20 rows.
			var rows = (numberOfHeats + 2) * heats.Count;
			// Column 0 holds the labels, so a largest heat of 12 couples gives 13 columns.
			var columns = heats.Values.Max(v => v.Max(p => p.Count)) + 1;
			var judges = GetCompetition().Officials.Where(o => o.Role.Id == 1)
				.OrderBy(o => o.Official.Sign);

			MarkingTab.Items.Clear();
			// The old judgements are dropped without unhooking their handlers; new ones are made
			// by PopulateTab.
			judgements.Clear();
			// Loaded again with the tabs, so a couple added or removed since is in the list. Loaded
			// without tracking, so the Points set here for display are not written back by
			// SaveChanges.
			Qualifieds =
				new ObservableCollection<Qualified>(context.Qualifieds.Where(q => q.Round.Id == currentRoundId).AsNoTracking());

			var task = new Task(() =>
			{
				Dispatcher.Invoke(() =>
				{
					var stopwatch = new Stopwatch();
					stopwatch.Start();
					var tabCount = 0;
					foreach (var judge in judges.OrderBy(j => j.Official.Sign))
					{
						MainWindow.MainWindowHandle.ReportStatus("Creating Tabs", tabCount, judges.Count());
						PopulateTab(judge.Official, heats, rows, columns);
						tabCount++;
					}

					stopwatch.Stop();
					// FillJudgements runs only after all tabs exist, so every stored marking can
					// find its judgement.
					FillJudgements();
					foreach (var qualified in Qualifieds)
					{
						qualified.Points =
							judgements.Count(j => j.Participant.Number == qualified.Participant.Number && j.Mark);
					}
				}, DispatcherPriority.Background);
			});
			task.Start();
		}

		/// <summary>
		/// Sets the stored crosses on the freshly built judgements. Only rows with Mark 1 and a
		/// dance are used; cells without a row keep the false they were created with.
		/// </summary>
		private void FillJudgements()
		{
			var markings = context.Markings.Where(m => m.Round.Id == currentRoundId && m.Mark == 1);
			var numberOfMarkings = markings.Count();
			var stopwatch = new Stopwatch();
			stopwatch.Start();
			var i = 0;
			doNotSaveJudgements = true;
			foreach (var marking in markings.Where(m => m.Dance != null))
			{
				i++;
				MainWindow.MainWindowHandle.ReportStatus("Updating data from database", i, numberOfMarkings);
				// A cell matches by dance id, participant id and judge id; SingleOrDefault throws
				// if two cells match.
				var judgement = judgements.SingleOrDefault(j =>
					j.Dance.Dance.Id == marking.Dance.Id && j.Participant.Id == marking.Participant.Id &&
					j.Official.Id == marking.Judge.Id);
				if (judgement != null)
				{
					judgement.Mark = marking.Mark == 1;
				}
			}

			stopwatch.Stop();
			doNotSaveJudgements = false;
			MainWindow.MainWindowHandle.ReportStatus("", 0, 0);
			RaisePropertyChanged("NumberOfMarks");
		}

		/// <summary>
		/// Persists a single cell change. Any property change is handled, not only Mark.
		/// </summary>
		private void JudgementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (doNotSaveJudgements)
			{
				return;
			}

			var judgement = sender as JudgementViewModel;
			if (judgement == null)
			{
				return;
			}

			// At most one stored row may exist for the round, dance, judge and couple;
			// SingleOrDefault throws otherwise.
			var marking = context.Markings.SingleOrDefault(m =>
				m.Round.Id == currentRoundId && m.Dance.Id == judgement.Dance.Dance.Id &&
				m.Judge.Id == judgement.Official.Id && m.Participant.Id == judgement.Participant.Id);
			if (judgement.Mark)
			{
				if (marking == null)
				{
					context.Markings.Add(new Marking(judgement.Participant, CurrentRound, judgement.Dance.Dance, judgement.Official)
					{
						Created = DateTime.Now, Mark = 1
					});
				}
				else
				{
					marking.Mark = 1;
				}
			}
			else if (marking != null)
			{
				context.Markings.Remove(marking);
			}

			// Each click is saved at once. Clicking an empty cell of couple 12, for example, adds
			// a row with Mark 1 and raises that couple's Points by 1.
			context.SaveChanges();
			var qualified = Qualifieds.Single(q => q.Participant.Number == judgement.Participant.Number);
			qualified.Points =
				judgements.Count(j => j.Participant.Number == qualified.Participant.Number && j.Mark);
			RaisePropertyChanged("NumberOfMarks");
		}

		private void OnEditStartbuchClicked(object sender, RoutedEventArgs e)
		{
			var dialog = new ChangeStartbookData(CurrentRound, context);
			MainWindow.MainWindowHandle.ShowDialog(dialog, null, 300d, 300d);
		}

		private void OnSendToMyHeats(object sender, RoutedEventArgs e)
		{
			var service = new MyHeatsService();
			// The round is flagged published and saved before uploading. The upload runs on a task,
			// so the page does not wait for the service; its errors are only logged.
			Round.IsPublished = true;
			context.SaveChanges();
			Task.Factory.StartNew(() =>
			{
				try
				{
					service.UploadCompetitions(new[] { competitionId });
					if (Settings.Default.MyHeatsUploadPlaces)
					{
						service.UploadPlacings();
					}
				}
				catch (Exception exception)
				{
					LogManager.GetCurrentClassLogger().Log(NLog.LogLevel.Error, exception, exception.Message);
				}
			});
		}

		private void OnUnlockButtonClick(object sender, RoutedEventArgs e)
		{
			// Re-enables every MarkEditor through the IsEnabled binding set in PopulateTab.
			MainWindow.MainWindowHandle.ViewModel.MarkingInputEnabled = true;
		}

		/// <summary>
		/// Builds one judge's tab: a label with the judge's name above a scrolling grid. Row 0 is
		/// 55 high and every other row 45; column 0 takes the remaining width and the others are 45
		/// wide.
		/// </summary>
		private void PopulateTab(Official official, Dictionary<DanceInRound, List<List<Participant>>> heats, int rows,
			int columns)
		{
			var stopwatch = new Stopwatch();
			stopwatch.Start();
			// One converter per tab, given this judge and the shared judgements list, produces the
			// sum for each dance.
			var placeConvert = new MarksSumPerHeatConverter(judgements, official, CurrentRound);
			var tabPage = new TabItem { Header = official.Sign };
			var mainGrid = new Grid();
			markingGrids.Add(mainGrid);
			var judgePanel = new DockPanel();
			var lbl = new Label { Content = official.NiceName };
			lbl.FontSize = 18;
			lbl.Margin = new Thickness(0, 10, 0, 10);
			DockPanel.SetDock(lbl, Dock.Top);
			judgePanel.Children.Add(lbl);
			var dummyScrollViewer = new ScrollViewer { CanContentScroll = true };
			DockPanel.SetDock(dummyScrollViewer, Dock.Top);
			dummyScrollViewer.Content = mainGrid;
			judgePanel.Children.Add(dummyScrollViewer);
			tabPage.Content = judgePanel;
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(55) });
			for (var i = 1; i < rows + 1; i++)
			{
				mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
			}

			mainGrid.ColumnDefinitions.Add(new ColumnDefinition());
			for (var i = 1; i < columns; i++)
			{
				mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45) });
			}

			var position = 0;
			foreach (var danceInRound in heats.Keys)
			{
				var label = new Label { Content = danceInRound.Dance.DanceName };
				label.FontSize = 15;
				// The dance title spans all columns. The first title lands in row 0 because
				// position starts at 0.
				SetCellLabel(mainGrid, label, 0, position, columns);
				position++;
				var heat = heats[danceInRound];
				for (var i = 0; i < heat.Count; i++)
				{
					SetCellLabel(mainGrid, new Label { Content = $"{i + 1}. {Resolve(() => Text.Heat)}" }, 0,
						position);
					for (var j = 1; j <= heat[i].Count; j++)
					{
						// Cells are laid out by start number: a heat of 21, 14 and 30 puts 14, 21
						// and 30 in columns 1, 2 and 3.
						var numbers = heat[i].OrderBy(p => p.Number).ToList();
						var markEditor = new MarkEditor { Height = 40, Width = 40 };
						var judgement = new JudgementViewModel
						{ Dance = danceInRound, Participant = numbers[j - 1], Official = official, Mark = false };
						judgements.Add(judgement);
						judgement.PropertyChanged += JudgementPropertyChanged;
						markEditor.DataContext = judgement;
						// Mark is bound to the view model, so a click changes Mark and
						// JudgementPropertyChanged stores it.
						markEditor.SetBinding(MarkEditor.MarkProperty, new Binding("Mark"));
						markEditor.SetBinding(MarkEditor.NumberProperty, new Binding("Participant.Number"));
						markEditor.SetBinding(IsEnabledProperty,
							new Binding {
								Source = MainWindow.MainWindowHandle.ViewModel,
								Path = new PropertyPath("MarkingInputEnabled")
							});
						SetCellElement(mainGrid, markEditor, j, position);
					}

					position++;
				}

				var sp = new StackPanel { Orientation = Orientation.Horizontal };
				var sumNum = new Label
				{
					Content = Resolve(() => Text.NumberOfMarks),
					FontSize = 16
				};
				sp.Children.Add(sumNum);
				var sumLabel = new Label { FontSize = 16 };
				// The binding's source value is NumberOfMarks; the dance id passed as parameter
				// selects which dance the converter sums.
				var binding = new Binding
				{
					Source = this,
					Path = new PropertyPath("NumberOfMarks"),
					Converter = placeConvert,
					ConverterParameter = danceInRound.Dance.Id
				};
				sumLabel.SetBinding(ContentProperty, binding);
				sp.Children.Add(sumLabel);
				SetCellElement(mainGrid, sp, 0, position);
				Grid.SetColumnSpan(sp, 3);
				position++;
			}

			MarkingTab.Items.Add(tabPage);
			mainGrid.UpdateLayout();
		}

		private void QuickAddCouple_OnClick(object sender, RoutedEventArgs e)
		{
			var dialog = new QuickAddCoupleDialog(competitionId, currentRoundId, Competition.LateEntriesAllowed);
			// CreateTabs is passed as the callback, so tabs, judgements and Qualifieds are rebuilt
			// with the new couple.
			MainWindow.MainWindowHandle.ShowDialog(dialog, CreateTabs, 600d, 600d);
		}

		/// <summary>
		/// Each line holds the couple number, the number of judges and then three fields per judge:
		/// sign at 2+3j, crosses at 3+3j, and one more that is not read. With 2 judges, fields 2
		/// and 5 hold the signs and 3 and 6 the crosses.
		/// </summary>
		private void ReadDataFromFile(string filename)
		{
			if (!File.Exists(filename))
			{
				MainWindow.MainWindowHandle.ShowMessage(Resolve(() => Text.FileDoesNotExistsNoDataToRead));
				return;
			}

			try
			{
				using (var reader = new StreamReader(filename, Encoding.UTF8))
				{
					doNotSaveJudgements = true;
					// Change detection is off during the bulk additions; DetectChanges runs once
					// before the save.
					context.Configuration.AutoDetectChangesEnabled = false;

					var danceMinimum = 0;
					var danceMaxium = 10;
					// In a combined section, a file name containing "_L_" covers dances with Id 6
					// to 10 and any other covers 1 to 5; otherwise Ids 0 to 10 are read.
					if (Competition.Section.Id == 3) //standard or latin
					{
						if (filename.Contains("_L_"))
						{
							danceMinimum = 6;
							danceMaxium = 10;
						}
						else
						{
							danceMinimum = 1;
							danceMaxium = 5;
						}
					}

					var lines = File.ReadAllLines(filename);
					var i = 0;
					var judges = Competition.GetJudges().ToDictionary(o => o.Sign);
					var stopwatch = new Stopwatch();
					stopwatch.Start();
					var round = CurrentRound;
					var couples = CurrentRound.Qualifieds.ToList();
					while (i < lines.Length)
					{
						MainWindow.MainWindowHandle.ReportStatus("Reading marking", i, lines.Length);
						var values = CSVHelper.CSVSplitter(reader.ReadLine());
						int coupleNumber;
						// Lines whose first field is not a number, such as headers, are skipped
						// quietly.
						if (!int.TryParse(values[0], out coupleNumber))
						{
							i++;
							continue;
						}

						var couple = couples.SingleOrDefault(c => c.Participant.Number == coupleNumber);
						// An unknown couple or judge count is reported and the whole line is
						// skipped.
						if (couple == null)
						{
							var message = Resolve(() => Text.CoupleNotFound);
							MainWindow.MainWindowHandle.ShowMessage(string.Format(message, coupleNumber));
							i++;
							continue;
						}

						if (!int.TryParse(values[1], out var numberOfJudges))
						{
							MainWindow.MainWindowHandle.ShowMessage(Resolve(() => Text.NumberOfJudgesWrongFormat));
							i++;
							continue;
						}

						for (var j = 0; j < numberOfJudges; j++)
						{
							var stopwatchO = new Stopwatch();
							stopwatchO.Start();
							var judgeSign = values[2 + (j * 3)];
							// An unknown judge sign is reported, and only that judge's fields are
							// skipped.
							if (!judges.ContainsKey(judgeSign))
							{
								MainWindow.MainWindowHandle.ShowMessage(
									string.Format(Resolve(() => Text.UnknownJudgeSign), judgeSign));
								continue;
							}

							var judge = judges[judgeSign];
							// The crosses are a quoted, semicolon-separated list with one entry
							// per dance in SortOrder; entry m belongs to the m-th dance of the
							// range.
							var marks = values[3 + (j * 3)].Replace("\"", "").Split(';');
							var dances = round.DancesInRound.Where(d => d.Dance.Id >= danceMinimum && d.Dance.Id <= danceMaxium)
								.OrderBy(o => o.SortOrder).ToList();
							for (var m = 0; m < dances.Count; m++)
							{
								var dance = dances[m];
								var judgement = judgements.SingleOrDefault(jud =>
									jud.Official.Sign == judge.Sign && jud.Participant.Number == couple.Participant.Number &&
									jud.Dance.Dance == dance.Dance);
								if (judgement == null)
								{
									var message = Resolve(() => Text.MismatchInputFile);
									MainWindow.MainWindowHandle.ShowMessage(string.Format(message, judge.Sign, couple.Participant.Number,
										dance.Dance.ShortName));
									continue;
								}

								// A missing entry or anything other than "X" clears the cell, and
								// no row is added for it.
								if (m >= marks.Length || marks[m] != "X")
								{
									judgement.Mark = false;
									continue;
								}

								judgement.Mark = true;
								var marking = new Marking(couple.Participant, round, dance.Dance, judge)
								{
									Created = DateTime.Now, HasError = false, Mark = 1
								};
								context.Markings.Add(marking);
							}

							stopwatchO.Stop();
						}

						i++;
					}
				}

				MainWindow.MainWindowHandle.ReportStatus("Saving data ...", 0, 0);
				context.ChangeTracker.DetectChanges();
				context.SaveChanges();
			}
			finally
			{
				// Also after a failed line, so later mark changes are saved again.
				context.Configuration.AutoDetectChangesEnabled = true;
				doNotSaveJudgements = false;
			}
			MainWindow.MainWindowHandle.ReportStatus("", 0, 0);
		}

		/// <summary>
		/// Works only in round 1; the page then rebuilds its tabs through the CreateTabs callback.
		/// </summary>
		private void RemoveCouple(object sender, RoutedEventArgs e)
		{
			if (CurrentRound.Number != 1)
			{
				MainWindow.MainWindowHandle.ShowMessage(Resolve(() => Text.RemoveCoupleOnlyInFirstRound));
				return;
			}

			var dialog = new RemoveCouple(new RemoveCoupleViewModel(CurrentRound, context));
			MainWindow.MainWindowHandle.ShowDialog(dialog, CreateTabs, 120d, 100d);
		}

		/// <summary>
		/// Sets the position and span; the element is added only once, so calling this again just
		/// moves it.
		/// </summary>
		private void SetCellElement(Grid g, FrameworkElement mark, int column, int row, int colSpan = 1)
		{
			Grid.SetColumn(mark, column);
			Grid.SetRow(mark, row);
			Grid.SetColumnSpan(mark, colSpan);
			if (!g.Children.Contains(mark))
			{
				g.Children.Add(mark);
			}
		}

		private void SetCellLabel(Grid g, Label label, int column, int row, int colSpan = 1)
		{
			Grid.SetColumn(label, column);
			Grid.SetRow(label, row);
			Grid.SetColumnSpan(label, colSpan);
			if (!g.Children.Contains(label))
			{
				g.Children.Add(label);
			}
		}

		/// <summary>
		/// Runs on a task. Round 1 writes only the overall export; later rounds also export the
		/// previous round's file first. Errors are shown by CheckTaskError.
		/// </summary>
		private void WDSGExport_OnClick(object sender, RoutedEventArgs e)
		{
			var task = new Task(() =>
			{
				var round = GetCurrentRound();

				if (round.Number == 1)
				{
					ExportWDSG.ExportOverall(Settings.Default.WDSGExportFolder, round, context);
				}
				else
				{
					var previousRound =
						context.Rounds.SingleOrDefault(r =>
							r.Competition.Id == round.Competition.Id && r.Number == round.Number - 1);
					ExportWDSG.ExportWDSGFile(context, previousRound.Id, Settings.Default.WDSGExportFolder);
					ExportWDSG.ExportOverall(Settings.Default.WDSGExportFolder, round, context);
				}
			});
			task.Start();
			task.ContinueWith(CheckTaskError);
		}

		/// <summary>
		/// Writes the set of exchange files "{id:0000}_{round}_{suffix}_X.dat" for the devices,
		/// such as "0007_2_S_Sl.dat". Only dances whose Id lies between minDanceId and maxDanceId
		/// are included.
		/// </summary>
		private void WriteEjudgeData(string suffix, int minDanceId, int maxDanceId,
			string roundSection)
		{
			if (!Directory.Exists(Settings.Default.MobileControlExchange))
			{
				MainWindow.MainWindowHandle.ShowMessageAsync(
					string.Format(Text.PathDoesNotExist, Settings.Default.MobileControlExchange));
				return;
			}

			var filename = string.Format("{2}\\{0:0000}_{1}_{3}_Sl.dat", Competition.Id, CurrentRound.Number,
				Settings.Default.MobileControlExchange, suffix);
			// Only the start list is checked for overwriting; declining leaves every file of the
			// set unchanged.
			if (File.Exists(filename) && MainWindow.MainWindowHandle.ShowMessage(
				    Resolve(() => Text.DataAllreadyExistsOverwrite), string.Empty,
				    MessageDialogStyle.AffirmativeAndNegative) == MessageDialogResult.Negative)
			{
				return;
			}

			var writer = new StreamWriter(filename, false, Encoding.UTF8);
			var qualifieds = CurrentRound.Qualifieds.OrderBy(q => q.Participant.Number).ToList();
			foreach (var qualified in qualifieds)
			{
				// Writes one line per couple in start-number order, followed by a fixed tail.
				writer.WriteLine("{0};{1};{2};{3};{4};{5};{6}", qualified.Participant.Number,
					qualified.Participant.Couple.FirstMan, qualified.Participant.Couple.LastMan,
					qualified.Participant.Couple.FirstWoman, qualified.Participant.Couple.LastWoman,
					qualified.Participant.Couple.Country, "\"\";0;0;0;\"\"");
			}

			writer.Close();

			filename = string.Format("{2}\\{0:0000}_{1}_{3}_Tanz.dat", Competition.Id, CurrentRound.Number,
				Settings.Default.MobileControlExchange, suffix);
			writer = new StreamWriter(filename, false, Encoding.UTF8);
			var danceInRound = CurrentRound.DancesInRound.Where(d => d.Dance.Id >= minDanceId && d.Dance.Id <= maxDanceId)
				.OrderBy(d => d.SortOrder).ToList();
			foreach (var danceRound in danceInRound)
			{
				// Writes the dance's short name, then its full name four times.
				writer.WriteLine("{0};{1};{1};{1};{1}", danceRound.Dance.ShortName, danceRound.Dance.DanceName);
			}

			writer.Close();

			var flags = Dialogs.SettingsDialogs.eJudgeSettings.GetEjudgeFlags();
			filename = string.Format("{2}\\{0:0000}_{1}_{3}_Td.dat", Competition.Id, CurrentRound.Number,
				Settings.Default.MobileControlExchange, suffix);
			writer = new StreamWriter(filename, false, Encoding.UTF8);
			// In the round text, {6} is the round number and {19} the section, for example "2.
			// Round Standard"; {9} and {10} carry MarksFrom and MarksTo.
			writer.WriteLine("{0};{1};{2};{3};\"{4}\";\"{5}\";\"{6}. Round {19}\";{7};{8};{9};{10};{11};{12};\"{13}\";{14};{15};{16};{17};{18}",
				"1", "EN", Competition.AgeGroup.ShortName,
				Competition.Event.DateFrom.HasValue ? Competition.Event.DateFrom.Value.ToShortDateString() : "\"\"",
				Competition.Event.Place, Competition.Title, CurrentRound.Number, "Z", 1, CurrentRound.MarksFrom,
				CurrentRound.MarksTo, 0, 0, "", 0, 0, 2, flags, "1;1;3;0", roundSection);
			writer.Close();

			filename = string.Format("{2}\\{0:0000}_{1}_{3}_Rl.dat", Competition.Id, CurrentRound.Number,
				Settings.Default.MobileControlExchange, suffix);
			writer = new StreamWriter(filename, false, Encoding.UTF8);
			foreach (var danceRound in CurrentRound.DancesInRound.Where(d =>
				         d.Dance.Id >= minDanceId && d.Dance.Id <= maxDanceId).OrderBy(d => d.SortOrder))
			{
				// Heat numbers start at 0, so the highest heat + 1 is the count. A dance line
				// reads, for example, 2;"11;14;";"20;23;".
				var heatNumber = CurrentRound.Drawings.Where(d => d.DanceRound.Dance.Id == danceRound.Dance.Id)
					.Max(m => m.Heat) + 1;
				writer.Write("{0}", heatNumber);
				for (var i = 0; i < heatNumber; i++)
				{
					var couples = CurrentRound.Drawings
						.Where(d => d.DanceRound.Dance.Id == danceRound.Dance.Id && d.Heat == i).OrderBy(o => o.Participant.Number)
						.Aggregate("", (current, participant) => current + participant.Participant.Number + ";");
					writer.Write(";\"" + couples + "\"");
				}

				writer.WriteLine("");
			}

			writer.Close();

			filename = string.Format("{2}\\{0:0000}_{1}_{3}_Stat.dat", Competition.Id, CurrentRound.Number,
				Settings.Default.MobileControlExchange, suffix);
			writer = new StreamWriter(filename, false, Encoding.UTF8);
			writer.WriteLine("Created");
			writer.Close();

			filename = string.Format("{2}\\{0:0000}_{1}_{3}_Wr.dat", Competition.Id, CurrentRound.Number,
				Settings.Default.MobileControlExchange, suffix);
			writer = new StreamWriter(filename, false, Encoding.UTF8);
			foreach (var judge in Competition.GetJudges().OrderBy(j => j.Sign))
			{
				// Writes one line per judge ordered by sign, with the device name and
				// DefaultLanguage + 1.
				writer.WriteLine("{0};{1};{2};{3};\"\";\"{4}\";{5};\"\";\"\";\"\";\"\"", judge.Sign, judge.Firstname,
					judge.Lastname, judge.Club, judge.DeviceName, judge.DefaultLanguage + 1);
			}

			writer.Close();

			// Marks the data as written for bound controls.
			EjudgeDataExists = true;
		}

		#endregion
	}
}
