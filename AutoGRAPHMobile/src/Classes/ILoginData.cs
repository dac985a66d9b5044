/*
 * Contract for swappable login panels. A host reads the credentials, registers the login and demo
 * actions, toggles the buttons and embeds the returned view.
 */
using Xamarin.Forms;

namespace AutoGRAPHMobile.Classes
{
    public delegate void ActionLoginData(string login, string password, string domain);

    public interface ILoginData
    {
        string GetLogin();
        string GetPassword();
        string GetDomain();
        void SetActionDemo(ActionLoginData actionDemo);
        void SetActionLogin(ActionLoginData actionLogin);
        void ButtonEnabled(bool enabled);
        ContentView GetView();
    }
}
