using System;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Reports.BasicPrinting.Controls;
using Scrutinus.Reports.BasicPrinting.PrintModels;

namespace Scrutinus.Reports.BasicPrinting
{
    /// <summary>
    /// Base of every report: builds a FixedDocument of A4 pages, places texts and controls by cm
    /// below a running vertical cursor (CurrentTopInDots) and prints or previews the document.
    /// Dots are WPF device independent units (1/96 inch).
    /// </summary>
    public abstract class AbstractPrinter
    {
        /// <summary>
        /// Cursor position, in dots, just below the header of the current page. AddControlToPage
        /// compares the cursor with it to tell an empty page from one that already has content, so
        /// a control too tall for any page is still placed on a fresh page instead of opening page
        /// after page.
        /// </summary>
        protected double pageHeaderHeight;

        protected AbstractPrinter(Competition competition) : this(competition, false)
        {
        }

        /// <summary>
        /// Margins and page sizes are in cm. Landscape only swaps the two A4 sides; the margins
        /// stay the same.
        /// </summary>
        protected AbstractPrinter(Competition competition, bool landscape)
        {
            Competition = competition;
            Landscape = landscape;
            // A null competition is allowed. The title becomes empty, and CreateHeaderModel reads
            // the competition only through null-conditional access.
            CompetitionTitle = competition?.Title ?? "";
            RoundTitle = "";
            DocumentTitle = "";
            PageWidth = landscape ? 29.7 : 21.0;
            PageHeight = landscape ? 21.0 : 29.7;
            LeftPageMargin = 2.0;
            RightPageMargin = 1.5;
            TopPageMargin = 1.5;
            BottomPageMargin = 1.5;
            ShowSimpleHeader = true;
            ShowFederationHeader = true;
            ShowPageNumbers = true;
            PrintCopyRight = true;
        }

        public Competition Competition { get; set; }
        public string CompetitionTitle { get; set; }
        public string RoundTitle { get; set; }
        public string DocumentTitle { get; set; }

        public bool ShowComplexHeader { get; set; }
        public bool ShowSimpleHeader { get; set; }
        public bool ShowFederationHeader { get; set; }
        public bool ShowPageNumbers { get; set; }
        public bool PrintCopyRight { get; set; }
        public bool PrintFloor { get; set; }
        public bool PrintLogo { get; set; }
        public bool Landscape { get; }

        /// <summary>
        /// The only position kept in dots rather than cm. CreatePage resets it, and the
        /// AddControlToPage overloads and AddTitleBar move it down.
        /// </summary>
        public double CurrentTopInDots { get; set; }

        public FixedDocument Document { get; set; }
        public FixedDocument Doc => Document;

        public double LeftPageMargin { get; set; }
        public double RightPageMargin { get; set; }
        public double TopPageMargin { get; set; }
        public double BottomPageMargin { get; set; }
        public double PageWidth { get; set; }
        public double PageHeight { get; set; }
        /// <summary>
        /// Portrait example: 21.0 - 2.0 - 1.5 = 17.5 cm, which is about 661 dots.
        /// </summary>
        public double UseablePageWidthInCm => PageWidth - LeftPageMargin - RightPageMargin;
        public double UseablePageWidthInDots => DotsFromCm(UseablePageWidthInCm);

        /// <summary>
        /// Portrait A4 gives about 793.7 x 1122.5 dots.
        /// </summary>
        private Size PageSize => new Size(DotsFromCm(PageWidth), DotsFromCm(PageHeight));

        public static double DotsFromCm(double cm)
        {
            // 96 dots per inch and 2.54 cm per inch, so 2.54 cm gives 96 dots and 1 cm gives about
            // 37.8 dots.
            return cm / 2.54 * 96.0;
        }

        public static double CmFromDots(double dots)
        {
            return dots / 96.0 * 2.54;
        }

        /// <summary>
        /// Called by CreatePage after the header is placed and pageHeaderHeight is set. It gets the
        /// new page with the cursor just below the header, so it can repeat content on every page.
        /// </summary>
        protected abstract void AddCommonContent(FixedPage page);

