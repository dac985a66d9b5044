/*
 * Builds a settings screen of switches, each mirroring a stored preference. The constructor reads
 * every preference through the Get methods of Classes.SettingsClass, and each toggle writes its
 * value back through the matching Save method. Section titles are the upper-cased resource
 * strings, coloured from the application resource dictionary. On devices that are not tablets, the
 * constructor also adds a volume-button switch row in code. Every toggle handler logs the change
 * with NavigationLogging before saving, and the brightness handler also calls the platform
 * brightness service.
 */
using AutoGRAPHMobile.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinCustomRenderers;
using XamarinLibrary.Dependency;

namespace AutoGRAPHMobile.MainMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BaseContentPage
    {
        /// <summary>
        /// Resolved through DependencyService once per page instance; only the brightness handler
        /// uses it.
        /// </summary>
        IManagerScreenBright managerScreenBright = DependencyService.Get<IManagerScreenBright>();
        public SettingsPage()
        {
            // InitializeComponent must run first, because the named switches and sections below
            // are created by it and would be null before this call.
            InitializeComponent();
            sAutoLogin.IsToggled = Classes.SettingsClass.GetAutoStart();
            sSaveLocalOrg.IsToggled = Classes.SettingsClass.GetSaveLocalOrg();
            sSaveOpenGroup.IsToggled = Classes.SettingsClass.GetLastOpenGroup();
            sShowCumulativeCell.IsToggled = Classes.SettingsClass.GetShowCumulativeCell();
            tsOthers.Title = AGResources.StringCommonPreferences.ToUpper();
            tsAppearance.Title = AGResources.StringAppearance.ToUpper();
            tsStartupActions.Title = AGResources.StringStartupActions.ToUpper();
            sScreenBrightControl.IsToggled = Classes.SettingsClass.GetScreenBrightControl();
            sLineByLineDetailCell.IsToggled = Classes.SettingsClass.GetLineByLineDetail();

            // The same "TextColorSecSettings" resource colours all three section headers; the cast
            // fails at runtime if that key is missing or not a Color.
            tsOthers.TextColor = (Color)Application.Current.Resources["TextColorSecSettings"];
            tsAppearance.TextColor = (Color)Application.Current.Resources["TextColorSecSettings"];
            tsStartupActions.TextColor = (Color)Application.Current.Resources["TextColorSecSettings"];

            // Only phones and other non-tablet idioms get the volume-button row.
            if (Device.Idiom != TargetIdiom.Tablet)
            {
                var lUseVolumeButtons = new Label
                {
                    TextColor = (Color)Application.Current.Resources["TextColorSettings"],
                    Text = AGResources.StringUseVolumeButtonsForMapLevelChange,
                    Margin = (Thickness)Application.Current.Resources["MarginSettingsLabel"],
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                // iOS takes the font's family name, while Android takes the asset file name
                // followed by "#" and the family name. Other platforms keep the default font.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        lUseVolumeButtons.FontFamily = "Roboto Condensed";
                        break;
                    case Device.Android:
                        lUseVolumeButtons.FontFamily = "RobotoCondensed-SK-Regular.ttf#Roboto Condensed";
                        break;
                }

                var sUseVolumeButtons = new SwitchExtended
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    CheckedColor = (Color)Application.Current.Resources["SwitchCheckedColor"],
                    UnCheckedColor = (Color)Application.Current.Resources["SwitchUnCheckedColor"]
                };
                // The initial value is set before the handler is attached, so loading the stored
                // preference does not log or save it again.
                sUseVolumeButtons.IsToggled = Classes.SettingsClass.GetUseVolumeButtons();
                sUseVolumeButtons.Toggled += SUseVolumeButtons_Toggled;

                // Index 0 places the row at the top of the "others" section, ahead of any cells
                // declared there in XAML.
                tsOthers.Insert(0, new ViewCell
                {
                    View = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding = new Thickness(18, 6),
                        Children =
                        {
                            lUseVolumeButtons,
                            sUseVolumeButtons
                        }
                    }
                });
            }
        }

        private void SUseVolumeButtons_Toggled(object sender, ToggledEventArgs e)
        {
            NavigationLogging($"sUseVolumeButtons {e.Value}", XamarinLibrary.Logs.ChangeUiActionType.Switching);
            Classes.SettingsClass.SaveUseVolumeButtons(e.Value);
        }

        private void sAutoLogin_Toggled(object sender, ToggledEventArgs e)
        {
            NavigationLogging($"sAutoLogin {e.Value}", XamarinLibrary.Logs.ChangeUiActionType.Switching);
            Classes.SettingsClass.SaveAutoStart(e.Value);
        }
        private void sSaveLocalOrg_Toggled(object sender, ToggledEventArgs e)
        {
            NavigationLogging($"sSaveLocalOrg {e.Value}", XamarinLibrary.Logs.ChangeUiActionType.Switching);
            Classes.SettingsClass.SaveSaveLocalOrg(e.Value);
        }
        private void sScreenBrightControl_Toggled(object sender, ToggledEventArgs e)
        {
            NavigationLogging($"sScreenBrightControl {e.Value}", XamarinLibrary.Logs.ChangeUiActionType.Switching);
            Classes.SettingsClass.SaveScreenBrightControl(e.Value);
            // SleepScreen receives the inverse of the switch. Turning brightness control on calls
            // SleepScreen(false), and turning it off calls SleepScreen(true).
            managerScreenBright.SleepScreen(!e.Value);
        }
        private void sShowCumulativeCell_Toggled(object sender, ToggledEventArgs e)
        {
            NavigationLogging($"sShowCumulativeCell {e.Value}", XamarinLibrary.Logs.ChangeUiActionType.Switching);
            Classes.SettingsClass.SaveShowCumulativeCell(e.Value);
        }
        private void sLineByLineDetailCell_Toggled(object sender, ToggledEventArgs e)
        {
            NavigationLogging($"sLineByLineDetailCell {e.Value}", XamarinLibrary.Logs.ChangeUiActionType.Switching);
            Classes.SettingsClass.SaveLineByLineDetail(e.Value);
        }

        /// <summary>
        /// Reads and saves through the LastOpenGroup accessors even though the switch is named
        /// sSaveOpenGroup.
        /// </summary>
        private void sSaveOpenGroup_Toggled(object sender, ToggledEventArgs e)
        {
            NavigationLogging($"sSaveOpenGroup {e.Value}", XamarinLibrary.Logs.ChangeUiActionType.Switching);
            Classes.SettingsClass.SaveLastOpenGroup(e.Value);
        }
    }
}
