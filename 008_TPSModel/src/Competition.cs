/*
 * Builds a competition from one row of already split fields, then loads its dances, officials,
 * state, start list, markings, check-in flags and rounds from .dat files under dataPath when
 * LoadData is called. Each file name starts with the Id padded to four digits, so Id 7 reads files
 * such as "0007Sl.dat". Codes are resolved through the lookup tables of Model.Instance, and
 * couples and officials are matched against its Couples and Officals lists. The round and marking
 * loaders look couples up in Couples, and LoadRound keys heats by Dances, so LoadData runs
 * LoadDances and LoadStartlist before them. SaveStartList writes the start list back from each
 * competitor's RawData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using TPSModel.Enumerations;

namespace TPSModel
{
    /// <summary>
    /// Only TransmitToWDSF raises PropertyChanged; every other property changes without
    /// notification.
    /// </summary>
    public class Competition : INotifyPropertyChanged
    {
        #region Constructor

        /// <summary>
        /// data must hold at least 25 fields, since indexes 0 to 3, 5, 6, 9, 20 and 24 are read.
        /// Title falls back from field 1 to field 0. If both are blank, it is built from the
        /// resolved codes, so three unknown codes give "unknown type unknown Age Group unknown
        /// section".
        /// </summary>
        public Competition(int id, string[] data, string dataPath)
        {
            Id = id;
            this.Title = string.IsNullOrEmpty(data[1])?data[0] : data[1];
            // An empty field 20 falls back to the current time. Any other text goes through
            // DateTime.Parse, which uses the current culture and throws on text it cannot read.
            if (data[20] !=  "") 
                this.StartTime = DateTime.Parse(data[20]);
            else
                this.StartTime = DateTime.Now;

            this.WDSF_Id = data[24];
 
            this.type = data[2];
            this.ageGroup = data[5];
            this.startClass = data[6];
            this.section = data[3];
            this.dataPath = dataPath;
            // A star field that is not an integer leaves Stars at 0 instead of throwing.
            int stars = 0;
            int.TryParse(data[9], out stars);
            this.Stars = stars;

            // Runs last, because the Type, AgeGroup and Section getters read the code fields set
            // above.
            if (string.IsNullOrWhiteSpace(this.Title))
                this.Title = this.Type + " " + this.AgeGroup + " " + this.Section;
        }

         /// <summary>
         /// Sets only Id. dataPath and the code fields are readonly, so with this constructor they
         /// stay null for the life of the object.
         /// </summary>
         public Competition(int id)
        {
            Id = id;
        }

        #endregion

        #region Properties

        public int Id { get; set; }
        public string Title { get; set; }
        /* WDSF */
        public string WDSF_Id { get; set; }
        public bool CheckinAllowed { get; set; }
        public bool TPSAllowed { get; set; }

        public Event Event { get; set; }
        public bool TransmitToWDSF
        {
            get { return transmitToWdsf; }
            // Notifies only when the value actually changes.
            set { if (transmitToWdsf != value) { transmitToWdsf = value; RaiseEvent("TransmitToWDSF"); } }
        }
        
        #region Competition Parameters as text

        /// <summary>
        /// Resolves the stored code through Model.Instance on every read. A code not in the table
        /// gives fixed fallback text instead of throwing, and the getters below follow the same
        /// pattern.
        /// </summary>
        public string Type
        {
            get
            {
                if (Model.Instance.CompetitionTypes.ContainsKey(type))
                    return Model.Instance.CompetitionTypes[type].Text;
                return "unknown type";
            }
        }

        public string AgeGroup
        {
            get
            {
                if (Model.Instance.AgeGroups.ContainsKey(ageGroup))
                    return Model.Instance.AgeGroups[ageGroup].Text;
                return "unknown Age Group";
            }
        }

        /// <summary>
        /// is only used for ID im WDSF-Software
        /// </summary>
        public string ExportAgeGroupCode
        {
            get
            {
                // Fixed mapping that does not consult Model.Instance. Any other letter gives "-",
                // and so does a null code, which falls to default.
                switch (ageGroup)
                {
                    case "A": return "KIN I";
                    case "B": return "KIN II";
                    case "C": return "KIN I/II";
                    case "D": return "JUN I";
                    case "E": return "JUN II";
                    case "G": return "JUG";
                    case "I": return "HGR";
                    case "M": return "HGR II";
                    case "N": return "SEN I";
                    case "O": return "SEN II";
                    case "P": return "SEN III";
                    case "S": return "SEN IV";
                    case "Q": return "SEN";
                    default : return "-";
                }
            }
        }

        public string AgeGroupGerman
        {
            get
            {
                // Reads the Code of the same age group entry whose Text AgeGroup returns.
                if (Model.Instance.AgeGroups.ContainsKey(ageGroup))
                    return Model.Instance.AgeGroups[ageGroup].Code;
                return "-";
            }
        }

        public string StartClass
        {
            get
            {
                if (Model.Instance.StartClasses.ContainsKey(startClass))
                    return Model.Instance.StartClasses[startClass].Text;
                return "unknown start class";
            }
        }

        public string StartClassGerman
        {
            get
            {
                if (Model.Instance.StartClasses.ContainsKey(startClass))
                    return Model.Instance.StartClasses[startClass].Code;
                return "-";
            }
        }

        public string Section
        {
            get
            {
                if (Model.Instance.Sections.ContainsKey(section))
                    return Model.Instance.Sections[section].Text;
                return "unknown section";
            }
        }


        #endregion    

        /// <summary>
        /// LoadState sets this to "", "N. Round", "Final" or "Finished". LoadData loads the final
        /// round only for "Final" or "Finished" (or "Finale").
        /// </summary>
        public string State { get; set; }

        // Competition data
        public int Stars { get; set; }
        public DateTime StartTime { get; set; }

        // dynmic data
        public List<Round> Rounds { get; set; }
        /// <summary>
        /// Judges holds only the WR rows of Wr.dat. Officals holds every row of Fo.dat.
        /// </summary>
        public List<OfficalWithRole> Judges { get; set; }
        public List<OfficalWithRole> Officals { get; set; }
        public List<string> Dances { get; set; }
        /// <summary>
        /// no identical with coupletotals!!!
        /// </summary>
        public List<Competitor> Couples { get; set; }

        public double WeightA { get; set; }
        public double WeightB { get; set; }
        public double WeightC { get; set; }
        public double WeightD { get; set; }
        public bool IsFormation { get; set; }
        #endregion

        #region private Properties
        /// <summary>
        /// Raw codes from the constructor row, turned into text by the properties above.
        /// </summary>
        private readonly string ageGroup;
        private readonly string dataPath;
        private readonly string section;
        private readonly string startClass;
        private bool transmitToWdsf;
        private readonly string type;
        /// <summary>
        /// Start-list rows whose couple id is not in Model.Instance.Couples. They are kept only so
        /// that SaveStartList can write them back.
        /// </summary>
        private List<Competitor> unknownCouples;
        #endregion

        #region Loaders

        /// <summary>
        /// LoadState must run before the final check at the end, and LoadDances and LoadStartlist
        /// must run before LoadMarkings and LoadRound. Rounds is replaced on each call, so rounds
        /// from an earlier load are dropped.
        /// </summary>
        public void LoadData()
        {
            this.LoadDances();
            this.LoadOfficials();

            this.Rounds = new List<Round>();

            this.LoadState();
            this.LoadStartlist();
            this.LoadMarkings();
            this.LoadAllowedState();

            string file = string.Format(dataPath + @"\{0:0000}RlV1.dat", Id); //Round1
            // LoadRound returns false and adds nothing when the file is missing. Round 1 ignores
            // that result, so the Z files are still tried.
            LoadRound(file, "1. Round", RoundType.Qualification, "1");

            file = string.Format(dataPath + @"\{0:0000}RlV2.dat", Id); //Redance
            if (File.Exists(file))
                LoadRound(file, "Redance", RoundType.Redance, "R");

            // Z files are numbered from 1 but name rounds from 2: RlZ1 becomes "2. Round" with
            // WDSF name "2". The loop stops at the first missing file, or after RlZ199.
            for (int i = 1; i < 200; i++)
            {
                file = string.Format(dataPath + @"\{0:0000}RlZ{1}.dat", Id, i);
                if (!LoadRound(file, (i + 1) + ". Round", RoundType.Qualification, (i + 1).ToString()))
                    break;
            }
            // LoadFinale takes finalists from Couples, so it relies on LoadStartlist having run
            // above.
            if (State == "Finale" || State == "Finished" || State =="Final")
                LoadFinale();
        }

        /// <summary>
        /// Reads only the first line of TdCtrl.dat. Each flag is true only when its field is
        /// exactly ".T."; any other text gives false. A missing file leaves both flags as they
        /// were.
        /// </summary>
        public void LoadAllowedState()
        {
            string file = string.Format(dataPath + @"\{0:0000}TdCtrl.dat", Id); 
            if (!File.Exists(file))
                return;

            using (StreamReader reader = new StreamReader(file))
            {
                string[] data = Model.TPSSplitter(reader.ReadLine());
                CheckinAllowed = data[8] == ".T.";
                TPSAllowed = data[10] == ".T.";
                reader.Close();

            }
        }

        /// <summary>
        /// Rows whose couple id is not in Model.Instance.Couples are skipped, so Couples holds only
        /// known couples; SaveStartList writes them back as they were read.
        /// </summary>
        private void LoadStartlist()
        {
            // Both lists are reset first, so a missing Sl.dat leaves them empty rather than null,
            // as SaveStartList needs.
            Couples = new List<Competitor>();
            unknownCouples = new List<Competitor>();
            string file = string.Format(dataPath + @"\{0:0000}Sl.dat", Id);
            if (!File.Exists(file))
                return;

            // The file is read as UTF-7, while SaveStartList writes it back as ASCII.
            using (StreamReader reader = new StreamReader(file, Encoding.UTF7))
            {
                while (!reader.EndOfStream)
                {
                    string[] data = Model.TPSSplitter(reader.ReadLine());
                    int id = int.Parse(data[0]);
                    // SingleOrDefault throws if two couples in Model.Instance share the id.
                    Couple couple = Model.Instance.Couples.SingleOrDefault(c => c.Id == id);
                    if (couple == null)
                    {
                        unknownCouples.Add(new Competitor { Number = int.Parse(data[1]), RawData = data });
                        continue;
                    }

                    // data is also stored as RawData, so these trimmed place fields are what
                    // SaveStartList writes back. For example, "3;" becomes 3, and an empty field
                    // gives 0.
                    data[13] = data[13].EndsWith(";") ? data[13].Substring(0, data[13].Length-1) : data[13];
                    data[14] =  data[14].EndsWith(";") ? data[14].Substring(0, data[14].Length-1) : data[14];
                    // LastRound starts as fields 9 and 10 joined together and is normalized below.
                    Competitor competitor = new Competitor { Couple = couple, Number = int.Parse(data[1]), Star=int.Parse(data[7]), Competition = this,
                        PlaceFrom = data[13]!= "" ? int.Parse(data[13]) : 0, PlaceTo = data[14]!= "" ? int.Parse(data[14]) : 0,
                     LastRound = data[9]+data[10], RawData = data};

                    // Links the couple back to this competition, which it is added to on every
                    // load.
                    couple.Competitions.Add(this);
               
                    string[] lastRoundParts = competitor.LastRound.Split(';');
                    
                    // Blank when the joined text starts with a space or has no ";". Otherwise the
                    // part before the first ";" decides. "V" gives "1" and "E" gives "F". Any
                    // other code adds one to the number after it, so "Z;2" gives "3", and a
                    // non-number there gives blank.
                    if (competitor.LastRound.StartsWith(" ") || (lastRoundParts.Length <2))
                        competitor.LastRound = "";
                    else if (lastRoundParts[0] == "V")
                        competitor.LastRound = "1";
                    else if (lastRoundParts[0] == "E")
                        competitor.LastRound = "F";
                    else
                    {
                        int finishedRounds = 0;
                        if (int.TryParse(lastRoundParts[1], out finishedRounds))
                            competitor.LastRound = (finishedRounds +1).ToString();
                        else
                            competitor.LastRound = "";
                    }

                    // Any other code leaves State at its default. SaveStartList writes these same
                    // three codes back, and any other code as it was read.
                    switch (data[6])
                    {
                        case "-":
                            competitor.State = CoupleState.Dancing;
                            break;
                        case "E":
                            competitor.State = CoupleState.Excused;
                            break;
                        case "F":
                            competitor.State = CoupleState.Missing;
                            break;
                    }

                    Couples.Add(competitor);
                    
                }
                reader.Close();
            }
        }

        /// <summary>
        /// Rewrites the start list ordered by Number, one RawData row per couple (rows of unknown
        /// couples included) with ";" after each field. Field 6 is replaced by the current State
        /// code, or kept as read for another state. ASCII encoding turns non-ASCII characters into
        /// "?".
        /// </summary>
        public void SaveStartList()
        {
            // Couples and unknownCouples must both be set, so LoadStartlist has to run first. The
            // file is overwritten, not appended to.
            using (var writer = new StreamWriter(string.Format(dataPath + @"\{0:0000}Sl.dat", Id), false, Encoding.ASCII))
            {
                // Rows come out sorted by start number. Known and unknown couples are interleaved,
                // and ties keep the order in which they were concatenated.
                foreach (Competitor couple in Couples.Concat(unknownCouples).OrderBy(c => c.Number))
                {
                    for (int i = 0; i < couple.RawData.Count(); i++)
                    {
                        // Field 6 holds the state code that LoadStartlist read into State.
                        if (i == 6)
                        {
                            switch (couple.State)
                            {
                                case CoupleState.Dancing:
                                    writer.Write("-;");
                                    break;
                                case CoupleState.Excused:
                                    writer.Write("E;");
                                    break;
                                case CoupleState.Missing:
                                    writer.Write("F;");
                                    break;
                                default:
                                    writer.Write(couple.RawData[6] + ";");
                                    break;
                            }
                        }
                        else
                        {
                            // Blank or whitespace fields are written as a pair of quote
                            // characters, and fields holding ";" are quoted.
                            string field = string.IsNullOrWhiteSpace(couple.RawData[i]) ? "\"\";" : couple.RawData[i].Contains(";") ? "\"" + couple.RawData[i] + "\";" : couple.RawData[i] + ";";
                            writer.Write(field);
                        }
                    }
                    // Every field, including the last, already ends with ";", and each couple's
                    // row then ends with a line break.
                    writer.WriteLine("");
                }
                writer.Close();
            }
            
           
            // A second file, named with the Id and this machine's name, is overwritten on each
            // save. It holds the current time in quotes and the machine name.
            using (var writer = new StreamWriter(string.Format(dataPath + @"\Touch.TuStl.{0:0000}.{1}.dat", Id, Environment.MachineName), false, Encoding.ASCII))
            {
                writer.WriteLine("\"{0}\";{1}", DateTime.Now.ToString(), Environment.MachineName);
                writer.Close();
            }

        }

        /// <summary>
        /// Reads Sl.dat again instead of using RawData. A row is a finalist when field 9 starts
        /// with "E", is empty or is exactly " ;", and field 6 is "-".
        /// </summary>
        private void LoadFinale()
        {
            StreamReader reader = new StreamReader(string.Format(dataPath + @"\{0:0000}Sl.dat", Id), Encoding.UTF7);
            // Unlike rounds from LoadRound, Couples and Dances are not assigned here; only
            // Qualified is filled.
            Round final = new Round { Title = "Final", Type = RoundType.Final, Qualified = new List<Competitor>(), Id = Guid.NewGuid(), Competition = this, WDSF_Name = "F" };
            
            while (!reader.EndOfStream)
            {
                string[] data = Model.TPSSplitter(reader.ReadLine());
                if (data[9].StartsWith("E") || data[9].Equals("") || data[9] == " ;")
                {
                    if (data[6] == "-")
                    {
                        int id = int.Parse(data[0]);
                        // Competitors come from Couples, so rows of unknown couples add nothing.
                        final.Qualified.AddRange(Couples.Where(c => c.Couple.Id == id));
                    }
                }
            }
            reader.Close();
            Rounds.Add(final);
        }

        /// <summary>
        /// Only the last line of Ckp.dat counts, or the line before it when the last one is empty.
        /// For example, a last line whose field 1 is "Z" and field 2 is 2 gives "3. Round". A code
        /// other than V, Z, E or # leaves State as it was.
        /// </summary>
        private void LoadState()
        {
            string file = string.Format(dataPath + @"\{0:0000}Ckp.dat", Id);
            if (!File.Exists(file))
            {
                State = "";
                return;
            }

            StreamReader reader = new StreamReader(file ,Encoding.UTF7);
            string line = "";
            string previousLine = "";
            // Keeps only the last two lines read, so the whole file is scanned once.
            while (!reader.EndOfStream)
            {
                previousLine = line;
                line = reader.ReadLine();
            }
            reader.Close();

            if (line == "")
                line = previousLine;
            
            string[] data = Model.TPSSplitter(line);

            // A line with fewer than two fields, such as an empty one, gives no state.
            if (data.Length < 2)
            {
                State = "";
                return;
            }

  
            switch (data[1])
            {
                case "V":            
                    State = "1. Round";
                    break;
                case "Z":
                    // int.Parse throws if field 2 is not an integer.
                    int finishedRounds = int.Parse(data[2]);
                    State = (finishedRounds + 1) + ". Round";
                    break;
                case "E":
                    State = "Final";
                    break;
                case "#" :
                    State = "Finished";
                    break;
            }

        }
        
        /// <summary>
        /// Takes the first field of each line of Tanz.dat in file order. That order is the dance
        /// index that LoadRound and SetMarks use.
        /// </summary>
        private void LoadDances()
        {
            Dances = new List<string>();
            string file = string.Format(dataPath + @"\{0:0000}Tanz.dat", Id);
            if (!File.Exists(file))
                return;

            StreamReader reader = new StreamReader(file, Encoding.UTF7);
            while (!reader.EndOfStream)
            {
                string[] data = Model.TPSSplitter(reader.ReadLine());
                Dances.Add(data[0]);
            }
            reader.Close();
        }

        /// <summary>
        /// Returns false when the file is missing, and true once the file has been read.
        /// </summary>
        private bool LoadRound(string filename, string roundname, RoundType type, string wdsfName)
        {     
            if (!File.Exists(filename))
                return false;
         
            Round round = new Round()
                              {
                                  Type = type,
                                  Title = roundname,
                                  Couples = new Dictionary<string, List<List<Competitor>>>(),
                                  Dances = new List<string>(),
                                  Id = Guid.NewGuid(),
                                  Qualified = new List<Competitor>(),
                                  Competition = this,
                                  WDSF_Name = wdsfName
                              };

            // The round is added before the file is parsed, so a parse error leaves it partly
            // filled in Rounds.
            Rounds.Add(round);
            
            // Anmerkung: Dances werden für jede Runde neu erstellt, damit die Player/Couple unterschiedliche Listen auf Tanzebene enthalten
            foreach (var dance in Dances)
                round.Dances.Add(dance);

            StreamReader reader = new StreamReader(filename, Encoding.UTF7);
           
            // Line i of the file belongs to Dances[i]. A file with more lines than dances throws
            // on the index, and a repeated dance name throws on Add.
            int i = 0;
            while (!reader.EndOfStream)
            {
                List<List<Competitor>> players = new List<List<Competitor>>();
                round.Couples.Add(Dances[i], players);

                string[] dance = Model.TPSSplitter(reader.ReadLine());
                // Field 0 is the heat count, and fields 1 to that count each hold one heat's
                // couple ids. For example, a count of 2 reads dance[1] and dance[2].
                int numGroup = int.Parse(dance[0]);

                for (int j = 1; j <= numGroup; j++)
                {
                    string[] couples = Model.TPSSplitter(dance[j]);

                    List<Competitor> heat = new List<Competitor>();
                    players.Add(heat);
                    
                    foreach (string c in couples)
                    {
                        // Empty entries from the split are skipped.
                        if (!string.IsNullOrEmpty(c))
                        {
                            int id = int.Parse(c);
                            Competitor couple = Couples.SingleOrDefault(c1 => c1.Couple.Id == id);
                            // Couples not in the start list are skipped, as LoadStartlist skips
                            // unknown couples.
                            if (couple == null)
                                continue;
                            heat.Add(couple);
                            // Qualified holds each couple once, in first-seen order across all
                            // dances and heats.
                            if (!round.Qualified.Contains(couple))
                                round.Qualified.Add(couple);
                        }
                    }
                }

                i++;
            }
            reader.Close();

            return true;
        }
        
        /// <summary>
        /// Rows of Wr.dat whose role field is not "WR" are ignored. A missing Wr.dat still lets
        /// Fo.dat load.
        /// </summary>
        private void LoadOfficials()
        {
            Judges = new List<OfficalWithRole>();
            Officals = new List<OfficalWithRole>();

            string file = string.Format(dataPath + @"\{0:0000}Wr.dat", Id);
            if (File.Exists(file))
            {
                StreamReader reader = new StreamReader(file, Encoding.UTF7);
                while (!reader.EndOfStream)
                {
                    string[] data = Model.TPSSplitter(reader.ReadLine());
                    if (data[1] == "WR")
                    {
                        // official is null when the sign is not in Model.Instance.Officals, and
                        // the entry is still added.
                        Offical official = Model.Instance.Officals.SingleOrDefault(o => o.Sign == data[0]);
                        Judges.Add(new OfficalWithRole {Offical = official, Role = "Adjudicator"});
                    }
                }
                reader.Close();
            }

            file = string.Format(dataPath + @"\{0:0000}Fo.dat", Id);
            if (!File.Exists(file))
                return;

            StreamReader officialsReader = new StreamReader(file, Encoding.UTF7);
            while (!officialsReader.EndOfStream)
            {
                string[] data = Model.TPSSplitter(officialsReader.ReadLine());
                // official is null when the sign is not in Model.Instance.Officals.
                Offical official = Model.Instance.Officals.SingleOrDefault(o => o.Sign == data[0]);

                // Codes other than CM, BS, TL and PR keep an empty role, but the row is still
                // added.
                string role="";
                switch (data[1])
                {
                    case "CM":
                        role = "Chairman";
                        break;
                    case "BS":
                        role = "Associate";
                        break;
                    case "TL":
                        role = "Speaker";
                        break;
                    case "PR":
                        role = "Scrutineer";
                        break;
                }
                Officals.Add(new OfficalWithRole {Offical = official, Role = role});
            }
            officialsReader.Close();
        }

        /// <summary>
        /// Passes each whole line to SetMarks, which splits it again. FirstOrDefault tolerates
        /// duplicate couples, and lines for couples not in Couples are skipped.
        /// </summary>
        private void LoadMarkings(string file, string round)
        {
            StreamReader reader = new StreamReader(file, Encoding.UTF7);
            while (!reader.EndOfStream)
            {
                string data = reader.ReadLine();
                string[] fields = Model.TPSSplitter(data);
                int id = int.Parse(fields[0]);
                Competitor couple = this.Couples.FirstOrDefault(c => c.Couple.Id == id);
                if (couple != null)
                    couple.SetMarks(data, round);
            }
            reader.Close();
        }

        /// <summary>
        /// Round keys match the round names from LoadData: "1", "R", "2" and up, and "F" for the
        /// final. Z files stop at Z199 or at the first gap.
        /// </summary>
        private void LoadMarkings()
        {
            string file = string.Format(dataPath + @"\{0:0000}WtV1.dat", Id); //Round1
            if (File.Exists(file))
                LoadMarkings(file, "1");

            file = string.Format(dataPath + @"\{0:0000}WtV2.dat", Id); // Redance
            if (File.Exists(file))
                LoadMarkings(file, "R");

            for (int i = 1; i < 200; i++)
            {
                file = string.Format(dataPath + @"\{0:0000}WtZ{1}.dat", Id, i);
                if (!File.Exists(file))
                    break;
                LoadMarkings(file, (i+1).ToString());
            }

            // Only the "F" key lets SetMarks keep numeric marks; the other rounds keep only "X"
            // crosses.
            file = string.Format(dataPath + @"\{0:0000}WtE1.dat", Id);
            if (File.Exists(file))
                LoadMarkings(file, "F");
        }

        #endregion
   
        #region EventHandling

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void RaiseEvent(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
