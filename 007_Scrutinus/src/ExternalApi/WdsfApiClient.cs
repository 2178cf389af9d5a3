using DataModel;
using DataModel.Models;
using NLog;
using Scrutinus.Localization;
using Wdsf.Api.Client;
using Wdsf.Api.Client.Exceptions;
using Wdsf.Api.Client.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using Competition = DataModel.Models.Competition;
using Couple = DataModel.Models.Couple;
using Official = DataModel.Models.Official;
using Participant = DataModel.Models.Participant;
using Round = DataModel.Models.Round;
using Team = DataModel.Models.Team;
using Dance = Wdsf.Api.Client.Models.Dance;
using Scrutinus.Properties;

namespace Scrutinus.ExternalApi
{
	public class WdsfApiClient
	{
		readonly Client apiClient;
		readonly Competition competition;
		readonly Logger logger = LogManager.GetLogger("wdsf");
		readonly ScrutinusContext context;
		readonly int wdsfCompetitionId;
		readonly List<OfficialDetail> officials;
		readonly Dictionary<string, string> translateDanceName;
		Dictionary<int, string> translateAgeGroups;

		public WdsfApiClient(ScrutinusContext context, Competition competition)
		{
			this.competition = competition;
			this.context = context;
			translateDanceName = new Dictionary<string, string>()
			{
				{ "SW", "WALTZ" },
				{ "LW", "WALTZ"},
				{ "TG", "TANGO" },
				{ "VW", "VIENNESE WALTZ" },
				{ "WW", "VIENNESE WALTZ" },
				{ "SF", "SLOW FOXTROT" },
				{ "QS", "QUICKSTEP" },
				{ "QU", "QUICKSTEP" },
				{ "SB", "SAMBA" },
				{ "CC", "CHA CHA CHA" },
				{ "RB", "RUMBA" },
                { "PD", "PASO DOBLE" },
				{ "JV", "JIVE" },
				{ "SA", "SALSA" },
                { "SS", "SHOWDANCE" },
				{ "SL", "SHOWDANCE" },
				{ "FL", "FORMATION LATIN" },
				{ "FS", "FORMATION STANDARD" }
			};
            var endpoint = WdsfEndpoint.Live;
#if DEBUG
            endpoint = WdsfEndpoint.Staging;
#endif

            apiClient = new Client(Settings.Default.WDSFApiUser, Settings.Default.WDSFApiPassword, endpoint);
			officials = new List<OfficialDetail>();
			if (competition == null)
			{
				return;
			}
			Int32.TryParse(competition.ExternalId, out wdsfCompetitionId);
		}
		public void CheckCouples(IEnumerable<DataModel.Models.Couple> couples)
		{
			int i = 0;
			foreach (var participant in couples)
			{
				i++;
				MainWindow.MainWindowHandle.ReportStatus("Registering Couples", i, couples.Count());
				if (!string.IsNullOrEmpty(participant.WdsfIdMan) && !string.IsNullOrEmpty(participant.WdsfIdWoman))
				{
					CheckWithMins(participant);
				}
				else
				{
					SearchByName(participant);
				}
			}
		}
		public void CheckOfficials(IEnumerable<Official> officials)
		{
			int i = 0;
			foreach (var official in officials)
			{
				i++;
				MainWindow.MainWindowHandle.ReportStatus("Check Official", i, officials.Count());
				if (official.MIN != null)
				{
					official.WdsfApiStatus = ApiStatus.SearchCompetition;
					SetLicenses(official.MIN.Value, official);
				}
				else
				{

					var param = new Dictionary<string, string>();
					param.Add("name", official.Firstname);
					param.Add("surname", official.Lastname);
					official.WdsfApiStatus = ApiStatus.SearchAll;
					var persons = apiClient.GetPersons(param);
					if (persons.Count == 1)
					{
						SetLicenses(persons[0].Min, official);
						official.MIN = persons[0].Min;
						official.WdsfApiStatus = ApiStatus.SearchCompetition;
					}
					else
					{
						foreach (var person in persons)
						{
							if ((person.Name == $"{official.Firstname} {official.Lastname}"))
							{
								SetLicenses(person.Min, official);
								official.MIN = person.Min;
								official.WdsfApiStatus = ApiStatus.SearchCompetition;
								break;
							}
						}
					}

				}
			}
			MainWindow.MainWindowHandle.RemoveStatusReport();
		}

