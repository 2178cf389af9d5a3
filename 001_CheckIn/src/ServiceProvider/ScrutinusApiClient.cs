using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using DataModel;
using DataModel.JsonModels;
using DataModel.Models;
using Application = System.Windows.Application;

namespace CheckIn.ServiceProvider
{
  public class ScrutinusApiClient
  {
    private IEnumerable<AgeGroup> ageGroups;
    private readonly string baseUrl;
    private IEnumerable<DataModel.Models.Class> classes;
    private IEnumerable<Competition> competitions;
    private List<Couple> couples;
    private IEnumerable<Section> sections; 

    public ScrutinusApiClient(string baseurl)
    {
      baseUrl = baseurl;
    }

    public IEnumerable<DataModel.Models.Class> GetClasses()
    {
      var jsonModels = GetResource<JsonClass[]>("/Classes");
      var allclasses = new List<DataModel.Models.Class>();
      
      foreach (var jsonClass in jsonModels)
        allclasses.Add(jsonClass.GetClass());

      return allclasses;
    }

    public IEnumerable<AgeGroup> GetAgeGroups()
    {
      var jsonModels = GetResource<JsonAgeGroup[]>("/AgeGroups");

      return jsonModels.Select(jsonAgeGroup => jsonAgeGroup.GetAgeGroup()).ToList();
    }

    public IEnumerable<Section> GetSections()
    {
      var jsonModels = GetResource<JsonSection[]>("/Sections");

      return jsonModels.Select(s => s.GetSection()).ToList();
    }

    /// <summary>
    /// The couples with their participants and start books, the same objects on each call.
    /// </summary>
    public IEnumerable<Couple> GetCouples()
    {
      CheckBaseLists();

      return couples;
    }

    /// <summary>
    /// The competitions with their participants, the same objects on each call.
    /// </summary>
    public IEnumerable<Competition> GetCompetitions()
    {
      CheckBaseLists();

      return competitions;
    }

    public IEnumerable<Startbuch> GetStartbuchsForCouple(int coupleId)
    {
      CheckBaseLists();

       var jsonModels = GetResource<JsonStartbuch[]>("/Startbuch/" + coupleId);

      return jsonModels.Select( s=> s.GetStartbuch(sections, ageGroups, classes, couples));
    }

    public IEnumerable<Participant > GetParticipants()
    {
      CheckBaseLists();

      return couples.SelectMany(c => c.Participants);
    }

    /// <summary>
    /// A new, empty couple stored by the API.
    /// </summary>
    public Couple CreateNewCouple()
    {
      CheckBaseLists();
      var couple = General.JsonHelper.DeserializeData<JsonCouple>(SaveResource(null, "/Couples")).GetCouple();
      couples.Add(couple);
      return couple;
    }

    /// <summary>
    /// Stores the participant through the API; it takes the id given to it there and joins its
    /// competition's participants (the caller adds it to its couple's).
    /// </summary>
    public void CreateNewParticipant(Participant participant)
    {
      participant.Id = General.JsonHelper.DeserializeData<JsonParticipant>(SaveResource(new JsonParticipant(participant), "/Participants")).Id;
      participant.Competition.Participants.Add(participant);
    }

    public void UpdateParticipantState(int id, CoupleState state)
    {
      SaveResource(new ParticipantStateUpdate() { ParticipantId = id, State = state }, "/ParticipantState/");
    }

    public void UpdateStartbuchData(int startbuchId, int newPoints, int newPlacings, int newClassId)
    {
      SaveResource(new JsonStartbuch() { Id = startbuchId, OriginalPoints = newPoints, OriginalPlacings = newPlacings, ClassId = newClassId }, "/Startbuch");
    }

    /// <summary>
    /// Order matters here, because competitions are built from age groups, classes and sections, and
    /// start books and participants from those and the couples. The lists stay as they were when
    /// first loaded until a new client is created.
    /// </summary>
    private void CheckBaseLists()
    {
      if (ageGroups == null)
        ageGroups = GetAgeGroups();

      if (classes == null)
        classes = GetClasses();

      if (sections == null)
        sections = GetSections();

      if (competitions == null)
        competitions = GetResource<JsonCompetition[]>("/Competitions").Select(comp => comp.GetCompetition(classes, ageGroups, sections)).ToList();

      if (couples == null)
      {
        couples = GetResource<JsonCouple[]>("/Couples").Select(jsonCouple => jsonCouple.GetCouple()).ToList();
        var startbuecher = GetResource<JsonStartbuch[]>("/Startbuch").Select(s => s.GetStartbuch(sections, ageGroups, classes, couples)).ToList();
        foreach (var startbuch in startbuecher)
        {
          startbuch.Couple.Startbooks.Add(startbuch);
        }

        // The API lists the participants by competition; each takes its start book and joins its
        // couple's and its competition's participants, as the database's do.
        foreach (var jsonParticipant in competitions.SelectMany(c => GetResource<IEnumerable<JsonParticipant>>("/Participants/" + c.Id)))
        {
          var participant = jsonParticipant.GetParticipant(classes, ageGroups, competitions, couples);
          participant.Startbuch = startbuecher.SingleOrDefault(b => b.Id == jsonParticipant.StartbuchId);
          participant.Couple.Participants.Add(participant);
          participant.Competition.Participants.Add(participant);
        }
      }
    }

    private T GetResource<T>(string path)
    {
      using (WebClient httpClient = new WebClient())
      {
        string uri = baseUrl + path;
        string responseJson = httpClient.DownloadString(uri);

        // Responses are written to disk only when that folder exists, and an existing file for the
        // same URI is overwritten.
        if (System.IO.Directory.Exists(@"C:\Temp\json"))
        {
          // The file name comes from the URI with slashes turned into underscores and colons
          // removed.
          string fileName = uri.Replace(@"/", "_").Replace(":", "");
          System.IO.File.WriteAllText(@"C:\Temp\json\" + fileName, responseJson);
        }
        return General.JsonHelper.DeserializeData<T>(responseJson);
      }
    }

    /// <summary>
    /// Posts the object as JSON and returns the answer; an error status throws a WebException.
    /// </summary>
    private string SaveResource(object objectToSave, string path)
    {
      using (WebClient httpClient = new WebClient())
      {
        string uri = baseUrl + path;
        string json = General.JsonHelper.SerializeObject(objectToSave, null);
        httpClient.Headers[HttpRequestHeader.ContentType] = "application/json";
        return httpClient.UploadString(uri, json);
      }
    }
  }
}
