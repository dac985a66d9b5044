/*
 * Builds a read-only contact page for a partner from an account's PartnerInfo, shown as a table of
 * titled sections. The constructor only loads the XAML, so Init must be called afterwards to fill
 * the page. Init replaces the page content with a ColoredTableView built entirely in code. It
 * walks the partner's name, working hours, phones, fax, e-mail, Skype and web links in that fixed
 * order, creating one section per field and one row per non-empty value. Phone, e-mail, Skype and
 * link rows react to a tap with their own value, while name, hours and fax rows are plain labels.
 */
using System;
using AutoGRAPHMobile.Resources;
using AutoGRAPHMobile.Server;
using AutoGRAPHMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinCustomRenderers;
using XamarinLibrary;
using XamarinLibrary.Dependency;

namespace AutoGRAPHMobile.MainMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PartnerInfoPage : BaseContentPage
    {
        /// <summary>
        /// Only loads the compiled XAML; the contact table does not exist until Init runs.
        /// </summary>
        public PartnerInfoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every section shares the colour, margin, font size and font family set up at the top.
        /// The finished table replaces whatever Content the page held, so a second call rebuilds
        /// the page from scratch.
        /// </summary>
        internal void Init(Account account)
        {
            // Keeps the account on the page in the _account field.
            _account = account;

            PartnerInfo partnerInfo = account.partnerInfo;

            // Resolved once before the loops, so every Skype row's command uses this same service
            // reference.
            ICallingExternalApp icall = DependencyService.Get<ICallingExternalApp>();
            
            // Used both as the section header text colour and as the table separator colour.
            Color color = Color.FromHex("#FFCB02");
            TableRoot table = new TableRoot("Table Title");

            // Gives each row label 18 units of left and right margin and 6 units of top and bottom
            // margin.
            Thickness thickn = new Thickness(18, 6);
            Color colorText = Color.White;
            // Medium named size for a Label, resolved for the current platform at run time.
            double fontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            string fontFamily = null;
            // Android names the font by its asset file plus "#" and the family name, and iOS by
            // the family name alone. On any other platform fontFamily stays null and the labels
            // use the default font.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    fontFamily = "RobotoCondensed-SK-Regular.ttf#Roboto Condensed";
                    break;
                case Device.iOS:
                    fontFamily = "Roboto Condensed";
                    break;
            }

            // The name section holds exactly one row, so it is added whenever the name is
            // non-empty and needs no count check.
            if (!string.IsNullOrEmpty(partnerInfo.name))
            {
                string strName = partnerInfo.name;
                TableSection tableSection = new TableSection(AGResources.StringOrganisationName.ToUpper());
                tableSection.TextColor = color;
                ViewCell viewCell = new ViewCell
                {
                    View = new Label
                    {
                        FontFamily = fontFamily,
                        Text = strName,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        FontSize = fontSize,
                        TextColor = colorText,
                        Margin = thickn,
                    },
                };
                tableSection.Add(viewCell);
                table.Add(tableSection);
            }

            // A null or zero-length array skips the section entirely; the same test opens each
            // list section below.
            if (partnerInfo.time != null && partnerInfo.time.Length > 0)
            {
                TableSection tableSection = new TableSection(AGResources.StringWorkingHours.ToUpper());
                tableSection.TextColor = color;

                foreach (string strTime in partnerInfo.time)
                {
                    // Null or empty entries are dropped, so an array like {"", null} produces no
                    // rows.
                    if (!string.IsNullOrEmpty(strTime))
                    {
                        ViewCell viewCell = new ViewCell
                        {
                            View = new Label
                            {
                                FontFamily = fontFamily,
                                Text = strTime,
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                VerticalOptions = LayoutOptions.Center,
                                FontSize = fontSize,
                                TextColor = colorText,
                                Margin = thickn,
                            },
                        };
                        tableSection.Add(viewCell);
                    }
                }

                // Keeps a header with no rows off the table when every entry was empty; the same
                // check follows each list section below.
                if (tableSection.Count > 0)
                {
                    table.Add(tableSection);
                }
            }

            if (partnerInfo.tel != null && partnerInfo.tel.Length > 0)
            {
                TableSection tableSection = new TableSection(AGResources.StringPhones.ToUpper());
                tableSection.TextColor = color;

                foreach (string strTel in partnerInfo.tel)
                {
                    if (!string.IsNullOrEmpty(strTel))
                    {
                        // A tapped row runs its Command; here the label uses FillAndExpand instead
                        // of StartAndExpand as in the plain rows.
                        ViewCellTapped viewCell = new ViewCellTapped
                        {
                            View = new Label
                            {
                                FontFamily = fontFamily,
                                FontSize = fontSize,
                                Text = strTel,
                                TextColor = colorText,
                                Margin = thickn,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                            },
                            Command = new Command(() =>
                            {
                                // strTel is the foreach variable, which C# captures per iteration,
                                // so each row dials its own number rather than the last one in the
                                // array.
                                XamarinUtility.CallNumber(strTel);
                            })
                        };
                        tableSection.Add(viewCell);
                    }
                }
                if (tableSection.Count > 0)
                {
                    table.Add(tableSection);
                }
            }

            // Fax numbers are shown as plain ViewCell rows with no tap action, unlike phones.
            if (partnerInfo.fax != null && partnerInfo.fax.Length > 0)
            {
                TableSection tableSection = new TableSection(AGResources.StringFax.ToUpper());
                tableSection.TextColor = color;

                foreach (string strFax in partnerInfo.fax)
                {
                    if (!string.IsNullOrEmpty(strFax))
                    {
                        ViewCell viewCell = new ViewCell
                        {
                            View = new Label
                            {
                                FontFamily = fontFamily,
                                Text = strFax,
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                VerticalOptions = LayoutOptions.Center,
                                FontSize = fontSize,
                                TextColor = colorText,
                                Margin = thickn,
                            },
                        };
                        tableSection.Add(viewCell);
                    }
                }

                if (tableSection.Count > 0)
                {
                    table.Add(tableSection);
                }
            }

            if (partnerInfo.mail != null && partnerInfo.mail.Length > 0)
            {
                TableSection tableSection = new TableSection(AGResources.StringEMail.ToUpper());
                tableSection.TextColor = color;
                // Read once before the loop and passed along with each address to
                // SendEmailSupport.
                string nameApp = App.BrandManager.NameApp;

                foreach (string strMail in partnerInfo.mail)
                {
                    if (!string.IsNullOrEmpty(strMail))
                    {
                        ViewCellTapped viewCell = new ViewCellTapped()
                        {
                            View = new Label
                            {
                                FontFamily = fontFamily,
                                FontSize = fontSize,
                                Text = strMail,
                                TextColor = colorText,
                                Margin = thickn,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                            },
                            Command = new Command(() =>
                            {
                                XamarinUtility.SendEmailSupport(strMail, nameApp);
                            })
                        };
                        tableSection.Add(viewCell);
                    }
                }
                if (tableSection.Count > 0)
                {
                    table.Add(tableSection);
                }
            }

            if (partnerInfo.skype != null && partnerInfo.skype.Length > 0)
            {
                // The header text is a fixed literal rather than a localized resource, unlike the
                // other sections.
                TableSection tableSection = new TableSection("SKYPE");
                tableSection.TextColor = color;

                foreach (string strSkype in partnerInfo.skype)
                {
                    if (!string.IsNullOrEmpty(strSkype))
                    {
                        ViewCellTapped viewCell = new ViewCellTapped()
                        {
                            View = new Label
                            {
                                FontFamily = fontFamily,
                                FontSize = fontSize,
                                Text = strSkype,
                                TextColor = colorText,
                                Margin = thickn,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                            },
                            Command = new Command(() =>
                            {
                                // Hands the value to the platform-specific ICallingExternalApp
                                // resolved at the start of Init.
                                icall.CallSkype(strSkype);
                            })
                        };
                        tableSection.Add(viewCell);
                    }
                }
                if (tableSection.Count > 0)
                {
                    table.Add(tableSection);
                }
            }

            if (partnerInfo.link != null && partnerInfo.link.Length > 0)
            {
                TableSection tableSection = new TableSection(AGResources.StringWebSite.ToUpper());
                tableSection.TextColor = color;

                foreach (string strLink in partnerInfo.link)
                {
                    if (!string.IsNullOrEmpty(strLink))
                    {
                        ViewCellTapped viewCell = new ViewCellTapped()
                        {
                            View = new Label
                            {
                                FontFamily = fontFamily,
                                FontSize = fontSize,
                                Text = strLink,
                                TextColor = colorText,
                                Margin = thickn,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                            },
                            Command = new Command(() =>
                            {
                                // new Uri throws for a string that is not an absolute URI. The
                                // empty catch swallows that, along with any failure from OpenUri,
                                // so tapping such a row does nothing.
                                try
                                {
                                    Device.OpenUri(new Uri(strLink));
                                }
                                catch { }
                            })
                        };
                        tableSection.Add(viewCell);
                    }
                }
                if (tableSection.Count > 0)
                {
                    table.Add(tableSection);
                }
            }

            // HasUnevenRows lets each row size to its label plus the vertical margin, and the
            // transparent background leaves the page background visible. The same font family is
            // passed to the section headers through TableSectionFontFamily.
            ColoredTableView tableView = new ColoredTableView
            {
                TableSectionFontFamily = fontFamily,
                SeparatorColor = color,
                BackgroundColor = Color.Transparent,
                HasUnevenRows = true,
                Intent = TableIntent.Form,
                Root = table,
            };

            // Replaces the page's current Content with the generated table.
            this.Content = tableView;
        }
    }
}
