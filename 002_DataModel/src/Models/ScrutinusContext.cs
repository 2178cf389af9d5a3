using System;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using DataModel.Models.Mapping;

namespace DataModel.Models
{
    /// <summary>
    /// The scrutineering database. Every new context connects to CurrentDataSource; a database
    /// file that holds no tables yet gets the schema (Schema.sql) first.
    /// </summary>
    public class ScrutinusContext : DbContext
    {
        static ScrutinusContext()
        {
            // The schema comes from Schema.sql, never from Entity Framework.
            Database.SetInitializer<ScrutinusContext>(null);
        }

        public ScrutinusContext()
            : base(CurrentDataSource)
        {
            this.CreateSchemaIfEmpty();
        }

        /// <summary>
        /// The connection string of every new context. By default a database file in the user's
        /// application data folder.
        /// </summary>
        public static string CurrentDataSource { get; set; } = DefaultDataSource();

        private static readonly object SchemaLock = new object();

        public DbSet<AgeGroup> AgeGroups { get; set; }
        public DbSet<Class> Classes { get; set; }
        public DbSet<ClimbUp> ClimbUps { get; set; }
        public DbSet<ClimbUpTable> ClimbUpTables { get; set; }
        public DbSet<Competition> Competitions { get; set; }
        public DbSet<CompetitionType> CompetitionTypes { get; set; }
        public DbSet<CountryCode> CountryCodes { get; set; }
        public DbSet<Couple> Couples { get; set; }
        public DbSet<CyrofenLicenseHolder> CyrofenLicenseHolders { get; set; }
        public DbSet<Dance> Dances { get; set; }
        public DbSet<DancesInCompetition> DancesCompetition { get; set; }
        public DbSet<DanceInRound> DancesInRounds { get; set; }
        public DbSet<Drawing> Drawings { get; set; }
        public DbSet<DrawingType> DrawingTypes { get; set; }
        public DbSet<EjudgeData> EjudgeDatas { get; set; }
        public DbSet<Event> Events { get; set; }
        public DbSet<JudgingComponent> JudgingComponents { get; set; }
        public DbSet<LogEntry> LogEntries { get; set; }
        public DbSet<Marking> Markings { get; set; }
        public DbSet<OfficialInCompetition> OfficialCompetition { get; set; }
        public DbSet<Official> Officials { get; set; }
        public DbSet<Parameter> Parameters { get; set; }
        public DbSet<Participant> Participants { get; set; }
        public DbSet<Printer> Printers { get; set; }
        public DbSet<PrintReportDefinition> PrintReportDefinitions { get; set; }
        public DbSet<Qualified> Qualifieds { get; set; }
        public DbSet<Role> Roles { get; set; }
        public DbSet<Round> Rounds { get; set; }
        public DbSet<RoundType> RoundTypes { get; set; }
        public DbSet<Section> Sections { get; set; }
        public DbSet<Startbuch> Startbuecher { get; set; }
        public DbSet<Team> Teams { get; set; }

