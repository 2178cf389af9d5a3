/*
 * Builds a judge's scoring sheet as a grid drawn in code. Column 0 holds the criterion labels, and
 * there is one column for each participant. Row 0 shows the start numbers, rows 1 to 5 hold the
 * criteria and their sum, and a taller row 6 holds the signature and the mark or place. CreateGrid
 * first defines the columns and rows and draws the Border lines, then fills in the numbers and
 * labels. An optional header above the grid depends on whether the section is a team section.
 */
using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Reports.BasicPrinting.RoundPrinting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Scrutinus.Reports.BasicPrinting.Controls {
  /// <summary>
  /// Interaction logic for JudgingSheetBlockFormation.xaml
  /// </summary>
  public partial class JudgingSheetBlockFormation : UserControl {
    #region Constructors (1)

    public JudgingSheetBlockFormation(IEnumerable<Participant> participants,
                           Round round, Official judge, bool showHeader) {
      // Must run first, because it creates JudgingBlockGrid and HeaderControl from the XAML, and
      // CreateGrid and the header code write into them.
      InitializeComponent();
      this.round = round;
      official = judge;
      this.participants = participants;
      CreateGrid();
      if (showHeader) {
        // Team sections get the formation header and all others the regular one. With showHeader
        // false, HeaderControl stays empty.
        if (round.Competition.Section.IsTeam) {
          HeaderControl.Content = new JudgingSheetHeaderFormation(round, judge);
        } else {
          HeaderControl.Content = new JudgingSheetHeader(round, judge);
        }
      }
    }

    #endregion Constructors

    #region Methods (6)

    // Private Methods (6) 

    private void AddHorizontalLine(int row, VerticalAlignment alignment = VerticalAlignment.Bottom) {
      // A 2-unit-tall border with a 1-unit edge on every side draws a solid bar along the top or
      // bottom edge of the row.
      var border = new Border {
        BorderBrush = Brushes.Black,
        Height = 2,
        BorderThickness = new Thickness(1),
        VerticalAlignment = alignment
      };
      Grid.SetColumn(border, 0);
      Grid.SetRow(border, row);
      // Spans the label column plus one column per participant, so the line runs across the whole
      // table.
      Grid.SetColumnSpan(border, 1 + participants.Count());
      JudgingBlockGrid.Children.Add(border);
    }

    private void AddVerticalLine(int column,
                           HorizontalAlignment alignment = HorizontalAlignment.Left) {
      var border = new Border {
        BorderBrush = Brushes.Black,
        Width = 2,
        BorderThickness = new Thickness(1),
        HorizontalAlignment = alignment
      };
      Grid.SetColumn(border, column);
      Grid.SetRow(border, 0);
      // Lines are added before any rows exist. That works because Grid reads the row and column
      // attached values at layout time, not when they are set.
      Grid.SetRowSpan(border, 8);
      JudgingBlockGrid.Children.Add(border);
    }

    private TextBlock CreateTextBlock(string text, int row, int column) {
      var result = new TextBlock {
        Text = text,
        FontSize = 16,
        VerticalAlignment = VerticalAlignment.Center,
        HorizontalAlignment = HorizontalAlignment.Center
      };
      Grid.SetColumn(result, column);
      Grid.SetRow(result, row);
      JudgingBlockGrid.Children.Add(result);
      return result;
    }

    private void CreateGrid() {
      // Shared size groups "B" here and "A" below let grids under a common Grid.IsSharedSizeScope
      // ancestor give matching columns the same width, so stacked sheets line up.
      JudgingBlockGrid.ColumnDefinitions.Add(
                   new ColumnDefinition()
                   {
                     Width = new GridLength(1, GridUnitType.Auto),
                     SharedSizeGroup = "B"
                   });
      AddVerticalLine(0, HorizontalAlignment.Left);
      for (int i = 0; i < participants.Count(); i++) {
        JudgingBlockGrid.ColumnDefinitions.Add(
                   new ColumnDefinition() { MinWidth = 30, SharedSizeGroup = "A" });
        // Each participant column gets a left edge. Example: with 3 participants the columns are 0
        // to 3, with left lines at 0, 1, 2 and 3.
        AddVerticalLine(i + 1, HorizontalAlignment.Left);
      }
      // The last participant column, at index Count(), also gets a right edge that closes the
      // table. With no participants this lands on the label column.
      AddVerticalLine(participants.Count(), HorizontalAlignment.Right);
      // Six 60-unit rows each get a bottom line, and the next step adds a top line to row 0 to
      // close the table at the top.
      for (int i = 0; i < 6; i++) {
        JudgingBlockGrid.RowDefinitions.Add(
                 new RowDefinition() { Height = new GridLength(60) });
        AddHorizontalLine(i, VerticalAlignment.Bottom);
      }
      AddHorizontalLine(0, VerticalAlignment.Top);
      // Row 6 is twice as tall because it holds the signature control.
      JudgingBlockGrid.RowDefinitions.Add(
               new RowDefinition() { Height = new GridLength(120) });
      AddHorizontalLine(6, VerticalAlignment.Bottom);
      FillNumbers();
      FillLabels();
    }

    private void FillLabels() {
      var textBlockMusic = CreateTextBlock(LocalizationService.Resolve(() => Printing.Music), 1, 0);
      textBlockMusic.HorizontalAlignment = HorizontalAlignment.Left;
      textBlockMusic.Margin = new Thickness(3, 0, 3, 0);
      var textBlockArt = CreateTextBlock(LocalizationService.Resolve(() => Printing.DancingPerformance), 2, 0);
      textBlockArt.HorizontalAlignment = HorizontalAlignment.Left;
      textBlockArt.Margin = new Thickness(3, 0, 3, 0);
      var textBlockChor = CreateTextBlock(LocalizationService.Resolve(() => Printing.PerformanceCheoraphy), 3, 0);
      textBlockChor.HorizontalAlignment = HorizontalAlignment.Left;
      textBlockChor.Margin = new Thickness(3, 0, 3, 0);
      var textBlockChar = CreateTextBlock(LocalizationService.Resolve(() => Printing.Characteristic), 4, 0);
      textBlockChar.HorizontalAlignment = HorizontalAlignment.Left;
      textBlockChar.Margin = new Thickness(3, 0, 3, 0);
      var textBlockSum = CreateTextBlock(LocalizationService.Resolve(() => Printing.SummeOfPoints), 5, 0);
      textBlockSum.HorizontalAlignment = HorizontalAlignment.Left;
      textBlockSum.Margin = new Thickness(3, 0, 3, 0);
      // The signature sits at the bottom center of row 6, column 0, and the smaller MarkOrPlace
      // label is put in the same cell at the top right, so the two do not overlap.
      var signatureControl = new GenericSignatureControl();
      signatureControl.HorizontalAlignment = HorizontalAlignment.Center;
      signatureControl.VerticalAlignment = VerticalAlignment.Bottom;
      Grid.SetColumn(signatureControl, 0);
      Grid.SetRow(signatureControl, 6);
      JudgingBlockGrid.Children.Add(signatureControl);
      var textBlockPlace = CreateTextBlock(LocalizationService.Resolve(() => Printing.MarkOrPlace), 6, 0);
      textBlockPlace.FontSize = 12;
      textBlockPlace.VerticalAlignment = VerticalAlignment.Top;
      textBlockPlace.HorizontalAlignment = HorizontalAlignment.Right;
      textBlockPlace.Margin = new Thickness(0, 3, 3, 0);
    }

    private void FillNumbers() {
      var count = 1;
      // Numbers are sorted by start number and placed from column 1, because column 0 holds the
      // labels.
      foreach (var participant in participants.OrderBy(p => p.Number)) {
        CreateTextBlock(participant.Number.ToString(), 0, count);
        count++;
      }
    }

    #endregion Methods

    #region Fields (3)

    /// <summary>
    /// The sequence is enumerated several times (Count and OrderBy), so it must give the same
    /// participants in the same order each time.
    /// </summary>
    private readonly IEnumerable<Participant> participants;
    private readonly Round round;
    private Official official;

    #endregion Fields
  }
}