		private void SetLicenses(int min, Official official) 
		{ 
			var person = apiClient.GetPerson(min);
			if (person.Licenses != null) 
			{
				official.Licenses = string.Join(", ", person.Licenses.Where(l=>(l.Status == "Active")).Select(l=>(l.Type + "(" + l.Division + ")")));
			}
		}

		public void CheckParticipants(IEnumerable<Participant> participants, bool createIfNotExisting)
		{
			int countAll = participants.Count();
			MainWindow.MainWindowHandle.ReportStatus("Checking Couples", 0, countAll);
			logger.Info("Checking Participants");
			int i = 0;
			foreach (var participant in participants)
			{
				if (participant.Couple is Team)
				{
					continue;
				}
				if (string.IsNullOrEmpty(participant.Couple.LastMan)) {
					var index = participant.Couple.FirstMan.LastIndexOf(" ");
					if (index > -1)
					{
						participant.Couple.LastMan = participant.Couple.FirstMan.Substring(index+1);
						participant.Couple.FirstMan = participant.Couple.FirstMan.Substring(0, index);
					}
				}
				if (string.IsNullOrEmpty(participant.Couple.LastWoman))
				{
					var index = participant.Couple.FirstWoman.LastIndexOf(" ");
					if (index > -1)
					{
						participant.Couple.LastWoman = participant.Couple.FirstWoman.Substring(index + 1);
						participant.Couple.FirstWoman = participant.Couple.FirstWoman.Substring(0, index);
					}
				}

				i++;
				MainWindow.MainWindowHandle.ReportStatus("Checking Couples", i, countAll);
				if (!string.IsNullOrEmpty(participant.Couple.WdsfIdMan) && !string.IsNullOrEmpty(participant.Couple.WdsfIdWoman))
				{
					CheckWithMins(participant.Couple);
				}
				else
				{
					SearchByName(participant.Couple);
					if (createIfNotExisting && participant.Couple.WdsfApiStatus == ApiStatus.Create)
					{
						CreateCouple(participant);
					}
				}
			}
			context.SaveChanges();
			MainWindow.MainWindowHandle.RemoveStatusReport();
		}

		public void ClearAllParticipants()
		{
			try 
			{ 
				MainWindow.MainWindowHandle.ReportStatus("Clearing all Couples", 0, 100);
				var participants = apiClient.GetCoupleParticipants(wdsfCompetitionId);
				var all = participants.Count;
				var i = 0;
				foreach (var participant in participants)
				{
					MainWindow.MainWindowHandle.ReportStatus("Clearing all Couples", i, all);
					apiClient.DeleteCoupleParticipant(participant.Id);
					i++;
				}
			}
			catch (Exception e)
			{
				MainWindow.MainWindowHandle.ShowMessage("Error: " + e.Message);
			}
		}

        public void ClearAllTeams()
        {
            try
            {
                MainWindow.MainWindowHandle.ReportStatus("Clearing all Teams", 0, 100);
                var participants = apiClient.GetTeamParticipants(wdsfCompetitionId);
                var all = participants.Count;
                var i = 0;
                foreach (var participant in participants)
                {
                    MainWindow.MainWindowHandle.ReportStatus("Clearing all Teams", i, all);
					apiClient.DeleteTeamParticipant(participant.Id);
					i++;
                }
            }
            catch (Exception e)
            {
                MainWindow.MainWindowHandle.ShowMessage("Error: " + e.Message);
            }
        }

        public void ClearCompetition()
		{
			var participants = apiClient.GetCoupleParticipants(wdsfCompetitionId);
			foreach (var participant in participants)
			{
				apiClient.DeleteCoupleParticipant(participant.Id);
			}
			var officials = apiClient.GetOfficials(wdsfCompetitionId);
			foreach (var official in officials)
			{
				apiClient.DeleteOfficial(official.Id);
			}
		}