        /// <summary>
        /// Must build its pages through CreatePage. It runs after Document exists and before
        /// FinalizeDocument counts the pages.
        /// </summary>
        protected abstract void CreateCustomContent();

        /// <summary>
        /// The order matters. CreatePage needs Document to exist, and FinalizeDocument must see the
        /// final page count, or the "n / count" footers would be wrong.
        /// </summary>
        public void CreateContent()
        {
            CreateDocument();
            CreateCustomContent();
            FinalizeDocument();
        }

        public void CreateDocument()
        {
            Document = new FixedDocument();
            Document.DocumentPaginator.PageSize = PageSize;
        }

        /// <summary>
        /// Numbers the pages ("Page 1 / 3") and adds the copyright line at the page foot.
        /// </summary>
        public void FinalizeDocument()
        {
            // The count is taken once, so a page added after this call gets no footer.
            var count = Document.Pages.Count;
            // Footer texts sit 0.2 cm inside the bottom margin: in portrait, 29.7 - 1.5 + 0.2 =
            // 28.4 cm from the top. They are placed directly and do not move the cursor.
            var top = PageHeight - BottomPageMargin + 0.2;
            for (var i = 0; i < count; i++)
            {
                var page = Document.Pages[i].Child;
                if (ShowPageNumbers)
                {
                    AddText(page, $"{Printing.Page} {i + 1} / {count}", top, LeftPageMargin, 10, UseablePageWidthInCm, TextAlignment.Right);
                }

                if (PrintCopyRight)
                {
                    AddText(page, Printing.CopyRightString, top, LeftPageMargin, 10);
                }
            }
        }

        /// <summary>
        /// Adds a new page to the document with its header and sets the cursor below the header.
        /// </summary>
        public FixedPage CreatePage()
        {
            var page = new FixedPage { Width = PageSize.Width, Height = PageSize.Height };
            Document.Pages.Add(new PageContent { Child = page });
            // Every new page starts the cursor at the top margin, which in portrait is about 56.7
            // dots.
            CurrentTopInDots = DotsFromCm(TopPageMargin);
            // Setting this to the cursor before the header is added makes AddControlToPage treat
            // the page as empty, so the header can never push itself onto another page.
            pageHeaderHeight = CurrentTopInDots;

            FrameworkElement header = null;
            // The complex header wins if both flags are set. With neither flag set, the page has
            // no header and content starts at the top margin.
            if (ShowComplexHeader)
            {
                header = new ComplexPrintHeader(CreateHeaderModel());
            }
            else if (ShowSimpleHeader)
            {
                header = new SimplePrintHeader(CreateHeaderModel());
            }

            if (header != null)
            {
                header.Width = UseablePageWidthInDots;
                AddControlToPage(page, header);
                // 0.3 cm gap under the header, about 11.3 dots.
                CurrentTopInDots += DotsFromCm(0.3);
            }

            // From here on, a control placed at this height counts as the first content of the
            // page.
            pageHeaderHeight = CurrentTopInDots;
            // AddCommonContent moves the cursor but not pageHeaderHeight, so what it adds counts
            // as content for the fit check of later controls.
            AddCommonContent(page);
            return page;
        }

        /// <summary>
        /// Top and left are in cm and the font size is in dots. No AddText overload moves the
        /// cursor.
        /// </summary>
        public TextBlock AddText(FixedPage page, string text, double top, double left, double fontSize)
        {
            return AddText(page, text, top, left, fontSize, FontWeights.Normal);
        }

        public TextBlock AddText(FixedPage page, string text, double top, double left, double fontSize, FontWeight fontWeight)
        {
            var textBlock = new TextBlock { Text = text, FontSize = fontSize, FontWeight = fontWeight };
            FixedPage.SetLeft(textBlock, DotsFromCm(left));
            FixedPage.SetTop(textBlock, DotsFromCm(top));
            page.Children.Add(textBlock);
            return textBlock;
        }

        public TextBlock AddText(FixedPage page, string text, double top, double left, double fontSize, double width, TextAlignment alignment)
        {
            return AddText(page, text, top, left, fontSize, width, alignment, FontWeights.Normal);
        }

