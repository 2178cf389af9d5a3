/*
 * Imports a portal event and reports results back through one ApiClient. Import writes the event,
 * then officials, then the competitions (held by portal id), then the couples with their start
 * books and entries, and saves only once at the end. Each lookup goes through Find, which reuses
 * an entity already tracked or in the database before adding a new one, so a repeated import
 * updates rather than duplicates. SaveResult builds the result JSON and checksum through
 * CalculateChecksum right before sending it. The static credentials let
 * GetAufstiegstabelleIfNotFound reach the portal without an instance.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CyrofenEsvModule.Model;
using DataModel;
using DataModel.Models;
using General;

namespace CyrofenEsvModule
{
    /// <summary>
    /// Brings an event of the CYROFEN portal into the database and sends results, judging sheets
    /// and cancellations back, all through ApiClient.
    /// </summary>
    public class CyrofenApiImporter
    {
        // The portal of the last importer built with a URL; the static promotion table look-up
        // has no other way to reach it.
        private static string lastUrl;
        private static string lastUser;
        private static string lastPassword;

        private readonly ApiClient apiClient;
        private readonly ScrutinusContext context;

        public CyrofenApiImporter(string url, string user, string password, ScrutinusContext context)
        {
            this.context = context;
            this.apiClient = new ApiClient(url, user, password);
            // Only a constructor given a non-empty URL overwrites all three static values
            // together, so a later importer built without a URL leaves the earlier portal in place
            // for the promotion table look-up.
            if (!string.IsNullOrEmpty(url))
            {
                lastUrl = url;
                lastUser = user;
                lastPassword = password;
            }
        }

        /// <summary>
        /// Import runs inside the returned task and uses this instance's context there, so the
        /// caller must leave that context alone until the task ends; any exception surfaces through
        /// the task.
        /// </summary>
        public Task ImportAsync(IStatusReporter statusReporter, Veranstaltung veranstaltung, MarkingTypes markingType)
        {
            return Task.Factory.StartNew(() => this.Import(statusReporter, veranstaltung, markingType));
        }

        private void Import(IStatusReporter statusReporter, Veranstaltung veranstaltung, MarkingTypes markingType)
        {
            statusReporter?.ReportStatus("Veranstaltung", 0, 3);
            // Only one event is kept: the first in the database is reused and its fields are
            // overwritten, and a new one is added only when the table is empty (DbSet.Add returns
            // the added entity).
            var ev = this.context.Events.FirstOrDefault() ?? this.context.Events.Add(new Event());
            ev.Title = veranstaltung.titel;
            ev.Place = veranstaltung.turnierstaette?.ort;
            ev.Organizer = veranstaltung.veranstalter?.name;
            ev.Executor = veranstaltung.ausrichter?.name;
            ev.Federation = "DTV";
            ev.DateFrom = veranstaltung.datumVon.DateTime;
            ev.DateTo = veranstaltung.datumBis.DateTime;

            statusReporter?.ReportStatus("Funktionäre", 1, 3);
            // Judges come first, so they take the earlier signs that GetOfficial hands out.
            foreach (var funktionaer in veranstaltung.wertungsrichter.Concat(veranstaltung.funktionaere))
            {
                this.GetOfficial(funktionaer);
            }

            var competitions = new Dictionary<int, Competition>();
            foreach (var turnier in veranstaltung.turniere)
            {
                var externalId = turnier.id.ToString();
                // Only a newly created competition takes markingType; an existing one keeps its
                // marking type on re-import.
                var competition = Find(this.context.Competitions, c => c.ExternalId == externalId, () => new Competition { ExternalId = externalId, MarkingType = markingType });
                competition.Event = ev;
                competition.Title = turnier.titel;
                competition.AgeGroup = Find(this.context.AgeGroups, a => a.ShortName == turnier.startgruppe, () => new AgeGroup { ShortName = turnier.startgruppe, AgeGroupName = turnier.startgruppe });
                competition.Class = this.GetClass(turnier.startklasseLiga);
                competition.Section = this.GetSection(turnier.turnierart);
                competition.CompetitionType = Find(this.context.CompetitionTypes, t => t.Federation == "CYROFEN", () => new CompetitionType { TypeString = "CYROFEN National", Federation = "CYROFEN" });
                // The corrected planned time wins over the planned one, so "14:30" on the event
                // day gives that date at 14:30. If the text cannot be parsed, or both values are
                // null, TimeSpan.Parse throws and the import stops before SaveChanges.
                competition.StartTime = turnier.datumVon.Date + TimeSpan.Parse(turnier.startzeitPlanKorrigiert ?? turnier.startzeitPlan);
                competition.Floor = turnier.flaechenId;
                competition.HasRankingPoints = turnier.aufstiegsturnier;
                competition.LastCyrofenDownload = DateTime.Now;
                // Role ids 5 and 4 are the same ones CalculateChecksum reads back as tl and bs.
                // AddOfficials skips null ids, so a missing single officer adds nothing.
                this.AddOfficials(competition, turnier.wertungsrichter ?? new List<string>(), (int)BuiltInRoleType.Judge);
                this.AddOfficials(competition, new[] { turnier.turnierleiter }, 5);
                this.AddOfficials(competition, new[] { turnier.beisitzer }, 4);
                this.AddOfficials(competition, new[] { turnier.chairman }, (int)BuiltInRoleType.Chairman);
                // This map lets the starter loop ignore entries for competitions outside this
                // event.
                competitions[turnier.id] = competition;
            }

            statusReporter?.ReportStatus("Starter", 2, 3);
            var startliste = this.apiClient.GetStarterByVeranstaltung(veranstaltung.id);
            // Max over the nullable numbers gives null for an empty table, so numbering starts at
            // 1; with a highest stored number of 57, couples still without a number get 58, 59 and
            // so on.
            var nextNumber = (this.context.Couples.Max(c => c.NumberInEvent) ?? 0) + 1;
            foreach (var starter in startliste.starter)
            {
                var couple = this.GetCouple(starter);
                // A couple that already has an event number keeps it across imports.
                if (couple.NumberInEvent == null)
                {
                    couple.NumberInEvent = nextNumber++;
                }

                foreach (var meldung in starter.meldungen.Where(m => m.meldung && competitions.ContainsKey(m.turnierId)))
                {
                    var competition = competitions[meldung.turnierId];
                    // Re-importing skips couples already entered. Tracked entities compare by
                    // reference here, which works because GetCouple returns the context's own
                    // instance.
                    if (competition.Participants.Any(p => p.Couple == couple))
                    {
                        continue;
                    }

                    // Prefers the start book matching the competition's section and age group,
                    // else the couple's first one. With no start books, the Startbuch and the
                    // copied targets below stay null.
                    var startbuch = couple.Startbooks.FirstOrDefault(s => s.Section == competition.Section && s.AgeGroup == competition.AgeGroup) ?? couple.Startbooks.FirstOrDefault();
                    // The portal start number wins over the couple's event number. An entry with
                    // startsperre is stored as Excused, any other as Dancing.
                    competition.Participants.Add(new Participant
                    {
                        Couple = couple,
                        Competition = competition,
                        Startbuch = startbuch,
                        Class = competition.Class,
                        AgeGroup = competition.AgeGroup,
                        TargetClass = startbuch?.NextClass,
                        Number = meldung.startNr ?? couple.NumberInEvent.Value,
                        State = meldung.startsperre ? CoupleState.Excused : CoupleState.Dancing,
                        ExternalId = starter.id.ToString(),
                        OriginalPoints = startbuch?.OriginalPoints,
                        OriginalPlacings = startbuch?.OriginalPlacings,
                        TargetPoints = startbuch?.TargetPoints,
                        TargetPlacings = startbuch?.TargetPlacings,
                        MinimumPoints = startbuch?.MinimumPoints,
                        PlacingsUpto = startbuch?.PlacingsUpto
                    });
                }
            }

            statusReporter?.ReportStatus("Speichern", 3, 3);
            // A failure in any earlier step leaves nothing saved, although the added entities stay
            // tracked in the context.
            this.context.SaveChanges();
        }

        /// <summary>
        /// Sends the result (or, for a cancelled competition, the cancellation) and returns the
        /// portal's messages.
        /// </summary>
        public string[] SaveResult(Competition competition)
        {
            if (competition.Canceled)
            {
                // A competition combined into another one names the competition that took it.
                var combinedInto = this.context.Competitions.FirstOrDefault(c => c.Id != competition.Id && c.CombinedExternalId == competition.ExternalId);
                var turnier = new AusgefallenesTurnier
                {
                    kombiniertMit = ParseId(combinedInto?.ExternalId),
                    grund = competition.Report,
                    anzahlStarter = competition.Participants.Count
                };
                return this.apiClient.SendCanceledCompetition(turnier, competition.ExternalId);
            }

            // The checksum is rebuilt here so the JSON sent matches the competition's state at
            // this moment, not an older stored copy.
            this.CalculateChecksum(competition);
            return this.apiClient.SaveResult(competition.CyrofenJson, competition.CyrofenChecksum, competition.ExternalId);
        }

        /// <summary>
        /// Stores the result JSON the portal gets and its SHA-1 checksum in the competition.
        /// </summary>
        public void CalculateChecksum(Competition competition)
        {
            // Starters with a place come first by PlaceFrom, then by number; unplaced ones sort as
            // int.MaxValue and so come last. Status is 2 for Excused, 3 for Missing and 1
            // otherwise. platzGesamtBis falls back to PlaceFrom for an unshared place. Math.Round
            // rounds halves to even, so 2.5 points give 2 and 3.5 give 4.
            var ergebnis = new Ergebnis
            {
                taenze = competition.Dances.OrderBy(d => d.DanceOrder).Select(d => d.Dance.ShortName).ToList(),
                wr = GetOfficials(competition, (int)BuiltInRoleType.Judge),
                tl = GetOfficials(competition, 5),
                bs = GetOfficials(competition, 4),
                ch = GetOfficials(competition, (int)BuiltInRoleType.Chairman),
                vorkommnisse = competition.Report,
                beginn = competition.ActualStartTime ?? competition.StartTime,
                ende = competition.EndTime,
                kombiniertMit = ParseId(competition.CombinedExternalId),
                zuschauer = competition.Visitors,
                starter = competition.Participants.OrderBy(p => p.PlaceFrom ?? int.MaxValue).ThenBy(p => p.Number).Select(p => new ErgebnisStarter
                {
                    id = ParseId(p.Couple.ExternalId),
                    startNr = p.Number,
                    personen = GetPersons(p.Couple),
                    staat = p.Couple.NOC_Code_Man,
                    status = p.State == CoupleState.Excused ? 2 : p.State == CoupleState.Missing ? 3 : 1,
                    sterne = p.Star,
                    ergebnis = p.PlaceFrom == null ? null : new StarterErgebnis
                    {
                        platzGesamtVon = p.PlaceFrom.Value,
                        platzGesamtBis = p.PlaceTo ?? p.PlaceFrom.Value,
                        punkte = (int)Math.Round(p.Points),
                        aufstieg = GetClimbUp(competition, p),
                        laufzettel = p.Startbuch != null && p.Startbuch.PrintLaufzettel
                    }
                }).ToList()
            };
            // SaveResult sends exactly this stored pair, so the JSON and its hash always come from
            // the same serialization.
            competition.CyrofenJson = JsonHelper.SerializeObject(ergebnis);
            competition.CyrofenChecksum = this.apiClient.CalculateHash(competition.CyrofenJson);
        }

        /// <summary>
        /// Uploads the judging sheets attached to the competition (PDF files).
        /// </summary>
        public void SendJudgingSheets(Competition competition)
        {
            // Only the stored file names are passed; the client does the uploading.
            this.apiClient.UploadJudgingSheets(competition.JudgingSheets.Select(j => j.FileName).ToList(), competition.ExternalId);
        }

        /// <summary>
        /// Uploads the marks and signatures of the eJudge devices, one sheet per judge and round.
        /// </summary>
        public string[] SendDigitalJudgingSheets(Competition competition)
        {
            var messages = new List<string>();
            // Only rounds holding eJudge data are sent, one upload per round in round order, and
            // the portal messages of all calls are joined.
            foreach (var round in competition.Rounds.Where(r => r.EjudgeData.Any()).OrderBy(r => r.Number))
            {
                // Each EjudgeData record gives one sheet holding that judge's marks by start
                // number. tanz is null for a marking without a dance, and the signature lines come
                // from the stored coordinates.
                var sheets = round.EjudgeData.Select(e => new DigitalJudgingSheet
                {
                    wr = e.Judge.ExternalId,
                    kuerzel = e.Judge.Sign,
                    wertungen = round.Markings.Where(m => m.Judge.Id == e.Judge.Id).OrderBy(m => m.Participant.Number)
                        .Select(m => new DigitalMark { startNr = m.Participant.Number, tanz = m.Dance?.ShortName, wertung = m.Mark }).ToList(),
                    unterschrift = e.SignatureCoordinates.Select(c => new SignatureLine { x1 = c.X1, y1 = c.Y1, x2 = c.X2, y2 = c.Y2 }).ToList()
                }).ToArray();
                messages.AddRange(this.apiClient.UploadDigitalJudgingSheets(sheets, competition.ExternalId, round.Number.ToString()));
            }

            return messages.ToArray();
        }

        /// <summary>
        /// Uploads the marks that the mobile control wrote to its exchange folder
        /// (&lt;competition id:0000&gt;_&lt;round&gt;_&lt;S|L|##&gt;_Wt.dat), one sheet per judge and round.
        /// </summary>
        public string[] SendDigitalJudgingSheetsFromMobileControl(string folder, Competition competition)
        {
            var messages = new List<string>();
            foreach (var round in competition.Rounds.OrderBy(r => r.Number))
            {
                var sheets = new Dictionary<string, DigitalJudgingSheet>();
                // For competition id 7 and round 2 the pattern is "0007_2_*_Wt.dat".
                // Directory.GetFiles throws if the folder does not exist.
                foreach (var file in Directory.GetFiles(folder, $"{competition.Id:0000}_{round.Number}_*_Wt.dat"))
                {
                    // As the marking page reads them: combined sections split the dances by id,
                    // 1-5 in the S file and 6-10 in the L file.
                    var latin = file.EndsWith("_L_Wt.dat");
                    var dances = round.DancesInRound
                        .Where(d => competition.Section.Id != 3 || (latin ? d.Dance.Id >= 6 : d.Dance.Id <= 5))
                        .OrderBy(d => d.SortOrder).Select(d => d.Dance.ShortName).ToList();
                    // Each line is number, judge count, then three fields per judge: the code
                    // reads the sign at 2+3j and the marks at 3+3j and leaves the third unused.
                    // Judge 0 thus uses values[2] and values[3], and judge 1 uses values[5] and
                    // values[6]. The loop stops early when the marks field of a judge is missing.
                    foreach (var line in File.ReadAllLines(file))
                    {
                        var values = CSVHelper.CSVSplitter(line);
                        // Lines with fewer than two fields or non-numeric first fields are
                        // skipped.
                        if (values.Length < 2 || !int.TryParse(values[0], out var number) || !int.TryParse(values[1], out var judges))
                        {
                            continue;
                        }

                        for (var j = 0; j < judges && 3 + (j * 3) < values.Length; j++)
                        {
                            var sign = values[2 + (j * 3)];
                            // Sheets are keyed by sign across all files of the round, so a judge's
                            // marks from the S and the L file land on one sheet. wr stays null
                            // when no judge of the competition has that sign.
                            if (!sheets.ContainsKey(sign))
                            {
                                var judge = competition.Officials.FirstOrDefault(o => o.Role.Id == (int)BuiltInRoleType.Judge && o.Official.Sign == sign)?.Official;
                                sheets[sign] = new DigitalJudgingSheet { wr = judge?.ExternalId, kuerzel = sign, wertungen = new List<DigitalMark>(), unterschrift = new List<SignatureLine>() };
                            }

                            // Every dance gets a mark: "X" gives 1, anything else or a missing
                            // position gives 0. With three dances, "X;;X" yields 1, 0, 1.
                            var marks = values[3 + (j * 3)].Split(';');
                            for (var m = 0; m < dances.Count; m++)
                            {
                                sheets[sign].wertungen.Add(new DigitalMark { startNr = number, tanz = dances[m], wertung = m < marks.Length && marks[m] == "X" ? 1 : 0 });
                            }
                        }
                    }
                }

                // A round without matching files sends nothing.
                if (sheets.Count > 0)
                {
                    messages.AddRange(this.apiClient.UploadDigitalJudgingSheets(sheets.Values.ToArray(), competition.ExternalId, round.Number.ToString()));
                }
            }

            return messages.ToArray();
        }

        /// <summary>
        /// The portal's promotion table row for the participant's class, age group, section and
        /// regional association, added to the context; null when the portal has none or no
        /// importer with a portal URL was built yet.
        /// </summary>
        public static ClimbUpTable GetAufstiegstabelleIfNotFound(ScrutinusContext context, Participant participant)
        {
            if (lastUrl == null)
            {
                return null;
            }

            var section = participant.Competition.Section;
            // Each call builds a new client and fetches the whole table. The first criterion wins
            // for which the entry's ltv contains the couple's region, the table matches the
            // section's short name and lists the age group, and the class short name matches.
            var found = new ApiClient(lastUrl, lastUser, lastPassword).GetAufstiegstabelle()
                .Where(t => t.ltv.Contains(participant.Couple.Region))
                .SelectMany(t => t.tabellen.Where(e => e.turnierart == section.ShortName && e.startgruppen.Contains(participant.AgeGroup.ShortName))
                    .SelectMany(e => e.kriterien.Select(k => new { Table = t, Criteria = k })))
                .FirstOrDefault(x => x.Criteria.klasse == participant.Class.ClassShortName);
            if (found == null)
            {
                return null;
            }

            // The row is added to the context but not saved. TargetClass is null when no class has
            // the target short name, since nothing is created here. MinPoints comes from the table
            // level, the other values from the matched criterion.
            return context.ClimbUpTables.Add(new ClimbUpTable
            {
                Section = section,
                AgeGroup = participant.AgeGroup,
                Class = participant.Class,
                TargetClass = context.Classes.FirstOrDefault(c => c.ClassShortName == found.Criteria.zielklasse),
                LTV = participant.Couple.Region,
                Points = found.Criteria.punkte,
                Placings = found.Criteria.plaetze,
                MinimumPlace = found.Criteria.bisPlatz,
                MinPoints = found.Table.minPunkte
            });
        }

        private Official GetOfficial(Funktionaer funktionaer)
        {
            // Find's miss loads the whole table into Local, so count covers every tracked
            // official, not just new ones. Counts 0 to 25 give A to Z, 26 gives A1, 27 gives B1
            // and 52 gives A2.
            return Find(this.context.Officials, o => o.ExternalId == funktionaer.id, () =>
            {
                // Signs follow the order of import: A, B, C, ...
                var count = this.context.Officials.Local.Count;
                return new Official
                {
                    ExternalId = funktionaer.id,
                    Sign = ((char)('A' + (count % 26))) + (count >= 26 ? (count / 26).ToString() : ""),
                    Firstname = funktionaer.vorname,
                    Lastname = funktionaer.nachname,
                    Club = funktionaer.club?.name,
                    Region = funktionaer.club?.ltv?.name,
                    Licenses = string.Join(",", funktionaer.lizenzen ?? new List<string>()),
                    Nationality = funktionaer.staat == null ? null : Find(this.context.CountryCodes, c => c.IocCode == funktionaer.staat, () => new CountryCode { IocCode = funktionaer.staat, LongName = funktionaer.staat })
                };
            });
        }

        private void AddOfficials(Competition competition, IEnumerable<string> ids, int roleId)
        {
            // Single throws when the role id is missing from the Roles table, which stops the
            // import.
            var role = this.context.Roles.Single(r => r.Id == roleId);
            foreach (var id in ids.Where(i => i != null))
            {
                // The lookup tries tracked officials, then the database, then the portal; an id
                // the portal does not know becomes a placeholder whose surname is the id.
                var official = this.context.Officials.Local.FirstOrDefault(o => o.ExternalId == id)
                               ?? this.context.Officials.FirstOrDefault(o => o.ExternalId == id)
                               ?? this.GetOfficial(this.apiClient.GetFunktionaer(id) ?? new Funktionaer { id = id, nachname = id });
                // Both checks keep re-imports from adding the same official and role twice.
                if (!competition.Officials.Any(o => o.Official == official && o.Role == role))
                {
                    competition.Officials.Add(new OfficialInCompetition { Competition = competition, Official = official, Role = role });
                }

                if (!official.Roles.Contains(role))
                {
                    official.Roles.Add(role);
                }
            }
        }

        private Couple GetCouple(Starter starter)
        {
            var externalId = starter.id.ToString();
            // The man is the first person marked "m", else the first person; First throws for a
            // starter without persons. The woman is any other person and may be null.
            var man = starter.personen.FirstOrDefault(p => p.geschlecht == "m") ?? starter.personen.First();
            var woman = starter.personen.FirstOrDefault(p => p != man);
            var couple = Find(this.context.Couples, c => c.ExternalId == externalId, () => new Couple { ExternalId = externalId });
            // A team stores its name as FirstMan and an empty LastMan, which GetPersons then sends
            // as the only person.
            couple.FirstMan = starter.team?.name ?? man.vorname;
            couple.LastMan = starter.team == null ? man.nachname : "";
            couple.FirstWoman = woman?.vorname;
            couple.LastWoman = woman?.nachname;
            couple.MINMan = man.wdsfMin;
            couple.MINWoman = woman?.wdsfMin;
            couple.NOC_Code_Man = starter.staat;
            couple.NOC_Code_Woman = starter.staat;
            couple.Country = starter.club?.name;
            couple.Region = starter.club?.ltv?.name;
            couple.IsTeam = starter.team != null;
            couple.IsSingle = starter.team == null && woman == null;
            // Each portal start book updates the couple's book for that section and age group, or
            // a new one. Missing counts become 0, so punkte.ist 120 sets both OriginalPoints and
            // Points to 120, while a missing punkte sets both to 0.
            foreach (var book in starter.startbuch)
            {
                var section = this.GetSection(book.turnierart);
                var ageGroup = Find(this.context.AgeGroups, a => a.ShortName == book.startgruppe, () => new AgeGroup { ShortName = book.startgruppe, AgeGroupName = book.startgruppe });
                var startbuch = couple.Startbooks.FirstOrDefault(s => s.Section == section && s.AgeGroup == ageGroup);
                if (startbuch == null)
                {
                    startbuch = new DataModel.Models.Startbuch { Couple = couple, Section = section, AgeGroup = ageGroup };
                    couple.Startbooks.Add(startbuch);
                }

                startbuch.Class = this.GetClass(book.startklasse);
                startbuch.NextClass = this.GetClass(book.naechsteStartklasse);
                startbuch.OriginalPoints = startbuch.Points = book.punkte?.ist ?? 0;
                startbuch.TargetPoints = book.punkte?.ziel ?? 0;
                startbuch.OriginalPlacings = startbuch.Placings = book.platzierungen?.ist ?? 0;
                startbuch.TargetPlacings = book.platzierungen?.ziel ?? 0;
                startbuch.MinimumPoints = book.regeln?.minPunkte ?? 0;
                startbuch.PlacingsUpto = book.regeln?.platzierungBis ?? 0;
                startbuch.PrintLaufzettel = book.flags != null && book.flags.laufzettel;
                startbuch.Sylabus = book.flags != null && book.flags.verwarnungSchrittbegrenzung;
            }

            return couple;
        }

        private Class GetClass(string shortName)
        {
            // A null short name yields no class rather than creating one.
            return shortName == null ? null : Find(this.context.Classes, c => c.ClassShortName == shortName, () => new Class { ClassShortName = shortName, ClassLongName = shortName });
        }

        private Section GetSection(string shortName)
        {
            return Find(this.context.Sections, s => s.ShortName == shortName, () => new Section { ShortName = shortName, SectionName = shortName });
        }

        /// <summary>
        /// The entity matching, from those added in this import or the database, else a new one
        /// added to the set.
        /// </summary>
        private static T Find<T>(DbSet<T> set, Func<T, bool> match, Func<T> create) where T : class
        {
            // match is a delegate, not an expression, so the database step reads rows and tests
            // them in memory. A miss reads the whole table and leaves every row tracked in Local,
            // where later calls find it first.
            return set.Local.FirstOrDefault(match) ?? set.AsEnumerable().FirstOrDefault(match) ?? set.Add(create());
        }

        private static List<ErgebnisFunktionaer> GetOfficials(Competition competition, int roleId)
        {
            // Signs sort as strings, so A, B, A1 come out as A, A1, B.
            return competition.Officials.Where(o => o.Role.Id == roleId).OrderBy(o => o.Official.Sign).Select(o => new ErgebnisFunktionaer
            {
                id = o.Official.ExternalId,
                vorname = o.Official.Firstname,
                nachname = o.Official.Lastname,
                staat = o.Official.Nationality?.IocCode
            }).ToList();
        }

        private static List<ErgebnisPerson> GetPersons(Couple couple)
        {
            var persons = new List<ErgebnisPerson> { new ErgebnisPerson { vorname = couple.FirstMan, nachname = couple.LastMan } };
            // Only a couple that is neither single nor a team sends a second person.
            if (!couple.IsSingle && !couple.IsTeam)
            {
                persons.Add(new ErgebnisPerson { vorname = couple.FirstWoman, nachname = couple.LastWoman });
            }

            return persons;
        }

        private static int GetClimbUp(Competition competition, Participant participant)
        {
            var climbUp = competition.ClimbUps.FirstOrDefault(c => c.Couple == participant.Couple);
            // Regular maps to 1 and Decision to 2; any other type, or no climb-up for the couple,
            // gives 0.
            return climbUp == null ? 0 : climbUp.ClimbupType == ClimbupType.Regular ? 1 : climbUp.ClimbupType == ClimbupType.Decision ? 2 : 0;
        }

        private static int? ParseId(string externalId)
        {
            // "123" gives 123; null or non-numeric text gives null.
            return int.TryParse(externalId, out var id) ? id : (int?)null;
        }
    }
}