		public void ClearOfficials()
		{
			MainWindow.MainWindowHandle.ReportStatus("Deleting Official", 0, 100);
			var officials = apiClient.GetOfficials(wdsfCompetitionId);
			foreach (var official in officials)
			{
				apiClient.DeleteOfficial(official.Id);
			}
		}

		public void RegisterOfficials()
		{
			logger.Info("Registering Officials");
			var judges = competition.GetJudges();
			MainWindow.MainWindowHandle.ReportStatus("Register Official", 0, judges.Count);

			if (judges.Any(j=>(j.MIN == null)))
			{
				MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.NotAllMinsSet));
			}
			CheckOfficials(competition.Officials.Select(o => o.Official));
			foreach (var official in apiClient.GetOfficials(wdsfCompetitionId))
			{
				var detail = apiClient.GetOfficial(official.Id);
				officials.Add(detail);
			}
			int i = 0;
			foreach (Official judge in judges)
			{
				var wdsfJudge = officials.SingleOrDefault(o => o.AdjudicatorChar == judge.Sign);
				if (wdsfJudge != null)
				{
					judge.WdsfId = wdsfJudge.Id.ToString();
					continue;
				}
				OfficialDetail officialDetail = new OfficialDetail()
				{
					CompetitionId = wdsfCompetitionId,
					AdjudicatorChar = judge.Sign,
					Min = judge.MIN ?? 0,
					Nationality = judge.Nationality?.LongName ?? "",
					Person = judge.NiceName,
					Task = "Adjudicator"
				};
				try
				{
					i++;
					var uri = apiClient.SaveOfficial(officialDetail);
					var savedOfficial = apiClient.Get<OfficialDetail>(uri);
					judge.WdsfId = savedOfficial.Id.ToString();
					logger.Info($"Official {judge.NiceName} registered for the competition");
					MainWindow.MainWindowHandle.ReportStatus("Register Official", i, judges.Count);
				}
				catch (Exception e)
				{
					logger.Error($"Can not register {judge.NiceName} : {( apiClient.LastApiMessage ?? e.Message)}");
					if (e.InnerException != null)
					{
						logger.Error(e.InnerException.Message);
					}
				}
			}
			var chairman = competition.Officials.SingleOrDefault(o => o.Role.Id == 2);