        public TextBlock AddText(FixedPage page, string text, double top, double left, double fontSize, double width, TextAlignment alignment, FontWeight fontWeight)
        {
            // Builds on the unsized overload and then adds the width, converted from cm, and the
            // alignment. Wrapping keeps long text inside that width.
            var textBlock = AddText(page, text, top, left, fontSize, fontWeight);
            textBlock.Width = DotsFromCm(width);
            textBlock.TextAlignment = alignment;
            textBlock.TextWrapping = TextWrapping.Wrap;
            return textBlock;
        }

        /// <summary>
        /// A grey bar over the usable width with the document title; the cursor moves below it.
        /// </summary>
        public void AddTitleBar(FixedPage page)
        {
            var bar = new Border
            {
                Background = Brushes.LightGray,
                Padding = new Thickness(4),
                Child = new TextBlock { Text = DocumentTitle, FontSize = 16, FontWeight = FontWeights.Bold }
            };
            // The bar spans the usable width. Its height comes from the 16-point bold title plus 4
            // dots of padding on each side.
            bar.Width = UseablePageWidthInDots;
            AddControlToPage(page, bar);
            // Same 0.3 cm gap as below the page header.
            CurrentTopInDots += DotsFromCm(0.3);
        }

        /// <summary>
        /// Top, left and width are all in cm. Draws a 1-dot black line and leaves the cursor
        /// unchanged.
        /// </summary>
        public void AddHorizontalLine(FixedPage page, double top, double left, double width)
        {
            page.Children.Add(new Line
            {
                X1 = DotsFromCm(left),
                X2 = DotsFromCm(left + width),
                Y1 = DotsFromCm(top),
                Y2 = DotsFromCm(top),
                Stroke = Brushes.Black,
                StrokeThickness = 1
            });
        }

        /// <summary>
        /// Places the control at the left margin below the cursor and moves the cursor below it. A
        /// control that does not fit below other content goes to the top of a new page, which is
        /// returned.
        /// </summary>
        public FixedPage AddControlToPage(FixedPage page, FrameworkElement control)
        {
            // A page break happens only when the page already holds content below the header. On a
            // fresh page even an oversized control is placed and runs past the bottom margin.
            if (CurrentTopInDots > pageHeaderHeight && !ControlFitsOnPage(page, control))
            {
                // CreatePage resets the cursor below the new header. Callers must keep using the
                // returned page.
                page = CreatePage();
            }

            FixedPage.SetLeft(control, DotsFromCm(LeftPageMargin));
            // The cursor is already in dots, so it is not converted.
            FixedPage.SetTop(control, CurrentTopInDots);
            page.Children.Add(control);
            // Laying out the whole page gives the new control a real ActualHeight, which WPF
            // leaves at 0 before layout; the cursor step below depends on it.
            MeasurePage(page);
            CurrentTopInDots += control.ActualHeight;
            return page;
        }

        /// <summary>
        /// Places the control at the given position (cm); the cursor moves below it if it ends lower.
        /// </summary>
        public FixedPage AddControlToPage(FixedPage page, FrameworkElement control, double left, double top)
        {
            FixedPage.SetLeft(control, DotsFromCm(left));
            FixedPage.SetTop(control, DotsFromCm(top));
            page.Children.Add(control);
            MeasurePage(page);
            // The cursor only moves down. Example: with the cursor at 10 cm, a 2 cm control at top
            // 5 cm ends at 7 cm, so the cursor stays at 10 cm.
            CurrentTopInDots = Math.Max(CurrentTopInDots, DotsFromCm(top) + control.ActualHeight);
            return page;
        }

        /// <summary>
        /// True if the control, placed at the cursor (or where it stands on the page), ends above
        /// the bottom margin.
        /// </summary>
        public bool ControlFitsOnPage(FixedPage page, FrameworkElement control)
        {
            // By default the control is tested as if placed at the cursor.
            var top = CurrentTopInDots;
            // A control already on this page is tested at the top it was given, after the page is
            // laid out.
            if (control.Parent == page)
            {
                MeasurePage(page);
                top = FixedPage.GetTop(control);
            }
            else
            {
                // A detached control is measured with unlimited space to get its natural height.
                MeasureControl(control);
            }

            // Portrait limit: 29.7 - 1.5 = 28.2 cm, about 1065.8 dots. Ending exactly on the limit
            // still counts as fitting.
            return top + control.ActualHeight <= DotsFromCm(PageHeight - BottomPageMargin);
        }

