/*
 * Builds the app's keyed colours and styles for Xamarin.Forms and merges them into the running
 * application's resources. The static constructor fixes two brand colours, one font family and
 * three font sizes before any member is used, and the style-building code reads those shared
 * values. InitializeStyles composes some styles inline and gets others from the private Init
 * helpers. It registers each one under a string key and adds the whole dictionary to
 * Application.Current.Resources. It must therefore run once an Application instance exists and
 * before pages look those keys up.
 */
using Xamarin.Forms;

namespace obbeRa
{
    public partial class StyleInitializer
    {
        /// <summary>
        /// These colours are public and can be changed. A change made before InitializeStyles runs
        /// flows into every style that reads them. After that call the registered entries keep the
        /// earlier value, because Color is a struct and is copied into each setter and dictionary
        /// entry.
        /// </summary>
        public static Color PrimaryColor;
        public static Color AccentColor;
        /// <summary>
        /// Read by every style here that sets a font family, so changing it retargets all of them
        /// at once.
        /// </summary>
        static string fontFamily;
        /// <summary>
        /// A size of 14, shared by InitDialogButtonStyle and InitLabelButtonStyle so button-looking
        /// text renders at one size.
        /// </summary>
        static int _buttonFontSize;
        /// <summary>
        /// A size of 12, read only by InitLinkLabelStyle.
        /// </summary>
        static int _linkLabelButtonFontSize;
        /// <summary>
        /// A base size of 14. InitCardHeaderLabelStyle adds 4 to it, giving 18, while the
        /// sub-header, label and entry styles use it unchanged.
        /// </summary>
        static int _labelFontSize;

        /// <summary>
        /// Runs once, before the first access to any static member, so the fields are set before
        /// InitializeStyles or any Init helper reads them.
        /// </summary>
        static StyleInitializer()
        {
            // Six-digit hex strings give opaque RGB colours. PrimaryColor becomes the navigation
            // bar background, and AccentColor the text colour of the link, dialog and label-button
            // styles.
            PrimaryColor = Color.FromHex("475770");
            AccentColor = Color.FromHex("b13b18");
            fontFamily = "Roboto";
            _buttonFontSize = 14;
            _linkLabelButtonFontSize = 12;
            _labelFontSize = 14;
        }

        /// <summary>
        /// Every style is added with a key, which makes it explicit: it applies only to controls
        /// that reference that key, never to all controls of its type. Keys are case-sensitive, and
        /// some begin in lower case ("cardHeaderLabelStyle", "switchLabel", "settingsGrid"). Adding
        /// a key that is already in the dictionary throws.
        /// </summary>
        public static void InitializeStyles()
        {
            ResourceDictionary appResources = new ResourceDictionary();
            Style buttonStyle = new Style(typeof(Button));
            buttonStyle.Setters.Add(new Setter() { Property = Button.TextColorProperty, Value = Color.White });
            buttonStyle.Setters.Add(new Setter() { Property = Button.BackgroundColorProperty, Value = PrimaryColor });
            buttonStyle.Setters.Add(new Setter() { Property = Button.FontFamilyProperty, Value = fontFamily });

            Style imageButtonStyle = new Style(typeof(ImageButton));
            imageButtonStyle.Setters.Add(new Setter() { Property = Button.BackgroundColorProperty, Value = Color.Transparent });

            Style dialogButtonStyle = new Style(typeof(Button));
            dialogButtonStyle.Setters.Add(new Setter() { Property = Button.TextColorProperty, Value = AccentColor });
            dialogButtonStyle.Setters.Add(new Setter() { Property = Button.BackgroundColorProperty, Value = Color.Transparent });
            dialogButtonStyle.Setters.Add(new Setter() { Property = Button.BorderColorProperty, Value = Color.Transparent });
            dialogButtonStyle.Setters.Add(new Setter() { Property = Button.OpacityProperty, Value = 0 });
            dialogButtonStyle.Setters.Add(new Setter() { Property = Button.FontFamilyProperty, Value = fontFamily });

            // Each platform branch keeps the value 14, so leftNavLabelStyle and ListCardLabel get
            // 14 on iOS, Android and any other platform.
            double pickerFontSize = 14;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    pickerFontSize = 14;
                    break;
                case Device.Android:
                    pickerFontSize = 14;
                    break;
            }

            Style leftNavLabelStyle = new Style(typeof(Label));
            leftNavLabelStyle.Setters.Add(new Setter() { Property = Label.FontFamilyProperty, Value = fontFamily });
            leftNavLabelStyle.Setters.Add(new Setter() { Property = Label.FontSizeProperty, Value = pickerFontSize });

