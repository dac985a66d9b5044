using Xamarin.Forms;

namespace AutoGRAPHMobile.CustomRenderers {
	/// <summary>
	/// Callback signatures for the search bar; IsActSearch reports whether searching is active.
	/// </summary>
	public delegate void EmptyFunc();

	public delegate void SearchCommand(string text);
	public delegate bool IsActSearch();
}
