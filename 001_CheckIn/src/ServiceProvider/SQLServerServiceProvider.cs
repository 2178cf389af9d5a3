using System.Collections.Generic;
using System.Data.SQLite;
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
      // SQLite stands in for the SQL server: the database names the database file, and server, user
      // and password have no part in it.
      var builder = new SQLiteConnectionStringBuilder
      {
        DataSource = databaseName ?? string.Empty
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

    public Couple CreateNewCouple()
    {
      var couple = new Couple();
      context.Couples.Add(couple);
      context.SaveChanges();
      return couple;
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
    public void UpdateStartbuchData(int startbuchId, int newPoints, int newPlacings, int nwClassId)
    {
      // Single throws when there is no startbook of this id; nothing is changed in that case.
      var startbuch = context.Startbuecher.Single(s => s.Id == startbuchId);
      var coupleId = startbuch.Couple.Id;
      var sectionId = startbuch.Section.Id;

      if (startbuch.Class.Id != nwClassId)
      {
        // Throws when no climb-up row matches the section, the age group, the couple's region and
        // the new class; it is looked up before anything changes, so the shared context keeps no
        // half-made edit.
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
      startbuch.OriginalPoints = newPoints;
      startbuch.OriginalPlacings = newPlacings;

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
