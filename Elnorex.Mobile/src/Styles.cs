/*
 * Holds the app's shared look: font family names, paddings, colours, font sizes and prebuilt
 * Xamarin.Forms Style objects, all as static members of one class. Values that differ by platform
 * go through OnPlatform, which picks the iOS or Android argument from Device.RuntimePlatform and
 * throws on any other platform. Every static field is filled once, in textual order, when the
 * class is first touched, so a field may safely read only fields declared above it. The Style
 * objects at the bottom are built from the colours, fonts and sizes declared earlier. Members
 * written with => return a fresh value on each read.
 */
using System;
using System.Globalization;
using Elnorex.Mobile.Views;
using Elnorex.Mobile.Views.Controls;
using Elnorex.Mobile.Views.Forms;
using Xamarin.Forms;

namespace Elnorex.Mobile
{
    public static class Styles
    {
        /// <summary>
        /// Returns iosValue on iOS and androidValue on Android, and throws on any other
        /// RuntimePlatform. The static fields below call this during type initialization, so that
        /// exception surfaces on first use of Styles, wrapped in a TypeInitializationException.
        /// </summary>
        public static T OnPlatform<T>(T iosValue, T androidValue)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return androidValue;
                case Device.iOS:
                    return iosValue;
                default:
                    throw new Exception("Currently can only be run on Android or iOS");
            }
        }


        /// <summary>
        /// Font family strings differ by platform: iOS takes the font's own name, Android a file
        /// name followed by '#' and the family name.
        /// </summary>
        public static readonly string FontAwesome = OnPlatform("Font Awesome 6 Pro Regular", "FontAwesome.otf#FontAwesome");
        public static readonly string MyriadProRegular = OnPlatform("MyriadPro-Regular", "MyriadPro-Regular.otf#MyriadPro-Regular");
        public static readonly string MyriadProLight = OnPlatform("MyriadPro-Light", "MyriadPro-Light.otf#MyriadPro-Light");

        /// <summary>
        /// Custom format with a two-digit month, a slash and a two-digit day, and no year.
        /// </summary>
        public const string DatePattern = "MM/dd";

        /// <summary>
        /// Mutable int. ListViewRowHeightDouble and the styles that use it copy it once at type
        /// initialization, so a later assignment does not change those copies.
        /// </summary>
        public static int ListViewRowHeight = 50;
        public static double ListViewRowHeightDouble = ListViewRowHeight;
        public static Thickness ListViewRowBottomMargin => new Thickness(0, 0, 0, 1);

        public static double StandardPadding => 20;

        public static Thickness StandardPaddingThickness => new Thickness(StandardPadding);

        public static Thickness StandardHorizontalPaddingThickness => new Thickness(StandardPadding, 0, StandardPadding, 0);

        /// <summary>
        /// On iOS the top padding is doubled, so TopPagePaddingThickness is (20, 40, 20, 20) there
        /// and (20, 20, 20, 20) on Android.
        /// </summary>
        private static readonly double _topPagePadding = OnPlatform(StandardPadding * 2, StandardPadding);
        public static Thickness TopPagePaddingThickness => new Thickness(StandardPadding, _topPagePadding, StandardPadding, StandardPadding);

        public static Thickness StandardParagraphPadding => new Thickness(0, 0, 0, StandardPadding);

        public static double ThinPadding => 10;

        public static Thickness ThinPaddingThickness => new Thickness(ThinPadding);

        public static Thickness ThinLeftPaddingThickness => new Thickness(ThinPadding, 0, 0, 0);

        public static Thickness ThinRightPaddingThickness => new Thickness(0, 0, ThinPadding, 0);

        public static Thickness ThinBottomPaddingThickness => new Thickness(0, 0, 0, ThinPadding);

        /// <summary>
        /// Half of ThinPadding, giving a bottom-only margin of 5.
        /// </summary>
        public static Thickness ExtraThinBottomPaddingThickness => new Thickness(0, 0, 0, ThinPadding / 2.0);

        public static Thickness ThinTopBottomPaddingThickness => new Thickness(0, ThinPadding, 0, ThinPadding);

        /// <summary>
        /// ThinPadding is a double, so / 2 gives 5.0 for the horizontal sides: (5, 10, 5, 10).
        /// </summary>
        public static Thickness ThinPaddingHalfWidthThickness => new Thickness(ThinPadding / 2, ThinPadding, ThinPadding / 2, ThinPadding);

        public static Thickness ThinHorizontalPaddingHalfWidthThickness => new Thickness(ThinPadding / 2, 0, ThinPadding / 2, 0);

        public static Thickness ThinTopBottomLeftPaddingThickness => new Thickness(ThinPadding, ThinPadding, 0, ThinPadding);

        public static Thickness ThinHorizontalPaddingThickness => new Thickness(ThinPadding, 0, ThinPadding, 0);

        /// <summary>
        /// iOS gets the smaller value of each pair: 12 against 14, and for the small size 10
        /// against 12.
        /// </summary>
        public static double FormItemFontSize = OnPlatform(12.0, 14.0);

        public static double FormItemFontSmallSize = OnPlatform(10.0, 12.0);

        public static Thickness MicroLabelPadding => new Thickness(10, 10, 10, 0);

        public static Thickness MicroLabelHorizontalPadding => new Thickness(10, 0, 10, 0);

        /// <summary>
        /// Brand colours are read from ApplicationSettings once, here. GrowLinkWhite and
        /// GrowLinkBlack alias the same two values. BusySpinnerColor, CheckmarkGreen and
        /// ChartStrokeColor reuse settings colours instead of having their own.
        /// </summary>
        public static readonly Color DortaDexWhite = ApplicationSettings.DortaDexWhiteColour;
        public static readonly Color DortaDexBlack = ApplicationSettings.DortaDexBlackColour;
        public static readonly Color GrowLinkWhite = DortaDexWhite;
        public static readonly Color GrowLinkBlack = DortaDexBlack;
        public static readonly Color TabBackgroundColor = ApplicationSettings.TabBackgroundColor;
        public static readonly Color TabSelectColor = ApplicationSettings.TabSelectColor;
        public static readonly Color AccentColour = ApplicationSettings.AccentColour;
        public static readonly Color HyperlinkColor = ApplicationSettings.HyperlinkColor;
        public static readonly Color BusySpinnerColor = ApplicationSettings.HyperlinkColor;
        public static readonly Color Gray = Color.FromHex("f1f1f1");
        public static readonly Color DarkGray = Color.FromHex("aaaaaa");
        public static readonly Color TextColor = Color.FromHex("424242");
        public static readonly Color CheckmarkGreen = ApplicationSettings.AccentColour;

        public static readonly Color ButtonDarkText = ApplicationSettings.ButtonDarkTextColour;

        public static readonly Color ChartStrokeColor = ApplicationSettings.DortaDexBlackColour;
        public static readonly Color ChartFillColor = Color.FromHex("EAEAEA");
        public static readonly Color ChartRangeFillColor = Color.FromHex("EAEAEA");
        public static readonly Color ChartBlackStrokeColor = Color.Black;
        public static readonly Color ChartLightGrayStrokeColor = Color.FromHex("D3D3D3");

        public static readonly Color GaugeBarFillColor = Color.FromHex("21c5fe");
        public static readonly Color GaugeBarBackgroundColor = Color.FromHex("dddddd");

        /// <summary>
        /// Captured from CultureInfo.CurrentCulture when Styles initializes, so a later culture
        /// change is not reflected in these patterns.
        /// </summary>
        public static readonly string LongTimePattern = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
        public static readonly string ShortTimePattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;



        /// <summary>
        /// Platform named sizes for Label, each read once. The public sizes below use one named
        /// step smaller on iOS than on Android. For example, LargeLabelFontSize is Medium on iOS
        /// and Large on Android. ExtraLarge is Large on iOS and 1.5 × Large on Android, and Micro
        /// is 0.8 × Micro on iOS.
        /// </summary>
        private static readonly double _defaultLabelFontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
        private static readonly double _microLabelFontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
        private static readonly double _smallLabelFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
        private static readonly double _mediumLabelFontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        private static readonly double _largeLabelFontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));

        public static readonly double ExtraLargeLabelFontSize = OnPlatform(_largeLabelFontSize, _largeLabelFontSize * 1.5);
        public static readonly double LargeLabelFontSize = OnPlatform(_mediumLabelFontSize, _largeLabelFontSize);
        public static readonly double SmallLabelFontSize = OnPlatform(_microLabelFontSize, _smallLabelFontSize);
        public static readonly double MediumLabelFontSize = OnPlatform(_smallLabelFontSize, _mediumLabelFontSize);
        public static readonly double MicroLabelFontSize = OnPlatform(_microLabelFontSize * 0.8, _microLabelFontSize);

        /// <summary>
        /// The Style objects are public, non-readonly static fields. A Setter keeps the value it
        /// was given, so each style holds the colour, font or size as it stood when Styles
        /// initialized. Moving one of these above the fields it reads would make it pick up their
        /// default values.
        /// </summary>
        public static Style ContentPageStyle = new Style(typeof(ContentPage))
        {
            Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Gray } }
        };

        public static Style NavigationPageStyle = new Style(typeof(NavigationPage))
        {
            Setters =
            {
                new Setter { Property = NavigationPage.BarBackgroundColorProperty, Value = DortaDexBlack },
                new Setter { Property = NavigationPage.BarTextColorProperty, Value = Xamarin.Forms.Color.White }
            }
        };
        public static Style LabelStyle = new Style(typeof(Label))
        {
            Setters = { new Setter { Property = Label.TextColorProperty, Value = TextColor },
                                    new Setter { Property = Label.FontFamilyProperty, Value = MyriadProLight } }
        };

        public static Style FormTitleLabelStyle = new Style(typeof(FormTitleLabel))
        {
            Setters = { new Setter { Property = Label.TextColorProperty, Value = Xamarin.Forms.Color.Silver },
                        new Setter { Property = Label.FontFamilyProperty, Value = MyriadProLight },
                        new Setter { Property = Label.FontSizeProperty, Value = FormItemFontSize } }
        };


        /// <summary>
        /// Uses the raw Large named size on both platforms rather than LargeLabelFontSize, so page
        /// titles are not stepped down on iOS.
        /// </summary>
        public static Style PageTitleLabelStyle = new Style(typeof(Label))
        {
            Setters = { new Setter { Property = Label.TextColorProperty, Value = Xamarin.Forms.Color.White },
                                    new Setter { Property = Label.FontSizeProperty, Value = _largeLabelFontSize },
                                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand },
                                    new Setter { Property = Label.FontFamilyProperty, Value = MyriadProLight } }
        };

        /// <summary>
        /// EnabledLabelStyle and DisabledLabelStyle share the target type, font and size (Small on
        /// iOS, Default on Android). They differ only in text colour, TextColor against DarkGray,
        /// so swapping one for the other changes nothing but the colour.
        /// </summary>
        public static Style EnabledLabelStyle = new Style(typeof(DisableLabel))
        {
            Setters = { new Setter { Property = Label.TextColorProperty, Value = TextColor },
                                    new Setter { Property = Label.FontSizeProperty, Value =OnPlatform(_smallLabelFontSize, _defaultLabelFontSize) },
                                    new Setter { Property = Label.FontFamilyProperty, Value = MyriadProLight } }
        };

        public static Style DisabledLabelStyle = new Style(typeof(DisableLabel))
        {
            Setters = { new Setter { Property = Label.TextColorProperty, Value =DarkGray },
                                    new Setter { Property = Label.FontSizeProperty, Value =OnPlatform(_smallLabelFontSize, _defaultLabelFontSize) },
                                    new Setter { Property = Label.FontFamilyProperty, Value = MyriadProLight } }
        };

        /// <summary>
        /// EntryStyle and DoneEntryStyle have identical setters for different target types, so a
        /// change to one is not picked up by the other. HeightRequest takes ListViewRowHeight,
        /// which makes entries as tall as 50-unit list rows.
        /// </summary>
        public static Style EntryStyle = new Style(typeof(Entry))
        {
            Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value=Xamarin.Forms.Color.White },
                                    new Setter { Property = Entry.TextColorProperty, Value =TextColor },
                                    new Setter { Property = VisualElement.HeightRequestProperty, Value =ListViewRowHeight },
                                    new Setter { Property = Entry.FontFamilyProperty, Value = MyriadProLight } }
        };

        public static Style DoneEntryStyle = new Style(typeof(DoneEntry))
        {
            Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value=Xamarin.Forms.Color.White },
                                    new Setter { Property = Entry.TextColorProperty, Value =TextColor },
                                    new Setter { Property = VisualElement.HeightRequestProperty, Value =ListViewRowHeight },
                                    new Setter { Property = Entry.FontFamilyProperty, Value = MyriadProLight } }
        };

        public static Style StackLayoutStyle = new Style(typeof(StackLayout))
        {
            Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value=Xamarin.Forms.Color.Transparent } }
        };

        public static Style ListViewStyle = new Style(typeof(ListView))
        {
            Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Xamarin.Forms.Color.Transparent } }
        };

        /// <summary>
        /// A fixed HeightRequest of 30 combined with ThinPaddingThickness of 10 on every side
        /// leaves 10 units of inner height for content.
        /// </summary>
        public static Style FormItemStyle = new Style(typeof(StackLayout))
        {
            Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value=Xamarin.Forms.Color.White },
                                    new Setter { Property = VisualElement.HeightRequestProperty, Value =30 },
                                    new Setter { Property = Layout.PaddingProperty, Value = ThinPaddingThickness } }
        };

        /// <summary>
        /// Sets only the row height, taken from ListViewRowHeight as it stood at type
        /// initialization.
        /// </summary>
        public static Style NoSeparatorsListViewStyle = new Style(typeof(NoSeparatorsListView))
        {
            Setters = { new Setter { Property = Xamarin.Forms.ListView.RowHeightProperty, Value = ListViewRowHeight } }
        };
        /// <summary>
        /// Background comes directly from ApplicationSettings and text colour from ButtonDarkText,
        /// both read at initialization.
        /// </summary>
        public static Style GradientButtonStyle = new Style(typeof(GradientButton))
        {
            Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = ApplicationSettings.GradientButtonBackgroundColor },
                                    new Setter { Property = Button.FontFamilyProperty, Value = MyriadProLight },
                                    new Setter { Property = Button.TextColorProperty, Value = ButtonDarkText } }
        };
    }
}
