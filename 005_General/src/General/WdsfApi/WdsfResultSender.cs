/*
 * Sends one round's results to the WDSF API for the competition whose ExternalId holds the WDSF
 * competition id. SendResult parses that id into _wdsfId, which the registration methods read, so
 * it must be set before they run. It then matches or registers officials, registers couples that
 * have no ExternalId, and fetches the participant list again so those couples can be found by
 * start number. For each qualified couple it replaces the round entry of the same name and adds
 * per-dance scores chosen by the round's marking type. Messages gather in _log, so the returned
 * text also holds messages from earlier calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Wdsf.Api.Client;
using Wdsf.Api.Client.Models;
using System.Data.Entity;
using DataModel.Models;

namespace General.WdsfApi
{
    public class WdsfResultSender
    {
        Client _apiClient;
        ScrutinusContext _context;
        /// <summary>
        /// Gathers error messages; SendResult returns its whole text.
        /// </summary>
        StringBuilder _log;
        IStatusReporter _statusReporter;
        /// <summary>
        /// WDSF competition id, set by SendResult and used by RegisterParticipant and
        /// RegisterOfficial.
        /// </summary>
        int _wdsfId;


        public WdsfResultSender(Client apiClient, ScrutinusContext context, IStatusReporter status)
        {
            this._apiClient = apiClient;
            this._context = context;
            this._statusReporter = status;
            this._log = new StringBuilder();
        }

        public string SendResult(int roundId)
        {
            // Single throws when no round has this id.
            var round = _context.Rounds.Single(r => r.Id == roundId);

            

            // On a non-numeric id, nothing is sent, and only the logged message is returned.
            _wdsfId = 0;
            if (!int.TryParse(round.Competition.ExternalId, out _wdsfId))
            {
                _log.AppendLine("WDSF Competition Id not correctly set in competition data. The value is not numeric");
                return _log.ToString();
            }

            var wdsfParticipants = this._apiClient.GetCoupleParticipants(_wdsfId);

            // Officials come first: the score methods parse each judge's ExternalId as a WDSF
            // official id, and this step sets it.
            this.CheckOfficialsRegistered(round);
            this.CheckParticipantsRegistered(round, wdsfParticipants);
            // The list is fetched again so couples registered in the step before are included when
            // UpdateResults looks them up by start number.
            this.UpdateResults(round, this._apiClient.GetCoupleParticipants(_wdsfId));

            return _log.ToString();
        }

        private void UpdateResults(DataModel.Models.Round round, IList<ParticipantCouple> participants)
        {
            // A round with no markings at all sends nothing.
            if (!_context.Markings.Any(p => p.Round.Id == round.Id))
            {
                return;
            }


            // The total comes from the WDSF participant list, so it can differ from the number of
            // qualified couples being looped over.
            int count = participants.Count;
            int progress = 0;

            string roundName = GetWdsfRoundName(round);

            foreach (var qualified in round.Qualifieds)
            {
                _statusReporter.ReportStatus("Sending Results for couples", progress, count);
                progress++;

                // Single throws if no couple, or more than one couple, has this start number in
                // the list fetched after the couples were registered.
                var wdsfCouple = participants.Single(p => p.StartNumber == qualified.Participant.Number.ToString());

                // The full record is fetched so its other rounds and rank are kept when it is sent
                // back.
                var wdsfParticipant = _apiClient.GetCoupleParticipant(wdsfCouple.Id);

                //Remove Round
                var existingRound = wdsfParticipant.Rounds.SingleOrDefault(a => a.Name == roundName);
                // Dropping a round of the same name lets a resend replace the earlier result
                // instead of adding a second copy.
                if (existingRound != null)
                {
                    wdsfParticipant.Rounds.Remove(existingRound);
                }

                //Add Round
                Wdsf.Api.Client.Models.Round wdsfRound = new Wdsf.Api.Client.Models.Round();
                wdsfRound.Name = roundName;

                // Rank is set only for a known place above zero; otherwise the rank already in the
                // fetched record is sent unchanged.
                if ((qualified.Participant.PlaceFrom.HasValue) && (qualified.Participant.PlaceFrom.Value > 0))
                {
                    wdsfParticipant.Rank = qualified.Participant.PlaceFrom.Value.ToString();
                }

                

                foreach (var danceRound in round.DancesInRound)
                {
                    var wdsfDance = new Wdsf.Api.Client.Models.Dance();
                    wdsfDance.Name = danceRound.Dance.DanceName;

                    wdsfRound.Dances.Add(wdsfDance);

                    // Marking types other than these three leave the dance with no scores.
                    switch (round.MarksInputType)
                    {
                        case DataModel.MarkingTypes.MarkingTableCombined:
                            UpdateMarking(wdsfDance, round, danceRound, qualified.Participant);
                            break;
                        case DataModel.MarkingTypes.ScoreV1Combined:
                            UpdateScoreV1(wdsfDance, round, danceRound, qualified.Participant);
                            break;
                        case DataModel.MarkingTypes.ScoreV2Combined:
                            UpdateScoreV2(wdsfDance, round, danceRound, qualified.Participant);
                            break;
                    }
                }

                wdsfParticipant.Rounds.Add(wdsfRound);
                // A failed update is logged with the API's last message, and the loop goes on with
                // the next couple.
                if (!_apiClient.UpdateCoupleParticipant(wdsfParticipant))
                    this.Log(string.Format("Could not send results of couple {0}: {1}", qualified.Participant.Number, _apiClient.LastApiMessage));
            }
        }

        private void UpdateScoreV2(Wdsf.Api.Client.Models.Dance wdsfDance, DataModel.Models.Round round, DataModel.Models.DanceInRound danceRound, DataModel.Models.Participant participant)
        {
            foreach (var judge in round.Competition.Officials.Where(o => o.Role.Id == (int)DataModel.BuiltInRoleType.Judge))
            {
                // Each component is a separate marking, so a judge with four markings (TQ, MM, PS,
                // CP) sends four score entries, each with one component filled.
                foreach (var marking in _context.Markings.Where(m => m.Judge.Id == judge.Official.Id && m.Round.Id == round.Id && m.Participant.Id == participant.Id && m.Dance.Id == danceRound.Dance.Id))
                {
                    // int.Parse throws when a judge's ExternalId is null or not numeric, for
                    // example when registering that judge failed.
                    int wdsfJudgeId = int.Parse(judge.ExternalId);

                    OnScale2Score wdsfScore = new OnScale2Score() { OfficialId = wdsfJudgeId };
                    // A component outside 1 to 4 still adds an entry with only the official id.
                    switch (marking.MarkingComponent)
                    {
                        case 1: //TQ
                            wdsfScore.TQ = (decimal)marking.Mark20;
                            break;
                        case 2: //MM
                            wdsfScore.MM = (decimal)marking.Mark20;
                            break;
                        case 3: //PS
                            wdsfScore.PS = (decimal)marking.Mark20;
                            break;
                        case 4: //CP
                            wdsfScore.CP = (decimal)marking.Mark20;
                            break;
                    }

                    wdsfDance.Scores.Add(wdsfScore);
                }
            }
        }

        /// <summary>
        /// Expects one marking per judge and dance, with all four components in MarkA to MarkD.
        /// Judges with no marking are skipped.
        /// </summary>
        private void UpdateScoreV1(Wdsf.Api.Client.Models.Dance wdsfDance, DataModel.Models.Round round, DataModel.Models.DanceInRound danceRound, DataModel.Models.Participant participant)
        {
            foreach (var judge in round.Competition.Officials.Where(o => o.Role.Id == (int)DataModel.BuiltInRoleType.Judge))
            {
                // SingleOrDefault throws if more than one marking matches this judge, round,
                // couple and dance.
                var marking = _context.Markings.SingleOrDefault(m => m.Judge.Id == judge.Official.Id && m.Round.Id == round.Id && m.Participant.Id == participant.Id && m.Dance.Id == danceRound.Dance.Id);
                if (marking == null)
                    continue;

                int wdsfJudgeId = int.Parse(judge.ExternalId);

                // MarkA is sent as PB, and MarkB to MarkD as MM, PS and CP.
                var wdsfMark = new OnScaleScore()
                {
                    OfficialId = wdsfJudgeId,
                    PB = (decimal)marking.MarkA,
                    MM = (decimal)marking.MarkB,
                    PS = (decimal)marking.MarkC,
                    CP = (decimal)marking.MarkD
                };


                wdsfDance.Scores.Add(wdsfMark);
            }
        }

        private void UpdateMarking(Wdsf.Api.Client.Models.Dance wdsfDance, DataModel.Models.Round round, DataModel.Models.DanceInRound danceRound, DataModel.Models.Participant participant)
        {
            foreach (var judge in round.Competition.Officials.Where(o => o.Role.Id == (int)DataModel.BuiltInRoleType.Judge))
            {
                // Unlike the score types, every judge gets an entry even with no marking.
                var marking = _context.Markings.SingleOrDefault(m => m.Judge.Id == judge.Official.Id && m.Round.Id == round.Id && m.Participant.Id == participant.Id && m.Dance.Id == danceRound.Dance.Id);

                int wdsfJudgeId = int.Parse(judge.ExternalId);

                // IsSet is true only for an existing marking with Mark above zero, so a missing
                // marking or a Mark of 0 is sent as not set.
                var wdsfMark = new MarkScore()
                {
                    OfficialId = wdsfJudgeId,
                    IsSet = (marking != null) && (marking.Mark > 0)
                };

                wdsfDance.Scores.Add(wdsfMark);
            }
        }

        /// <summary>
        /// The checks run in order, so a round numbered 1 is sent as "1" even when it is also the
        /// final, and a redance round that is also a final is sent as "R".
        /// </summary>
        private string GetWdsfRoundName(DataModel.Models.Round round)
        {
            if (round.Number == 1)
                return "1";

            if (round.IsRedanceRound)
                return "R";

            if(round.RoundType.IsFinal)
                return "F";

            // A redance round takes up a round number. With rounds 1, R (2) and 3, round 3 is sent
            // as "2"; rounds before the redance keep their number.
            if (round.Competition.Rounds.Any(r => r.Number < round.Number && r.RoundType.Id == (int)DataModel.RoundTypes.Redance)) //if there is a redance round before this one
                return (round.Number - 1).ToString();
            else
                return round.Number.ToString();
        }


        private void CheckParticipantsRegistered(DataModel.Models.Round round, IList<ParticipantCouple> wdsfParticipants)
        {
            int progress = 0;
            // Progress counts every qualified couple, including those already registered.
            int count = round.Qualifieds.Count;
            foreach (var qualified in round.Qualifieds)
            {
                _statusReporter.ReportStatus("Registering Couples", progress, count);
                progress++;

                // Only couples without an ExternalId are registered; one that has an id is not
                // checked against the API.
                if (string.IsNullOrEmpty(qualified.Participant.ExternalId))
                {
                    this.RegisterParticipant(qualified.Participant);
                }
            }
        }


        private void RegisterParticipant(DataModel.Models.Participant participant)
        {
            // The WDSF couple is named by the couple's own ExternalId, and the start number is
            // what UpdateResults later matches on.
            ParticipantCoupleDetail wdsfParticipant = new ParticipantCoupleDetail()
            {
                CompetitionId = _wdsfId,
                CoupleId = participant.Couple.ExternalId,
                StartNumber = participant.Number,
                
                
            };

            try
            {
                // The save returns the new resource's address; reading it back gives the WDSF id,
                // which is stored and saved at once.
                var uri = this._apiClient.SaveCoupleParticipant(wdsfParticipant);

                wdsfParticipant = this._apiClient.Get<ParticipantCoupleDetail>(uri);

                participant.ExternalId = wdsfParticipant.Id.ToString();
                this._context.SaveChanges();
            }
            catch (Exception ex)
            {
                // On failure the couple keeps an empty ExternalId, and the message is logged.
                this.Log(ex.Message);
            }
        }




        private void CheckOfficialsRegistered(DataModel.Models.Round round)
        {
            int progress = 0;
            int count = round.Competition.Officials.Count;
            // The list is fetched first and each official is then read in full, one call apiece,
            // since matching uses AdjudicatorChar from the detail.
            var wdsfOfficials = this._apiClient.GetOfficials(_wdsfId);
            List<OfficialDetail> wdsfOfficialDetails = new List<OfficialDetail>();
            foreach (var wdsfOfficial in wdsfOfficials)
            {
                wdsfOfficialDetails.Add(this._apiClient.GetOfficial(wdsfOfficial.Id));
            }

            foreach (var officialCompetition in round.Competition.Officials)
            {
                // Officials are matched by their sign; SingleOrDefault throws if two WDSF
                // officials have the same character.
                var wdsfOfficial = wdsfOfficialDetails.SingleOrDefault(j => j.AdjudicatorChar == officialCompetition.Official.Sign);

                if (wdsfOfficial != null)
                {
                    // A match overwrites any stored ExternalId with the WDSF id. This method does
                    // not call SaveChanges, so the id is written only by a later save on the
                    // context.
                    officialCompetition.ExternalId = wdsfOfficial.Id.ToString();
                    continue;
                }

                // Progress is reported only for officials not found on the WDSF side, so it can
                // end below the total.
                _statusReporter.ReportStatus("Registering Officials", progress, count);
                progress++;

                // An official with a stored ExternalId that no WDSF official matches by sign is
                // skipped, not registered again.
                if (officialCompetition.ExternalId == null)
                {
                    this.RegisterOfficial(officialCompetition);
                }
            }
        }

        private void RegisterOfficial(DataModel.Models.OfficialInCompetition officialCompetition)
        {
            var wdsfOfficial = new OfficialDetail() 
            { 
                CompetitionId = _wdsfId,
                AdjudicatorChar = officialCompetition.Official.Sign,
                Min = officialCompetition.Official.MIN.HasValue ? officialCompetition.Official.MIN.Value : 0,
                Nationality = officialCompetition.Official.Nationality.LongName,
                Person = officialCompetition.Official.NiceName,

            };
            // Roles other than judge and chairman are sent with no Task.
            if (officialCompetition.Role.Id == (int)DataModel.BuiltInRoleType.Judge)
            {
                wdsfOfficial.Task = "Adjudicator";
            }
            else if(officialCompetition.Role.Id == (int)DataModel.BuiltInRoleType.Chairman)
            {
                wdsfOfficial.Task = "Chairman";
            }

            try
            {
                var uri = this._apiClient.SaveOfficial(wdsfOfficial);
                wdsfOfficial = this._apiClient.Get<OfficialDetail>(uri);
                officialCompetition.ExternalId = wdsfOfficial.Id.ToString();
                // On success the id is saved at once, so a later failure in the same run does not
                // lose it.
                this._context.SaveChanges();
            }
            catch (Exception ex)
            {
                this.Log(string.Format("Could not update Official {0}: {1}", officialCompetition.Official.NiceName, ex.Message));
            }
        }

        private void Log(string message)
        {
            _log.AppendLine(message);
        }
    }
}
