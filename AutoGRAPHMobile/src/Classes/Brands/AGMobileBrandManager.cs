/*
 * Supplies the AGMobile brand's screens and colours by overriding the virtual hooks of
 * BaseBrandManager. The constructor sets the start type and the app name. GetLoginView returns the
 * login form, and GetAbout and GetSupport each build a ColoredTableView of tappable label rows
 * from resources and dependency services. Every label uses the font family, size and margin fields
 * that the base constructor fills before this constructor runs. The remaining overrides return
 * fixed colours, a fixed background image or a platform-based colour, and ShowPartnerInfo decides
 * from the partner's fields whether partner contacts have anything to show.
 */
using AutoGRAPHMobile.BrandView;
using AutoGRAPHMobile.Dependency;
using AutoGRAPHMobile.Resources;
using Plugin.Messaging;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinCustomRenderers;
using XamarinLibrary;
using XamarinLibrary.Dependency;

namespace AutoGRAPHMobile.Classes.Brands
{
    /// <summary>
    /// Реализация менеджера для бренда AGMobile
    /// </summary>
    public class AGMobileBrandManager : BaseBrandManager
    {
        /// <summary>
        /// base() runs first and picks the font family per platform. On a platform other than
        /// Android or iOS, fontFamily stays null and labels fall back to the default font.
        /// </summary>
        public AGMobileBrandManager() : base()
        {
            typeStartApp = TypeStartApp.AGMobile;
            // This name goes with every support mail and log mail sent from the About and Support
            // tables below.
            NameApp = "AutoGRAPH.Mobile";
        }

        internal override ILoginData GetLoginView()
        {
            // Each call creates a new AgLoginView, so callers never share one login form.
            return new AgLoginView();
        }

