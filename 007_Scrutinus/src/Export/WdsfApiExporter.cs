using Scrutinus.Localization;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Scrutinus.Export
{
    /// <summary>
    /// Listed as an exporter, but both operations throw NotImplementedException, so choosing it
    /// always fails.
    /// </summary>
    class WdsfApiExporter : IDataExporter
    {
        public string Name => "WDSF API";

        public void ExportCompetitions(System.Collections.Generic.IEnumerable<DataModel.Models.Competition> competitions, string outputPath, Action<int, string> progressCallback)
        {
            throw new NotImplementedException();
        }

        public void ExportRound(DataModel.Models.Competition competition, DataModel.Models.Round round, string outputPath)
        {
            throw new NotImplementedException();
        }
    }
}
