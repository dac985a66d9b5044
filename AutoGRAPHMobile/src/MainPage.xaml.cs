/*
 * Builds the app's main flyout shell. On tablets the vehicle list is the flyout and the map is the
 * detail; on phones a menu is the flyout and the vehicle list is the detail. After construction,
 * Init passes the logged-in account to whichever child pages exist, restores the saved
 * organization, sends or refreshes the push token depending on whether the login changed, and may
 * restore the last open group stack. The account is kept until the page appears, when one ping to
 * its domain is logged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using AutoGRAPHMobile.Server;
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Resources;
using AutoGRAPHMobile.ViewModels;
using Xamarin.Forms.Xaml;
using AutoGRAPHMobile.Dependency;
using XamarinLibrary;
using XamarinLibrary.Dependency;

namespace AutoGRAPHMobile
{
	public class MainPageCS : FlyoutPage, IDisposable
	{
		CarListPage carListPage;
		MainMenuPage mainMenuPage;
		MapPage mapPage;

		/// <summary>
		/// Set by Init and cleared in OnAppearing, so each Init leads to at most one ping.
		/// </summary>
		private Account _pingAccount = null;

		public MainPageCS ()
		{
			SelectorDateTimeService.Init();

			carListPage = new CarListPage (this);
			var navigationPage = new NavigationPage(carListPage);
			navigationPage.BarBackgroundColor = (Color)Application.Current.Resources ["BarBackgroundColor"];
			navigationPage.BarTextColor = (Color)Application.Current.Resources ["BarTextColor"];

			// Only one layout's pages are created: mainMenuPage stays null on tablets and mapPage
			// stays null on phones, which is why later code checks each page for null.
			if (Device.Idiom == TargetIdiom.Tablet) {

				navigationPage.Title = AGResources.StringListVehicles;
				Flyout = navigationPage;

				mapPage = new MapPage (this);
				var mapNavigationPage = new NavigationPage(mapPage);
				mapNavigationPage.BarBackgroundColor = (Color)Application.Current.Resources ["BarBackgroundColor"];
				mapNavigationPage.BarTextColor = (Color)Application.Current.Resources ["BarTextColor"];
				Detail = mapNavigationPage;

				IsGestureEnabled = false;
				if (Device.RuntimePlatform == Device.Android)
				{
					FlyoutLayoutBehavior = FlyoutLayoutBehavior.SplitOnLandscape;
				}
			} else {

				mainMenuPage = new MainMenuPage (this);
				mainMenuPage.Title = AGResources.StringMenu;
				Flyout = mainMenuPage;
				
				Detail = navigationPage;
			}

		}

		public void Dispose ()
		{
			IsGestureEnabled = false;
			// A flyout pinned beside the detail (tablet, landscape) cannot be closed.
			if (CanChangeIsPresented)
				IsPresented = false;

			// Each page is disposed and then set to null, so a second Dispose call skips it.
			if (mapPage != null) {
				mapPage.Dispose ();
				mapPage = null;
			}
			if (carListPage != null) {
				carListPage.Dispose ();
				carListPage = null;
			}
			if (mainMenuPage != null) {
				mainMenuPage.Dispose ();
				mainMenuPage = null;
			}
		}

		internal void Init (Account account, bool isNotification)
		{
			_pingAccount = account;

			if (mainMenuPage != null)
			{
				mainMenuPage.Init (account, null);
			}

			if (carListPage != null)
			{
				if (SettingsClass.GetSaveLocalOrg())
				{
					var lastOrg = SettingsClass.GetCurrentOrganization();
					if (lastOrg != null && account.organizations != null)
					{
						// IndexOf relies on Organization's equality to find the saved organization
						// in the account's list; on a match, the account's own entry replaces the
						// saved data.
						var find = account.organizations.IndexOf(new Organization(lastOrg));
						if (find > -1)
						{
							lastOrg = account.organizations[find].organizationData;
							account.currentIdOrg = lastOrg.id;
							account.currentOrgName = lastOrg.name;
						}
					}
				}

				var curLoginInfo = new LastLoginInfo(account.strDomain, account.strLogin, account.strPassword, account.token);
				var lastLoginInfo = SettingsClass.GetLastLoginInfo();
				// With no valid saved login, or the same login as before, the stored token is sent
				// to the server. With a different login, the new login is saved and the push
				// manager is asked to refresh the token instead.
				if (lastLoginInfo == null || !lastLoginInfo.IsValid() || lastLoginInfo.Equals(curLoginInfo))
				{
					if (lastLoginInfo == null || !lastLoginInfo.IsValid())
					{
						SettingsClass.SaveLastLoginInfo(curLoginInfo);
					}

					var tokenGcm = SettingsClass.GetLastTokenGcm();
					var param = new AGRequestParam(account.strDomain, account.token);
					var request = new RequestBuilder();
					// Captured before the request so the continuation, which can show a toast,
					// runs on the synchronization context that Init was called from.
					var mainScheduler = TaskScheduler.FromCurrentSynchronizationContext();
					request.TokenGcm(tokenGcm, tokenGcm, App.GetDeviceId(), param).ContinueWith((res) =>
					{
						if (!res.Result.ok)
						{
							UserDialogs.Instance.Toast("Push error: " + res.Result.msg);
						}
					}, mainScheduler);
				}
				else
				{
					SettingsClass.SaveLastLoginInfo(curLoginInfo);
					var managerPushNotifications = DependencyService.Get<IManagerPushNotifications>();
					managerPushNotifications?.RefreshToken();
				}

				List<VehicleGroupData> lastStackGroup = null;
				// The group stack is restored when that setting is on, or on Android when the app
				// was opened from a notification.
				if (SettingsClass.GetLastOpenGroup() || (Device.RuntimePlatform == Device.Android && isNotification))
				{
					lastStackGroup = SettingsClass.GetStackGroups().listGroups;
				}

				// On phones mapPage is null here.
				carListPage.Init(account, null, mapPage, lastStackGroup);
			}
        }

		internal void GestureEnabled ()
		{
			if (Device.Idiom != TargetIdiom.Tablet)
			{
				IsGestureEnabled = true;
			}
		}

		internal void GestureDisabled ()
		{
			// On tablets the flyout is part of the layout, so gestures and presentation are left
			// as they are.
			if (Device.Idiom != TargetIdiom.Tablet)
			{
				IsGestureEnabled = false;
				IsPresented = false;
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			App.ClearMainPage();

			if (_pingAccount != null)
			{
				var pingManager = DependencyService.Get<IPingManager>();
				pingManager?.GetPing(_pingAccount.strDomain, (result) =>
				{
					if (result.Results != null)
						App.LoggingService.Info(string.Format("GetPing: {0}", result.ToString()));
					else
						App.LoggingService.Error(string.Format("GetPing: {0}", result.ToString()));
                });

				// Cleared so later appearances of the page do not ping again.
				_pingAccount = null;
			}
		}
	}
}