        /// <summary>
        /// Writes an exception to the log table through a context of its own. Logging never
        /// throws.
        /// </summary>
        public static void WriteLogEntry(Exception exception)
        {
            try
            {
                using (var context = new ScrutinusContext())
                {
                    context.LogEntries.Add(new LogEntry
                    {
                        LogLevel = LogLevel.Error,
                        TimeStamp = DateTime.Now,
                        Message = exception.Message,
                        StackTrace = exception.ToString()
                    });
                    context.SaveChanges();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reloads an entity from the database, dropping its unsaved changes.
        /// </summary>
        public void Refresh(object entity)
        {
            ((IObjectContextAdapter)this).ObjectContext.Refresh(RefreshMode.StoreWins, entity);
        }

        public void Refresh<T>(T entity) where T : class
        {
            this.Entry(entity).Reload();
        }

        /// <summary>
        /// Reloads every tracked entity from the database; pending changes are kept (client wins for
        /// modified entities).
        /// </summary>
        public void RefreshAll()
        {
            var entries = this.ChangeTracker.Entries().Where(e => e.State != EntityState.Added).ToList();
            var objectContext = ((IObjectContextAdapter)this).ObjectContext;
            objectContext.Refresh(RefreshMode.StoreWins, entries.Where(e => e.State == EntityState.Unchanged).Select(e => e.Entity).ToList());
            objectContext.Refresh(RefreshMode.ClientWins, entries.Where(e => e.State != EntityState.Unchanged).Select(e => e.Entity).ToList());
        }

        /// <summary>
        /// Reads a parameter as bool; a missing or unreadable one gives the default.
        /// </summary>
        public bool GetParameter(string name, bool defaultValue)
        {
            var parameter = this.Parameters.FirstOrDefault(p => p.Name == name);
            bool value;
            return parameter != null && bool.TryParse(parameter.Value, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Stores a parameter under its name, creating it when missing, and saves.
        /// </summary>
        public void SetParameter(string name, object value)
        {
            var parameter = this.Parameters.FirstOrDefault(p => p.Name == name);
            if (parameter == null)
            {
                parameter = this.Parameters.Add(new Parameter { Name = name });
            }

            parameter.Value = value?.ToString();
            this.SaveChanges();
        }

        /// <summary>
        /// Deletes a result row; removing it from its round's collection alone would orphan it.
        /// </summary>
        public void DeleteQualified(Qualified qualified)
        {
            this.Qualifieds.Remove(qualified);
        }

        /// <summary>
        /// Sets a start book's points, placings and class (a new class takes its targets from the
        /// climb-up table) and updates the couple's participants of the section with it.
        /// </summary>
        public void UpdateStartbuchData(int startbuchId, int newPoints, int newPlacings, int newClassId)
        {
            // Single throws when there is no startbook of this id; nothing is changed in that case.
            var startbuch = this.Startbuecher.Single(s => s.Id == startbuchId);
            var coupleId = startbuch.Couple.Id;
            var sectionId = startbuch.Section.Id;

            if (startbuch.Class.Id != newClassId)
            {
                // Throws when no climb-up row matches the section, the age group, the couple's region and
                // the new class; it is looked up before anything changes, so the shared context keeps no
                // half-made edit.
                var newClimbUp =
                    this.ClimbUpTables.First(
                        c =>
                            c.Section.Id == sectionId && c.AgeGroup.Id == startbuch.AgeGroup.Id &&
                            c.LTV == startbuch.Couple.Region && c.Class.Id == newClassId);

                startbuch.Class = newClimbUp.Class;
                startbuch.TargetPlacings = newClimbUp.Placings;
                startbuch.TargetPoints = newClimbUp.Points;
                startbuch.NextClass = newClimbUp.TargetClass;
                startbuch.PlacingsUpto = newClimbUp.MinimumPlace;
                startbuch.MinimumPoints = newClimbUp.MinPoints;
                startbuch.PrintLaufzettel = true; // so that you can print a new laufzettel! 
            }
            startbuch.OriginalPoints = newPoints;
            startbuch.OriginalPlacings = newPlacings;

            // update participants per the new startbook data
            foreach (var participant in
                this.Participants.Where(
                    p => p.Couple.Id == coupleId && p.Competition.Section.Id == sectionId && (p.State == CoupleState.Registered ||
                                                                                         p.State == CoupleState.Called ||
                                                                                         p.State == CoupleState.OnTheFloor)))
            {
                participant.OriginalPoints = newPoints;
                participant.OriginalPlacings = newPlacings;
                // A participant already in the new class keeps its targets, and only its points and
                // placings change.
                if (participant.Class.Id != newClassId)
                {
                    // The class is looked up once for each participant, and the targets are copied from the
                    // startbook as updated above.
                    participant.Class = this.Classes.Single(c => c.Id == newClassId);
                    participant.TargetClass = startbuch.NextClass;
                    participant.TargetPlacings = startbuch.TargetPlacings;
                    participant.TargetPoints = startbuch.TargetPoints;
                    participant.PlacingsUpto = startbuch.PlacingsUpto;
                    participant.MinimumPoints = startbuch.MinimumPoints;
                }
            }
            // One save covers the startbook and every participant, so the changes are stored together.
            this.SaveChanges();
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Configurations.Add(new DrawingTypeMap());
            modelBuilder.Configurations.Add(new EventMap());
            modelBuilder.Configurations.Add(new JudgingComponentMap());
            modelBuilder.Configurations.Add(new MarkingMap());
            modelBuilder.Configurations.Add(new OfficialInCompetitionMap());
            modelBuilder.Configurations.Add(new OfficialMap());
            modelBuilder.Configurations.Add(new ParameterMap());
            modelBuilder.Configurations.Add(new ParticipantMap());
            modelBuilder.Configurations.Add(new QualifiedMap());

            // A competition points at its rounds twice: all of them and the current one.
            modelBuilder.Entity<Competition>().HasMany(c => c.Rounds).WithRequired(r => r.Competition);
            modelBuilder.Entity<Competition>().HasOptional(c => c.CurrentRound).WithMany();

            // Classes and judging components are shared, so these lists are many to many.
            modelBuilder.Entity<AgeGroupClassesMapping>().HasMany(m => m.Classes).WithMany();
            modelBuilder.Entity<CompetitionType>().HasMany(t => t.JudgingComponents).WithMany();
        }

        private static string DefaultDataSource()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Scrutinus");
            Directory.CreateDirectory(folder);
            return "Data Source=" + Path.Combine(folder, "Scrutinus.db");
        }

        /// <summary>
        /// Runs Schema.sql on a database that holds no tables yet.
        /// </summary>
        private void CreateSchemaIfEmpty()
        {
            lock (SchemaLock)
            {
                var connection = this.Database.Connection;
                connection.Open();
                try
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'";
                        if (Convert.ToInt32(command.ExecuteScalar()) == 0)
                        {
                            using (var stream = typeof(ScrutinusContext).Assembly.GetManifestResourceStream("DataModel.Models.Schema.sql"))
                            using (var reader = new StreamReader(stream))
                            {
                                command.CommandText = reader.ReadToEnd();
                            }

                            command.ExecuteNonQuery();
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }
    }
}
