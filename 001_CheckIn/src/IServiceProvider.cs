using System.Collections.Generic;
using DataModel;
using DataModel.Models;

namespace CheckIn
{
  /// <summary>
  /// Reads may return lazy sequences, and whether updates are stored depends on which
  /// implementation is used.
  /// </summary>
  public interface IServiceProvider
  {
    IEnumerable<Class> GetClasses();
    IEnumerable<AgeGroup> GetAgeGroups();
    IEnumerable<Couple> GetCouples();
    IEnumerable<Competition> GetCompetitions();
    IEnumerable<Participant> GetParticipants();
    IEnumerable<Startbuch> GetStartbuchsForCouple(int coupleId);
    IEnumerable<Section> GetSections();
    void UpdateEntity(object entity);
    void CreateNewParticipant(Participant participant);
    Couple CreateNewCouple();
    void UpdateParticipantState(int id, CoupleState state);
    /// <summary>
    /// Points and placings of the start book with this id are copied as given, and the class targets
    /// change only when the class id differs.
    /// </summary>
    void UpdateStartbuchData(int startbuchId, int newPoints, int newPlacings, int newClassId);
  }
}
