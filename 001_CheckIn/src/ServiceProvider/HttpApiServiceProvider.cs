/*
 * Serves check-in data over the web API by passing each call on to one ScrutinusApiClient, so
 * couples, competitions and participants come back as its linked objects and writes are posted at
 * once.
 */
using System.Collections.Generic;
using CheckIn;
using DataModel;
using DataModel.Models;
using General;

namespace CheckIn.ServiceProvider
{
  internal partial class HttpApiServiceProvider : IServiceProvider
  {
    /// <summary>
    /// Every read goes through this client, which loads the lists once (from the base URL read at
    /// construction) and hands out the same, connected objects from then on.
    /// </summary>
    private readonly ScrutinusApiClient apiClient;

    public HttpApiServiceProvider()
    {
      apiClient = new ScrutinusApiClient(CheckInSettings.Default.ApiUrl);
    }

    /// <summary>
    /// Classes, age groups and sections are fetched and built afresh on every call, so they are not
    /// the objects the cached competitions point to.
    /// </summary>
    public IEnumerable<Class> GetClasses()
    {
      return apiClient.GetClasses();
    }

    public IEnumerable<AgeGroup> GetAgeGroups()
    {
      return apiClient.GetAgeGroups();
    }

    public IEnumerable<Couple> GetCouples()
    {
      return apiClient.GetCouples();
    }

    public IEnumerable<Competition> GetCompetitions()
    {
      return apiClient.GetCompetitions();
    }

    public IEnumerable<Participant> GetParticipants()
    {
      return apiClient.GetParticipants();
    }

    public IEnumerable<Startbuch> GetStartbuchsForCouple(int coupleId)
    {
      return apiClient.GetStartbuchsForCouple(coupleId);
    }

    public IEnumerable<Section> GetSections()
    {
      return apiClient.GetSections();
    }

    public void CreateNewParticipant(Participant participant)
    {
      apiClient.CreateNewParticipant(participant);
    }

    /// <summary>
    /// The client also adds the new couple to its cached list, so later GetCouples calls include
    /// it.
    /// </summary>
    public Couple CreateNewCouple()
    {
      return apiClient.CreateNewCouple();
    }

    public void UpdateParticipantState(int id, CoupleState state)
    {
      apiClient.UpdateParticipantState(id, state);
    }

    public void UpdateStartbuchData(int startbuchId, int newPoints, int newPlacings, int newClassId)
    {
      apiClient.UpdateStartbuchData(startbuchId, newPoints, newPlacings, newClassId);
    }

    /// <summary>
    /// Unlike the database provider, which has its context refresh the entity, the object is left
    /// as the client's lists hold it.
    /// </summary>
    public void UpdateEntity(object entity)
    {
      // do nothing
    }
  }
}
