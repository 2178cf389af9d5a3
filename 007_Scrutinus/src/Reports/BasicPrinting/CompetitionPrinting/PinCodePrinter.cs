/*
 * Prints one table of every official in the context who holds the judge role, showing sign, name
 * and "PIN: " followed by the PIN code in tall rows. No header or column headings are printed. The
 * constructor stores the context before calling CreateContent so that the override can query it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using DataModel;
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Reports.Attributes;
using Scrutinus.Reports.BasicPrinting;

namespace Scrutinus.Reports.BasicPrinting.CompetitionPrinting
{
    /// <summary>
    /// Class for prining the PIN codes of the judges
    /// </summary>
    internal class PinCodePrinter : GenericTablePrinter<Official>
    {
        private readonly ScrutinusContext context;
        private FixedPage page;

        /// <summary>
        ///Creates a PIN Code Printer
        /// </summary>
        /// <param name="context"></param>
        public PinCodePrinter(ScrutinusContext context)
        {
            ShowComplexHeader = false;
            ShowSimpleHeader = false;
            this.context = context;
            CompetitionTitle = "";
            RoundTitle = "";
            DocumentTitle = LocalizationService.Resolve(() => Scrutinus.Localization.Printing.SeededCouples);
            CreateContent();
        }

        protected override void CreateCustomContent()
        {
            // Filters on the official's own Roles rather than on a competition's role entries, so
            // each judge in the context appears once, whatever the competition.
            dataList = context.Officials.Where(o => o.Roles.Any(r => r.Id == (int)BuiltInRoleType.Judge)).ToList();
            columns = new List<ColumnDescriptor<Official>>()
            {
                new ColumnDescriptor<Official>()
                {
                    // Column widths of 1:3:1 give the name three fifths of the table.
                    Header = "",
                    ValueFunc = (o) => o.Sign,
                    Width = new GridLength(1.0,GridUnitType.Star)
                },
                new ColumnDescriptor<Official>()
                {
                    Header = "",
                    ValueFunc = (o) => o.NiceName,
                    Width = new GridLength(3.0,GridUnitType.Star)
                },new ColumnDescriptor<Official>()
                {
                    Header = "",
                    ValueFunc = (o) => "PIN: "+o.PinCode,
                    Width = new GridLength(1.0,GridUnitType.Star)
                },
            };
            DoCreateHeader = false;
            CurrentTopInDots += AbstractPrinter.DotsFromCm(0.5);
            // A 16 pt font and 60-pixel rows make the PIN table larger than the default table
            // layout.
            TableFontSize = 16;
            TableRowHeight = new GridLength(60,GridUnitType.Pixel);
            page = PrintTable(page, false);
        }

    }
}