        /// <summary>
        /// Builds seven sections: version, author, address, phones, e-mail, Skype and dealers.
        /// cAllWhatsNew is only bound to the version-history row and is not run here. Each call
        /// builds fresh cells and commands.
        /// </summary>
        internal override TableView GetAbout(Command cAllWhatsNew)
        {
            var color = Color.FromHex("#FFCB02");
            // The indexer throws if "TextColorSettings" is not in the application resources, and
            // the cast throws if the value is not a Color, so that resource must be loaded before
            // this method is called.
            Color textColor = (Color)Application.Current.Resources["TextColorSettings"];

            // Both services are resolved once here and captured by the address and Skype row
            // commands, which use them only when tapped.
            var callingExternalApp = DependencyService.Get<ICallingExternalApp>();
            var iBaseAGMobilePlatform = DependencyService.Get<IBasePlatformAgm>();

            // The version row shows whatever string the platform's IManagerVersion reports.
            var iManagerVersion = DependencyService.Get<IManagerVersion>();

            ViewCell vcVersion = new ViewCell
            {
                View = new Label
                {
                    FontFamily = fontFamily,
                    Text = iManagerVersion.Version,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = fontSize,
                    TextColor = textColor,
                    Margin = magrin,
                },
            };

            // Tapping this row runs the caller's cAllWhatsNew command; the other rows here build
            // their own commands.
            ViewCell vcWhatNew = new ViewCellTapped
            {
                View = new Label
                {
                    FontFamily = fontFamily,
                    Text = $"{AGResources.StringVersionHistory}...",
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = fontSize,
                    TextColor = textColor,
                    Margin = magrin,
                },
                Command = cAllWhatsNew
            };

            ViewCell vcAuthor = new ViewCell
            {
                View = new Label
                {
                    FontFamily = fontFamily,
                    Text = AGResources.StringAuthorName,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = fontSize,
                    TextColor = textColor,
                    Margin = magrin,
                },
            };

            // WordWrap lets the address span several lines, and HasUnevenRows on the returned
            // table lets the row grow to fit them.
            ViewCell vcAddress = new ViewCellTapped
            {
                View = new Label
                {
                    FontFamily = fontFamily,
                    FontSize = fontSize,
                    TextColor = textColor,
                    Margin = magrin,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Text = AGResources.StringAddressLocation
                },
                Command = new Command(() =>
                {
                    // Any exception from a map launcher or from OpenUri is swallowed, so a failed
                    // launch leaves the user on the page with no message.
                    try
                    {
                        // The map target depends on the store build. GOOGLE_PLAY opens Google
                        // Maps, APP_STORE opens Apple Maps, and any other value opens a Google
                        // Maps web page in the browser. All three use the same coordinate pair,
                        // and the web page adds zoom level 17.
                        var appType = iBaseAGMobilePlatform.MarketType;
                        switch (appType)
                        {
                            case MarketType.GOOGLE_PLAY:
                                callingExternalApp.CallGoogleMaps(55.173367, 61.383627);
                                break;
                            case MarketType.APP_STORE:
                                callingExternalApp.CallAppleMaps(55.173367, 61.383627);
                                break;
                            default:
                                Device.OpenUri(new Uri($"http://www.google.com/maps/place/55.173367,61.383627/@55.173367,61.383627,17z"));
                                break;
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                })
            };

            // One row is made per entry in XamarinUtility.arrayPhones, and the array is sized to
            // match. An empty source array leaves the phone section with no rows.
            ViewCellTapped[] velPhones = new ViewCellTapped[XamarinUtility.arrayPhones.Length];
            for (int i = 0; i < velPhones.Length; i++)
            {
                // The caption and command come straight from the entry, so what a tap on a phone
                // row does is defined by arrayPhones, not here.
                var item = XamarinUtility.arrayPhones[i];

                velPhones[i] = new ViewCellTapped
                {
                    View = new Label
                    {
                        FontFamily = fontFamily,
                        FontSize = fontSize,
                        Text = item.caption,
                        TextColor = textColor,
                        Margin = magrin,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    },
                    Command = item.command
                };
            }

            // Tapping the e-mail row does not start a plain mail. It first shows an alert
            // explaining the log request, and only the alert's callback sends the logs, tagged
            // with NameApp.
            ViewCell vcMail = new ViewCellTapped
            {
                View = new Label
                {
                    FontFamily = fontFamily,
                    Text = "support@vendor.example",
                    FontSize = fontSize,
                    TextColor = textColor,
                    Margin = magrin,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                },
                Command = new Command(() =>
                {
                    ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringReasonSendLogs, AGResources.StringSendLogs, () =>
                    {
                        AgmUtility.SendLogsToEmail("support@vendor.example", NameApp);
                    });
                }),
            };

            // The Skype launcher is given the same handle the label displays.
            ViewCell vcSkype = new ViewCellTapped
            {
                View = new Label
                {
                    FontFamily = fontFamily,
                    Text = "vendor.support",
                    FontSize = fontSize,
                    TextColor = textColor,
                    Margin = magrin,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                },
                Command = new Command(() =>
                {
                    callingExternalApp.CallSkype("vendor.support");
                })
            };

            // The dealers row opens the same address its label displays.
            ViewCell vcDealers = new ViewCellTapped
            {
                View = new Label
                {
                    FontFamily = fontFamily,
                    Text = "http://www.vendor.example/group/dealers",
                    FontSize = fontSize,
                    TextColor = textColor,
                    Margin = magrin,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                },
                Command = new Command(() =>
                {
                    Device.OpenUri(new Uri("http://www.vendor.example/group/dealers"));
                })
            };

            // Section headers are upper-cased resource strings. The Skype header is a fixed
            // literal and does not change with the resource language.
            TableSection tsVersion = new TableSection(AGResources.StringVersion.ToUpper())
            {
                vcVersion,
                vcWhatNew
            };

            TableSection tsAuthor = new TableSection(AGResources.StringAuthor.ToUpper())
            {
                vcAuthor
            };

            TableSection tsAddress = new TableSection(AGResources.StringAddress.ToUpper())
            {
                vcAddress
            };

            // TableSection accepts a sequence of cells in its initializer, so each phone row
            // becomes its own cell in this section.
            TableSection tsPhone = new TableSection(AGResources.StringPhones.ToUpper())
            {
                velPhones
            };

            TableSection tsMail = new TableSection(AGResources.StringEMail.ToUpper())
            {
                vcMail
            };

            TableSection tsSkype = new TableSection("SKYPE")
            {
                vcSkype
            };

            TableSection tsDealer = new TableSection(AGResources.StringOurDealers.ToUpper())
            {
                vcDealers
            };

            // The header colour is set on each of the seven sections one by one. A section added
            // later without this line keeps the default header colour.
            tsVersion.TextColor = color;
            tsAuthor.TextColor = color;
            tsAddress.TextColor = color;
            tsPhone.TextColor = color;
            tsMail.TextColor = color;
            tsSkype.TextColor = color;
            tsDealer.TextColor = color;

            // The transparent background lets whatever lies behind the table show through. The
            // separators use the same accent colour as the section headers.
            return new ColoredTableView
            {
                TableSectionFontFamily = fontFamily,
                BackgroundColor = Color.Transparent,
                HasUnevenRows = true,
                SeparatorColor = color,
                Intent = TableIntent.Form,
                Root = new TableRoot("Table Title")
                {
                    tsVersion,
                    tsAuthor,
                    tsAddress,
                    tsPhone,
                    tsMail,
                    tsSkype,
                    tsDealer
                }
            };
        }

        /// <summary>
        /// Builds two sections: e-mail, holding plain support mail and log sending, and web help.
        /// The same resource lookup as in GetAbout means the same precondition on
        /// "TextColorSettings".
        /// </summary>
        internal override TableView GetSupport()
        {
            var color = Color.FromHex("#FFCB02");
            Color textColor = (Color)Application.Current.Resources["TextColorSettings"];

            ViewCell vcWebSupport = new ViewCellTapped
            {
                View = new Label
                {
                    Text = AGResources.StringGoToWebSite,
                    FontFamily = fontFamily,
                    FontSize = fontSize,
                    TextColor = textColor,
                    Margin = magrin,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                },
                Command = new Command(() =>
                {
                    Device.OpenUri(new Uri("http://help.vendor.example"));
                })
            };

            ViewCell vcEmailSupport = new ViewCellTapped
            {
                View = new Label
                {
                    Text = AGResources.StringWriteEmail,
                    FontFamily = fontFamily,
                    FontSize = fontSize,
                    TextColor = textColor,
                    Margin = magrin,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                },
                Command = new Command(() =>
                {
                    // Unlike the log row below, this row starts the support mail at once, without
                    // a confirmation alert.
                    XamarinUtility.SendEmailSupport("support@vendor.example", NameApp);
                })
            };

            ViewCell vcEmailSupportLog = new ViewCellTapped
            {
                View = new Label
                {
                    Text = AGResources.StringSendLogs,
                    FontFamily = fontFamily,
                    FontSize = fontSize,
                    TextColor = textColor,
                    Margin = magrin,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                },
                Command = new Command(() =>
                {
                    // The same alert-then-send flow is used as for the e-mail row in GetAbout.
                    ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringReasonSendLogs, AGResources.StringSendLogs, () =>
                    {
                        AgmUtility.SendLogsToEmail("support@vendor.example", NameApp);
                    });
                }),
            };

            // The header reads "LABEL: ADDRESS", with both parts upper-cased by the current
            // culture's rules.
            TableSection tsSupportEmail = new TableSection(string.Format("{0}: {1}", AGResources.StringEMail.ToUpper(), "support@vendor.example".ToUpper()))
            {
                vcEmailSupport,
                vcEmailSupportLog
            };

            TableSection tsWebSupport = new TableSection(string.Format("{0}: {1}", AGResources.StringWebSupport.ToUpper(), "help.vendor.example".ToUpper()))
            {
                vcWebSupport,
            };

            tsSupportEmail.TextColor = color;
            tsWebSupport.TextColor = color;

            return new ColoredTableView
            {
                TableSectionFontFamily = fontFamily,
                BackgroundColor = Color.Transparent,
                Intent = TableIntent.Form,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                SeparatorColor = color,
                Root = new TableRoot("Table Title")
                {
                    tsSupportEmail,
                    tsWebSupport,
                },
            };
        }

