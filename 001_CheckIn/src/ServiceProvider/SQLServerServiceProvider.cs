/*
 * Serves check-in data straight from a SQLite file through one ScrutinusContext, whose data source
 * comes from the database name alone. Reads hand out the context's sets or queries over them, with
 * only the competitions copied into a list; creates and state changes are saved at once, while
 * start book updates and refreshes are left to the context.
 */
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
      // A static property, so it is set before the context below is created and it holds for the
      // whole process.
      ScrutinusContext.CurrentDataSource = builder.ConnectionString;
      context = new ScrutinusContext();
    }

    public IEnumerable<Class> GetClasses()
    {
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
      return context.Competitions.ToList();
    }

    public IEnumerable<Participant> GetParticipants()
    {
      return context.Participants;
    }

    public IEnumerable<Startbuch> GetStartbuchsForCouple(int coupleId)
    {
      // The filter runs each time the result is enumerated, not here.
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
      // Saved before returning, so the couple is already stored when the caller gets it.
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
      // Single throws if no participant has this id, or if more than one does.
      var participant = context.Participants.Single(p => p.Id == id);
      participant.State = state;
      context.SaveChanges();
    }

    /// <summary>
    ///   updates all participants in the database for a given startbook
    /// </summary>
    public void UpdateStartbuchData(int startbuchId, int newPoints, int newPlacings, int newClassId)
    {
      context.UpdateStartbuchData(startbuchId, newPoints, newPlacings, newClassId);
    }

    public void UpdateEntity(object entity)
    {
      context.Refresh(entity);
    }
  }
}
