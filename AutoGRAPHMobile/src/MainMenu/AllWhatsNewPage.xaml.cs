/*
 * Shows every what's-new entry by loading HTML from the platform's registered what's-new manager
 * into the page's web view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.MainMenu
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AllWhatsNewPage : BaseContentPage
	{
		public AllWhatsNewPage()
		{
			InitializeComponent();
			var whatsNewManager = DependencyService.Get<AutoGRAPHMobile.Dependency.IManagerWhatsNew>();
			wvWhatsNew.Source = whatsNewManager.GetAllWhatsNewHtml();
		}
	}
}
