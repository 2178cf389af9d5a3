/*
 * Models a dance competition both as an Entity Framework entity, through the DataAnnotations
 * schema attributes and virtual navigation properties, and as an INotifyPropertyChanged object for
 * data binding. Each setter returns early when the value is unchanged. Otherwise it stores the
 * value and raises PropertyChanged for itself and for every computed, unmapped display property
 * that reads it: Title, ShortName, ShortNameWithDate, TitleAndRound, StartGroup, Statistic and
 * IsCompetitionNotStarted. The number of dancing couples is counted lazily and cached in a field
 * that the Participants setter resets. Equality and hashing use Id alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DataModel.Models
{
	public class Competition : INotifyPropertyChanged
	{
		/// <summary>
		/// Holds an explicit title. When it is null or whitespace, the Title getter builds the
		/// title from type, age group, class and section instead.
		/// </summary>
		private string title;

		/// <summary>
		/// Cache behind NumberParticipantsDancing. A negative value means no count has been taken
		/// yet.
		/// </summary>
		private int? numberParticipantsDancing;

		private int id;
		private AgeGroup ageGroup;
		private AgeGroup combinedAgeGroup;
		private Class @class;
		private Class combinedClass;
		private ICollection<ClimbUp> climbUps;
		private CompetitionType competitionType;
		private Round currentRound;
		private ICollection<DancesInCompetition> dances;
		private int defaultCouplesPerHeat;
		private DateTime? endTime;
		private Event @event;
		private string externalId;
		private string combinedExternalId;
		private MarkingTypes finalType;
		private MarkingTypes markingType;
		private int firstRoundType;
		private string floor;
		private DateTime? lastCyrofenDownload;
		private DateTime? lastCyrofenUpload;
		private bool hasRankingPoints;
		private bool cyrofenResultUploaded;
		private bool lateEntriesAllowed;
		private bool resultSend;
		private bool canceled;
		private int? placeOffset;
		private Competition parentCompetition;
		private string winnerCertificateTemplate;
		private ICollection<OfficialInCompetition> officials;
		private ICollection<Participant> participants;
		private ICollection<JudgingSheetData> judgingSheets;
		private int planedNumberOfRounds;
		private int visitors;
		private string cyrofenJson;
		private string cyrofenChecksum;
		private string report;
		private ICollection<Round> rounds;
		private Section section;
		private int stars;
		private DateTime? startTime;
		private DateTime? actualStartTime;
		private CompetitionState state;
		private int firstStartNumber;
		private int? minStarters;
		private int? maxStarters;
		private int? maxForeignStarters;
		private string wgFolderCode;
		private int? numberCouplesRegistered;

		/// <summary>
		/// Raised through both RaiseEvent and OnPropertyChanged. Both pass this instance as the
		/// sender.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Every collection starts as an empty list, so new instances can be filled and counted
		/// before anything is loaded. The cache is set on the field, not through the property, so
		/// the first read of NumberParticipantsDancing counts participants and no change event is
		/// raised.
		/// </summary>
		public Competition(){
			Participants = new List<Participant>();
			Dances = new List<DancesInCompetition>();
			Officials = new List<OfficialInCompetition>();
			Rounds = new List<Round>();
			ClimbUps = new List<ClimbUp>();
			JudgingSheets = new List<JudgingSheetData>();

			LateEntriesAllowed = true;
			Canceled = false;

			FirstStartNumber = 1;
			numberParticipantsDancing = -1;
		}

		/// <summary>
		/// Same effect as OnPropertyChanged(string), with the handler read inline.
		/// RaiseDancesChanges and the NumberParticipantsDancing setter use it.
		/// </summary>
		private void RaiseEvent(String property){
			if (PropertyChanged != null){
				PropertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}

		public int Id{
			get => id;
			set{
				if (id == value)
					return;
				id = value;
				OnPropertyChanged(nameof(Id));
			}
		}

		/// <summary>
		/// AgeGroup feeds Title, ShortName, ShortNameWithDate, TitleAndRound and StartGroup, so a
		/// change notifies each of those before AgeGroup itself. A new computed property that reads
		/// AgeGroup must be added to this list, or bound views will show stale text.
		/// </summary>
		public virtual AgeGroup AgeGroup{
			get => ageGroup;
			set{
				// The static object.Equals is true when both are null, false when only one is, and
				// otherwise defers to the stored value's Equals.
				if (Equals(ageGroup, value))
					return;
				ageGroup = value;
				OnPropertyChanged(nameof(Title));
				OnPropertyChanged(nameof(ShortName));
				OnPropertyChanged(nameof(ShortNameWithDate));
				OnPropertyChanged(nameof(TitleAndRound));
				OnPropertyChanged(nameof(StartGroup));
				OnPropertyChanged(nameof(AgeGroup));
			}
		}

		/// <summary>
		/// Only StartGroup reads the combined age group, so it is the only dependent that gets
		/// notified.
		/// </summary>
		public virtual AgeGroup CombinedAgeGroup{
			get => combinedAgeGroup;
			set{
				if (Equals(combinedAgeGroup, value))
					return;
				combinedAgeGroup = value;
				OnPropertyChanged(nameof(StartGroup));
				OnPropertyChanged(nameof(CombinedAgeGroup));
			}
		}

		/// <summary>
		/// Class feeds the same computed properties as AgeGroup and notifies them in the same
		/// order.
		/// </summary>
		public virtual Class Class{
			get => @class;
			set{
				if (Equals(@class, value))
					return;
				@class = value;
				OnPropertyChanged(nameof(Title));
				OnPropertyChanged(nameof(ShortName));
				OnPropertyChanged(nameof(ShortNameWithDate));
				OnPropertyChanged(nameof(TitleAndRound));
				OnPropertyChanged(nameof(StartGroup));
				OnPropertyChanged(nameof(Class));
			}
		}

		public virtual Class CombinedClass{
			get => combinedClass;
			set{
				if (Equals(combinedClass, value))
					return;
				combinedClass = value;
				OnPropertyChanged(nameof(StartGroup));
				OnPropertyChanged(nameof(CombinedClass));
			}
		}

		/// <summary>
		/// The collection setters compare the collection objects, not their items. Adding or
		/// removing items raises nothing from this class, so views see a change only when a new
		/// collection is assigned.
		/// </summary>
		public virtual ICollection<ClimbUp> ClimbUps{
			get => climbUps;
			set{
				if (Equals(climbUps, value))
					return;
				climbUps = value;
				OnPropertyChanged(nameof(ClimbUps));
			}
		}

		/// <summary>
		/// StartGroup does not read CompetitionType, so unlike AgeGroup and Class this setter
		/// leaves it out.
		/// </summary>
		public virtual CompetitionType CompetitionType{
			get => competitionType;
			set{
				if (Equals(competitionType, value))
					return;
				competitionType = value;
				OnPropertyChanged(nameof(Title));
				OnPropertyChanged(nameof(ShortName));
				OnPropertyChanged(nameof(ShortNameWithDate));
				OnPropertyChanged(nameof(TitleAndRound));
				OnPropertyChanged(nameof(CompetitionType));
			}
		}

		/// <summary>
		/// A null round means the competition has not started. That is why IsCompetitionNotStarted
		/// and TitleAndRound are notified here.
		/// </summary>
		public virtual Round CurrentRound{
			get => currentRound;
			set{
				if (Equals(currentRound, value))
					return;
				currentRound = value;
				OnPropertyChanged(nameof(IsCompetitionNotStarted));
				OnPropertyChanged(nameof(TitleAndRound));
				OnPropertyChanged(nameof(CurrentRound));
			}
		}

		public virtual ICollection<DancesInCompetition> Dances{
			get => dances;
			set{
				if (Equals(dances, value))
					return;
				dances = value;
				OnPropertyChanged(nameof(Dances));
			}
		}

		public int DefaultCouplesPerHeat{
			get => defaultCouplesPerHeat;
			set{
				if (defaultCouplesPerHeat == value)
					return;
				defaultCouplesPerHeat = value;
				OnPropertyChanged(nameof(DefaultCouplesPerHeat));
			}
		}

		public DateTime? EndTime{
			get => endTime;
			set{
				// Nullable.Equals treats two nulls as equal and otherwise compares the values, so
				// changing from null to a time, or back, raises the event.
				if (Nullable.Equals(endTime, value))
					return;
				endTime = value;
				OnPropertyChanged(nameof(EndTime));
			}
		}

		public virtual Event Event{
			get => @event;
			set{
				if (Equals(@event, value))
					return;
				@event = value;
				OnPropertyChanged(nameof(Event));
			}
		}

		public string ExternalId{
			get => externalId;
			set{
				// Ordinal comparison is case-sensitive, so a change of letter case alone counts as
				// a change and is stored.
				if (string.Equals(externalId, value, StringComparison.Ordinal))
					return;
				externalId = value;
				OnPropertyChanged(nameof(ExternalId));
			}
		}

		public string CombinedExternalId{
			get => combinedExternalId;
			set{
				if (string.Equals(combinedExternalId, value, StringComparison.Ordinal))
					return;
				combinedExternalId = value;
				OnPropertyChanged(nameof(CombinedExternalId));
			}
		}

		public MarkingTypes FinalType{
			get => finalType;
			set{
				if (finalType == value)
					return;
				finalType = value;
				OnPropertyChanged(nameof(FinalType));
			}
		}

		public MarkingTypes MarkingType{
			get => markingType;
			set{
				if (markingType == value)
					return;
				markingType = value;
				OnPropertyChanged(nameof(MarkingType));
			}
		}

		public int FirstRoundType{
			get => firstRoundType;
			set{
				if (firstRoundType == value)
					return;
				firstRoundType = value;
				OnPropertyChanged(nameof(FirstRoundType));
			}
		}

		public string Floor{
			get => floor;
			set{
				if (string.Equals(floor, value, StringComparison.Ordinal))
					return;
				floor = value;
				OnPropertyChanged(nameof(Floor));
			}
		}

		public DateTime? LastCyrofenDownload{
			get => lastCyrofenDownload;
			set{
				if (Nullable.Equals(lastCyrofenDownload, value))
					return;
				lastCyrofenDownload = value;
				OnPropertyChanged(nameof(LastCyrofenDownload));
			}
		}

		public DateTime? LastCyrofenUpload{
			get => lastCyrofenUpload;
			set{
				if (Nullable.Equals(lastCyrofenUpload, value))
					return;
				lastCyrofenUpload = value;
				OnPropertyChanged(nameof(LastCyrofenUpload));
			}
		}

		public bool HasRankingPoints{
			get => hasRankingPoints;
			set{
				if (hasRankingPoints == value)
					return;
				hasRankingPoints = value;
				OnPropertyChanged(nameof(HasRankingPoints));
			}
		}

		public bool CyrofenResultUploaded{
			get => cyrofenResultUploaded;
			set{
				if (cyrofenResultUploaded == value)
					return;
				cyrofenResultUploaded = value;
				OnPropertyChanged(nameof(CyrofenResultUploaded));
			}
		}

		public bool LateEntriesAllowed{
			get => lateEntriesAllowed;
			set{
				if (lateEntriesAllowed == value)
					return;
				lateEntriesAllowed = value;
				OnPropertyChanged(nameof(LateEntriesAllowed));
			}
		}

		public bool ResultSend{
			get => resultSend;
			set{
				if (resultSend == value)
					return;
				resultSend = value;
				OnPropertyChanged(nameof(ResultSend));
			}
		}

		public bool Canceled{
			get => canceled;
			set{
				if (canceled == value)
					return;
				canceled = value;
				OnPropertyChanged(nameof(Canceled));
			}
		}

		public int? PlaceOffset{
			get => placeOffset;
			set{
				if (Nullable.Equals(placeOffset, value))
					return;
				placeOffset = value;
				OnPropertyChanged(nameof(PlaceOffset));
			}
		}

		public virtual Competition ParentCompetition{
			get => parentCompetition;
			set{
				// ReferenceEquals is used here because Competition.Equals matches any two
				// instances with the same Id. Assigning a different object with an equal Id still
				// replaces the stored parent.
				if (ReferenceEquals(parentCompetition, value))
					return;
				parentCompetition = value;
				OnPropertyChanged(nameof(ParentCompetition));
			}
		}

		public string WinnerCertificateTemplate{
			get => winnerCertificateTemplate;
			set{
				if (string.Equals(winnerCertificateTemplate, value, StringComparison.Ordinal))
					return;
				winnerCertificateTemplate = value;
				OnPropertyChanged(nameof(WinnerCertificateTemplate));
			}
		}

		public virtual ICollection<OfficialInCompetition> Officials{
			get => officials;
			set{
				if (Equals(officials, value))
					return;
				officials = value;
				OnPropertyChanged(nameof(Officials));
			}
		}

		public virtual ICollection<Participant> Participants{
			get => participants;
			set{
				if (Equals(participants, value))
					return;
				participants = value;
				// A new participant collection makes the cached dancing count invalid. Resetting
				// it to -1 makes the next read recount from the new collection, and Statistic is
				// notified because it shows that count.
				numberParticipantsDancing = -1;
				OnPropertyChanged(nameof(NumberParticipantsDancing));
				OnPropertyChanged(nameof(Statistic));
				OnPropertyChanged(nameof(Participants));
			}
		}

		public virtual ICollection<JudgingSheetData> JudgingSheets{
			get => judgingSheets;
			set{
				if (Equals(judgingSheets, value))
					return;
				judgingSheets = value;
				OnPropertyChanged(nameof(JudgingSheets));
			}
		}

		public int PlanedNumberOfRounds{
			get => planedNumberOfRounds;
			set{
				if (planedNumberOfRounds == value)
					return;
				planedNumberOfRounds = value;
				OnPropertyChanged(nameof(PlanedNumberOfRounds));
			}
		}

		public int Visitors{
			get => visitors;
			set{
				if (visitors == value)
					return;
				visitors = value;
				OnPropertyChanged(nameof(Visitors));
			}
		}

		/// <summary>
		/// MaxLength without a length asks Entity Framework for the provider's largest string
		/// column, so the JSON is not cut off.
		/// </summary>
		[MaxLength]
		public string CyrofenJson{
			get => cyrofenJson;
			set{
				if (string.Equals(cyrofenJson, value, StringComparison.Ordinal))
					return;
				cyrofenJson = value;
				OnPropertyChanged(nameof(CyrofenJson));
			}
		}

		/// <summary>
		/// Limits the stored checksum to 40 characters.
		/// </summary>
		[MaxLength(40)]
		public string CyrofenChecksum{
			get => cyrofenChecksum;
			set{
				if (string.Equals(cyrofenChecksum, value, StringComparison.Ordinal))
					return;
				cyrofenChecksum = value;
				OnPropertyChanged(nameof(CyrofenChecksum));
			}
		}

		[MaxLength]
		public string Report{
			get => report;
			set{
				if (string.Equals(report, value, StringComparison.Ordinal))
					return;
				report = value;
				OnPropertyChanged(nameof(Report));
			}
		}

		public virtual ICollection<Round> Rounds{
			get => rounds;
			set{
				if (Equals(rounds, value))
					return;
				rounds = value;
				OnPropertyChanged(nameof(Rounds));
			}
		}

		public virtual Section Section{
			get => section;
			set{
				if (Equals(section, value))
					return;
				section = value;
				// Section appears in Title and ShortName, so it notifies the same text properties
				// as CompetitionType.
				OnPropertyChanged(nameof(Title));
				OnPropertyChanged(nameof(ShortName));
				OnPropertyChanged(nameof(ShortNameWithDate));
				OnPropertyChanged(nameof(TitleAndRound));
				OnPropertyChanged(nameof(Section));
			}
		}

		public int Stars{
			get => stars;
			set{
				if (stars == value)
					return;
				stars = value;
				OnPropertyChanged(nameof(Stars));
			}
		}

		public DateTime? StartTime{
			get => startTime;
			set{
				if (Nullable.Equals(startTime, value))
					return;
				startTime = value;
				// Only ShortNameWithDate formats the start time, so it is the only dependent
				// notified.
				OnPropertyChanged(nameof(ShortNameWithDate));
				OnPropertyChanged(nameof(StartTime));
			}
		}

		public DateTime? ActualStartTime{
			get => actualStartTime;
			set{
				if (Nullable.Equals(actualStartTime, value))
					return;
				actualStartTime = value;
				OnPropertyChanged(nameof(ActualStartTime));
			}
		}

		public CompetitionState State{
			get => state;
			set{
				if (state == value)
					return;
				state = value;
				OnPropertyChanged(nameof(State));
			}
		}

		public int FirstStartNumber{
			get => firstStartNumber;
			set{
				if (firstStartNumber == value)
					return;
				firstStartNumber = value;
				OnPropertyChanged(nameof(FirstStartNumber));
			}
		}

		/// <summary>
		/// NotMapped keeps the starter limits in memory only. They are not read back when a
		/// competition is loaded.
		/// </summary>
		[NotMapped]
		public int? MinStarters{
			get => minStarters;
			set{
				if (Nullable.Equals(minStarters, value))
					return;
				minStarters = value;
				OnPropertyChanged(nameof(MinStarters));
			}
		}

		[NotMapped]
		public int? MaxStarters{
			get => maxStarters;
			set{
				if (Nullable.Equals(maxStarters, value))
					return;
				maxStarters = value;
				OnPropertyChanged(nameof(MaxStarters));
			}
		}

		[NotMapped]
		public int? MaxForeignStarters{
			get => maxForeignStarters;
			set{
				if (Nullable.Equals(maxForeignStarters, value))
					return;
				maxForeignStarters = value;
				OnPropertyChanged(nameof(MaxForeignStarters));
			}
		}

		public string Title{
			// The conditional covers the whole concatenation. For example, with no explicit title,
			// type "Open", age group "Adults", class "A" and section "Latin", the getter returns
			// "Open Adults A Latin". A class whose short name is "-" is left out, giving "Open
			// Adults Latin", and a null part adds nothing but its separating space.
			get => !string.IsNullOrWhiteSpace(title) ? title : CompetitionType?.TypeString + " " + AgeGroup?.AgeGroupName + (Class != null && Class.ClassShortName != "-" ? " " + Class.ClassShortName : "") + " " + Section?.SectionName;

			set{
				if (string.Equals(title, value, StringComparison.Ordinal))
					return;
				// Storing a whitespace title is allowed, but the getter then still returns the
				// composed title.
				title = value;
				OnPropertyChanged(nameof(ShortName));
				OnPropertyChanged(nameof(ShortNameWithDate));
				OnPropertyChanged(nameof(TitleAndRound));
				OnPropertyChanged(nameof(Title));
			}
		}

		[NotMapped]
		public string ShortName => Title + " / " + AgeGroup?.ShortName + " " + Section?.ShortName;

		[NotMapped]
		public string ShortNameWithDate => ShortName + " (" + StartTime?.ToString("dd.MM HH:mm") + ")";

		public string WGFolderCode{
			get => wgFolderCode;
			set{
				if (string.Equals(wgFolderCode, value, StringComparison.Ordinal))
					return;
				wgFolderCode = value;
				OnPropertyChanged(nameof(WGFolderCode));
			}
		}

		[NotMapped]
		public bool IsCompetitionNotStarted => CurrentRound == null;

		[NotMapped]
		public string StartGroup{
			get{
				// CombinedAgeGroup takes precedence over CombinedClass. With age groups "J1" and
				// "J2" and class "B", this returns "J1 / J2 B". With a combined class "C" and no
				// combined age group, it returns "J1 B / C". Only the last branch checks AgeGroup
				// and Class for null.
				if (CombinedAgeGroup != null){
					return AgeGroup.ShortName + " / " + CombinedAgeGroup.ShortName + " " + Class.ClassShortName;
				}

				if (CombinedClass != null){
					return AgeGroup.ShortName + " " + Class.ClassShortName + " / " + CombinedClass.ClassShortName;
				}

				return AgeGroup != null && Class != null ? AgeGroup.ShortName + " " + Class.ClassShortName : "";
			}
		}

		[NotMapped]
		public int? NumberParticipantsDancing{
			// Minus one means the count is not yet known. The first read counts participants in
			// the Dancing state and caches the result, and a null collection counts as 0. Later
			// changes within Participants do not update the cached value (a new collection does);
			// assign a negative value to force a recount. A null value is returned as null,
			// because null < 0 is false.
			get => numberParticipantsDancing < 0 ? numberParticipantsDancing = Participants?.Count(p => p.State == CoupleState.Dancing) ?? 0 : numberParticipantsDancing;

			set{
				if (Nullable.Equals(numberParticipantsDancing, value))
					return;
				// Storing a negative value here means the next read recounts from Participants.
				numberParticipantsDancing = value;
				OnPropertyChanged(nameof(Statistic));
				OnPropertyChanged(nameof(NumberParticipantsDancing));
				RaiseEvent("NumberParticipantsDancing");
				RaiseEvent("Statistic");
			}
		}

		[NotMapped]
		public int? NumberCouplesRegistered{
			// This count is never computed. When it is null, Statistic shows the size of
			// Participants instead.
			get => numberCouplesRegistered;

			set{
				if (Nullable.Equals(numberCouplesRegistered, value))
					return;
				numberCouplesRegistered = value;
				OnPropertyChanged(nameof(Statistic));
				OnPropertyChanged(nameof(NumberCouplesRegistered));
			}
		}

		[NotMapped]
		public string Statistic => string.Format("{0} / {1}", NumberCouplesRegistered ?? Participants.Count, NumberParticipantsDancing ?? Participants.Count(p => p.State == CoupleState.Dancing));

		[NotMapped]
		public string TitleAndRound => CurrentRound != null ? Title + " / " + CurrentRound.Name : Title;

		/// <summary>
		/// Identity is the Id alone, so all unsaved instances with Id 0 compare equal, and null
		/// never does. The setters of competitions compare the instances, so swapping one unsaved
		/// competition for another takes effect. Changing Id while the instance sits in a hash set
		/// breaks lookups.
		/// </summary>
		public override bool Equals(object obj){
			return (obj as Competition)?.Id == Id;
		}

		public override int GetHashCode(){
			// Hashes Id so that it agrees with Equals. Two instances with the same Id land in the
			// same bucket and match.
			return Id.GetHashCode();
		}

		/// <summary>
		/// A judge is an official whose role Id equals the numeric value of BuiltInRoleType.Judge.
		/// The list is built anew on each call, so changing it does not touch Officials.
		/// </summary>
		public List<Official> GetJudges(){
			// Officials without a role are skipped. Only judges are returned, ordered by Sign.
			return Officials.Where(o => o.Role != null && o.Role.Id == (int)BuiltInRoleType.Judge).Select(o => o.Official).OrderBy(j => j.Sign).ToList();
		}

		/// <summary>
		/// Lets callers notify that Dances changed after editing the existing collection in place,
		/// which the Dances setter cannot detect.
		/// </summary>
		public void RaiseDancesChanges(){
			RaiseEvent("Dances");
		}

		/// <summary>
		/// Used by every setter. It wraps the name in event arguments and forwards to the protected
		/// overload.
		/// </summary>
		private void OnPropertyChanged(string propertyName){
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Protected so derived types can raise change events. The null-conditional call skips the
		/// raise when no handler is attached.
		/// </summary>
		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs){
			PropertyChanged?.Invoke(this, eventArgs);
		}
	}
}
