/*
 * Loads a competition event's data from semicolon-separated .dat files and can write the dancing
 * and excused couples back out as one export file. The constructor empties a working folder and
 * copies the event files into it, or reads them in place when no folder is given. It then loads
 * the lookup tables from the inf files, then couples, officials and competitions, in that order.
 * Every reader splits lines with TPSSplitter. The last constructed Model is exposed through the
 * static Instance property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TPSModel
{
    public class Model
    {
        public enum Languages
        {
            English = 1,
            German = 2,
        }

        public List<Couple> Couples { get; set; }
        public List<Competition> Competitions { get; set; }
        public List<Offical> Officals { get; set; }
        public Dictionary<string, TranslationElement> CompetitionTypes { get; set; }
        public Dictionary<string, TranslationElement> AgeGroups { get; set; }
        public Dictionary<string, TranslationElement> StartClasses { get; set; }
        public Dictionary<string, TranslationElement> DanceNames { get; set; }
        public Dictionary<string, TranslationElement> Sections { get; set; }

        public static Model Instance { get; set; }
        public Languages Language { get; set; }

        /// <summary>
        /// Code page used to decode the event data files (couples, officials, competition headers);
        /// the inf files are read with a fixed encoding instead.
        /// </summary>
        private readonly int _codePage;
        private readonly string _dataPath;
        private string _tpsPath;
        private readonly string _infPath;

        public Model(string tpspath, string path, string pathToInfFiles, int codePage)
        {
            this._dataPath = path;
            this._tpsPath = tpspath;
            this._infPath = pathToInfFiles;
            this._codePage = codePage;
            // Assigned before any loader runs, so Instance already points at this object while the
            // data is being read.
            Instance = this;
            Language = Languages.English;
           
            Competitions = new List<Competition>();

            // With a working folder, the event files are copied first and all later reads use the
            // copies rather than the source folder.
            if (path != null)
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                else
                {
                    // First empty directory
                    foreach (string file in Directory.GetFiles(path))
                    {
                        // Only files are removed; subfolders of the working folder are left as
                        // they are.
                        File.Delete(file);
                    }
                }

                //copy files
                string[] eventfiles = Directory.GetFiles(tpspath, "*.dat");
                foreach (string eventfile in eventfiles)
                {
                    // The overwrite flag lets a copy replace a same-named file, though the folder
                    // was just emptied.
                    File.Copy(eventfile, path + "\\" + Path.GetFileName(eventfile), true);
                }
            }
            else
            {
                // Without a working folder, data is read straight from the source folder.
                _dataPath = tpspath;
            }

            LoadInfFiles();
            LoadCouples();
            LoadOfficials();
            LoadCompetitions();
        }

        public void SaveParticipants()
        {
        }

        public void UpdateAllowedStates()
        {
            foreach (var competition in Competitions)
            {
                competition.LoadAllowedState();
            }
        }

        

        /// <summary>
        /// Splits one record on semicolons, treating text between double quotes as a single field
        /// and dropping the quote characters, e.g. a;"b;c";d gives a, b;c and d. An empty string
        /// yields one empty field, and a trailing semicolon yields an empty last field.
        /// </summary>
        public static string[] TPSSplitter(string data)
        {
            List<string> result = new List<string>();
            bool inText = false;
            string field = "";
            for (int index = 0; index < data.Length; index++)
            {
                if (data[index] == ';' && !inText)
                {
                    result.Add(field);
                    field = "";
                }
                else if (data[index] == '"')
                {
                    // A quote only toggles the mode and is never copied, so "" inside a field
                    // vanishes instead of producing a literal quote.
                    inText = !inText;
                }
                else
                {
                    field += data[index];
                }
            }
            result.Add(field);
            return result.ToArray();
        }

        /// <summary>
        /// Writes twelve semicolon-separated fields for one couple in one competition; the state
        /// field is 1 only for Dancing, so an excused couple is written with 0.
        /// </summary>
        public void ExportLine(Competition competition, Competitor couple, StreamWriter fs)
        {
            fs.WriteLine(string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11}",
                competition.WDSF_Id,
                (couple.State == Enumerations.CoupleState.Dancing) ? "1" : "0", 
                competition.ExportAgeGroupCode,
                competition.StartClassGerman,
                couple.Couple.FirstNameHe,
                couple.Couple.LastNameHe,
                couple.Couple.FirstNameShe,
                couple.Couple.LastNameShe,
                couple.Couple.Country,
                "",
                couple.Couple.MinID,
                couple.Number));
        }
        /// <summary>
        /// Overwrites the file, not appending, and writes competitions in list order.
        /// </summary>
        public void ExportTPSData(string fileName)
        {
            var fs = new StreamWriter(fileName, false, Encoding.ASCII);
            foreach (Competition competition in this.Competitions)
            {

               
                // Missing couples are skipped entirely; excused ones are still listed, marked by
                // ExportLine.
                foreach (var couple in competition.Couples.Where(c => c.State == Enumerations.CoupleState.Dancing || c.State == Enumerations.CoupleState.Excused))
                {
                    ExportLine(competition, couple, fs);
                }
            }
            fs.Flush();
            fs.Close();
           
        }

        
        /// <summary>
        /// Adds entries from one inf file to the lookup tables chosen by the first field. The first
        /// occurrence of a key wins, both within a file and across the five files. Lines with any
        /// other leading tag are ignored.
        /// </summary>
        private void LoadInfFile(string path)
        {
            StreamReader sr = new StreamReader(path, Encoding.UTF7);
            try
            {
                while (!sr.EndOfStream)
                {
                    var line = TPSSplitter(sr.ReadLine());
                    switch (line[0])
                    {
                        case "StKl":
                            if (!StartClasses.ContainsKey(line[2]))
                            {
                                // The constructor receives columns 2, 3, 5 and then 4, so the last
                                // two columns are passed in swapped order.
                                StartClasses.Add(line[2], new TranslationElement(line[2], line[3], line[5], line[4]));
                            }
                            break;
                        case "TnFm":
                            // This record type is keyed one column further right than the others,
                            // and its columns shift by one accordingly.
                            if (!CompetitionTypes.ContainsKey(line[3]))
                            {
                                CompetitionTypes.Add(line[3], new TranslationElement(line[3], line[4], line[6], line[5]));
                            }
                            break;
                        case "StGr":
                            if (!AgeGroups.ContainsKey(line[2]))
                            {
                                AgeGroups.Add(line[2], new TranslationElement(line[2], line[3], line[5], line[4]));
                            }
                            break;
                        case "TnArt":
                            if (!Sections.ContainsKey(line[2]))
                            {
                                Sections.Add(line[2], new TranslationElement(line[2], line[3], line[5], line[4]));
                            }
                            break;
                        case "Tanz":
                            if (!DanceNames.ContainsKey(line[2]))
                            {
                                DanceNames.Add(line[2], new TranslationElement(line[2], line[3], line[5], line[4]));
                            }
                            break;
                    }
                }
            }
            finally
            {
                sr.Close();
            }
        }

        /// <summary>
        /// Recreates all five tables on each call, so repeated loading does not accumulate entries.
        /// </summary>
        private void LoadInfFiles()
        {
            AgeGroups = new Dictionary<string, TranslationElement>();
            CompetitionTypes = new Dictionary<string, TranslationElement>();
            DanceNames = new Dictionary<string, TranslationElement>();
            StartClasses = new Dictionary<string, TranslationElement>();
            Sections = new Dictionary<string, TranslationElement>();

            // The "-" keys are seeded before any file is read, so a "-" entry in the files cannot
            // replace them.
            AgeGroups.Add("-", new TranslationElement("-", "", "", "-"));
            StartClasses.Add("-", new TranslationElement("-", "", "", "-"));

            // Files 0 to 4 are read in order, which decides which file wins for a duplicated key.
            LoadInfFile(string.Format("{0}\\TPSINF0.dat", _infPath));
            LoadInfFile(string.Format("{0}\\TPSINF1.dat", _infPath));
            LoadInfFile(string.Format("{0}\\TPSINF2.dat", _infPath));
            LoadInfFile(string.Format("{0}\\TPSINF3.dat", _infPath));
            LoadInfFile(string.Format("{0}\\TPSINF4.dat", _infPath));
        }

        /// <summary>
        /// Probes ids 1 to 199 and loads each one whose file exists, e.g. id 7 maps to 0007Td.dat;
        /// gaps in the numbering are skipped.
        /// </summary>
        private void LoadCompetitions()
        {
            for (int id = 1; id < 200; id++)
            {
                var file = string.Format("{0}\\{1:0000}Td.dat", _dataPath, id);
                if (File.Exists(file))
                {                    
                    LoadCompetition(id, file);
                }
            }
        }

        /// <summary>
        /// Only the first line is read here; it is split and handed to Competition together with
        /// the id and data folder, and LoadData then reads the rest.
        /// </summary>
        private void LoadCompetition(int id, string file)
        {
            StreamReader sr = new StreamReader(file, Encoding.GetEncoding(_codePage));
            string firstLine = sr.ReadLine();
            var firstLineFields = TPSSplitter(firstLine);
            sr.Close();
            Competition comp = new Competition(id, firstLineFields, _dataPath);
            comp.LoadData();
            this.Competitions.Add(comp);            
        }

        /// <summary>
        /// A missing couples file leaves an empty list rather than failing, and each line becomes
        /// one Couple in file order.
        /// </summary>
        private void LoadCouples()
        {
            this.Couples = new List<Couple>();
            if (!File.Exists(_dataPath+"\\_VaTn.dat")) 
                return;
            StreamReader sr = new StreamReader(_dataPath+"\\_VaTn.dat",Encoding.GetEncoding(_codePage));
            while (!sr.EndOfStream)
            {
                var line = sr.ReadLine();
                Couple c = new Couple(line);
                this.Couples.Add(c);
            }
            sr.Close();
        }

        /// <summary>
        /// Columns are read as sign, first name, last name, club and number, in positions 0 to 4.
        /// </summary>
        private void LoadOfficials()
        {

            
            Officals = new List<Offical>();

            string fileName = _dataPath + "\\_VaFu.dat";
            if (!File.Exists(fileName))
                return;
            StreamReader sr = new StreamReader(fileName, Encoding.GetEncoding(_codePage));
            while (!sr.EndOfStream)
            {
                var fields = TPSSplitter(sr.ReadLine());
                int min = 0;
                // A value that does not parse leaves min at 0, which TryParse assigns on failure.
                Int32.TryParse(fields[4], out min);
                var official = new Offical
                {
                    Club = fields[3],
                    FirstName = fields[1],
                    LastName = fields[2],
                    Sign = fields[0],
                    MIN = min
                };
                Officals.Add(official);
            }
            sr.Close();
        }
    }

    /// <summary>
    /// Data holder for one round of a competition; Type takes its value from RoundType.
    /// </summary>
    public class Round
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public Enumerations.RoundType Type { get; set; }
        public string WDSF_Name { get; set; }
        public List<string> Dances { get; set; }
        public Dictionary<string, List<List<Competitor>>> Couples { get; set; }
        public List<Competitor> Qualified { get; set; }
        public Competition Competition { get; set; }
    }
}
