/*
 * Supplies one brand's login view, About and Support screens, background images and color palette
 * by overriding the base brand manager. The two table builders take fontFamily, fontSize and
 * magrin from outside the class. Each builds label cells whose taps run commands (version history,
 * dialing, sending logs, opening the dealer page), groups them into titled sections and wraps them
 * in a ColoredTableView. The color getters reuse three values: dark text 48,60,73, gray
 * 175,175,175 and accent 228,0,69.
 */
using AutoGRAPHMobile.BrandView;
using Xamarin.Forms;
using XamarinCustomRenderers;
using XamarinLibrary;
using XamarinLibrary.Dependency;
using static AutoGRAPHMobile.Resources.AGResources;
using static XamarinLibrary.ManagerUserDialogs;
using static XamarinLibrary.XamarinUtility;

namespace AutoGRAPHMobile.Classes.Brands
{
    public class ManBrandManager : BaseBrandManager
    {
        public ManBrandManager()
        {
            // The start type is JalvaFen even though the class is named for another brand; other
            // code that branches on typeStartApp sees this value, not a Man-specific one.
            typeStartApp = Classes.TypeStartApp.JalvaFen;
            // NameApp is passed as the app name to both e-mail helpers below, so it reaches the
            // support mail and the log mails.
            NameApp = "Fleet Brand";
        }

        internal override ILoginData GetLoginView()
        {
            return new ManLoginView();
        }

