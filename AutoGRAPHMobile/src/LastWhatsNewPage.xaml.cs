/*
 * Page that shows the given what's-new text, and from its close button or the back button runs the
 * assigned close action, then clears it.
 */
using AutoGRAPHMobile.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LastWhatsNewPage : ContentPage
    {
        internal Action close = null;

        public LastWhatsNewPage()
        {
            InitializeComponent();

            abClose.callback = () =>
            {
                if (close != null)
                {
                    close();
                    // Cleared after calling so a repeated tap doesn't run the action twice.
                    close = null;
                }
            };
        }

        internal void Init(string wathNew)
        {
            lWathsNew.Text = wathNew;
        }

        protected override bool OnBackButtonPressed()
        {
            if (close != null)
            {
                close();
                close = null;
            }
            // Returning true stops default back navigation; leaving the page is up to the close
            // action.
            return true;
        }
    }
}
