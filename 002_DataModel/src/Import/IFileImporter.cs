/*
 * Contract for reading a named file into import view models, with a fallback competition.
 */
using System.Collections.Generic;
using DataModel.Models;

namespace DataModel.Import
{
    public interface IFileImporter 
    {
        IEnumerable<ImportViewModel> ImportFile(ScrutinusContext context, string filename,Competition defaultCompetition);
    }
}
