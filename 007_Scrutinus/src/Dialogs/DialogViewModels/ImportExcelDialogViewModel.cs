/*
 * Reads couples from a named worksheet of an Excel file, using EPPlus, into import rows for
 * review. FieldList names the nine target fields by id, HeaderList offers the sheet's columns by
 * index, and ImportDefinitions pairs the two. Import then reads each used row and fills a new
 * Couple through those pairs. It looks up the competition by external id and an existing couple by
 * names and country, and records what was not found in the row's State. ReadHeaders supplies the
 * column choices that HeaderIndex refers to, and FieldId takes the ids listed in FieldList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DataModel;
using DataModel.Import;
using DataModel.Models;
using OfficeOpenXml;
using GalaSoft.MvvmLight;

namespace Scrutinus.Dialogs.DialogViewModels
{
    /// <summary>
    /// Maps one target field, by its FieldList id, to a 1-based worksheet column.
    /// </summary>
    public class ExcelImportDefinition
    {
        public int FieldId { get; set; }
        public int HeaderIndex { get; set; }
    }

    class ImportExcelDialogViewModel : ViewModelBase
    {
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// Display name and id of each importable field; the ids are the cases that Import switches
        /// on.
        /// </summary>
        public List<Tuple<string, int>> FieldList { get; set; }

        public List<Tuple<string, int>> HeaderList { get; set; }

        public ICommand ImportCommand { get; set; }

        public List<ExcelImportDefinition> ImportDefinitions { get; set; }

        public List<ImportViewModel> ImportedData { get; set; }

        /// <summary>
        /// The file arguments are not used here; only the field list and an empty set of
        /// definitions are prepared.
        /// </summary>
        public ImportExcelDialogViewModel(string fileName, string workbookName, bool firstLineHasHeaders)
        {
            FieldList = new List<Tuple<string, int>>();
            FieldList.Add(new Tuple<string, int>("First Name Man", 1));
            FieldList.Add(new Tuple<string, int>("Last Name Man", 2));
            FieldList.Add(new Tuple<string, int>("First Name Woman", 3));
            FieldList.Add(new Tuple<string, int>("Last Name Woman", 4));
            FieldList.Add(new Tuple<string, int>("MIN Man", 5));
            FieldList.Add(new Tuple<string, int>("MIN Woman", 6));
            FieldList.Add(new Tuple<string, int>("Number in Competition", 7));
            FieldList.Add(new Tuple<string, int>("Country", 8));
            FieldList.Add(new Tuple<string, int>("Competition Id", 9));
            ImportDefinitions = new List<ExcelImportDefinition>();
        }

        private void Import(string fileName, string workbookName, bool hasHeader, ScrutinusContext context)
        {
            ImportedData = new List<ImportViewModel>();

            using (var package = new ExcelPackage(new System.IO.FileInfo(fileName)))
            {
                // A missing worksheet leaves ImportedData empty.
                ExcelWorksheet ws = package.Workbook.Worksheets.FirstOrDefault(n => n.Name == workbookName);

                if (ws == null)
                {
                    return;
                }

                // Rows are 1-based; with a header the data starts at row 2. Only the used rows are
                // read; an empty sheet has no Dimension.
                for (int row = hasHeader ? 2 : 1; row <= (ws.Dimension?.End.Row ?? 0); row++)
                {
                    // A model is added for every used row, including empty ones.
                    var model = new ImportViewModel();
                    ImportedData.Add(model);

                    var couple = new Couple();

                    String competitionId = "";
                    Competition competition = null;

                    foreach (var importDefinition in this.ImportDefinitions)
                    {
                        // Text gives the cell's displayed text; the same column may feed several
                        // fields.
                        var text = ws.Cells[row, importDefinition.HeaderIndex].Text;

                        switch (importDefinition.FieldId)
                        {
                            case 1: couple.FirstMan = text; break;
                            case 2: couple.LastMan = text; break;
                            case 3: couple.FirstWoman = text; break;
                            case 4: couple.LastWoman = text; break;
                            case 5: couple.MINMan = text; break;
                            case 6: couple.MINWoman = text; break;
                            // int.Parse throws on an empty or non-numeric cell, which ends the
                            // whole import at that row.
                            case 7: model.Number = int.Parse(text); break;
                            case 8: couple.Country = text; break;
                            case 9: competitionId = text; break;
                        }
                    }

                    // Without a competition id the row never gets a competition and counts as not
                    // found.
                    if (!String.IsNullOrEmpty(competitionId))
                    {
                        competition = context.Competitions.FirstOrDefault(c => c.ExternalId == competitionId);
                    }

                    // State is a sum of flags: 1 when no competition was found and 2 when the
                    // couple is new; an unknown competition id with a new couple gives 3, and both
                    // found gives 0.
                    int state = 0;

                    if (competition == null)
                    {
                        state = 1;
                    }
                    else
                    {
                        model.Competition = competition;
                    }

                    // Stored couples are matched on the four names and the country only; MINs are
                    // not compared, so a read couple whose MINs differ still reuses the stored
                    // one.
                    var existingCouple = context.Couples.FirstOrDefault(c => c.FirstMan == couple.FirstMan
                        && c.LastMan == couple.LastMan
                        && c.FirstWoman == couple.FirstWoman
                        && c.LastWoman == couple.LastWoman
                        && c.Country == couple.Country);

                    if (existingCouple == null)
                    {
                        model.Couple = couple;
                        state += 2;
                    }
                    else
                    {
                        model.Couple = existingCouple;
                    }

                    model.State = state;
                }
            }
        }

        private void ReadHeaders(string fileName, string workbookName, bool hasHeaders)
        {
            // HeaderList is rebuilt on every call; an empty sheet has no Dimension and yields no
            // headers.
            HeaderList = new List<Tuple<string, int>>();

            using (var package = new ExcelPackage(new System.IO.FileInfo(fileName)))
            {
                ExcelWorksheet ws = package.Workbook.Worksheets.FirstOrDefault(n => n.Name == workbookName);

                if (ws == null)
                {
                    return;
                }

                // read headers
                for (int col = 1; col <= (ws.Dimension?.End.Column ?? 0); col++)
                {
                    if (hasHeaders)
                    {
                        HeaderList.Add(new Tuple<string, int>(ws.Cells[1, col].Text, col));
                    }
                    else
                    {
                        // Without a header row each column is named by its number, so column 3
                        // appears as "3".
                        HeaderList.Add(new Tuple<string, int>("" + col, col));
                    }
                }


            }
        }
    }
}
