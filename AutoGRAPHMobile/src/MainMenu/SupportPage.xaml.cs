/*
 * Support page whose content is the view from App.BrandManager.GetSupport, replacing whatever
 * InitializeComponent loaded from XAML.
 */
using AutoGRAPHMobile.Resources;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.MainMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupportPage : BaseContentPage
    {
        public SupportPage()
        {
            InitializeComponent();

            Content = App.BrandManager.GetSupport();
        }
    }
}
