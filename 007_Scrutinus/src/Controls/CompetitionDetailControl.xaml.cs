/*
 * Edits one competition against a ScrutinusContext. Setting DatabaseContext fills the candidate
 * lists and then loads the competition. Setting Competition first saves the competition shown
 * before and then loads the new one. Loading copies the competition's judges, its other officials
 * and its ordered dances into SelectedJudges, SelectedOfficials and SelectedDances, which the
 * lists and buttons edit. SaveCompetition writes these selections back by deleting and recreating
 * the competition's official and dance links. Changing class, section or age group of the loaded
 * competition replaces its dances with the rule defaults and copies age group and class onto every
 * participant.
 */
using DataModel;
using DataModel.Models;
using DataModel.Rules;
using General.Extensions;
using GalaSoft.MvvmLight.Command;
using Scrutinus.Dialogs.DialogViewModels;
using Scrutinus.Helper;
using Scrutinus.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Scrutinus.Controls
{
	/// <summary>
	/// Interaction logic for CompetitionDetailControl.xaml
	/// </summary>
	public partial class CompetitionDetailControl : UserControl, INotifyPropertyChanged
	{
		#region private member

		/// <summary>
		/// The competition whose PropertyChanged is hooked and which SaveCompetition writes. It
		/// trails Competition until OnCompetitionChanged runs, so the previous competition can
		/// still be saved before it is replaced.
		/// </summary>
		protected Competition currentCompetition;

		/// <summary>
		/// Backing field for DataChanged. Competition property edits set it, except changes to the
		/// round and started flags. SaveCompetition clears it.
		/// </summary>
		private bool dataChanged;

		private bool suspendNotifyChangedEvent;
		#endregion

		#region Constructor

		public CompetitionDetailControl()
		{
			// These start empty and are filled by SetupLists once a DatabaseContext is set.
			AllDances = new ObservableCollection<Dance>();
			AllJudges = new ObservableCollection<Official>();
			AllOfficials = new ObservableCollection<OfficialInCompetition>();
			SelectedDances = new ObservableCollection<Dance>();
			Sections = new ObservableCollection<Section>();
			CompetitionTypes = new ObservableCollection<CompetitionType>();
			AgeGroups = new ObservableCollection<AgeGroup>();
			Classes = new ObservableCollection<Class>();
			Stars = ComboBoxItemSources.GetStarTypeList();
			FirstRoundTypes = ComboBoxItemSources.GetFirstRoundType();
			// FinalTypes and MarkingTypes both come from the same marking type list.
			FinalTypes = ComboBoxItemSources.GetMarkingTypeList();
			MarkingTypes = ComboBoxItemSources.GetMarkingTypeList();
			WinnerCertificates = WinnerCertificateHelper.GetWinnerCertificates();

			InitializeComponent();

			// These are the list boxes' own SelectedItems, so they can only be taken after
			// InitializeComponent. Clearing or adding to them changes what the lists show as
			// selected, and reading them at save time reads the user's selection.
			SelectedJudges = JudgesList.SelectedItems;
			SelectedOfficials = OfficialsList.SelectedItems;

			AddDanceCommand = new RelayCommand(AddDance);
			DeleteDanceCommand = new RelayCommand(DeleteDance);
			// This default is kept unless a binding supplies another command; a null value puts a
			// default back (see OnSaveCommandChanged).
			SaveCommand = new RelayCommand(SaveCompetition);

			DataChanged = false;
		}

		#endregion Constructor

		#region Dependency Properties

		/// <summary>
		/// Diese statische Property repräsentiert die Abhängigkeitseigenschaft für die Property <see cref="DatabaseContext"/>
		/// </summary>
		public static readonly DependencyProperty DatabaseContextProperty = DependencyProperty.Register("DatabaseContext",
			typeof(ScrutinusContext),
			typeof(CompetitionDetailControl),
			new PropertyMetadata(OnDatabaseContextChanged));

		/// <summary>
		/// Diese statische Property repräsentiert die Abhängigkeitseigenschaft für die Property <see cref="Competition"/>
		/// </summary>
		public static readonly DependencyProperty CompetitionProperty = DependencyProperty.Register("Competition",
			typeof(Competition),
			typeof(CompetitionDetailControl),
			new PropertyMetadata(OnCompetitionChanged));

		/// <summary>
		/// Diese statische Property repräsentiert die Abhängigkeitseigenschaft für die Property <see cref="SaveCommand"/>
		/// </summary>
		public static readonly DependencyProperty SaveCommandProperty = DependencyProperty.Register("SaveCommand",
			typeof(ICommand),
			typeof(CompetitionDetailControl),
			new PropertyMetadata(OnSaveCommandChanged));

		#endregion //Dependency Properties

		#region public properties

		public ICommand AddDanceCommand { get; set; }

		public ObservableCollection<AgeGroup> AgeGroups { get; set; }

		public ObservableCollection<Class> Classes { get; set; }

		public ObservableCollection<Dance> AllDances { get; set; }

		public ObservableCollection<Official> AllJudges { get; set; }

		public ObservableCollection<OfficialInCompetition> AllOfficials { get; set; }
		/// <summary>
		/// WPF bindings call SetValue directly, not this setter, so loading is done by the
		/// OnCompetitionChanged callback and not here.
		/// </summary>
		public Competition Competition
		{
			get { return (Competition)GetValue(CompetitionProperty); }
			set
			{
				SetValue(CompetitionProperty, value);
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Competition)));
			}
		}

		public ObservableCollection<CompetitionType> CompetitionTypes { get; set; }

		public bool DataChanged { get { return dataChanged; } set { dataChanged = value; } }
		public ScrutinusContext DatabaseContext
		{
			get { return (ScrutinusContext)GetValue(DatabaseContextProperty); }
			set
			{
				SetValue(DatabaseContextProperty, value);
			}
		}
		public ICommand DeleteDanceCommand { get; set; }

		public ICommand DownDanceCommand { get; set; }

		public IEnumerable<MarkingTypeItemValue> FinalTypes { get; set; }

		public IEnumerable<ItemValue> FirstRoundTypes { get; set; }

		public IEnumerable<MarkingTypeItemValue> MarkingTypes { get; set; }

		public Action OnDataSaved { get; set; }

		public ICommand SaveCommand
		{
			get { return (ICommand)GetValue(SaveCommandProperty); }
			set { SetValue(SaveCommandProperty, value); }
		}

		public ObservableCollection<Section> Sections { get; set; }

		public Dance SelectedDanceInList { get; set; }

		public Dance SelectedDanceToAdd { get; set; }

		public ObservableCollection<Dance> SelectedDances { get; set; }

		public IList SelectedJudges { get; set; }

		public IList SelectedOfficials { get; set; }

		public IEnumerable<ItemValue> Stars { get; set; }

		public ICommand UpDanceCommand { get; set; }

		public IEnumerable<WinnerCertificateDefinition> WinnerCertificates { get; set; }

		#endregion public properties

		#region PropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion PropertyChanged

		#region Command Handling

		/// <summary>
		/// Appends the dance at the end, so it gets the highest DanceOrder on the next save.
		/// </summary>
		private void AddDance()
		{
			if (SelectedDanceToAdd != null)
			{
				SelectedDances.Add(SelectedDanceToAdd);
			}
		}

		private void DeleteDance()
		{
			if (SelectedDanceInList != null)
			{
				// Remove takes out only the first occurrence of the selected dance.
				SelectedDances.Remove(SelectedDanceInList);
			}
		}

		/// <summary>
		/// Moves the selected dance one place later. For example, with [A, B, C] and B selected,
		/// index 1 is removed and B is reinserted at 2, giving [A, C, B].
		/// </summary>
		private void DownDance()
		{
			if (SelectedDanceInList == null)
			{
				return;
			}

			var index = SelectedDances.IndexOf(SelectedDanceInList);
			// The last dance cannot move further down.
			if (index == SelectedDances.Count - 1)
			{
				return;
			}
			var danceToMove = SelectedDanceInList;
			SelectedDances.RemoveAt(index);
			SelectedDances.Insert(index + 1, danceToMove);
			SelectedDanceInList = danceToMove;
		}

		private void OnClickButtonAdd(object sender, RoutedEventArgs e) => AddDance();

		private void OnClickButtonDelete(object sender, RoutedEventArgs e) => DeleteDance();

		private void OnClickButtonDown(object sender, RoutedEventArgs e) => DownDance();

		private void OnClickButtonUp(object sender, RoutedEventArgs e) => UpDance();

		#endregion Command Handling

		#region private member

		private static void OnCompetitionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is CompetitionDetailControl control)
			{
				control.OnCompetitionChanged();
			}
		}
		/// <summary>
		/// The lists must be filled before the competition is loaded, because loading matches the
		/// competition's officials against AllJudges and AllOfficials.
		/// </summary>
		private static void OnDatabaseContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is CompetitionDetailControl control)
			{
				control.SetupLists();
				control.OnCompetitionChanged();
			}
		}
		private static void OnSaveCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is CompetitionDetailControl control)
			{
				// Only a null value is replaced. Assigning the default re-enters this callback
				// with a non-null value, so it stops there.
				if (e.NewValue == null)
				{
					control.SaveCommand = new RelayCommand(control.SaveCompetition);
				}
			}
		}

		/// <summary>
		/// Does nothing until a context exists. The old competition is unhooked and saved first, so
		/// edits still held in the lists reach the database before the lists are overwritten for
		/// the new one.
		/// </summary>
		private void OnCompetitionChanged()
		{
			if (DatabaseContext == null)
			{
				return;
			}

			if (currentCompetition != null)
			{
				currentCompetition.PropertyChanged -= OnCompetitionPropertyChanged;
				SaveCompetition();
			}

			currentCompetition = Competition;

			if (Competition == null)
			{
				return;
			}

			currentCompetition.PropertyChanged += OnCompetitionPropertyChanged;

			// A competition without dances gets the defaults for its section, age group and class.
			if (!currentCompetition.Dances.Any())
			{
				ResetDances();
			}

			SelectedJudges.Clear();

			foreach (var official in Competition.GetJudges())
			{
				// Judges are matched by Id and added when missing, so each of them can be shown as
				// selected.
				if (AllJudges.FirstOrDefault(o => o.Id == official.Id) == null)
				{
					AllJudges.Add(official);
				}

				SelectedJudges.Add(official);
			}
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedJudges)));

			SelectedOfficials.Clear();

			foreach (var official in Competition.Officials.Where(o => o.Role.Id != (int)BuiltInRoleType.Judge))
			{
				// AllOfficials holds one entry per official and role pair, so both ids must match.
				var choice = AllOfficials.FirstOrDefault(o => o.Official.Id == official.Official.Id && o.Role.Id == official.Role.Id);
				// An official whose role is missing from the candidate list is added so it can be
				// shown as selected, as judges are above.
				if (choice == null)
				{
					choice = new OfficialInCompetition { Competition = Competition, Official = official.Official, Role = official.Role };
					AllOfficials.Add(choice);
				}
				SelectedOfficials.Add(choice);
			}
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedOfficials)));

			SelectedDances.Clear();

			// Dances are shown in their stored DanceOrder.
			SelectedDances.AddRange(Competition.Dances.OrderBy(d => d.DanceOrder).Select(d => d.Dance).ToList());
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedDances)));
		}

		private void OnCompetitionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Default dances depend on these three values, so any of them changing rebuilds the
			// dance list. Participants take over the new age group and class.
			if (e.PropertyName == "Class" || e.PropertyName == "Section" || e.PropertyName == "AgeGroup")
			{
				ResetDances();
				foreach (var participant in Competition.Participants)
				{
					participant.AgeGroup = Competition.AgeGroup;
					participant.Class = Competition.Class;
				}
			}

			// Changes to the round and started flags do not mark the data as changed.
			if (e.PropertyName == this.PropertyName(() => Competition.CurrentRound) || e.PropertyName == this.PropertyName(() => Competition.IsCompetitionNotStarted))
			{
				return;
			}

			DataChanged = true;
		}

		private void RaisePropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private void ResetDances()
		{
			// The dance rules need section, age group and class. If any of them is missing, the
			// dances are left as they are.
			if (Competition == null || Competition.Section == null || Competition.AgeGroup == null || Competition.Class == null)
			{
				return;
			}

			var danceRules = new DanceRules(DatabaseContext);

			foreach (var danceInComp in Competition.Dances.ToList())
			{
				DatabaseContext.DancesCompetition.Remove(danceInComp);
			}

			Competition.Dances.Clear();

			// The old dance links are saved away before the new ones are added.
			DatabaseContext.SaveChanges();
			var dances = danceRules.GetDances(Competition.Section.Id, Competition.AgeGroup.Id, Competition.Class.Id);

			// Dances are numbered from 1 in the order DanceRules returns them, e.g. three dances
			// get 1, 2, 3.
			int order = 1;
			foreach (var dance in dances)
			{
				var danceInCompetition = new DancesInCompetition
				{
					Competition = Competition,
					Dance = DatabaseContext.Dances.Single(d => d.Id == dance.Id),
					IsSolo = false,
					DanceOrder = order
				};

				Competition.Dances.Add(danceInCompetition);
				DatabaseContext.DancesCompetition.Add(danceInCompetition);
				order++;
			}

			SelectedDances.Clear();
			SelectedDances.AddRange(dances);

			DatabaseContext.SaveChanges();

			// Notifies Competition as changed so bindings reread the competition after its dances
			// were replaced.
			RaisePropertyChanged(this.PropertyName(() => Competition));
		}

		private void SaveCompetition()
		{
			if (currentCompetition == null)
			{
				return;
			}

			// Pending edits are flushed first, before the official links are rebuilt.
			DatabaseContext.SaveChanges();

			foreach (var o in currentCompetition.Officials.ToList())
			{
				DatabaseContext.OfficialCompetition.Remove(o);
			}

			// If the competition is no longer in the database, it is forgotten and nothing more is
			// written.
			if (DatabaseContext.Competitions.SingleOrDefault(c => c.Id == currentCompetition.Id) == null)
			{
				currentCompetition = null;
				return;
			}

			currentCompetition.Officials.Clear();
			DatabaseContext.SaveChanges();

			// Each link is rebuilt from entities looked up by id in this context. Single throws if
			// any of them is missing.
			foreach (var official in SelectedOfficials.Cast<OfficialInCompetition>())
			{
				currentCompetition.Officials.Add(new OfficialInCompetition
				{
					Competition = DatabaseContext.Competitions.Single(c => c.Id == currentCompetition.Id),
					Official = DatabaseContext.Officials.Single(o => o.Id == official.Official.Id),
					Role = DatabaseContext.Roles.Single(r => r.Id == official.Role.Id)
				});
			}
			DatabaseContext.SaveChanges();

			// Judges are always saved with the built-in judge role, whatever other roles they
			// hold.
			foreach (var official in SelectedJudges.Cast<Official>())
			{
				currentCompetition.Officials.Add(new OfficialInCompetition
				{
					Competition = DatabaseContext.Competitions.Single(c => c.Id == currentCompetition.Id),
					Official = DatabaseContext.Officials.Single(o => o.Id == official.Id),
					Role = DatabaseContext.Roles.Single(r => r.Id == (int)BuiltInRoleType.Judge)
				});
			}
			DatabaseContext.SaveChanges();

			foreach (var d in currentCompetition.Dances.ToList())
			{
				DatabaseContext.DancesCompetition.Remove(d);
			}

			currentCompetition.Dances.Clear();
			DatabaseContext.SaveChanges();
			var danceOrder = 1;

			// The list order becomes DanceOrder, starting at 1: the first dance gets 1, the second
			// 2.
			foreach (var dance in SelectedDances)
			{
				currentCompetition.Dances.Add(new DancesInCompetition { Dance = dance, Competition = currentCompetition, DanceOrder = danceOrder });
				danceOrder++;
			}

			DatabaseContext.SaveChanges();
			dataChanged = false;
		}

		private void SetupLists()
		{
			var context = DatabaseContext;
			// Judges are those officials holding the judge role, sorted by Sign.
			AllJudges.AddRange((from o in context.Officials where o.Roles.Any(r => r.Id == (int)BuiltInRoleType.Judge) orderby o.Sign select o));

			// Each non-judge role of an official becomes its own entry. An official with the judge
			// role and two other roles yields one entry in AllJudges and two in AllOfficials.
			foreach (var o in context.Officials.Where(o => o.Roles.Any(r => r.Id != (int)BuiltInRoleType.Judge)))
			{
				foreach (var r in o.Roles.Where(r => r.Id != (int)BuiltInRoleType.Judge))
				{
					AllOfficials.Add(new OfficialInCompetition
					{
						Competition = Competition,
						Official = o,
						Role = r
					});
				}
			}

			AllDances.AddRange(context.Dances);
			Sections.AddRange(context.Sections);
			AgeGroups.AddRange(context.AgeGroups);
			Classes.AddRange(context.Classes);
			CompetitionTypes.AddRange(context.CompetitionTypes);

			// OnDatabaseContextChanged calls OnCompetitionChanged again right after this. That
			// second run saves the competition loaded here and then loads it again.
			OnCompetitionChanged();
		}

		/// <summary>
		/// Mirrors DownDance. With [A, B, C] and B selected, B moves from index 1 to 0, giving [B,
		/// A, C]. The first dance stays put.
		/// </summary>
		private void UpDance()
		{
			if (SelectedDanceInList == null)
			{
				return;
			}

			var index = SelectedDances.IndexOf(SelectedDanceInList);
			if (index == 0)
			{
				return;
			}

			var danceToMove = SelectedDanceInList;
			SelectedDances.RemoveAt(index);
			SelectedDances.Insert(index - 1, danceToMove);
			SelectedDanceInList = danceToMove;
		}

		#endregion private member
	}
}
