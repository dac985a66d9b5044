/*
 * A XAML-compiled view that shows the upper-cased StringServiceProvider resource and, as a markup
 * extension, returns itself when XAML uses it.
 */
using System;

using static AutoGRAPHMobile.Resources.AGResources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.MyElements
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class PartnerInfoView : ContentView, IMarkupExtension<ContentView>
    {

        public PartnerInfoView()
        {
            this.InitializeComponent();
            // StringServiceProvider comes from the static AGResources import; it must run after
            // InitializeComponent, which creates lPartnerInfo.
            lPartnerInfo.Text = StringServiceProvider.ToUpper();
        }

        public ContentView ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// Forwards to the typed overload, so both interfaces return this same instance.
        /// </summary>
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
