/*
 * Shows brand-supplied about content whose command pushes the full what's-new page, and stores an
 * account via Init.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AutoGRAPHMobile.ViewModels;

namespace AutoGRAPHMobile.MainMenu
{
	public partial class AboutPage : BaseContentPage
	{
		public AboutPage()
		{
			InitializeComponent();
			Content = App.BrandManager.GetAbout(new Command(() => {
                // The cached page stops repeated taps from pushing duplicates.
                if (_childPage == null)
                {
                    _childPage = new AllWhatsNewPage();
                    NavigationPushAsync(_childPage);
                }
        }));
		}

		internal void Init(Account account)
		{
			_account = account;
		}
	}
}
