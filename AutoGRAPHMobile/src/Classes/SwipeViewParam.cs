using Xamarin.Forms;

namespace AutoGRAPHMobile.Classes
{
    // Кнопка меню для SwipeView
    public class SwipeViewParam
    {
        // изображение
        public ImageSource image { get; set; }
        // наименование
        public string name { get; set; }
    }
}
