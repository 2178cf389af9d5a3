using System.Windows;
using System.Windows.Documents;
using DataModel.Models;
using Scrutinus.Reports.BasicPrinting;

namespace CheckIn.Printing
{
  /// <summary>
  /// The start number card of a participant on a landscape page: the number over the width of the
  /// page, below it the couple and the competition with its date.
  /// </summary>
  public class NumberPrinter : AbstractPrinter
  {
    private readonly Participant participant;

    public NumberPrinter(Participant participant) : base(participant.Competition, true)
    {
      this.participant = participant;
      ShowComplexHeader = false;
      ShowSimpleHeader = false;
      ShowPageNumbers = false;
      PrintCopyRight = false;
      CreateContent();
    }

    public bool IsLandScape
    {
      get { return Landscape; }
    }

    protected override void AddCommonContent(FixedPage page)
    {
      // no standard content
    }

    protected override void CreateCustomContent()
    {
      var page = CreatePage();
      AddText(page, participant.Number.ToString(), TopPageMargin + 2, LeftPageMargin, 250, UseablePageWidthInCm, TextAlignment.Center, FontWeights.Bold);
      AddText(page, participant.Couple.NiceName, PageHeight - BottomPageMargin - 3.5, LeftPageMargin, 24, UseablePageWidthInCm, TextAlignment.Center);
      var date = participant.Competition.StartTime.HasValue ? participant.Competition.StartTime.Value.ToShortDateString() : "";
      AddText(page, participant.Competition.Title + "  " + date, PageHeight - BottomPageMargin - 2, LeftPageMargin, 18, UseablePageWidthInCm, TextAlignment.Center);
    }
  }
}
