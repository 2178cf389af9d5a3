/*
 * Describes one positioned, styled element of a winner certificate and keeps the values that
 * serialization cannot carry in text form. Geometry is stored in centimetres. The pixel properties
 * convert in both directions through the centimetre setters, so one change raises both
 * notifications. Font family and colour are kept as strings, and the FontFamily object is rebuilt
 * from its name when first read.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Newtonsoft.Json;

namespace Scrutinus.Dialogs.DialogViewModels
{
    /// <summary>
    /// What an element of a winner certificate shows.
    /// </summary>
    public enum WinnerCertificateElementTypes
    {
        /// <summary>
        /// Both the binary formatter and Json.NET by default store these values as numbers.
        /// Inserting or reordering members would therefore change the meaning of saved
        /// certificates.
        /// </summary>
        AgeGroup,
        AgeGroupLong,
        Class,
        CompetitionKind,
        CompetitionKindShort,
        CompetitionTitle,
        CountryClub,
        CoupleName,
        CoupleNameWomanMan,
        Date,
        EventName,
        EventPlace,
        GroupClassKind,
        GroupClassKindLong,
        ManFirstName,
        ManLastName,
        ManName,
        NameOfAssociate,
        NameOfChairperson,
        NameOfSupervisor,
        Picture,
        Place,
        PlaceOwnCompetition,
        StaticText,
        Text,
        WomanFirstName,
        WomanLastName,
        WomanName
    }

    /// <summary>
    /// One element of a winner certificate. Position and size are kept in cm; the *InPixel
    /// properties give them in WPF units (96 per inch) for the designer canvas. The font family
    /// is stored by name (FontFamilyString) and the colour as text, because neither type can be
    /// serialized.
    /// </summary>
    [Serializable]
    public class WinnerCertificateElement : INotifyPropertyChanged
    {
        /// <summary>
        /// 96 WPF units per inch divided by 2.54 cm per inch gives about 37.795 units per
        /// centimetre.
        /// </summary>
        private const double PixelPerCm = 96d / 2.54;

        private WinnerCertificateElementTypes elementType;
        private string text;
        private double left;
        private double top;
        private double width;
        private double height;
        private double rotation;
        /// <summary>
        /// Only the string is serialized. Color.ToString gives the #AARRGGBB text that
        /// ColorConverter parses back in the getter.
        /// </summary>
        private string color = Colors.Black.ToString();
        private string fontFamilyString = "Arial";
        private double fontSize = 15.0;
        private int fontWeight = 400;
        private HorizontalAlignment horizontalAlignment;
        private VerticalAlignment verticalAlignment;

        /// <summary>
        /// Not serialized, so after loading it is null until the FontFamily getter builds it from
        /// FontFamilyString.
        /// </summary>
        [NonSerialized]
        private FontFamily fontFamily;

        [NonSerialized]
        private FrameworkElement uiElementOnCanvas;

        /// <summary>
        /// The event's backing field is excluded, so subscribed handlers are not serialized along
        /// with the element.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public WinnerCertificateElementTypes ElementType
        {
            get { return elementType; }
            set { elementType = value; OnPropertyChanged(nameof(ElementType)); }
        }

        public string Text
        {
            get { return text; }
            set { text = value; OnPropertyChanged(nameof(Text)); }
        }

        public double Left
        {
            get { return left; }
            // Both names are raised, so bindings to Left and to LeftInPixel update together. The
            // same holds for Top, Width and Height.
            set { left = value; OnPropertyChanged(nameof(Left), nameof(LeftInPixel)); }
        }

        public double Top
        {
            get { return top; }
            set { top = value; OnPropertyChanged(nameof(Top), nameof(TopInPixel)); }
        }

        public double Width
        {
            get { return width; }
            set { width = value; OnPropertyChanged(nameof(Width), nameof(WidthInPixel)); }
        }

        public double Height
        {
            get { return height; }
            set { height = value; OnPropertyChanged(nameof(Height), nameof(HeightInPixel)); }
        }

        [JsonIgnore]
        public double LeftInPixel
        {
            // Example: Left = 2 cm gives 2 × 37.795 ≈ 75.59 units.
            get { return Left * PixelPerCm; }
            // The value is written through Left, so the centimetre value stays the stored one and
            // both notifications fire.
            set { Left = value / PixelPerCm; }
        }

        [JsonIgnore]
        public double TopInPixel
        {
            get { return Top * PixelPerCm; }
            set { Top = value / PixelPerCm; }
        }

        [JsonIgnore]
        public double WidthInPixel
        {
            get { return Width * PixelPerCm; }
            set { Width = value / PixelPerCm; }
        }

        [JsonIgnore]
        public double HeightInPixel
        {
            get { return Height * PixelPerCm; }
            set { Height = value / PixelPerCm; }
        }

        public double Rotation
        {
            get { return rotation; }
            set { rotation = value; OnPropertyChanged(nameof(Rotation)); }
        }

        public Color Color
        {
            // The colour is parsed from the stored text on every read.
            get { return (Color)ColorConverter.ConvertFromString(color); }
            set { color = value.ToString(); OnPropertyChanged(nameof(Color)); }
        }

        [JsonIgnore]
        public FontFamily FontFamily
        {
            // Built once from the stored name and then cached until the setter replaces it.
            get { return fontFamily ?? (fontFamily = new FontFamily(FontFamilyString)); }
            // The setter keeps the name in FontFamilyString, because only the name is serialized.
            // The FontFamilyString setter raises its own notification as well.
            set { fontFamily = value; FontFamilyString = value?.Source; OnPropertyChanged(nameof(FontFamily)); }
        }

        public string FontFamilyString
        {
            get { return fontFamilyString; }
            set { fontFamilyString = value; OnPropertyChanged(nameof(FontFamilyString)); }
        }

        public double FontSize
        {
            get { return fontSize; }
            set { fontSize = value; OnPropertyChanged(nameof(FontSize)); }
        }

        public int FontWeight
        {
            get { return fontWeight; }
            set { fontWeight = value; OnPropertyChanged(nameof(FontWeight)); }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get { return horizontalAlignment; }
            set { horizontalAlignment = value; OnPropertyChanged(nameof(HorizontalAlignment)); }
        }

        public VerticalAlignment VerticalAlignment
        {
            get { return verticalAlignment; }
            set { verticalAlignment = value; OnPropertyChanged(nameof(VerticalAlignment)); }
        }

        [JsonIgnore]
        public FrameworkElement UiElementOnCanvas
        {
            get { return uiElementOnCanvas; }
            // This is the designer's canvas control for the element. It raises no notification and
            // is neither serialized nor written to JSON.
            set { uiElementOnCanvas = value; }
        }

        /// <summary>
        /// params lets one setter raise several property names, one event per name, in the order
        /// given.
        /// </summary>
        private void OnPropertyChanged(params string[] propertyNames)
        {
            foreach (var propertyName in propertyNames)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
