// Stand-in for the WDSF API client library's Client (Wdsf.Api.Client): the calls that Scrutinus
// makes, sent as JSON over HTTP to the service at the URL it is given (stubs/WdsfService serves
// them on this machine). Scores keep their kind in a "$type" field.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Wdsf.Api.Client.Exceptions;
using Wdsf.Api.Client.Models;

namespace Wdsf.Api.Client
{
    /// <summary>
    /// This stub ignores the endpoint chosen from this enum, and every call goes to the one service
    /// URL. In the WDSF API client, the endpoint selects which WDSF server the calls go to.
    /// </summary>
    public enum WdsfEndpoint
    {
        Live,
        Staging,
        Production
    }

    public class Client
    {
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        private readonly Uri baseUri;
        private readonly string authorization;

        /// <summary>
        /// Every endpoint is served by the service named in the environment variable WDSF_API_URL,
        /// by default one on this machine.
        /// </summary>
        public Client(string user, string password, WdsfEndpoint endpoint)
            : this(user, password, Environment.GetEnvironmentVariable("WDSF_API_URL") ?? "http://127.0.0.1:5180/")
        {
        }

        public Client(string user, string password, string baseUrl)
        {
            this.baseUri = new Uri(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/");
            this.authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
        }

        public string LastApiMessage { get; private set; }

        public IList<ParticipantCouple> GetCoupleParticipants(int competitionId) => this.Get<List<ParticipantCouple>>("participant?competitionId=" + competitionId);

        public ParticipantCoupleDetail GetCoupleParticipant(int id) => this.Get<ParticipantCoupleDetail>("participant/" + id);

        public Uri SaveCoupleParticipant(ParticipantCoupleDetail participant) => this.Save("participant", participant);

        public bool UpdateCoupleParticipant(ParticipantCoupleDetail participant) => this.Update("participant/" + participant.Id, participant);

        public bool DeleteCoupleParticipant(int id) => this.Delete("participant/" + id);

        public IList<ParticipantTeam> GetTeamParticipants(int competitionId) => this.Get<List<ParticipantTeam>>("teamparticipant?competitionId=" + competitionId);

        public ParticipantTeamDetail GetTeamParticipant(int id) => this.Get<ParticipantTeamDetail>("teamparticipant/" + id);

        public Uri SaveTeamParticipant(ParticipantTeamDetail participant) => this.Save("teamparticipant", participant);

        public bool UpdateTeamParticipant(ParticipantTeamDetail participant) => this.Update("teamparticipant/" + participant.Id, participant);

        public bool DeleteTeamParticipant(int id) => this.Delete("teamparticipant/" + id);

        public IList<Official> GetOfficials(int competitionId) => this.Get<List<Official>>("official?competitionId=" + competitionId);

        public OfficialDetail GetOfficial(int id) => this.Get<OfficialDetail>("official/" + id);

        public Uri SaveOfficial(OfficialDetail official) => this.Save("official", official);

        public bool DeleteOfficial(int id) => this.Delete("official/" + id);

        public IList<Person> GetPersons(IDictionary<string, string> filter) => this.Get<List<Person>>("person" + Query(filter));

        public PersonDetail GetPerson(int min) => this.Get<PersonDetail>("person/" + min);

        public CoupleDetail GetCouple(string id) => this.Get<CoupleDetail>("couple/" + Uri.EscapeDataString(id));

        public Uri SaveCouple(CoupleDetail couple) => this.Save("couple", couple);

        public CompetitionDetail GetCompetition(int id) => this.Get<CompetitionDetail>("competition/" + id);

        public bool UpdateCompetition(CompetitionDetail competition) => this.Update("competition/" + competition.Id, competition);

        public IList<Ranking> GetWorldRanking(string discipline, string ageGroup, string division, DateTime date)
        {
            return this.Get<List<Ranking>>("ranking" + Query(new Dictionary<string, string> { { "discipline", discipline }, { "ageGroup", ageGroup }, { "division", division }, { "date", date.ToString("yyyy-MM-dd") } }));
        }

        /// <summary>
        /// Reads the entry at a URI the service returned. An entry that does not exist gives null.
        /// </summary>
        public T Get<T>(Uri uri)
        {
            var text = this.Send("GET", uri, null, out _);
            return text == null ? default(T) : JsonConvert.DeserializeObject<T>(text, JsonSettings);
        }

        private T Get<T>(string path) => this.Get<T>(new Uri(this.baseUri, path));

        private Uri Save(string path, object entry)
        {
            this.Send("POST", new Uri(this.baseUri, path), entry, out var location);
            return new Uri(this.baseUri, location);
        }

        private bool Update(string path, object entry)
        {
            try
            {
                this.Send("PUT", new Uri(this.baseUri, path), entry, out _);
                return true;
            }
            catch (ApiException)
            {
                return false;
            }
        }

        private bool Delete(string path)
        {
            try
            {
                this.Send("DELETE", new Uri(this.baseUri, path), null, out _);
                return true;
            }
            catch (ApiException)
            {
                return false;
            }
        }

        private static string Query(IDictionary<string, string> filter)
        {
            return "?" + string.Join("&", filter.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
        }

        /// <summary>
        /// Returns the reply's body, or null for 404 on a GET. Other failures throw ApiException with
        /// the service's message, which is also kept in LastApiMessage.
        /// </summary>
        private string Send(string method, Uri uri, object body, out string location)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            request.Accept = "application/json";
            request.Headers[HttpRequestHeader.Authorization] = this.authorization;
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body, JsonSettings));
                request.ContentType = "application/json";
                request.ContentLength = bytes.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }

            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    location = response.Headers[HttpResponseHeader.Location];
                    this.LastApiMessage = null;
                    return reader.ReadToEnd();
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                location = null;
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    this.LastApiMessage = reader.ReadToEnd();
                }

                if (method == "GET" && response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }

                throw new ApiException(this.LastApiMessage, (int)response.StatusCode, e);
            }
        }
    }
}