			if (chairman != null && officials.All(o => (o.AdjudicatorChar != chairman.Official.Sign)))
			{
				OfficialDetail officialDetail = new OfficialDetail()
				{
					CompetitionId = wdsfCompetitionId,
					AdjudicatorChar = chairman.Official.Sign,
					Min = chairman.Official.MIN ?? 0,
					Nationality = chairman.Official.Club,
					Person = chairman.Official.NiceName,
					Task = "Chairman"
				};
				try
				{
					var uri = apiClient.SaveOfficial(officialDetail);
					var savedOfficial = apiClient.Get<OfficialDetail>(uri);
					chairman.WdsfId = savedOfficial.Id.ToString();
				}
				catch (Exception e)
				{
					logger.Error($"Can not register {chairman.Official.NiceName} : {( apiClient.LastApiMessage ?? e.Message)}");
				}
				MainWindow.MainWindowHandle.RemoveStatusReport();
			}
		}

		public void RegisterParticipants(IEnumerable<Participant> participants)
		{
			CheckParticipants(participants.Where(p=>string.IsNullOrEmpty(p.Couple.WdsfCoupleId)), true);
			MainWindow.MainWindowHandle.ReportStatus("Registering Couples", 0, participants.Count());
			int i = 0;
			foreach (var participant in participants)
			{
				participant.WdsfId = null;
				participant.WdsfApiStatus = ApiStatus.Unset;
			}
			var first = participants.FirstOrDefault();
			if (first == null)
			{
				return;
			}
			if (first.Couple is Team)
			{
				foreach (var wdsfParticipant in apiClient.GetTeamParticipants(wdsfCompetitionId))
				{
					Participant mine = participants.SingleOrDefault(p => (p.Number.ToString() == wdsfParticipant.StartNumber));
					if (mine != null)
					{
						mine.WdsfId = wdsfParticipant.Id.ToString();
						mine.WdsfApiStatus = ApiStatus.CoupleInvitation;
					}
				}
			}
			else
			{
				foreach (var wdsfParticipant in apiClient.GetCoupleParticipants(wdsfCompetitionId))
				{
					Participant mine = participants.SingleOrDefault(p => (p.Number.ToString() == wdsfParticipant.StartNumber));
					if (mine != null)
					{
						mine.WdsfId = wdsfParticipant.Id.ToString();
						mine.WdsfApiStatus = ApiStatus.CoupleInvitation;
					}
				}



			}
			var toEnter = participants.Where(p => (p.WdsfId == null));
			foreach (var participant in toEnter)
			{
				var uri = RegisterParticipant(participant);
				if (uri != null)
				{
					if (participant.Couple is Team)
					{
						var detail = apiClient.Get<ParticipantTeamDetail>(uri);
						participant.WdsfApiStatus = ApiStatus.CoupleInvitation;
						participant.WdsfId = detail.Id.ToString();
					}
					else
					{
						var detail = apiClient.Get<ParticipantCoupleDetail>(uri);
						participant.WdsfApiStatus = ApiStatus.CoupleInvitation;
						participant.WdsfId = detail.Id.ToString();
					}
				}
				MainWindow.MainWindowHandle.ReportStatus("Registering Couples", i, participants.Count());
				i++;
			}
			context.SaveChanges();
			MainWindow.MainWindowHandle.RemoveStatusReport();
		}

		public void SendResults(Round round)
		{
			if (round.Qualifieds.First().Participant.Couple is Team)
			{
				SendResultTeams(round);
				return;
			}
			RegisterOfficials();
			RegisterParticipants(round.Competition.Participants);
			MainWindow.MainWindowHandle.ReportStatus("Sending Results", 0, competition.Participants.Count);
			int i = 0;
			var participants = apiClient.GetCoupleParticipants(wdsfCompetitionId);
			foreach (var participant in competition.Participants)
			{
				ParticipantCoupleDetail good = null;
				var wdsfParticipant = participants.SingleOrDefault(r => r.StartNumber == participant.Number.ToString());
				if (wdsfParticipant == null)
				{
					var uri = RegisterParticipant(participant);
					if (uri != null)
					{
						good = apiClient.Get<ParticipantCoupleDetail>(uri);
					}
					else
					{
						logger.Error("Couple {0} not registerd", participant.Couple.NiceName);
					}
				}
				else
				{
					good = apiClient.GetCoupleParticipant(wdsfParticipant.Id);
				}
				if (good != null)
				{
					switch (participant.State)
					{
						case CoupleState.Participating: good.Rank = participant.PlaceFrom.Value.ToString(); break;
						case CoupleState.Excused: good.Status = "Excused"; break;
						case CoupleState.Noshow: good.Status = "Noshow"; break;
					}
					SetRoundMarking(good, participant.Star);
					try
					{
						apiClient.UpdateCoupleParticipant(good);
					}
					catch (Exception e)
					{
						logger.Error(e);
					}
				}
				else
				{ 
					logger.Error("Coul not load Participant {0}", participant.NiceNameWithNumber);
				}
				MainWindow.MainWindowHandle.ReportStatus("Sending Results", i, competition.Participants.Count);
				i++;
			}

			SetStatus("InProgress");
			context.SaveChanges();
			MainWindow.MainWindowHandle.RemoveStatusReport();
			MainWindow.MainWindowHandle.ShowMessage("Results have been uploaded, please check the logfile.");
			var logfile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/TPS.net/WdsfLog.txt";
			Process.Start("file:///" + logfile);
		}

		public void SendResultTeams(Round round)
		{
			RegisterOfficials();
			RegisterParticipants(round.Competition.Participants);
			MainWindow.MainWindowHandle.ReportStatus("Sending Results", 0, competition.Participants.Count);
			int i = 0;
			var participants = apiClient.GetTeamParticipants(wdsfCompetitionId);
			foreach (var participant in competition.Participants)
			{
				ParticipantTeamDetail good = null;
				var wdsfParticipant = participants.SingleOrDefault(r => r.StartNumber == participant.Number.ToString());
				if (wdsfParticipant == null)
				{
					var uri = RegisterParticipant(participant);
					if (uri != null)
					{
						good = apiClient.Get<ParticipantTeamDetail>(uri);
					}
					else
					{
						logger.Error("Couple {0} not registerd", participant.Couple.NiceName);
					}
				}
				else
				{
					good = apiClient.GetTeamParticipant(wdsfParticipant.Id);
				}
				if (good != null)
				{
					switch (participant.State)
					{
						case CoupleState.Participating: good.Rank = participant.PlaceFrom.Value.ToString(); break;
						case CoupleState.Excused: good.Status = "Excused"; break;
						case CoupleState.Noshow: good.Status = "Noshow"; break;
					}
					SetRoundMarkingTeam(good, participant.Star);
					try
					{
						if (!apiClient.UpdateTeamParticipant(good))
						{
							logger.Error("Update Error: " + apiClient.LastApiMessage);
						}
					}
					catch (Exception e)
					{
						logger.Error(e);
					}
				}
				else
				{
					logger.Error("Coul not load Participant {0}", participant.NiceNameWithNumber);
				}
				MainWindow.MainWindowHandle.ReportStatus("Sending Results", i, competition.Participants.Count);
				i++;
			}

			SetStatus("InProgress");
			context.SaveChanges();
			MainWindow.MainWindowHandle.RemoveStatusReport();
			MainWindow.MainWindowHandle.ShowMessage("Results have been uploaded, please check the logfile.");
			var logfile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/TPS.net/WdsfLog.txt";
			Process.Start("file:///" + logfile);
		}

		public void SetStatus(string status)
		{
			var comp = apiClient.GetCompetition(wdsfCompetitionId);
			if (comp.Status == "Closed")
			{
				throw new Exception("The competition is already closed!");
			}
			if (status == "Closed" && comp.Status != "Processing")
			{
				throw new Exception("The competition is not in state 'Processing' and cannot be closed. Please Upload the results first!");
			}
			comp.Status = status;
			var success = apiClient.UpdateCompetition(comp);
			if (!success)
			{
				logger.Error(apiClient.LastApiMessage);
				throw new Exception(apiClient.LastApiMessage);
			}
		}

		private void CheckWithCoupleId(Participant participant)
		{
			var couple = apiClient.GetCouple(participant.Couple.WdsfCoupleId);
			if (couple != null) {
				var man = apiClient.GetPerson(couple.ManMin);
				participant.Couple.FirstMan = man.Name;
				participant.Couple.LastMan = man.Surname;
				var woman = apiClient.GetPerson(couple.WomanMin);
				participant.Couple.FirstWoman = woman.Name;
				participant.Couple.LastWoman = woman.Surname;
				participant.WdsfApiStatus = ApiStatus.SearchCompetition;
			}
			else {
				participant.WdsfApiStatus = ApiStatus.Error;
			}
		}
		private void CheckWithMins(Couple couple) {
			var param = new Dictionary<string, string>();
			param.Add("Min", couple.WdsfIdMan);
			var men = apiClient.GetPersons(param);
			if (men.Count != 1) {
				couple.WdsfApiStatus = ApiStatus.SearchAll;
				return;
			}
			param.Clear();
			param.Add("Min", couple.WdsfIdWoman);
			var women = apiClient.GetPersons(param);
			if (women.Count != 1) {
				couple.WdsfApiStatus = ApiStatus.Inconsistency;
				return;
			}
			if (men[0].ActiveCoupleId == null || women[0].ActiveCoupleId != men[0].ActiveCoupleId)
			{
				couple.WdsfApiStatus = ApiStatus.Create;
				return;
			}
			couple.WdsfCoupleId = men[0].ActiveCoupleId;
			couple.WdsfApiStatus = ApiStatus.SearchCompetition;
			var man = apiClient.GetPerson(men[0].Min);
			couple.FirstMan = man.Name;
			couple.LastMan = man.Surname;
			var woman = apiClient.GetPerson(women[0].Min);
			couple.FirstWoman = woman.Name;
			couple.LastWoman = woman.Surname;
		}

		private CoupleDetail CreateCouple(Participant participant)
		{
			if (string.IsNullOrWhiteSpace(participant.Couple.WdsfIdMan) || string.IsNullOrWhiteSpace(participant.Couple.WdsfIdWoman))
				return null;
			CoupleDetail model = new CoupleDetail();
			try
			{
				model.Country = participant.Couple.Country;
				model.Name = participant.Couple.NiceName;
				model.Division = "General";
				model.ManMin = int.Parse(participant.Couple.WdsfIdMan);
				model.WomanMin = int.Parse(participant.Couple.WdsfIdWoman);
				model.ManMinSpecified = true;
				model.WomanMinSpecified = true;
				model.Status = "Active";
				model.AgeGroup = "ADULT";
				var uri = apiClient.SaveCouple(model);
				model = apiClient.Get<CoupleDetail>(uri);
				participant.Couple.WdsfCoupleId = model.Id;
				participant.WdsfApiStatus = ApiStatus.CoupleInvitation;
				return model;
			}
			catch (Exception e)
			{
				participant.WdsfApiStatus = ApiStatus.Unset;
				logger.Error("Could not Create Couple " + participant.NiceNameWithNumber);
				logger.Error(e);
			}
			return null;
		}
		private Uri RegisterParticipant(Participant participant) {
			ParticipantCoupleDetail newEntry;
			if (participant.Couple is Team)
			{
				int teamid = 0;
				if (int.TryParse(participant.Couple.MINMan, out teamid))
				{
					var teamParticipant = new ParticipantTeamDetail();
					teamParticipant.CompetitionId = wdsfCompetitionId;
					teamParticipant.TeamId = teamid;
					teamParticipant.StartNumber = participant.Number;
					return apiClient.SaveTeamParticipant(teamParticipant);
				}
			}
			if (participant.Couple.WdsfCoupleId == null || string.IsNullOrWhiteSpace(participant.Couple.WdsfCoupleId )) {
				participant.Couple.WdsfCoupleId = null;
				CreateCouple(participant);
			}
			if (participant.Couple.WdsfCoupleId == null)
			{
				return null;
			}
			newEntry = new ParticipantCoupleDetail()
			{
				CompetitionId = wdsfCompetitionId,
				CoupleId = (participant.Couple.WdsfCoupleId.StartsWith("rls-")||participant.Couple.WdsfCoupleId.StartsWith("wdsf-")) ? participant.Couple.WdsfCoupleId : "wdsf-" + participant.Couple.WdsfCoupleId,
				StartNumber = participant.Number
			};
			
			try {
				var success = apiClient.SaveCoupleParticipant(newEntry);
				return success;
			}
			catch (ApiException e)
			{
				logger.Error("Error with Couple #" + participant.NiceNameWithNumber);
				logger.Error(e);
			}
			return null;
		}
		private void SearchByName(Couple couple) {
			var param = new Dictionary<string, string>();
			param.Add("name", couple.FirstMan);
			param.Add("surname", couple.LastMan);
			var man = apiClient.GetPersons(param).FirstOrDefault(p => p.Name.Contains(couple.FirstMan) && p.Name.Contains(couple.LastMan));
			if (man == null) {
				couple.WdsfApiStatus = ApiStatus.SearchAll;
				return;
			}
			couple.WdsfIdMan = man.Min.ToString();
			couple.Country = man.Country;
			param.Clear();
			param.Add("name", couple.FirstWoman);
			param.Add("surname", couple.LastWoman);
			var woman = apiClient.GetPersons(param).FirstOrDefault(p => p.Name.Contains(couple.FirstWoman) && p.Name.Contains(couple.LastWoman));
			if (woman == null)
			{
				couple.WdsfApiStatus = ApiStatus.Inconsistency;
				return;
			}
			couple.WdsfIdWoman = woman.Min.ToString();
			if (man.ActiveCoupleId == woman.ActiveCoupleId) {
				couple.WdsfCoupleId = man.ActiveCoupleId;
				couple.WdsfApiStatus = ApiStatus.SearchCompetition;
			} else {
				couple.WdsfApiStatus = ApiStatus.Create;
			}

		}

		private void SetRoundForStarCouple(ParticipantCoupleDetail participant, DataModel.Models.Round round, Wdsf.Api.Client.Models.Round wdsfRound)
		{
			foreach (var dancesInCompetition in competition.Dances)
			{
				Dance danceModel = new Dance() { Name = translateDanceName[dancesInCompetition.Dance.WdsfCode ?? dancesInCompetition.Dance.ShortName] };
				danceModel.Scores = new List<Score>();
				wdsfRound.Dances.Add(danceModel);
				foreach (var official in competition.GetJudges())
				{
                    if (!Int32.TryParse(official.WdsfId, out var officialId))
                    {
                        logger.Error("Invalid WdsfId of judge " + official.NiceName);
                    }
                    if (round.MarksInputType == MarkingTypes.Js3)
                    {
                        Score score = new OnScale3Score()
                        {
                            OfficialId = officialId,
                            IsSet = true
                        };
                        danceModel.Scores.Add(score);
                    }
                    else
                    {
                        Score score = new MarkScore(officialId, true)
                        {
                            OfficialId = officialId,
                            IsSet = true
                        };
                        danceModel.Scores.Add(score);
                    }
                }
			}
		}

            

        private void SetRoundMarking(ParticipantCoupleDetail participant, int stars) {
			participant.Rounds.Clear();
			foreach (var round in competition.Rounds.OrderBy(r => r.Number))
			{
				var r = new Wdsf.Api.Client.Models.Round();
				r.Dances = new List<Dance>();
				r.Name = round.WdsfName;
				if (round.MarksInputType == MarkingTypes.Js3 && round.Js3CutOffValue > 0)
				{
					r.MaxDeviation = Convert.ToDecimal(round.Js3CutOffValue);
				}
				if (round.Qualifieds.All(q => q.Participant.Number != participant.StartNumber))
				{
					if ((round.Number == 1 && stars > 0) || round.IsRedanceRound)
					{
						participant.Rounds.Add(r);
						SetRoundForStarCouple(participant, round, r);
					}
					continue;
				}
				participant.Rounds.Add(r);
				if (round.Number == 1 && stars > 0)
				{
					SetRoundForStarCouple(participant, round, r);
					continue;
				}
				
				foreach (var dancesInCompetition in competition.Dances)
				{
					var dancesInround = context.DancesInRounds.First(d => (d.Dance.Id == dancesInCompetition.Dance.Id && d.Round.Id == round.Id));
						
					Dance danceModel = new Dance()
					{
						Name = translateDanceName[dancesInCompetition.Dance.WdsfCode ?? dancesInCompetition.Dance.ShortName],
						IsGroupDance = !dancesInround.IsSolo,
						Scores = new List<Score>()
					};
					foreach (var official in competition.GetJudges())
					{
						if (!Int32.TryParse(official.WdsfId, out var officialId))
						{
							logger.Error("Invalid WdsfId of judge " + official.NiceName);
						}
						var ourParticipant = competition.Participants.Single(p => p.Number == participant.StartNumber);
                        var ourMarkings = round.Markings
                                .Where(m => (m.Dance.Id == dancesInCompetition.Dance.Id))
                                .Where(m => (m.Judge.Id == official.Id) && (m.Participant.Id == ourParticipant.Id)).ToList()
                                .Count;
                        var marking = round.Markings
                            .Where(m => (m.Dance.Id == dancesInCompetition.Dance.Id))
                            .FirstOrDefault(m => (m.Judge.Id == official.Id) && (m.Participant.Id == ourParticipant.Id));

                        if (marking != null)
						{
							Score score = null;
							switch (round.MarksInputType)
							{
								case MarkingTypes.FinalDance: score = new FinalScore(officialId, marking.Mark); break;
								case MarkingTypes.Js1:
									if (marking.Mark > 0)
									{
										score = new MarkScore(officialId, false);
									}
									break;
								case MarkingTypes.Js2:
									var js2 = new OnScale2Score();
									js2.OfficialId = officialId;
									js2.TQ = (decimal)marking.MarkA;
									js2.MM = (decimal)marking.MarkB;
									js2.CP = (decimal)marking.MarkC;
									js2.PS = (decimal)marking.MarkD;
									score = js2;
									break;
								case MarkingTypes.Js3:
									var js3 = new OnScale3Score();
									js3.OfficialId = officialId;
									js3.TQ = (decimal)marking.MarkA;
									js3.MM = (decimal)marking.MarkB;
									js3.PS = (decimal)marking.MarkC;
									js3.CP = (decimal)marking.MarkD;
									score = js3;
									break;
							}
							if (score != null)
							{
								danceModel.Scores.Add(score);
							}
						}
					}
					r.Dances.Add(danceModel);
				}

            }
		}
		private void SetRoundMarkingTeam(ParticipantTeamDetail team, int stars)
		{
			team.Rounds.Clear();
			foreach (var round in competition.Rounds.OrderBy(r => r.Number))
			{
				var r = new Wdsf.Api.Client.Models.Round();
				r.Name = round.WdsfName;
				if (round.MarksInputType == MarkingTypes.Js3 && round.Js3CutOffValue > 0)
				{
					r.MaxDeviation = Convert.ToDecimal(round.Js3CutOffValue);
				}
				if (round.Qualifieds.All(q => q.Participant.Number != team.StartNumber))
				{
					if ((round.Number == 1 && stars > 0) || round.IsRedanceRound)
					{
						team.Rounds.Add(r);
					}
					continue;
				}
				team.Rounds.Add(r);
				if (round.Number == 1 && stars > 0)
				{
					continue;
				}
				foreach (var dancesInCompetition in competition.Dances)
				{
					var dancesInround = context.DancesInRounds.First(d => (d.Dance.Id == dancesInCompetition.Dance.Id && d.Round.Id == round.Id));

					Dance danceModel = new Dance()
					{
						Name = translateDanceName[dancesInCompetition.Dance.WdsfCode ?? dancesInCompetition.Dance.ShortName],
						IsGroupDance = false
					};
					foreach (var official in competition.GetJudges())
					{
						if (!Int32.TryParse(official.WdsfId, out var officialId))
						{
							logger.Error("Invalid WdsfId of judge " + official.NiceName);
						}
						var ourTeam = competition.Participants.Single(p => p.Number == team.StartNumber);
						var ourMarkings = round.Markings.Where(m => (m.Dance.Id == dancesInCompetition.Dance.Id))
							.Where(m => (m.Judge.Id == official.Id) && (m.Participant.Id == ourTeam.Id)).ToList().Count;
						var marking = round.Markings.Where(m => (m.Dance.Id == dancesInCompetition.Dance.Id))
							.FirstOrDefault(m => (m.Judge.Id == official.Id) && (m.Participant.Id == ourTeam.Id));
						if (marking != null)
						{
							Score score = null;
							switch (round.MarksInputType)
							{
								case MarkingTypes.FinalDance: score = new FinalScore(officialId, marking.Mark); break;
								case MarkingTypes.Js1:
									if (marking.Mark > 0)
									{
										score = new MarkScore(officialId, false);
									}
									break;
								case MarkingTypes.Js2:
									var js2 = new OnScale2Score();
									js2.OfficialId = officialId;
									js2.TQ = (decimal)marking.MarkA;
									js2.MM = (decimal)marking.MarkB;
									js2.CP = (decimal)marking.MarkC;
									js2.PS = (decimal)marking.MarkD;
									score = js2;
									break;
								case MarkingTypes.Js3:
									var js3 = new OnScale3Score();
									js3.OfficialId = officialId;
									js3.TQ = (decimal)marking.MarkA;
									js3.MM = (decimal)marking.MarkB;
									js3.PS = (decimal)marking.MarkC;
									js3.CP = (decimal)marking.MarkD;
									js3.IsSet = false;
									score = js3;
									break;
							}
							if (score != null)
							{
								danceModel.Scores.Add(score);
							}
						}
					}
					r.Dances.Add(danceModel);
				}
			}
		}
	}
}
