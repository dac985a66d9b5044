/*
 * Gives release notes for one version string, or all of them as HTML.
 */
namespace AutoGRAPHMobile.Dependency {
	public interface IManagerWhatsNew {
		string GetLastWhatsNew(string version);
		Xamarin.Forms.HtmlWebViewSource GetAllWhatsNewHtml();
	}
}