            Style switchLabel = new Style(typeof(Label));
            switchLabel.Setters.Add(new Setter() { Property = Label.FontFamilyProperty, Value = fontFamily });
            // NamedSize.Small is resolved to a point size for a Label on the current platform.
            switchLabel.Setters.Add(new Setter() { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            switchLabel.Setters.Add(new Setter() { Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center });

            // A bold 14-point heading for list cards, paired with ListCardLabel's 14-point gray
            // body text.
            Style ListCardHeader = new Style(typeof(Label))
            {
                Setters = { 
                    new Setter() { Property = Label.FontFamilyProperty, Value = fontFamily },
                    new Setter() { Property = Label.FontSizeProperty, Value = 14 },
                    new Setter() { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }
                }
            };

            Style ListCardLabel = new Style(typeof(Label))
            {
                Setters = {
                    new Setter() { Property = Label.FontFamilyProperty, Value = fontFamily },
                    new Setter() { Property = Label.FontSizeProperty, Value = pickerFontSize },
                    new Setter() { Property = Label.TextColorProperty, Value = Color.Gray }
                }
            };

            // Thickness takes left, top, right and bottom. On Android and other platforms the
            // defaults apply: a gray border with 8-unit side margins and 4 units above and below.
            // iOS uses a lighter Silver border and drops the side margins to 0.
            Color border = Color.Gray;
            Thickness thickness = new Thickness(8, 4, 8, 4);
            double scale = 1;

            if (Device.RuntimePlatform == Device.iOS)
            {
                thickness = new Thickness(0, 4, 0, 4);
                border = Color.Silver;
                scale = 0.6;
            }

            // Zero padding with clipping turned on lets content reach the 4-unit rounded corners
            // without being drawn past the frame's edge. The frame fills the available width
            // horizontally.
            Style FrameCardStyle = new Style(typeof(Frame))
            {
                Setters = {
                    new Setter() { Property = Frame.IsClippedToBoundsProperty, Value = true },
                    new Setter() { Property = Frame.HasShadowProperty, Value = true },
                    new Setter() { Property = Frame.BorderColorProperty, Value = border },
                    new Setter() { Property = Frame.BackgroundColorProperty, Value = Color.White },
                    new Setter() { Property = Frame.PaddingProperty, Value = 0 },
                    new Setter() { Property = Frame.MarginProperty, Value = thickness },
                    new Setter() { Property = Frame.CornerRadiusProperty, Value = 4 },
                    new Setter() { Property = Frame.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand }
                }
            };

            // Bold text at 18 points, the largest fixed size among the card styles.
            Style CardText = new Style(typeof(Label))
            {
                Setters = {
                    new Setter() { Property = Label.FontFamilyProperty, Value = fontFamily },
                    new Setter() { Property = Label.FontSizeProperty, Value = 18 },
                    new Setter() { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }
                }
            };

            // Sets only the family and a 14-point size, with no font attributes.
            Style CardBoldText = new Style(typeof(Label))
            {
                Setters = {
                    new Setter() { Property = Label.FontFamilyProperty, Value = fontFamily },
                    new Setter() { Property = Label.FontSizeProperty, Value = 14 }
                }
            };

            Style CardSubText = new Style(typeof(Label))
            {
                Setters = {
                    new Setter() { Property = Label.FontFamilyProperty, Value = fontFamily },
                    new Setter() { Property = Label.FontSizeProperty, Value = 14 },
                    new Setter() { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }
                }
            };

            // Spacing between a picker's image and its neighbour. By default it is 4 units on the
            // right; on iOS it moves to 4 units below.
            Thickness imageThickness = new Thickness(0, 0, 4, 0);
            if (Device.RuntimePlatform == Device.iOS)
            {
                imageThickness = new Thickness(0, 0, 0, 4);
            }

            // A 16-unit square image pinned to the end of its row and centred vertically.
            // DateTimePickerImageStyle below uses the same layout at 24 units, without a margin.
            Style PickerImageStyle = new Style(typeof(Image))
            {
                Setters = {
                    new Setter() { Property = Image.HeightRequestProperty, Value = 16 },
                    new Setter() { Property = Image.WidthRequestProperty, Value = 16 },
                    new Setter() { Property = Image.HorizontalOptionsProperty, Value = LayoutOptions.End },
                    new Setter() { Property = Image.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter() { Property = Image.MarginProperty, Value = imageThickness }
                }
            };

            Style DateTimePickerImageStyle = new Style(typeof(Image))
            {
                Setters = {
                    new Setter() { Property = Image.HeightRequestProperty, Value = 24 },
                    new Setter() { Property = Image.WidthRequestProperty, Value = 24 },
                    new Setter() { Property = Image.HorizontalOptionsProperty, Value = LayoutOptions.End },
                    new Setter() { Property = Image.VerticalOptionsProperty, Value = LayoutOptions.Center }
                }
            };

            double switchScale = 1;
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    switchScale = 1;
                    break;
            }
            Style switchControlStyle = new Style(typeof(Switch));
            switchControlStyle.Setters.Add(new Setter() { Property = Switch.ScaleProperty, Value = switchScale });


            // Each Init helper builds a new Style on every call. The two colours are stored here
            // under the Evvemex keys, and the same values are also stored under PrimaryColor and
            // AccentColor further down.
            appResources.Add("EvvemexRedColor", AccentColor );
            appResources.Add("EvvemexBlueColor", PrimaryColor );
            appResources.Add("ListCardHeader", ListCardHeader);
            appResources.Add("ListCardLabel", ListCardLabel);
            appResources.Add("FrameCardStyle", FrameCardStyle);
            appResources.Add("CardText", CardText);
            appResources.Add("CardBoldText", CardBoldText);
            appResources.Add("PickerImageStyle", PickerImageStyle);
            appResources.Add("DateTimePickerImageStyle", DateTimePickerImageStyle);
            appResources.Add("DialogButtonStyle", InitDialogButtonStyle());
            appResources.Add("LabelButtonStyle", InitLabelButtonStyle());
            appResources.Add("GridFormStyle", InitGridFormStyle());
            appResources.Add("ActionListGridStyle", InitActionListGridStyle());
            appResources.Add("GutterImageStyle", InitGutterImageStyle());
            appResources.Add("CardViewStyle", InitCardViewFrameStyle());
            appResources.Add("cardHeaderLabelStyle", InitCardHeaderLabelStyle());
            appResources.Add("CardSubHeaderLabelStyle", InitCardSubHeaderLabelStyle());
            appResources.Add("CardSeparatorStyle", InitCardSeparatorStyle());
            // The same colours are also registered under the Evvemex keys above, so pages using
            // either name resolve the same value.
            appResources.Add("PrimaryColor", PrimaryColor);
            appResources.Add("AccentColor", AccentColor);
            appResources.Add("switchLabel", switchLabel);
            appResources.Add("cardListGridStyle", InitCardListGridStyle());
            appResources.Add("settingsGrid", InitSettingsGridStyle());
            appResources.Add("LinkLabelStyle", InitLinkLabelStyle());

            // Adding a ResourceDictionary merges it into the application's resources instead of
            // storing one keyed entry, so every key above resolves app-wide. If
            // Application.Current is still null, this line throws.
            Application.Current.Resources.Add(appResources);
        }

        /// <summary>
        /// Underlined, bold 12-point text in the accent colour, for labels styled as links.
        /// </summary>
        static Style InitLinkLabelStyle()
        {
            Style linkLabelStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter() { Property = Label.TextColorProperty, Value = AccentColor},
                    new Setter() { Property = Label.FontSizeProperty, Value = _linkLabelButtonFontSize},
                    new Setter() { Property = Label.FontFamilyProperty, Value = fontFamily},
                    new Setter() { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter() { Property = Label.TextDecorationsProperty, Value = TextDecorations.Underline }
                }
            };
            return linkLabelStyle;
        }

