using System;
using System.Linq;
using System.Text;

using Nancy;
using Nancy.ModelBinding;
using Nancy.Extensions;
using Nancy.Responses;

using DataModel;
using DataModel.Models;

using General;

namespace NancyServer.Modules
{
    public class ApiModule : NancyModule
    {
        public ApiModule() : base("/api")
        {
            Get["/AgeGroups"] = _ =>
            {
                ScrutinusContext m_db = new ScrutinusContext();
                return GetJsonReponse(m_db.AgeGroups.ToList().Select(h => new DataModel.JsonModels.JsonAgeGroup(h)).ToArray());
            };

            Get["/Sections"] = _ =>
            {
                ScrutinusContext m_db = new ScrutinusContext();
                return GetJsonReponse(m_db.Sections.ToList().Select(s => new DataModel.JsonModels.JsonSection(s)).ToArray());
            };

            Get["/Startbuch"] = _ =>
            {
                ScrutinusContext m_db = new ScrutinusContext();
                return GetJsonReponse(m_db.Startbuecher.ToList().Select(s => new DataModel.JsonModels.JsonStartbuch(s)).ToArray());
            };

            Get["/Startbuch/{id:int}"] = request =>
            {
                ScrutinusContext m_db = new ScrutinusContext();

                int coupleId = request.id;
                return m_db.Startbuecher.Where(s => s.Couple.Id == coupleId).ToList().Select(s => new DataModel.JsonModels.JsonStartbuch(s)).ToArray();
            };

            // Sets a start book's points, placings and class as the check-in does on its database: a new
            // class takes its targets from the climb-up table, and the couple's participants of the
            // section follow.
            Post["/Startbuch"] = request =>
            {
                var model = this.Bind<DataModel.JsonModels.JsonStartbuch>();

                try
                {
                    new ScrutinusContext().UpdateStartbuchData(model.Id, model.OriginalPoints, model.OriginalPlacings, model.ClassId);
                }
                catch (InvalidOperationException)
                {
                    // No start book of this id, or no climb-up row for the new class.
                    return new Response() { StatusCode = HttpStatusCode.NotFound };
                }
                return new Response() { StatusCode = HttpStatusCode.OK };
            };

            Get["/Classes"] = _ =>
            {
                ScrutinusContext m_db = new ScrutinusContext();
                return GetJsonReponse(m_db.Classes.ToList().Select(h => new DataModel.JsonModels.JsonClass(h)).ToArray());
            };

            Get["/Couples"] = _ =>
            {
                ScrutinusContext m_db = new ScrutinusContext();
                return GetJsonReponse(m_db.Couples.ToList().Select(h => new DataModel.JsonModels.JsonCouple(h)).ToArray());
            };

            Post["/Couples"] = _ =>
            {
                ScrutinusContext m_db = new ScrutinusContext();
                Couple couple = m_db.Couples.Add(new Couple());
                m_db.SaveChanges();
                return GetJsonReponse(new DataModel.JsonModels.JsonCouple(couple));
            };

            Get["/Competitions"] = request =>
            {
                ScrutinusContext m_db = new ScrutinusContext();

                return GetJsonReponse(m_db.Competitions.ToList().Select(c => new DataModel.JsonModels.JsonCompetition(c)).ToArray());
            };


            Get["/Participants/{id:int}"] = request =>
            {
                ScrutinusContext m_db = new ScrutinusContext();

                int competitionId = request.id;
                return GetJsonReponse(m_db.Participants.Where(p => p.Competition.Id == competitionId).ToList().Select(p => new DataModel.JsonModels.JsonParticipant(p)));
            };

            Post["/Participants"] = request =>
            {
                var model = this.Bind<DataModel.JsonModels.JsonParticipant>();

                ScrutinusContext m_db = new ScrutinusContext();
                Participant p = m_db.Participants.Add(model.GetParticipant(m_db.Classes, m_db.AgeGroups, m_db.Competitions, m_db.Couples));
                m_db.SaveChanges();
                return GetJsonReponse(new DataModel.JsonModels.JsonParticipant(p));
            };

            Post["/ParticipantState/"] = request =>
            {
                var model = this.Bind<DataModel.JsonModels.ParticipantStateUpdate>();

                ScrutinusContext m_db = new ScrutinusContext();
                Participant p = m_db.Participants.SingleOrDefault(p_ => p_.Id == model.ParticipantId);
                if (p != null)
                {
                    p.State = model.State;
                    m_db.SaveChanges();
                    return new Response() { StatusCode = HttpStatusCode.OK };
                }
                else
                    return new Response() { StatusCode = HttpStatusCode.NotFound };
            };
        }

        public Response GetJsonReponse(object obj)
        {
            String jsonString = JsonHelper.SerializeObject(obj, null);
            byte[] jsonBytes = Encoding.UTF8.GetBytes(jsonString);
            return new Response()
            {
                ContentType = "application/json",
                Contents = s => s.Write(jsonBytes, 0, jsonBytes.Length)
            };
        }

    }
}
