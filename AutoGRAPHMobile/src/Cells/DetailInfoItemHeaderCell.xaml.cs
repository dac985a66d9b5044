/*
 * Header cell code-behind; the constructor's InitializeComponent call builds the view declared in
 * the cell's XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailInfoItemHeaderCell : ViewCell
    {
        public DetailInfoItemHeaderCell()
        {
            InitializeComponent();
        }
    }
}
