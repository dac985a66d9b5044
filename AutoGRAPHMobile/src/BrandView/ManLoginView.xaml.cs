/*
 * Login panel that fills its fields from saved settings and passes the typed credentials, with a
 * fixed server address, to whatever login action the host registers. The demo button passes fixed
 * demo credentials instead. The host must call SetActionLogin and SetActionDemo before the buttons
 * do anything.
 */
using AutoGRAPHMobile.Classes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.BrandView
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ManLoginView : ContentView, ILoginData
	{
		public ManLoginView ()
		{
			InitializeComponent ();

			// KeyboardFlags.None turns off auto-capitalisation and spellcheck, which would
			// otherwise change typed logins and passwords.
			eLogin.Keyboard = Keyboard.Create(KeyboardFlags.None);
			ePassword.Keyboard = Keyboard.Create(KeyboardFlags.None);

			eLogin.Text = SettingsClass.GetLogin();
			ePassword.Text = SettingsClass.GetPassword();

			bDemo.TextButton = AutoGRAPHMobile.Resources.AGResources.StringDemo.ToUpper();
			bLogin.TextButton = AutoGRAPHMobile.Resources.AGResources.StringLogin.ToUpper();
		}

		public void ButtonEnabled(bool enabled)
		{
			bLogin.IsEnabled = enabled;
			bDemo.IsEnabled = enabled;
		}

		public string GetDomain()
		{
			return "https://online.fleet-portal.example";
		}
		public string GetLogin()
		{
			return eLogin.Text;
		}

		public string GetPassword()
		{
			return ePassword.Text;
		}

		public Xamarin.Forms.ContentView GetView()
		{
			return this;
		}

		public void SetActionDemo(ActionLoginData actionDemo)
		{
			// Each call replaces the earlier callback, and a null action makes the tap do nothing.
			bDemo.callback = () => {
				if (actionDemo != null)
				{
					actionDemo("demo", "demo", "https://online.fleet-portal.example");
				}
			};
		}

		public void SetActionLogin(ActionLoginData actionLogin)
		{
			bLogin.callback = () =>
			{
				if (actionLogin != null)
				{
					// The fields are read at tap time, not when the action is registered, so later
					// edits are sent.
					var login = GetLogin();
					var password = GetPassword();
					var domain = GetDomain();
					actionLogin(login, password, domain);
				}
			};
		}
	}
}