        public void MeasureControl(FrameworkElement control)
        {
            // Infinite space yields the control's desired size, and arranging at that size fills
            // in ActualHeight.
            control.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            control.Arrange(new Rect(control.DesiredSize));
            control.UpdateLayout();
        }

        public void MeasurePage(FixedPage page)
        {
            // Laid out at the full page size so children placed by FixedPage.SetTop/SetLeft get
            // their actual sizes.
            page.Measure(PageSize);
            page.Arrange(new Rect(PageSize));
            page.UpdateLayout();
        }

        /// <summary>
        /// Shows the document in a viewer, or sends it to the named print queue (the default
        /// queue when empty or "Standard", as the print manager names it) with the given
        /// orientation, copies and input bin (the bin's display text that the print manager stores).
        /// </summary>
        public void PrintDocument(bool preview, string printer, PageOrientation orientation, int copies, string jobName, string inputBin)
        {
            // Preview opens a non-modal viewer window and returns without printing.
            if (preview)
            {
                var window = new Window
                {
                    Title = string.IsNullOrEmpty(jobName) ? DocumentTitle : jobName,
                    Content = new DocumentViewer { Document = Document },
                    Width = 900,
                    Height = 1000
                };
                window.Show();
                return;
            }

            // Other names are looked up among local and connected queues by full name or short
            // name. First throws if no queue matches.
            var queue = string.IsNullOrEmpty(printer) || printer == "Standard"
                ? LocalPrintServer.GetDefaultPrintQueue()
                : new LocalPrintServer().GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections })
                    .First(q => q.FullName == printer || q.Name == printer);
            // Cloned so the queue's own default ticket is not changed.
            var ticket = queue.DefaultPrintTicket.Clone();
            // A copy count of zero or less is raised to 1.
            ticket.CopyCount = Math.Max(1, copies);
            ticket.PageOrientation = orientation;
            // Searches the queue's Print Schema capabilities for the JobInputBin feature and picks
            // the option whose text content equals inputBin. It takes that option's name
            // attribute, such as "psk:AutoSelect", or null if nothing matches.
            var binName = XElement.Load(queue.GetPrintCapabilitiesAsXml()).Elements()
                .Where(f => f.Name.LocalName == "Feature" && (string)f.Attribute("name") == "psk:JobInputBin").Elements()
                .FirstOrDefault(o => o.Name.LocalName == "Option" && o.Value == inputBin)?.Attribute("name")?.Value;
            // Drops the namespace prefix, turning "psk:AutoSelect" into AutoSelect. A null name
            // skips the Substring, and a name that is not an InputBin value fails to parse; in
            // both cases the ticket keeps the queue's default bin.
            if (Enum.TryParse(binName?.Substring(binName.IndexOf(':') + 1), out InputBin bin))
            {
                ticket.InputBin = bin;
            }

            queue.CurrentJobSettings.Description = jobName;
            // Writes the whole document as one job using the adjusted ticket.
            PrintQueue.CreateXpsDocumentWriter(queue).Write(Document, ticket);
        }

        /// <summary>
        /// The event title appears only with ShowFederationHeader and the floor only with
        /// PrintFloor. A null competition leaves event title, date and floor null.
        /// </summary>
        private ComplexHeaderPrintModel CreateHeaderModel()
        {
            return new ComplexHeaderPrintModel
            {
                EventTitle = ShowFederationHeader ? Competition?.Event?.Title : null,
                CompetitionTitle = CompetitionTitle,
                RoundTitle = RoundTitle,
                DocumentTitle = DocumentTitle,
                Date = Competition?.StartTime,
                Floor = PrintFloor ? Competition?.Floor : null
            };
        }
    }
}
