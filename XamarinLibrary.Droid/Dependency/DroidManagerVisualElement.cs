using System.Drawing;
using Xamarin.Forms;
using XamarinLibrary.Dependency;

namespace XamarinLibrary.Droid.Dependency
{
    public class DroidManagerVisualElement : IManagerVisualElement
    {
        /// <summary>
        /// The element's bounds in the page's coordinates: its own position plus the positions of
        /// its parents up to the page, with translations and scroll offsets applied. Empty when the
        /// element is not on that page.
        /// </summary>
        public RectangleF GetCoordinates(VisualElement element, ContentPage page)
        {
            if (element == null || page == null)
                return RectangleF.Empty;

            double x = 0, y = 0;
            Element current = element;
            while (current != null && current != page)
            {
                if (current is VisualElement visual)
                {
                    x += visual.X + visual.TranslationX;
                    y += visual.Y + visual.TranslationY;
                }
                current = current.Parent;
                if (current is ScrollView scrollView)
                {
                    x -= scrollView.ScrollX;
                    y -= scrollView.ScrollY;
                }
            }

            if (current == null)
                return RectangleF.Empty;

            return new RectangleF((float)x, (float)y, (float)element.Width, (float)element.Height);
        }
    }
}
