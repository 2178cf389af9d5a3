using System;
using System.Collections.Generic;
using DataModel.Models;

namespace Scrutinus.Export
{
    /// <summary>
    /// Writes the data of competitions or of one round to files in an output folder.
    /// </summary>
    public interface IDataExporter
    {
        string Name { get; }

        void ExportCompetitions(IEnumerable<Competition> competitions, string outputPath, Action<int, string> progressCallback);

        void ExportRound(Competition competition, Round round, string outputPath);
    }
}
