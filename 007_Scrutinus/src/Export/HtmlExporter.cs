/*
 * Builds a static HTML copy of the results. An index page for all competitions goes at the top of
 * the output folder, each competition gets a folder of six pages, and the application's Content
 * and Scripts folders are copied alongside. HtmlGenerator renders each page from an /Export route
 * and ExportFile writes the bytes. ExportCompetitions creates the generator that ExportRound and
 * ExportFile depend on, so it must have run before either is called on its own.
 */
using DataModel.Models;
using NancyServer;
using Scrutinus.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Scrutinus.Properties;

namespace Scrutinus.Export
{
    public class HtmlExporter : IDataExporter
    {
        /// <summary>
        /// A new generator is created at the start of each ExportCompetitions call.
        /// </summary>
        private HtmlGenerator htmlGenerator;

        public string Name => "Html Export";

        public void ExportCompetitions(System.Collections.Generic.IEnumerable<DataModel.Models.Competition> competitions, string outputPath, Action<int, string> progressCallback)
        {
            // Pages are rendered in the language chosen in the application settings.
            HttpServer.ApplicationLocale = Settings.Default.LanguageLocale;

            htmlGenerator = new HtmlGenerator();

            GenerateIndexPage(competitions, outputPath);

            int current = 0;
            Nancy.StaticConfiguration.DisableErrorTraces = false;

            foreach (var c in competitions)
            {
                // Integer percent: with 4 competitions, the third (current = 2) reports 200 / 4 =
                // 50.
                progressCallback?.Invoke((current * 100) / competitions.Count(), "Export Html " + c.Title);

                // The folder is named from the id and the title with '/' and spaces replaced, so
                // id 12 "Adult Latin/A" gives "12 Adult_Latin_A".
                ExportRound(c, null, $"{outputPath}\\{c.Id} {c.Title.Replace("/", "_").Replace(" ", "_")}");

                current++;
            }

            // The folder names are lower case, to match the copy targets below.
            CreateDirectoryIfNotExists($"{outputPath}\\content");
            CreateDirectoryIfNotExists($"{outputPath}\\scripts");

            var basePath = AppDomain.CurrentDomain.BaseDirectory;
            CopyFolder(basePath + "\\Content", outputPath + "\\content");
            CopyFolder(basePath + "\\Scripts", outputPath + "\\scripts");

            progressCallback?.Invoke(0, String.Empty);
        }

        /// <summary>
        /// The round is never used; all six pages are addressed only by the competition id.
        /// </summary>
        public void ExportRound(Competition competition, Round round, string outputPath)
        {
            if (!Directory.Exists(outputPath))
            {
                Directory.CreateDirectory(outputPath);
            }

            ExportFile(outputPath + "\\index.html", "/Export/Overview/" + competition.Id);
            ExportFile(outputPath + "\\registeredcouples.html", "/Export/RegisteredCouples/" + competition.Id);
            ExportFile(outputPath + "\\finaltable.html", "/Export/FinalTable/" + competition.Id);
            ExportFile(outputPath + "\\result.html", "/Export/Result/" + competition.Id);
            ExportFile(outputPath + "\\officials.html", "/Export/Officials/" + competition.Id);
            ExportFile(outputPath + "\\markingtable.html", "/Export/MarkingTable/" + competition.Id);
        }

        private void CopyFolder(string sourcePath, string destinationPath)
        {
            // The tree is mirrored by replacing the source prefix with the destination in each
            // path; the files below are overwritten if they already exist.
            foreach (string dirPath in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dirPath.Replace(sourcePath, destinationPath));

            foreach (string newPath in Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories))
                File.Copy(newPath, newPath.Replace(sourcePath, destinationPath), true);
        }

        private void CreateDirectoryIfNotExists(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        private void ExportFile(string filename, string url, string key = "", string value = "")
        {
            byte[] content = htmlGenerator.GeneratePage(url, key, value);

            File.WriteAllBytes(filename, content);
        }

        private void GenerateIndexPage(IEnumerable<Competition> competitions, string path)
        {
            // The ids are passed to the index route as the "ids" value, for example "3,5,8".
            var ids = string.Join(",", competitions.Select(c => c.Id.ToString()));

            ExportFile(path + "\\index.html", "/Export", "ids", ids);
        }
    }
}
