/*
 * Serves the database behind ScrutinusContext over HTTP under /api. GET routes list age groups,
 * sections, start books, classes, couples and competitions, or filter start books by couple and
 * participants by competition. POST routes create couples and participants, update a start book
 * and set a participant's state. Every handler opens its own ScrutinusContext, so no tracked state
 * carries from one request to the next. Most reads wrap each loaded entity in its Json model type
 * and pass the result to GetJsonResponse. Writes bind the request body to a Json model, apply it
 * and save.
 */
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
        /// <summary>
        /// The base path prefixes every route below, so "/AgeGroups" answers at "/api/AgeGroups".
        /// </summary>
        public ApiModule() : base("/api")
        {
            Get["/AgeGroups"] = _ =>
            {
                ScrutinusContext context = new ScrutinusContext();
                // ToList loads the rows before the Select, so the Json model constructors run in
                // memory rather than being translated into the database query.
                return GetJsonResponse(context.AgeGroups.ToList().Select(h => new DataModel.JsonModels.JsonAgeGroup(h)).ToArray());
            };

            Get["/Sections"] = _ =>
            {
                ScrutinusContext context = new ScrutinusContext();
                return GetJsonResponse(context.Sections.ToList().Select(s => new DataModel.JsonModels.JsonSection(s)).ToArray());
            };

            Get["/Startbuch"] = _ =>
            {
                ScrutinusContext context = new ScrutinusContext();
                return GetJsonResponse(context.Startbuecher.ToList().Select(s => new DataModel.JsonModels.JsonStartbuch(s)).ToArray());
            };

            // The {id:int} constraint lets only integer segments match this route, so
            // "/api/Startbuch/12" selects the start books whose couple has id 12.
            Get["/Startbuch/{id:int}"] = request =>
            {
                ScrutinusContext context = new ScrutinusContext();

                // Copying the dynamic route value into an int gives the Where lambda a typed value
                // to compare.
                int coupleId = request.id;
                // The array is returned as it is rather than through GetJsonResponse, so Nancy
                // picks how it is serialized.
                return context.Startbuecher.Where(s => s.Couple.Id == coupleId).ToList().Select(s => new DataModel.JsonModels.JsonStartbuch(s)).ToArray();
            };

            // Sets a start book's points, placings and class as the check-in does on its database: a new
            // class takes its targets from the climb-up table, and the couple's participants of the
            // section follow.
            Post["/Startbuch"] = request =>
            {
                var model = this.Bind<DataModel.JsonModels.JsonStartbuch>();

                try
                {
                    // Only Id, OriginalPoints, OriginalPlacings and ClassId are read from the
                    // bound model; its other fields are ignored.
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
                ScrutinusContext context = new ScrutinusContext();
                return GetJsonResponse(context.Classes.ToList().Select(h => new DataModel.JsonModels.JsonClass(h)).ToArray());
            };

            Get["/Couples"] = _ =>
            {
                ScrutinusContext context = new ScrutinusContext();
                return GetJsonResponse(context.Couples.ToList().Select(h => new DataModel.JsonModels.JsonCouple(h)).ToArray());
            };

            Post["/Couples"] = _ =>
            {
                ScrutinusContext context = new ScrutinusContext();
                // Add returns the entity it tracks, and the response is built from it after
                // SaveChanges, so it reflects the saved row.
                Couple couple = context.Couples.Add(new Couple());
                context.SaveChanges();
                return GetJsonResponse(new DataModel.JsonModels.JsonCouple(couple));
            };

            Get["/Competitions"] = request =>
            {
                ScrutinusContext context = new ScrutinusContext();

                return GetJsonResponse(context.Competitions.ToList().Select(c => new DataModel.JsonModels.JsonCompetition(c)).ToArray());
            };


            Get["/Participants/{id:int}"] = request =>
            {
                ScrutinusContext context = new ScrutinusContext();

                int competitionId = request.id;
                return GetJsonResponse(context.Participants.Where(p => p.Competition.Id == competitionId).ToList().Select(p => new DataModel.JsonModels.JsonParticipant(p)));
            };

            Post["/Participants"] = request =>
            {
                var model = this.Bind<DataModel.JsonModels.JsonParticipant>();

                ScrutinusContext context = new ScrutinusContext();
                // The four sets are handed to GetParticipant so that it can build the participant
                // from the bound model.
                Participant participant = context.Participants.Add(model.GetParticipant(context.Classes, context.AgeGroups, context.Competitions, context.Couples));
                context.SaveChanges();
                return GetJsonResponse(new DataModel.JsonModels.JsonParticipant(participant));
            };

            Post["/ParticipantState/"] = request =>
            {
                var model = this.Bind<DataModel.JsonModels.ParticipantStateUpdate>();

                ScrutinusContext context = new ScrutinusContext();
                // SingleOrDefault yields null when no participant has the id, which leads to the
                // 404 below; it throws if more than one matches.
                Participant participant = context.Participants.SingleOrDefault(p => p.Id == model.ParticipantId);
                if (participant != null)
                {
                    participant.State = model.State;
                    context.SaveChanges();
                    return new Response() { StatusCode = HttpStatusCode.OK };
                }
                else
                    return new Response() { StatusCode = HttpStatusCode.NotFound };
            };
        }

        public Response GetJsonResponse(object obj)
        {
            // The JSON is encoded to UTF-8 once here, and the Contents delegate writes those bytes
            // to the response stream when Nancy sends the response.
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
