/*
 * Bootstraps the Xamarin.Forms application. InitApp sets up logging, stores the brand manager,
 * builds a user-agent string, fills the resource dictionary with brand colors and images, and then
 * picks the first root page. If the stored app version is older than the running one and release
 * notes exist, a what's-new page is shown first, and its close callback continues into StartApp.
 * The static helpers swap Current.MainPage between StartPage and MainPageCS, keeping the replaced
 * page in lastMainPage so that ClearMainPage can dispose it later. They also remember the account,
 * so a newly built App can reopen the main page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Classes.Brands;
using XamarinLibrary.Logs;
using AutoGRAPHMobile.Classes.Notifications;
using AutoGRAPHMobile.Dependency;
using AutoGRAPHMobile.ViewModels;
using AutoGRAPHMobile.Logs;
using Plugin.DeviceInfo;
using XamarinLibrary.Dependency;

namespace AutoGRAPHMobile
{
	public partial class App : Application
	{
		/// <summary>
		/// Read by AutoStartApp together with the auto-start setting; nothing in this class changes
		/// it.
		/// </summary>
		internal static bool IsStartApp = true;
		public static ILoggingService LoggingService = new LoggingService("AutoGRAPHMobile");
		internal static BaseBrandManager BrandManager;
		internal static PushNotificationService NotificationService;

		/// <summary>
		/// Built once when the type is initialized, so the upper-cased labels are computed a single
		/// time and not refreshed later.
		/// </summary>
		internal static SwipeViewParam[] arraySwipeViewParam = new SwipeViewParam[]
		{
			new SwipeViewParam { image = "SwipeMap.png", name = AutoGRAPHMobile.Resources.AGResources.StringOnMap.ToUpper() },
			new SwipeViewParam { image = "SwipeTrack.png", name = AutoGRAPHMobile.Resources.AGResources.StringRoute.ToUpper() },
			new SwipeViewParam { image = "SwipeStill.png", name = AutoGRAPHMobile.Resources.AGResources.StringStill.ToUpper() }
		};

		/// <summary>
		/// Filled by InitApp and written to the log on every OnStart.
		/// </summary>
		internal static string curUserAgent = string.Empty;

		private IManagerScreenBright managerScreenBright = DependencyService.Get<IManagerScreenBright>();

		/// <summary>
		/// Cache for GetDeviceId; empty means the id was never read or the last read failed, so the
		/// next call tries again.
		/// </summary>
		private static string curDeviceID = string.Empty;
		/// <summary>
		/// Page replaced by the last SetStartPage or SetMainPageCS call, held until ClearMainPage
		/// disposes it; stays null if that page does not implement IDisposable.
		/// </summary>
		private static IDisposable lastMainPage = null;
		/// <summary>
		/// Account shown by the current MainPageCS, or null while StartPage is shown; it is static,
		/// so it outlives an App instance and lets StartApp reopen the main page.
		/// </summary>
		private static Account lastAccount = null;

		public App(bool isNotification, BaseBrandManager baseBrandManager)
		{
			InitApp(isNotification, baseBrandManager);
		}
		public App(BaseBrandManager baseBrandManager)
		{
			InitApp(false, baseBrandManager);
		}

		/// <summary>
		/// Reads the device id once and caches it; an exception is logged and yields an empty
		/// string instead of propagating.
		/// </summary>
		public static string GetDeviceId()
		{
			if (string.IsNullOrEmpty(curDeviceID))
			{
				try
				{
					curDeviceID = CrossDeviceInfo.Current.Id;
					LoggingService.Info(string.Format("GetDeviceId: {0}", curDeviceID));
				}
				catch (Exception ex)
				{
					curDeviceID = string.Empty;
					LoggingService.Error(string.Format("GetDeviceId: {0}", ex.Message));
				}
			}
			return curDeviceID;
		}

		/// <summary>
		/// Order matters here: InitializeComponent must create the resource dictionary before the
		/// Resources.Add calls, and BrandManager must be set before curUserAgent reads typeStartApp
		/// from it.
		/// </summary>
		void InitApp(bool isNotification, BaseBrandManager baseBrandManager)
		{
			InitializeComponent();

			// Инициализации сервиса логгирования
			LogUtility.Init(LoggingService);

			// Static, so the push service is created only by the first App instance and reused
			// afterwards.
			if (NotificationService == null)
				NotificationService = new PushNotificationService();

			if (isNotification)
				LoggingService.Info("Start from Notification");

			BrandManager = baseBrandManager;

			// ДИ для в приложении
			var version = "0.0.0";
			// Fallback values used when the device-info plugin is not supported on the platform.
			var product = "Device";
			if (CrossDeviceInfo.IsSupported)
			{
				version = CrossDeviceInfo.Current.Version;
				product = CrossDeviceInfo.Current.Model;
			}

			var strVersionApp = DependencyService.Get<IManagerVersion>().Version;
			// The shape is "{typeStartApp}/{platform} {OS version}/{app version}/{model}/{idiom}";
			// platform and OS version are separated by a space, not a slash.
			curUserAgent = $"{BrandManager.typeStartApp}/{Device.RuntimePlatform} {version}/{strVersionApp}/{product}/{Device.Idiom}";

			// Для кнопок и др.
			Resources.Add("ButtonBackgroundColor", baseBrandManager.GetButtonBackgroundColor());
			// XAML can look up these brand-specific values by key; ResourceDictionary.Add throws
			// if a key is already present.
			Resources.Add("TextColor", baseBrandManager.GetTextColor());

			Resources.Add("StartBackgroundImage", baseBrandManager.GetStartBackgroundImage());
			Resources.Add("MainMenuBackgroundImage", baseBrandManager.GetMainMenuBackgroundImage());

			// Для версии на стартовой странице
			Resources.Add("TextColorStPgVersion", baseBrandManager.GetTextColorStPgVersion());

			// Для главного меню
			Resources.Add("MainMenuBackgroundColor", baseBrandManager.GetMainMenuBackgroundColor());
			Resources.Add("TextColorMainMenu", baseBrandManager.GetTextColorMainMenu());
			Resources.Add("TextColorButton", baseBrandManager.GetTextColorButton());

			// Цвет текста настроек и заголовка секции
			Resources.Add("TextColorSettings", baseBrandManager.GetTextColorSettings());
			Resources.Add("TextColorSecSettings", baseBrandManager.GetTextColorSecSettings());
			// Цвет линии разделителя настроек
			Resources.Add("SeparatorColorSettings", baseBrandManager.GetSeparatorColorSettings());

			// Последние отчеты
			Resources.Add("TextColorHeaderLastInfo", baseBrandManager.GetTextColorHeaderLastInfo());
			Resources.Add("TextColorItemLastInfo", baseBrandManager.GetTextColorItemLastInfo());

			// Для карты на главном меню
			Resources.Add("MapMenuBackgroundColor", baseBrandManager.GetMapMenuBackgroundColor());

			// Ячейка выбора ТС
			Resources.Add("CellCarBackgroundColor", baseBrandManager.GetCellCarBackgroundColor());
			Resources.Add("TextColorCarName", baseBrandManager.GetTextColorCarName());

			// Рамка для DatePicker
			Resources.Add("BorderColorDatePicker", baseBrandManager.GetBorderColorDatePicker());

			// Switch Преференции
			Resources.Add("SwitchCheckedColor", baseBrandManager.GetSwitchCheckedColor());
			Resources.Add("SwitchUnCheckedColor", baseBrandManager.GetSwitchUnCheckedColor());

			// Страница для показа последнего релиза
			Resources.Add("TextColorLastWhatsNew", baseBrandManager.GetTextColorLastWhatsNew());
			Resources.Add("TextColorHeaderLastWhatsNew", baseBrandManager.GetTextColorHeaderLastWhatsNew());

			// Обновление данных
			Resources.Add("RefreshControlColor", baseBrandManager.GetRefreshControlColor());

			// Проверка обновлений версии
			LastWhatsNewPage lastWhatsNewPage = null;

			// Throws if the version string from IManagerVersion does not parse, for example
			// "1.2.3" parses but "1.2-beta" does not.
			Version curAppVersion = new Version(strVersionApp);
			var lastAppVersion = SettingsClass.GetLastAppVersion();
			// A null stored version means a first launch: the current version is saved and no
			// release notes are shown.
			if (lastAppVersion != null)
			{
				// Example: stored 1.2.0 and current 1.3.0 shows the notes; an equal or lower
				// current version changes nothing and keeps the stored value.
				if (curAppVersion > lastAppVersion)
				{
					// была обнова
					var lastWhatsNew = DependencyService.Get<IManagerWhatsNew>().GetLastWhatsNew(strVersionApp);
					// Without notes no page is made, but the new version is still saved, so the
					// notes are not looked up again.
					if (!string.IsNullOrEmpty(lastWhatsNew))
					{
						lastWhatsNewPage = new LastWhatsNewPage();
						lastWhatsNewPage.Init(lastWhatsNew);
						// The close callback passes false, so a notification launch is not carried
						// past the what's-new page.
						lastWhatsNewPage.close = () =>
						{
							StartApp(false);
						};
					}
					SettingsClass.SaveLastAppVersion(curAppVersion);
				}
			}
			else
			{
				// первый запуск
				SettingsClass.SaveLastAppVersion(curAppVersion);
			}

			if (lastWhatsNewPage != null)
				Current.MainPage = lastWhatsNewPage;
			else
				StartApp(isNotification);
		}

		protected override void OnStart()
		{
			// SleepScreen gets the inverse of the setting: with brightness control on, screen
			// sleep is turned off while the app runs.
			managerScreenBright.SleepScreen(!SettingsClass.GetScreenBrightControl());
			LoggingService.Info(curUserAgent);
		}

		protected override void OnSleep()
		{
			// Sleep is allowed whenever the app goes to the background; OnResume applies the
			// setting again.
			managerScreenBright.SleepScreen(true);
		}

		protected override void OnResume()
		{
			managerScreenBright.SleepScreen(!SettingsClass.GetScreenBrightControl());
		}

		/// <summary>
		/// Does nothing if StartPage is already shown, so lastMainPage keeps the page from the
		/// previous switch.
		/// </summary>
		internal static void SetStartPage()
		{
			if (!(Current.MainPage is StartPage))
			{
				lastMainPage = Current.MainPage as IDisposable;
				CreateStartPage();
			}
		}

		internal static bool IsMainPageCS()
		{
			return Current.MainPage is MainPageCS;
		}

		/// <summary>
		/// Does nothing if MainPageCS is already shown, so the account is not replaced by this
		/// call.
		/// </summary>
		internal static void SetMainPageCS(Account account)
		{
			if (!(Current.MainPage is MainPageCS))
			{
				lastMainPage = Current.MainPage as IDisposable;
				CreateMainPageCS(account);
			}
		}

		/// <summary>
		/// Disposes the page replaced by the last switch; does nothing when there is none.
		/// </summary>
		internal static void ClearMainPage()
		{
			if(lastMainPage != null)
			{
				lastMainPage.Dispose();
				lastMainPage = null;
			}
		}

		internal static bool AutoStartApp()
		{
			return SettingsClass.GetAutoStart() && IsStartApp;
		}

		private static void CreateStartPage()
		{
			lastAccount = null;
			Current.MainPage = new StartPage();
		}

		private static void CreateMainPageCS(Account account, bool isNotification = false)
		{
			lastAccount = account;
			var mainPage = new MainPageCS();
			mainPage.Init(account, isNotification);
			Current.MainPage = mainPage;
		}

		void StartApp(bool isNotification)
		{
			if (lastAccount != null)
			{
				// Builds a new Account from the stored fields rather than reusing the previous
				// instance.
				var account = new Account(lastAccount.accountBase, lastAccount.partnerInfo, lastAccount.strDomain, lastAccount.strLogin, lastAccount.strPassword);
				CreateMainPageCS(account, isNotification);
			}
			else
				CreateStartPage();
		}
	}
}
