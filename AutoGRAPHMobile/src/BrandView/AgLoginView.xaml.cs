/*
 * Login form view that prefills the login, password and domain fields from SettingsClass and hands
 * three strings to a callback the caller supplies through SetActionLogin or SetActionDemo. The
 * login button reads the fields at click time, with the domain normalized first, while the demo
 * button sends fixed values; ButtonEnabled toggles both buttons together.
 */
using System;
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.BrandView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgLoginView : ContentView, ILoginData
    {
        public AgLoginView()
        {
            InitializeComponent();
            // KeyboardFlags.None turns off auto-capitalization, spell check and suggestions for
            // the credential fields.
            eLogin.Keyboard = Keyboard.Create(KeyboardFlags.None);
            ePassword.Keyboard = Keyboard.Create(KeyboardFlags.None);
            eLogin.Text = SettingsClass.GetLogin();
            ePassword.Text = SettingsClass.GetPassword();
            eDomain.Text = SettingsClass.GetDomain();
            bDemo.TextButton = AGResources.StringDemo.ToUpper();
            bLogin.TextButton = AGResources.StringLogin.ToUpper();
        }

        public void ButtonEnabled(bool enabled)
        {
            this.bLogin.IsEnabled = enabled;
            this.bDemo.IsEnabled = enabled;
        }

        public string GetDomain()
        {
            var url = eDomain.Text;
            var lower_url = url.ToLower();
            if (!String.IsNullOrEmpty(lower_url) && (!lower_url.StartsWith("http://")) && (!lower_url.StartsWith("https://")))
            {
                url = url.Trim().TrimStart(new char[] { '/' });
                url = "http://" + url;
                eDomain.Text = url;
            }

            return eDomain.Text;
        }

        public string GetLogin()
        {
            return eLogin.Text;
        }

        public string GetPassword()
        {
            return ePassword.Text;
        }

        public ContentView GetView()
        {
            return this;
        }

        public void SetActionDemo(ActionLoginData actionDemo)
        {
            bDemo.callback = () =>
            {
                // With no callback set, pressing the button does nothing.
                if (actionDemo != null)
                {
                    actionDemo("demo", "demo", "http://m.demo-server.example");
                }
            };
        }

        public void SetActionLogin(ActionLoginData actionLogin)
        {
            bLogin.callback = () =>
            {
                if (actionLogin != null)
                {
                    // Fields are read on each press, so edits made after the callback is set are
                    // included.
                    String login = this.GetLogin();
                    String password = this.GetPassword();
                    String domain = this.GetDomain();
                    actionLogin(login, password, domain);
                }
            };
        }
    }
}
