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
    private IEnumerable<Couple> couples;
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

    public IEnumerable<Couple> GetCouples()
    {
      var jsonModels = GetResource<JsonCouple[]>("/Couples");

      return jsonModels.Select(jsonCouple => jsonCouple.GetCouple()).ToList();
    }

    public IEnumerable<Competition> GetCompetitions()
    {
      // Both lookup lists are fetched together when either is missing, because each competition
      // resolves its class and age group from them.
      if (ageGroups == null || classes == null)
      {
        ageGroups = GetAgeGroups();
        classes = GetClasses();
      }

      var jsonModels = GetResource<JsonCompetition[]>("/Competitions");

      // The result is lazy, so the conversion runs only when the caller enumerates it.
      return jsonModels.Select(comp => comp.GetCompetition(classes, ageGroups));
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

      // Each participant is resolved against the cached lists, so the lists stay as they were when
      // first loaded until a new client is created. The API lists the participants by competition.
      var jsonModels = competitions.SelectMany(c => GetResource<IEnumerable<JsonParticipant>>("/Participants/" + c.Id));

      return jsonModels.Select(j => j.GetParticipants(classes, ageGroups, competitions, couples));
    }

    /// <summary>
    /// A new, empty couple stored by the API.
    /// </summary>
    public Couple CreateNewCouple()
    {
      return General.JsonHelper.DeserializeData<JsonCouple>(SaveResource(null, "/Couples")).GetCouple();
    }

    /// <summary>
    /// Stores the participant through the API; it takes the id given to it there.
    /// </summary>
    public void CreateNewParticipant(Participant participant)
    {
      participant.Id = General.JsonHelper.DeserializeData<JsonParticipant>(SaveResource(new JsonParticipant(participant), "/Participants")).Id;
    }

    public void UpdateParticipantState(int id, CoupleState state)
    {
      SaveResource(new ParticipantStateUpdate() { ParticipantId = id, State = state }, "/ParticipantState/");
    }

    public void UpdateStartbuchData(int startbuchId, int newPoints, int newPlacings, int nwClassId)
    {
      SaveResource(new JsonStartbuch() { Id = startbuchId, OriginalPoints = newPoints, OriginalPlacings = newPlacings, ClassId = nwClassId }, "/Startbuch");
    }

    /// <summary>
    /// Order matters here, because competitions are built from age groups and classes, so those two
    /// must be loaded first.
    /// </summary>
    private void CheckBaseLists()
    {
      if (ageGroups == null)
        ageGroups = GetAgeGroups();

      if (classes == null)
        classes = GetClasses();

      if (competitions == null)
        competitions = GetCompetitions();

      if (couples == null)
        couples = GetCouples();

      if (sections == null)
        sections = GetSections();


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
          string temp = uri.Replace(@"/", "_").Replace(":", "");
          System.IO.File.WriteAllText(@"C:\Temp\json\" + temp, responseJson);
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
        string s = General.JsonHelper.SerializeObject(objectToSave, null);
        httpClient.Headers[HttpRequestHeader.ContentType] = "application/json";
        return httpClient.UploadString(uri, s);
      }
    }
  }
}