        /// <summary>
        /// The start screen and the main menu share one image file. The string converts implicitly
        /// to a file-based ImageSource.
        /// </summary>
        internal override ImageSource GetStartBackgroundImage()
        {
            return "BackgroundImage.png";
        }
        internal override ImageSource GetMainMenuBackgroundImage()
        {
            return "BackgroundImage.png";
        }
        /// <summary>
        /// The colour overrides that follow return constants that replace the base default of
        /// Color.Transparent. The same hex accent is repeated across several of them, so changing
        /// the accent means editing each of those methods.
        /// </summary>
        internal override Color GetTextColorStPgVersion()
        {
            return Color.White;
        }
        internal override Color GetMainMenuBackgroundColor()
        {
            return Color.FromHex("#343434");
        }
        internal override Color GetTextColorMainMenu()
        {
            return Color.White;
        }
        internal override Color GetTextColorButton()
        {
            return Color.Black;
        }
        internal override Color GetTextColorSettings()
        {
            return Color.White;
        }
        internal override Color GetTextColorSecSettings()
        {
            return Color.FromHex("#FFCB02");
        }
        internal override Color GetSeparatorColorSettings()
        {
            return Color.FromHex("#FFCB02");
        }
        internal override Color GetTextColorHeaderLastInfo()
        {
            return Color.FromHex("#FFCB02");
        }
        internal override Color GetTextColorItemLastInfo()
        {
            return Color.White;
        }
        internal override Color GetTextColor()
        {
            return Color.FromHex("#FFCB02");
        }
        internal override Color GetButtonBackgroundColor()
        {
            return Color.FromHex("#FFCB02");
        }
        /// <summary>
        /// The alpha of 180 out of 255 gives a black that is about 71% opaque, so the map stays
        /// partly visible behind the menu.
        /// </summary>
        internal override Color GetMapMenuBackgroundColor()
        {
            // The components here are 0–255 integers, so each one is scaled into Xamarin's 0–1
            // range.
            return Color.FromRgba(0, 0, 0, 180);
        }
        internal override Color GetCellCarBackgroundColor()
        {
            return Color.White;
        }
        internal override Color GetTextColorCarName()
        {
            return Color.FromHex("#3e79b2");
        }
        internal override Color GetBorderColorDatePicker()
        {
            return Color.White;
        }
        internal override Color GetSwitchCheckedColor()
        {
            return Color.FromHex("#FFCB02");
        }
        internal override Color GetSwitchUnCheckedColor()
        {
            return Color.FromHex("#B9B9B9");
        }
        internal override Color GetTextColorLastWhatsNew()
        {
            return Color.White;
        }
        internal override Color GetTextColorHeaderLastWhatsNew()
        {
            return Color.White;
        }
        /// <summary>
        /// Returns false for a null partnerInfo or when every field is empty. Otherwise it returns
        /// true. For example, a partner with only tel filled in returns true, and one with every
        /// field null returns false.
        /// </summary>
        internal override bool ShowPartnerInfo(AutoGRAPHMobile.Server.PartnerInfo partnerInfo)
        {
            if (partnerInfo == null)
                return false;

            // Each field other than name counts as empty when it is null or has Length 0. name is
            // checked with String.IsNullOrEmpty, so a whitespace-only name still counts as
            // content.
            if ((partnerInfo.link == null || partnerInfo.link.Length == 0)
                && (partnerInfo.mail == null || partnerInfo.mail.Length == 0)
                && (partnerInfo.skype == null || partnerInfo.skype.Length == 0)
                && (partnerInfo.tel == null || partnerInfo.tel.Length == 0)
                && (partnerInfo.time == null || partnerInfo.time.Length == 0)
                && (partnerInfo.fax == null || partnerInfo.fax.Length == 0)
                && String.IsNullOrEmpty(partnerInfo.name))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// The refresh indicator is white on iOS and black on every other platform, including
        /// Android.
        /// </summary>
        internal override Color GetRefreshControlColor()
        {
            if (Device.RuntimePlatform == Device.iOS)
                return Color.White;
            else
                return Color.Black;
        }
    }
}
