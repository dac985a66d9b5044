/*
 * A reusable content view whose content comes from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.MyElements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefaultItemView : ContentView
    {
        public DefaultItemView()
        {
            // Builds the view's children from the XAML; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
