/*
 * Shows a judge's name above a signature that is redrawn from stored line segments on a canvas.
 * When no coordinates are given, the canvas is collapsed so it takes no space in the printout.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Controls;
using DataModel.Models;

namespace Scrutinus.Reports.BasicPrinting.Controls
{
    /// <summary>
    /// Interaction logic for SignatureJudge.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SignatureJudge : UserControl
    {
        public SignatureJudge(string name, IEnumerable<Coordinate> signatureCoordinates)
        {
            SignatureName = name;
            // Canvas is created by InitializeComponent, so drawing must come after this call.
            InitializeComponent();
            if (signatureCoordinates != null && signatureCoordinates.Any())
            {
                DrawSignature(signatureCoordinates);
            }
            else
            {
                Canvas.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        public string SignatureName { get; set; }

        /// <summary>
        /// Each coordinate becomes one black line segment, with all four ends divided by 1.33; for
        /// example, 133 becomes 100.
        /// </summary>
        private void DrawSignature(IEnumerable<Coordinate> coordinates)
        {
            foreach (var coordinate in coordinates)
            {
                var line = new System.Windows.Shapes.Line()
                {
                    X1 = coordinate.X1 / 1.33,
                    X2 = coordinate.X2 / 1.33,
                    Y1 = coordinate.Y1 / 1.33,
                    Y2 = coordinate.Y2 / 1.33,
                    Stroke = System.Windows.Media.Brushes.Black
                };
                Canvas.Children.Add(line);
            }
        }

    }
}
