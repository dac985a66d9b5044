// Stands in for Rg.Plugins.Popup.Pages.PopupPage of the Rg.Plugins.Popup package: a page shown
// above the current screen. Without renderers a tap outside its content arrives through
// SendBackgroundClick, called by the phone stand-in.
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// Called on a tap outside the content; returning true closes the popup.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }

        /// <summary>
        /// A tap on the background: the popup is removed from the popup stack when
        /// OnBackgroundClicked allows it.
        /// </summary>
        public void SendBackgroundClick()
        {
            if (OnBackgroundClicked())
                PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
