/*
 * Renders winner certificates as one fixed page per participant, with every element of a
 * certificate definition placed on it. CreateCustomContent walks the participants and passes each
 * element to AddElementToPage. That method sends picture elements to AddImageElementToPage and all
 * other types to AddTextElementToPage. Both helpers draw onto the shared currentPage field, so it
 * must point at the participant's page before any element is added. Text comes from the
 * participant, its couple or the competition, and element positions are in centimetres, converted
 * to dots with DotsFromCm.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DataModel;
using DataModel.Models;
using Scrutinus.Dialogs.DialogViewModels;
using Scrutinus.Localization;
using Scrutinus.Reports.Attributes;
using Image = System.Windows.Controls.Image;

namespace Scrutinus.Reports.BasicPrinting.CompetitionPrinting
{
    [CanPrintAfterFinalRound(true)]
    public class WinnerCertificatePrinter : AbstractPrinter
    {
        private readonly IEnumerable<Participant> participants;
        private readonly WinnerCertificateDefinition winnerCertificateDefinition;
        /// <summary>
        /// Page being filled for the current participant. It is replaced once per participant and
        /// read by both element helpers.
        /// </summary>
        private FixedPage currentPage;

        /// <summary>
        /// Only round.Competition is used from the round; it becomes the competition of the base
        /// printer.
        /// </summary>
        public WinnerCertificatePrinter(Round round, WinnerCertificateDefinition winnerCertificate, IEnumerable<Participant> participantsToPrint)
            : base(round.Competition)
        {
            ShowComplexHeader = false;
            ShowSimpleHeader = false;
            ShowPageNumbers = false;
            PrintCopyRight = false;
            winnerCertificateDefinition = winnerCertificate;
            participants = participantsToPrint;
            CreateContent();
        }

        /// <summary>
        /// Kept empty so that no shared content is added to certificate pages.
        /// </summary>
        protected override void AddCommonContent(FixedPage page)
        {
            // No common content
        }

        protected override void CreateCustomContent()
        {
            // Sorting by PlaceFrom descending prints the lowest place first and the winner last.
            // Participants without a PlaceFrom sort as the smallest value, so they come after all
            // placed ones. Example: places 3, 1, null, 2 print in the order 3, 2, 1, null.
            foreach (var participant in participants.OrderByDescending(p => p.PlaceFrom))
            {
                // Each participant gets a fresh page, and then every element of the definition is
                // added to it in the definition's order.
                currentPage = CreatePage();
                foreach (var element in winnerCertificateDefinition.Elements)
                {
                    AddElementToPage(element, participant);
                }
            }
        }

        private void AddElementToPage(WinnerCertificateElement element, Participant participant)
        {
            // Picture elements hold a file path in Text and use no participant data; every other
            // element type is handled as text.
            if (element.ElementType == WinnerCertificateElementTypes.Picture)
            {
                AddImageElementToPage(element);
                return;
            }

            AddTextElementToPage(element, participant);
        }

        private void AddImageElementToPage(WinnerCertificateElement element)
        {
            // A missing file shows a localized message containing the path and skips only this
            // element, so the rest of the certificate is still drawn.
            if (!File.Exists(element.Text))
            {
                MainWindow.MainWindowHandle.ShowMessage(string.Format(LocalizationService.Resolve(() => Text.ImageDoesNotExists), element.Text));
                return;
            }

            // The file stays open, for reading only and shared with other programs, only while the
            // image is decoded and copied into memory.
            using (Stream stream = File.Open(element.Text, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                try
                {
                    // The file is decoded with System.Drawing and then converted to a WPF
                    // BitmapImage, which the Image control can use as its Source.
                    System.Drawing.Image bitmap = System.Drawing.Image.FromStream(stream);
                    BitmapImage bitmapImage = ConvertBitmapToBitmapImage(bitmap);
                    // Stretch.Fill scales the picture to exactly WidthInPixel by HeightInPixel and
                    // ignores its aspect ratio.
                    Image imageControl = new Image
                    {
                        Source = bitmapImage,
                        Width = element.WidthInPixel,
                        Height = element.HeightInPixel,
                        Stretch = Stretch.Fill
                    };

                    AddControlToPage(currentPage, imageControl, element.Left, element.Top);
                    // Left and Top are centimetres; the control's position on the page is set in
                    // dots after it has been added.
                    FixedPage.SetLeft(imageControl, DotsFromCm(element.Left));
                    FixedPage.SetTop(imageControl, DotsFromCm(element.Top));
                }
                catch (System.Exception)
                {
                    // Any failure while decoding or converting shows a localized error with the
                    // path; the element is left off and the remaining elements continue.
                    MainWindow.MainWindowHandle.ShowMessage(string.Format(LocalizationService.Resolve(() => Text.ErrorLoadingImage), element.Text));
                }
            }
        }


        private void AddTextElementToPage(WinnerCertificateElement element, Participant participant)
        {
            // Starts empty, so element types without a case and roles with no official assigned
            // print as empty text.
            string elementText = "";
            switch (element.ElementType)
            {
                case WinnerCertificateElementTypes.AgeGroup:
                    // With a combined age group the participant's own age group short name is
                    // shown; otherwise the competition's short name is shown.
                    elementText = Competition.CombinedAgeGroup == null
                        ? Competition.AgeGroup.ShortName
                        : participant.AgeGroup.ShortName;
                    break;
                case WinnerCertificateElementTypes.Class:
                    // Without a combined class the competition's StartGroup is printed. With one,
                    // the participant's age group short name and class short name are joined with
                    // a space.
                    elementText = Competition.CombinedClass == null
                        ? Competition.StartGroup
                        : participant.AgeGroup.ShortName + " " + participant.Class.ClassShortName;
                    break;
                case WinnerCertificateElementTypes.CompetitionTitle:
                    elementText = Competition.Title;
                    break;
                case WinnerCertificateElementTypes.CoupleName:
                    elementText = participant.Couple.NiceName;
                    break;
                case WinnerCertificateElementTypes.CoupleNameWomanMan:
                    var couple = participant.Couple;
                    elementText = couple.FirstWoman + " " + couple.LastWoman + " / " + couple.FirstMan + " " +
                                  couple.LastMan;
                    break;
                case WinnerCertificateElementTypes.Date:
                    // Uses the competition's start date in the current culture's short date
                    // format, or today's date when no start time is set.
                    elementText = participant.Competition.StartTime.HasValue
                        ? participant.Competition.StartTime.Value.ToShortDateString()
                        : DateTime.Now.ToShortDateString();
                    break;
                case WinnerCertificateElementTypes.EventName:
                    elementText = Competition.Event.Title;
                    break;
                case WinnerCertificateElementTypes.EventPlace:
                    elementText = Competition.Event.Place;
                    break;
                case WinnerCertificateElementTypes.NameOfSupervisor:
                    // Takes the first official whose role id is 5; if there is none, the text
                    // stays empty.
                    OfficialInCompetition supervisor = Competition.Officials.FirstOrDefault(o => o.Role.Id == 5);
                    if (supervisor != null)
                    {
                        elementText = supervisor.Official.NiceName;
                    }

                    break;
                case WinnerCertificateElementTypes.Place:
                    // A participant without a PlaceFrom prints an empty place instead of Place.
                    elementText = participant.PlaceFrom.HasValue ? participant.Place : "";
                    break;
                case WinnerCertificateElementTypes.StaticText:
                    elementText = element.Text;
                    break;
                case WinnerCertificateElementTypes.AgeGroupLong:
                    elementText = participant.Competition.AgeGroup.AgeGroupName;
                    break;
                case WinnerCertificateElementTypes.GroupClassKind:
                    elementText = Competition.AgeGroup.ShortName + " " + Competition.Class.ClassShortName + " " +
                                  Competition.Section.ShortName;
                    break;
                case WinnerCertificateElementTypes.GroupClassKindLong:
                    elementText = Competition.AgeGroup.AgeGroupName + " " + Competition.Class.ClassShortName + " " +
                                  Competition.Section.SectionName;
                    break;
                case WinnerCertificateElementTypes.ManName:
                    elementText = participant.Couple.MansName;
                    break;
                case WinnerCertificateElementTypes.ManFirstName:
                    elementText = participant.Couple.FirstMan;
                    break;
                case WinnerCertificateElementTypes.ManLastName:
                    elementText = participant.Couple.LastMan;
                    break;
                case WinnerCertificateElementTypes.WomanName:
                    elementText = participant.Couple.WomansName;
                    break;
                case WinnerCertificateElementTypes.WomanFirstName:
                    elementText = participant.Couple.FirstWoman;
                    break;
                case WinnerCertificateElementTypes.WomanLastName:
                    elementText = participant.Couple.LastWoman;
                    break;
                case WinnerCertificateElementTypes.CompetitionKind:
                    elementText = Competition.Section.SectionName;
                    break;
                case WinnerCertificateElementTypes.CompetitionKindShort:
                    elementText = Competition.Section.ShortName;
                    break;
                case WinnerCertificateElementTypes.PlaceOwnCompetition:
                    // The place within the participant's own competition is used when it is set;
                    // otherwise the general Place is used.
                    elementText = participant.PlaceFromOwnCompetition.HasValue
                        ? participant.PlaceOwnCompetition
                        : participant.Place;
                    break;
                case WinnerCertificateElementTypes.NameOfAssociate:
                    // Same lookup as the supervisor case, but with role id 4.
                    OfficialInCompetition associate = Competition.Officials.FirstOrDefault(o => o.Role.Id == 4);
                    if (associate != null)
                    {
                        elementText = associate.Official.NiceName;
                    }
                    break;
                case WinnerCertificateElementTypes.NameOfChairperson:
                    // The chairperson is found by the built-in Chairman role id; the text stays
                    // empty if no such official exists.
                    OfficialInCompetition chairPerson = Competition.Officials.FirstOrDefault(o => o.Role.Id == (int)BuiltInRoleType.Chairman);
                    if (chairPerson != null)
                    {
                        elementText = chairPerson.Official.NiceName;
                    }
                    break;
                case WinnerCertificateElementTypes.CountryClub:
                    elementText = participant.Couple.Country;
                    break;
            }

            // The TextAlignment set here is Center. The switch below replaces it for Left, Center
            // and Right, so only Stretch keeps this initial centred alignment.
            TextBlock textBlock = new TextBlock
            {
                FontFamily = new System.Windows.Media.FontFamily(element.FontFamilyString),
                FontWeight = System.Windows.FontWeight.FromOpenTypeWeight(element.FontWeight),
                FontSize = element.FontSize,
                Foreground = new SolidColorBrush(element.Color),
                HorizontalAlignment = element.HorizontalAlignment,
                TextAlignment = System.Windows.TextAlignment.Center,
                Text = elementText,
                VerticalAlignment = element.VerticalAlignment,
            };

            switch (element.HorizontalAlignment)
            {
                case HorizontalAlignment.Center:
                    textBlock.TextAlignment = System.Windows.TextAlignment.Center;
                    break;
                case HorizontalAlignment.Left:
                    textBlock.TextAlignment = System.Windows.TextAlignment.Left;
                    break;
                case HorizontalAlignment.Right:
                    textBlock.TextAlignment = System.Windows.TextAlignment.Right;
                    break;
            }

            AddControlToPage(currentPage, textBlock, element.Left, element.Top);
            // Only positive angles apply a rotation; zero or negative values leave the text
            // upright. As a LayoutTransform, the rotation is applied before layout, so the rotated
            // size takes part in positioning.
            if (element.Rotation > 0)
            {
                textBlock.LayoutTransform = new System.Windows.Media.RotateTransform(element.Rotation);
            }

            // Centred elements ignore element.Left and span from the definition's left margin to
            // its right margin, so the text is centred within that span. Example: PageWidth 21
            // with margins 2 and 1.5 gives a width of DotsFromCm(17.5), starting at DotsFromCm(2).
            if (element.HorizontalAlignment == HorizontalAlignment.Center)
            {
                textBlock.Width = DotsFromCm(PageWidth - winnerCertificateDefinition.LeftMargin - winnerCertificateDefinition.RightMargin);
                FixedPage.SetLeft(textBlock, DotsFromCm(winnerCertificateDefinition.LeftMargin));
                FixedPage.SetTop(textBlock, DotsFromCm(element.Top));
                return;
            }

            // Left, right and stretched elements are placed at element.Left and element.Top,
            // converted to dots.
            FixedPage.SetLeft(textBlock, DotsFromCm(element.Left));
            FixedPage.SetTop(textBlock, DotsFromCm(element.Top));
        }

        /// <summary>
        /// Saves the image as PNG into memory, then gives the BitmapImage a new stream over a copy
        /// of those bytes. The result therefore reads from its own memory stream and not from the
        /// file stream the caller closes.
        /// </summary>
        private BitmapImage ConvertBitmapToBitmapImage(System.Drawing.Image bitmap)
        {
            MemoryStream ms = new MemoryStream();
            bitmap.Save(ms, ImageFormat.Png);

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = new MemoryStream(ms.ToArray());
            image.EndInit();

            return image;
        }
    }
}
