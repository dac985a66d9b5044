/*
 * Loads its XAML layout and, as a markup extension, hands back itself as the provided value.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.MyElements
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SwipeView : ContentView, IMarkupExtension<ContentView>, IMarkupExtension
	{
		public SwipeView() => InitializeComponent();
		public ContentView ProvideValue(IServiceProvider serviceProvider)
		{
			return this;
		}
		/// <summary>
		/// The non-generic interface call reuses the typed method.
		/// </summary>
		object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
	}
}
