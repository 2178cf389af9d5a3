using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using CheckIn;
using DataModel;
using DataModel.Models;

namespace CheckIn.ServiceProvider
{
  public partial class SQLServerServiceProvider : IServiceProvider
  {
    private readonly ScrutinusContext context;

    public SQLServerServiceProvider(string serverName, string databaseName, string userName, string password)
    {
      var builder = new SqlConnectionStringBuilder
      {
        DataSource = serverName ?? string.Empty,
        InitialCatalog = databaseName ?? string.Empty,
        PersistSecurityInfo = true,
        UserID = userName ?? string.Empty,
        Password = password ?? string.Empty,
        MultipleActiveResultSets = true
      };
      // The connection string is kept in a static, so it applies to every context created after
      // this point, not only the one below.
      ScrutinusContext.CurrentDataSource = builder.ConnectionString;
      context = new ScrutinusContext();
    }

    public IEnumerable<Class> GetClasses()
    {
      // These return queries, not lists, so each enumeration runs again against the database.
      return context.Classes;
    }

    public IEnumerable<AgeGroup> GetAgeGroups()
    {
      return context.AgeGroups;
    }

    public IEnumerable<Couple> GetCouples()
    {
      return context.Couples;
    }

    public IEnumerable<Competition> GetCompetitions()
    {
      // This list is materialised right away, unlike the other reads.
      return context.Competitions.ToList();
    }

    public IEnumerable<Participant> GetParticipants()
    {
      return context.Participants;
    }

    public IEnumerable<Startbuch> GetStartbuchsForCouple(int coupleId)
    {
      return context.Startbuecher.Where(s => s.Couple.Id == coupleId);
    }

    public IEnumerable<Section> GetSections()
    {
      return context.Sections;
    }

    public void CreateNewParticipant(Participant participant)
    {
      context.Participants.Add(participant);
      context.SaveChanges();
    }

    public void UpdateParticipantState(int id, CoupleState state)
    {
      // Single throws when no participant or more than one participant has this id.
      var participant = context.Participants.Single(p => p.Id == id);
      participant.State = state;
      context.SaveChanges();
    }

    /// <summary>
    ///   updates all participants in the database for a given startbook
    /// </summary>
    public void UpdateStartbuchData(int coupleId, int sectionId, int newPoints, int newPlacings, int nwClassId)
    {
      // First throws when the couple has no startbook in the section, and nothing is saved in that
      // case.
      var startbuch = context.Startbuecher.First(s => s.Couple.Id == coupleId && s.Section.Id == sectionId);
      startbuch.OriginalPoints = newPoints;
      startbuch.OriginalPlacings = newPlacings;

      if (startbuch.Class.Id != nwClassId)
      {
        // Throws when no climb-up row matches the section, the age group, the couple's region and
        // the new class.
        var newclimbup =
          context.ClimbUpTables.First(
            c =>
              c.Section.Id == sectionId && c.AgeGroup.Id == startbuch.AgeGroup.Id &&
              c.LTV == startbuch.Couple.Region && c.Class.Id == nwClassId);

        startbuch.Class = newclimbup.Class;
        startbuch.TargetPlacings = newclimbup.Placings;
        startbuch.TargetPoints = newclimbup.Points;
        startbuch.NextClass = newclimbup.TargetClass;
        startbuch.PlacingsUpto = newclimbup.MinimumPlace;
        startbuch.MinimumPoints = newclimbup.MinPoints;
        startbuch.PrintLaufzettel = true; // so that you can print a new laufzettel! 
      }

      // update participants per the new startbook data
      foreach (var participant in
        context.Participants.Where(
          p => p.Couple.Id == coupleId && p.Competition.Section.Id == sectionId && (p.State == CoupleState.Registered ||
                                                                                    p.State == CoupleState.Called ||
                                                                                    p.State == CoupleState.OnTheFloor)))
      {
        participant.OriginalPoints = newPoints;
        participant.OriginalPlacings = newPlacings;
        // A participant already in the new class keeps its targets, and only its points and
        // placings change.
        if (participant.Class.Id != nwClassId)
        {
          // The class is looked up once for each participant, and the targets are copied from the
          // startbook as updated above.
          participant.Class = context.Classes.Single(c => c.Id == nwClassId);
          participant.TargetClass = startbuch.NextClass;
          participant.TargetPlacings = startbuch.TargetPlacings;
          participant.TargetPoints = startbuch.TargetPoints;
          participant.PlacingsUpto = startbuch.PlacingsUpto;
          participant.MinimumPoints = startbuch.MinimumPoints;
        }
      }
      // One save covers the startbook and every participant, so the changes are stored together.
      context.SaveChanges();
    }

    public void UpdateEntity(object entity)
    {
      context.Refresh(entity);
    }
  }
}