        /// <summary>
        /// A 16-unit margin on every side with 6 units between rows. Column spacing keeps the Grid
        /// default.
        /// </summary>
        static Style InitSettingsGridStyle()
        {
            Style gridStyle = new Style(typeof(Grid))
            {
                Setters = {
                    new Setter() { Property = Grid.MarginProperty, Value = new Thickness(16)},
                    new Setter() { Property = Grid.RowSpacingProperty, Value = 6}
                }
            };
            return gridStyle;
        }

        /// <summary>
        /// Sets the selected tab colour of a TabbedPage to the accent colour.
        /// </summary>
        static Style InitTabbedPageStyle()
        {
            Style tabStyle = new Style(typeof(TabbedPage))
            {
                Setters = {
                    new Setter() { Property = TabbedPage.SelectedTabColorProperty, Value = AccentColor }
                }
            };
            return tabStyle;
        }

        /// <summary>
        /// Repeats the colour, opacity and font setters of the inline dialogButtonStyle and adds a
        /// 14-point size and uppercase text. This version is the one registered as
        /// DialogButtonStyle.
        /// </summary>
        static Style InitDialogButtonStyle()
        {
            Style linkButtonStyle = new Style(typeof(Button))
            {
                Setters = {
                    new Setter() { Property = Button.TextColorProperty, Value = AccentColor},
                    new Setter() { Property = Button.BackgroundColorProperty, Value = Color.Transparent},
                    new Setter() { Property = Button.BorderColorProperty, Value = Color.Transparent},
                    new Setter() { Property = Button.OpacityProperty, Value = 0},
                    new Setter() { Property = Button.FontFamilyProperty, Value = fontFamily },
                    new Setter() { Property = Button.FontSizeProperty, Value = _buttonFontSize},
                    new Setter() { Property = Button.TextTransformProperty, Value = TextTransform.Uppercase}
                }
            };
            return linkButtonStyle;
        }