        /// <summary>
        /// Builds the About page with four sections in the order version, phones, e-mail and
        /// dealers. cAllWhatsNew comes from the caller and runs when the version-history row is
        /// tapped.
        /// </summary>
        internal override TableView GetAbout(Command cAllWhatsNew)
        {
            Color separatorColor = Color.FromRgb(175, 175, 175);
            Color colorInfo = Color.FromRgb(48, 60, 73);
            // The version text is read once here, and the label keeps that value for the life of
            // the table.
            IManagerVersion managerVersion = DependencyService.Get<IManagerVersion>();
            ViewCell app = new ViewCell
            {
                View = new Label
                {
                    FontFamily = fontFamily,
                    Text = managerVersion.Version,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = fontSize,
                    TextColor = colorInfo,
                    Margin = magrin
                }
            };

            ViewCellTapped showWhatsNew = new ViewCellTapped
            {
                View = new Label
                {
                    FontFamily = fontFamily,
                    Text = $"{StringVersionHistory}...",
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = fontSize,
                    TextColor = colorInfo,
                    Margin = magrin
                },
                Command = cAllWhatsNew
            };

            // The label shows a formatted number while the command dials the digits-only form, so
            // the two strings must be edited together.
            ViewCellTapped phoneCell = new ViewCellTapped
            {
                View = new Label
                {
                    FontFamily = fontFamily,
                    Text = "8-800-000-00-00",
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = fontSize,
                    TextColor = colorInfo,
                    Margin = magrin
                },
                Command = new Command(() => CallNumber("88000000000"))
            };

            // Tapping the e-mail row does not open a compose screen. It shows the send-logs alert,
            // and the logs go out from its callback, the same flow as the Support page's send-logs
            // row.
            ViewCellTapped emailCell = new ViewCellTapped
            {
                View = new Label
                {
                    FontFamily = fontFamily,
                    FontSize = fontSize,
                    Text = "support@fleetbrand.example",
                    TextColor = colorInfo,
                    Margin = magrin,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                },
                Command = new Command(() =>
                {
                    UserDialogsInstanceAlert(StringReasonSendLogs, StringSendLogs, () =>
                    {
                        AgmUtility.SendLogsToEmail("support@fleetbrand.example", NameApp);
                    });
                })
            };

            // The displayed text and the opened URI are separate literals and must stay in step.
            ViewCellTapped dealerCell = new ViewCellTapped
            {
                View = new Label
                {
                    FontFamily = fontFamily,
                    FontSize = fontSize,
                    Text = "https://www.fleetbrand.example/dealership.html",
                    TextColor = colorInfo,
                    Margin = magrin,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                },
                Command = new Command(() => { Device.OpenUri(new System.Uri("https://www.fleetbrand.example/dealership.html")); })
            };


            // Section titles are uppercased resource strings. TextColor is set after each
            // initializer, giving every header the same gray as the separators.
            TableSection infoSection = new TableSection(StringVersion.ToUpper())
            {
                app,
                showWhatsNew
            };
            infoSection.TextColor = separatorColor;

            TableSection phoneSection = new TableSection(StringPhones.ToUpper())
            {
                phoneCell

            };
            phoneSection.TextColor = separatorColor;

            TableSection emailSection = new TableSection(StringEMail.ToUpper())
            {
                emailCell
            };
            emailSection.TextColor = separatorColor;

            TableSection dealerSection = new TableSection(StringOurDealers.ToUpper())
            {
                dealerCell
            };
            dealerSection.TextColor = separatorColor;
            // ColoredTableView uses the shared font family for section headers, and HasUnevenRows
            // lets labels of different heights size their own rows.
            TableView tableView = new ColoredTableView()
            {
                TableSectionFontFamily = fontFamily,
                Root = new TableRoot("Table Title")
                {
                    infoSection,
                    phoneSection,
                    emailSection,
                    dealerSection
                },

                BackgroundColor = Color.Transparent,
                HasUnevenRows = true,
                SeparatorColor = separatorColor,
                Intent = TableIntent.Form,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            return tableView;
        }

        /// <summary>
        /// Builds the Support page as one section with two rows: one opens a mail to support, and
        /// the other sends logs once the alert's callback runs.
        /// </summary>
        internal override TableView GetSupport()
        {
            Color separatorColor = Color.FromRgb(175, 175, 175);
            Color colorInfo = Color.FromRgb(48, 60, 73);

            ViewCellTapped writeEmailCell = new ViewCellTapped
            {
                View = new Label
                {
                    Text = StringWriteEmail,
                    FontFamily = fontFamily,
                    FontSize = fontSize,
                    TextColor = colorInfo,
                    Margin = magrin,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                },

                Command = new Command(() =>
               {
                   SendEmailSupport("support@fleetbrand.example", NameApp);
               })
            };

            ViewCellTapped sendLogsCell = new ViewCellTapped
            {
                View = new Label
                {
                    Text = StringSendLogs,
                    FontFamily = fontFamily,
                    FontSize = fontSize,
                    TextColor = colorInfo,
                    Margin = magrin,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                },

                Command = new Command(() =>
                {
                    UserDialogsInstanceAlert(StringReasonSendLogs, StringSendLogs, () =>
                    {
                        AgmUtility.SendLogsToEmail("support@fleetbrand.example", NameApp);
                    });
                })
            };

            TableSection emailSection = new TableSection($"{StringEMail.ToUpper()}: {"support@fleetbrand.example".ToUpper()}")
            {
                writeEmailCell,
                sendLogsCell
            };
            emailSection.TextColor = separatorColor;

            TableView tableView = new ColoredTableView()
            {
                TableSectionFontFamily = fontFamily,
                Root = new TableRoot("Table Title")
                {
                    emailSection
                },
                BackgroundColor = Color.Transparent,
                Intent = TableIntent.Form,
                HasUnevenRows = true,
                SeparatorColor = separatorColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            return tableView;
        }

        /// <summary>
        /// The string converts implicitly to a file ImageSource, so each call returns a new source
        /// for the bundled image.
        /// </summary>
        internal override ImageSource GetStartBackgroundImage()
        {
            return "StartBackgroundImage.png";
        }
        internal override ImageSource GetMainMenuBackgroundImage()
        {
            return "WhiteBackgroundImage.png";
        }
        internal override Color GetTextColorStPgVersion()
        {
            return Color.Black;
        }

        internal override Color GetMainMenuBackgroundColor()
        {
            return Color.White;
        }

        internal override Color GetTextColorMainMenu()
        {
            return Color.FromRgb(48, 60, 73);
        }

        internal override Color GetTextColorButton()
        {
            return Color.White;
        }

        internal override Color GetTextColorSettings()
        {
            return Color.FromRgb(48, 60, 73);
        }

        internal override Color GetTextColorSecSettings()
        {
            return Color.FromRgb(175, 175, 175);
        }

        internal override Color GetSeparatorColorSettings()
        {
            return Color.FromRgb(175, 175, 175);
        }

        internal override Color GetTextColorHeaderLastInfo()
        {
            return Color.FromRgb(175, 175, 175);
        }

        internal override Color GetTextColorItemLastInfo()
        {
            return Color.FromRgb(48, 60, 73);
        }

        /// <summary>
        /// The accent 228,0,69 is repeated in the text, button, checked-switch and What's New
        /// header getters, so changing the accent means editing each of them.
        /// </summary>
        internal override Color GetTextColor()
        {
            return Color.FromRgb(228, 0, 69);
        }

        internal override Color GetButtonBackgroundColor()
        {
            return Color.FromRgb(228, 0, 69);
        }

        /// <summary>
        /// Alpha 180 out of 255 gives a partly transparent white, about 71% opaque.
        /// </summary>
        internal override Color GetMapMenuBackgroundColor()
        {
            return Color.FromRgba(255, 255, 255, 180);
        }

        internal override Color GetCellCarBackgroundColor()
        {
            return Color.FromRgb(241, 241, 241);
        }

        internal override Color GetTextColorCarName()
        {
            return Color.FromRgb(175, 175, 175);
        }

        /// <summary>
        /// A transparent border color means the date picker draws no visible border.
        /// </summary>
        internal override Color GetBorderColorDatePicker() { return Color.Transparent; }

        internal override Color GetSwitchCheckedColor() => Color.FromRgb(228, 0, 69);

        internal override Color GetSwitchUnCheckedColor() => Color.FromRgb(175, 175, 175);

        internal override Color GetTextColorLastWhatsNew() => Color.FromRgb(48, 60, 73);

        internal override Color GetTextColorHeaderLastWhatsNew() => Color.FromRgb(228, 0, 69);

        internal override Color GetRefreshControlColor() => Color.Black;
    }
}
