/*
 * Writes a TPS data folder into a unique temporary directory and loads it through Model, then
 * checks what the loader reads, what SaveStartList writes back, the CSV export and the field
 * splitter. Load writes the lookup tables, couples, officials and competition 0001 files before
 * constructing Model, so every test that loads starts from the same files. Dispose deletes the
 * folder afterwards.
 */
using System;
using System.IO;
using System.Linq;
using TPSModel.Enumerations;
using Xunit;

namespace TPSModel.Tests
{
    public class ModelTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, and the GUID gives each instance its own
        /// folder.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), "tps-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The splitter test never calls Load, so the folder may not exist.
            if (Directory.Exists(this.path))
                Directory.Delete(this.path, true);
        }

        private void Write(string name, params string[] lines)
        {
            // Each argument becomes one line; with no arguments the file is created empty, as
            // TPSINF2 to TPSINF4 are.
            File.WriteAllLines(Path.Combine(this.path, name), lines);
        }

        /// <summary>
        /// Writes a TPS folder with one competition (id 1, two dances, two judges) and loads it
        /// as 007 does, with the lookup tables in the same folder.
        /// </summary>
        private Model Load()
        {
            Directory.CreateDirectory(this.path);
            this.Write("TPSINF0.dat", "StKl;x;S;Sonderklasse;S;Special", "TnFm;x;x;E;Einzel;E;Single",
                "StGr;x;I;Hauptgruppe;Hgr;Adult", "TnArt;x;ST;Standard;Std;Ballroom", "Zzz;x");
            // TPSINF1 repeats key S of StKl with other texts; ModelReadsTpsFolder expects the
            // TPSINF0 texts.
            this.Write("TPSINF1.dat", "StKl;x;S;Andere;O;Other");
            foreach (var i in new[] { 2, 3, 4 })
                this.Write("TPSINF" + i + ".dat");
            this.Write("_VaTn.dat", "1;Max;Muster;Eva;Muster;GER;10001", "2;Jan;\"Meyer\";Ann;Meyer;AUT;10002",
                "3;Tom;Tal;Tina;Tal;SUI;");
            this.Write("_VaFu.dat", "A;Anna;Alt;TSC;123", "B;Bernd;Berg;TTC;x", "C;Carl;Chef;TSC;5");
            // The competition row has 25 fields, empty except those set here; the test expects
            // Single, Ballroom, Adult and Special from the lookup codes in fields 2, 3, 5 and 6,
            // three stars from field 9 and W77 from field 24.
            var td = Enumerable.Repeat("", 25).ToArray();
            td[0] = "Fallback"; td[2] = "E"; td[3] = "ST"; td[5] = "I"; td[6] = "S"; td[9] = "3";
            td[20] = "2026-05-01 10:00"; td[24] = "W77";
            this.Write("0001Td.dat", string.Join(";", td));
            this.Write("0001Tanz.dat", "LW", "T");
            // Judges A and B share one role code and C has another; the test expects only A and B
            // as judges.
            this.Write("0001Wr.dat", "A;WR", "B;WR", "C;XX");
            // The officials are expected in file order, with roles Chairman, Scrutineer and an
            // empty string for the third code.
            this.Write("0001Fo.dat", "C;CM", "B;PR", "A;ZZ");
            this.Write("0001Ckp.dat", "1;V", "1;Z;1", "1;E");
            this.Write("0001TdCtrl.dat", ";;;;;;;;.T.;;.F.");
            // Start-list rows for couples 11, 12, 13 and 19; field 6 is the state code. Number 19
            // has no couple in _VaTn and is not expected among the competition's couples, so its X
            // survives a save.
            this.Write("0001Sl.dat", "1;11;;;;;-;2;;\"E;\";\"\";;;\"1;\";\"1;\"", "2;12;;;;;E;0;;\"Z;\";1;;;\"\";\"\"",
                "3;13;;;;;F;0;;\" ;\";\"\";;;;", "9;19;;;;;X;0;;\"E;\";\"\";;;;");
            this.Write("0001RlV1.dat", "1;\"1;2;3\"", "2;\"1;2;9\";\"3\"");
            this.Write("0001RlZ1.dat", "1;\"1;2\"", "1;\"1;2\"");
            this.Write("0001WtV1.dat", "1;x;2;A;\"X;X\";x;B;\"X;\";x", "2;x;2;A;\"\";x;B;\"0\";x", "9;x;1;A;\"X;X\";x");
            // Together with V1 and E1, these twenty files give couple 11 the 22 result entries
            // asserted below.
            for (int i = 1; i <= 20; i++)
                this.Write("0001WtZ" + i + ".dat", "1;x;1;C;\"X;X\";x");
            this.Write("0001WtE1.dat", "1;x;1;A;\"1;2\";x");
            // Model is constructed only after every file exists; the test expects the new object
            // to be Model.Instance.
            return new Model(this.path, null, this.path, 0);
        }

        [Fact]
        public void ModelReadsTpsFolder()
        {
            var model = this.Load();
            Assert.Same(model, Model.Instance);
            Assert.Equal(new[] { "Muster", "Meyer", "Tal" }, model.Couples.Select(c => c.LastNameHe));
            Assert.Equal("SUI", model.Couples[2].Country);
            Assert.Equal(new[] { 123, 0, 5 }, model.Officals.Select(o => o.MIN));

            var comp = model.Competitions.Single();
            Assert.Equal(new object[] { "Fallback", "Single", "Adult", "Ballroom", "Special", "S", "Hgr", 3, "W77" },
                new object[] { comp.Title, comp.Type, comp.AgeGroup, comp.Section, comp.StartClass, comp.StartClassGerman, comp.AgeGroupGerman, comp.Stars, comp.WDSF_Id });
            Assert.Equal(new DateTime(2026, 5, 1, 10, 0, 0), comp.StartTime);
            Assert.Equal(new[] { "A", "B" }, comp.Judges.Select(j => j.Offical.Sign));
            Assert.Equal(new[] { "Chairman", "Scrutineer", "" }, comp.Officals.Select(o => o.Role));
            Assert.True(comp.CheckinAllowed && !comp.TPSAllowed);
            Assert.Equal("Final", comp.State);

            Assert.Equal(new[] { 11, 12, 13 }, comp.Couples.Select(c => c.Number));
            Assert.Equal(new[] { CoupleState.Dancing, CoupleState.Excused, CoupleState.Missing }, comp.Couples.Select(c => c.State).ToArray());
            Assert.Equal(new[] { "F", "2", "" }, comp.Couples.Select(c => c.LastRound));
            Assert.Equal(1, comp.Couples[0].PlaceTo);
            Assert.Same(comp, model.Couples[0].Competitions.Single());

            var marks = comp.Couples[0].Results;
            Assert.Equal(22, marks.Count);
            Assert.Equal(new[] { "LW:A:1", "T:A:1", "LW:B:1" }, marks["1"].Select(m => m.Dance + ":" + m.Judge.Sign + ":" + m.Value));
            Assert.Equal(new[] { 1, 2 }, marks["F"].Select(m => m.Value));
            Assert.Empty(comp.Couples[1].Results);

            Assert.Equal(new[] { "1. Round", "2. Round", "Final" }, comp.Rounds.Select(r => r.Title));
            Assert.Equal(new[] { 2, 1 }, comp.Rounds[0].Couples["T"].Select(h => h.Count));
            Assert.Equal(new[] { 11, 12, 13 }, comp.Rounds[0].Qualified.Select(c => c.Number));
            Assert.Equal(new[] { 11 }, comp.Rounds[2].Qualified.Select(c => c.Number));
        }

        [Fact]
        public void SaveStartListWritesStatesAndTouchFile()
        {
            var comp = this.Load().Competitions.Single();
            comp.Couples[0].State = CoupleState.Missing;
            comp.Couples[2].State = CoupleState.Dancing;
            comp.SaveStartList();

            // The states changed above appear as F, E and -, in row order, while the unmatched row
            // keeps X.
            Assert.Equal(new[] { "F", "E", "-", "X" },
                File.ReadAllLines(Path.Combine(this.path, "0001Sl.dat")).Select(l => Model.TPSSplitter(l)[6]));
            Assert.True(File.Exists(Path.Combine(this.path, "Touch.TuStl.0001." + Environment.MachineName + ".dat")));

            // Reloading shows that the states come back from the file and that LastRound, which
            // comes from other files, is unchanged.
            comp = new Model(this.path, null, this.path, 0).Competitions.Single();
            Assert.Equal(new[] { CoupleState.Missing, CoupleState.Excused, CoupleState.Dancing }, comp.Couples.Select(c => c.State).ToArray());
            Assert.Equal(new[] { "F", "2", "" }, comp.Couples.Select(c => c.LastRound));
        }

        [Fact]
        public void ExportTpsDataWritesDancingAndExcusedCouples()
        {
            var model = this.Load();
            var file = Path.Combine(this.path, "export.csv");
            model.ExportTPSData(file);
            // The dancing couple exports with 1 and the excused one with 0 in the second column;
            // the missing couple 13 is left out.
            Assert.Equal(new[] { "W77;1;HGR;S;Max;Muster;Eva;Muster;GER;;10001;11", "W77;0;HGR;S;Jan;Meyer;Ann;Meyer;AUT;;10002;12" },
                File.ReadAllLines(file));
        }

        [Fact]
        public void SplitterKeepsQuotedSemicolonsAndEmptyFields()
        {
            // Quotes keep a semicolon inside one field and are themselves removed; an empty line
            // gives one empty field, and a lone separator gives two.
            Assert.Equal(new[] { "a", "b;c", "", "d" }, Model.TPSSplitter("a;\"b;c\";;d"));
            Assert.Equal(new[] { "" }, Model.TPSSplitter(""));
            Assert.Equal(new[] { "", "" }, Model.TPSSplitter(";"));
        }
    }
}