        /// <summary>
        /// A plain label at the base 14-point size in the shared font family.
        /// </summary>
        static Style InitLabelStyle()
        {
            Style labelStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter() { Property = Label.FontFamilyProperty, Value = fontFamily},
                    new Setter() { Property = Label.FontSizeProperty, Value = _labelFontSize}
                }
            };
            return labelStyle;
        }

        /// <summary>
        /// A 24-unit square image at the end of its row, centred vertically.
        /// </summary>
        static Style InitPickerArrowImageStyle()
        {
            Style arrowImageStyle = new Style(typeof(Image))
            {
                Setters = {
                    new Setter() { Property = Image.HeightRequestProperty, Value = 24 },
                    new Setter() { Property = Image.WidthRequestProperty, Value = 24 },
                    new Setter() { Property = Image.HorizontalOptionsProperty, Value = LayoutOptions.End },
                    new Setter() { Property = Image.VerticalOptionsProperty, Value = LayoutOptions.Center }
                }
            };

            return arrowImageStyle;
        }

        /// <summary>
        /// Sets only the font size, at the base 14 points, leaving the Entry's font family at its
        /// default.
        /// </summary>
        static Style InitEntryStyle()
        {
            Style entryStyle = new Style(typeof(Entry))
            {
                Setters = {
                    new Setter() { Property = Entry.FontSizeProperty, Value = _labelFontSize}
                }
            };
            return entryStyle;
        }

        /// <summary>
        /// Uses a 16-unit margin and no padding on every platform. Only iOS adds 8-unit row and
        /// column spacing; elsewhere the Grid's own default spacing applies.
        /// </summary>
        static Style InitGridFormStyle()
        {
            Style formGridStyle = new Style(typeof(Grid));
            formGridStyle.Setters.Add(new Setter() { Property = Grid.MarginProperty, Value = new Thickness(16) });
            formGridStyle.Setters.Add(new Setter() { Property = Grid.PaddingProperty, Value = 0 });
            if (Device.RuntimePlatform == Device.iOS)
            {
                formGridStyle.Setters.Add(new Setter() { Property = Grid.ColumnSpacingProperty, Value = 8 });
                formGridStyle.Setters.Add(new Setter() { Property = Grid.RowSpacingProperty, Value = 8 });
            }
            return formGridStyle;
        }

        /// <summary>
        /// Margin of 16 left, 4 top, 16 right and 16 bottom, with 20 units between columns and no
        /// padding.
        /// </summary>
        static Style InitActionListGridStyle()
        {
            Style gridStyle = new Style(typeof(Grid));
            gridStyle.Setters.Add(new Setter() { Property = Grid.MarginProperty, Value = new Thickness(16,4,16,16) });
            gridStyle.Setters.Add(new Setter() { Property = Grid.PaddingProperty, Value = 0 });
            gridStyle.Setters.Add(new Setter() { Property = Grid.ColumnSpacingProperty, Value = 20 });
            return gridStyle;
        }

        /// <summary>
        /// A uniform 8-unit margin and no padding.
        /// </summary>
        static Style InitCardListGridStyle()
        {
            Style gridStyle = new Style(typeof(Grid));
            gridStyle.Setters.Add(new Setter() { Property = Grid.MarginProperty, Value = new Thickness(8) });
            gridStyle.Setters.Add(new Setter() { Property = Grid.PaddingProperty, Value = 0 });
            return gridStyle;
        }


        /// <summary>
        /// A 24-unit square icon centred in its cell, pushed down 8 units by its top margin.
        /// </summary>
        static Style InitGutterImageStyle()
        {
            Style imageStyle = new Style(typeof(Image));
            imageStyle.Setters.Add(new Setter() { Property = Image.WidthRequestProperty, Value = 24 });
            imageStyle.Setters.Add(new Setter() { Property = Image.HeightRequestProperty, Value = 24 });
            imageStyle.Setters.Add(new Setter() { Property = Image.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            imageStyle.Setters.Add(new Setter() { Property = Image.VerticalOptionsProperty, Value = LayoutOptions.Center });
            imageStyle.Setters.Add(new Setter() { Property = Image.MarginProperty, Value = new Thickness(0, 8,0,0) });
            return imageStyle;
        }

        /// <summary>
        /// A navigation bar with a PrimaryColor background and white title text.
        /// </summary>
        static Style InitNavPageStyle()
        {
            Style pageStyle = new Style(typeof(NavigationPage));

            pageStyle.Setters.Add(new Setter() { Property = NavigationPage.BarBackgroundColorProperty, Value = PrimaryColor });
            pageStyle.Setters.Add(new Setter() { Property = NavigationPage.BarTextColorProperty, Value = Color.White });

            return pageStyle;
        }

        /// <summary>
        /// The border is dark gray #727272 by default and a lighter #BCBCBC on iOS. Unlike
        /// FrameCardStyle, it sets no margin or background colour.
        /// </summary>
        static Style InitCardViewFrameStyle()
        {
            Color borderColor = Color.FromHex("#727272");
            if (Device.RuntimePlatform == Device.iOS)
            {
                borderColor = Color.FromHex("#BCBCBC");
            }
            Style frameStyle = new Style(typeof(Frame))
            {
                Setters = {
                    new Setter() { Property = Frame.HasShadowProperty, Value = true},
                    new Setter() { Property = Frame.PaddingProperty, Value = 0 },
                    new Setter() { Property = Frame.CornerRadiusProperty, Value = 4 },
                    new Setter() { Property = Frame.BorderColorProperty, Value = borderColor},
                    new Setter() { Property = Frame.IsClippedToBoundsProperty, Value = true }

                }
            };
            return frameStyle;
        }

        /// <summary>
        /// Black text at _labelFontSize + 4, which is 18 with the constructor's value of 14.
        /// </summary>
        static Style InitCardHeaderLabelStyle()
        {
            Style labelStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter() { Property = Label.FontFamilyProperty, Value = fontFamily},
                    new Setter() { Property = Label.FontSizeProperty, Value = _labelFontSize + 4},
                    new Setter() { Property = Label.TextColorProperty, Value = Color.Black},
                }
            };
            return labelStyle;
        }

        /// <summary>
        /// The same setters as the header style, but at the base 14-point size.
        /// </summary>
        static Style InitCardSubHeaderLabelStyle()
        {
            Style labelStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter() { Property = Label.FontFamilyProperty, Value = fontFamily},
                    new Setter() { Property = Label.FontSizeProperty, Value = _labelFontSize},
                    new Setter() { Property = Label.TextColorProperty, Value = Color.Black},
                }
            };
            return labelStyle;
        }

        /// <summary>
        /// A ContentView 1 unit high and full width, filled light gray (#EEEEEE), so it draws as a
        /// thin horizontal line.
        /// </summary>
        static Style InitCardSeparatorStyle()
        {
            Style style = new Style(typeof(ContentView))
            {
                Setters = {
                    new Setter() { Property = ContentView.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand},
                    new Setter() { Property = ContentView.BackgroundColorProperty, Value = Color.FromHex("#EEEEEE")},
                    new Setter() { Property = ContentView.HeightRequestProperty, Value = 1},
                }
            };
            return style;
        }

        /// <summary>
        /// Gives a Label the accent colour, 14-point size and uppercase text of DialogButtonStyle,
        /// and also makes it bold.
        /// </summary>
        static Style InitLabelButtonStyle()
        {
            Style linkLabelStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter() { Property = Label.TextColorProperty, Value = AccentColor},
                    new Setter() { Property = Label.FontSizeProperty, Value = _buttonFontSize},
                    new Setter() { Property = Label.FontFamilyProperty, Value = fontFamily},
                    new Setter() { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold  },
                    new Setter() { Property = Label.TextTransformProperty, Value = TextTransform.Uppercase }
                }
            };
            return linkLabelStyle;
        }
    }
}
