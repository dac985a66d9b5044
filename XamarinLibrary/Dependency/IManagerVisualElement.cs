using System.Drawing;
using Xamarin.Forms;

namespace XamarinLibrary.Dependency
{
    public interface IManagerVisualElement
    {
        /// <summary>
        /// Where element is drawn, relative to page, in the units of gesture coordinates; an
        /// empty rectangle when it is not shown.
        /// </summary>
        RectangleF GetCoordinates(VisualElement element, ContentPage page);
    }
}
