/*
 * Describes one menu entry by its text and image. Equality and hashing use only the entry's type,
 * so two entries with different names but the same type count as equal.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace AutoGRAPHMobile.Classes
{
    // Пункт меню
    public class ActionMenuItem
    {
        // наименование
        public string name { get; set; }
        // изображение
        public ImageSource image { get; set; }
        // тип ActionMenuItem
        public TypeActionMenuItem typeActionMenuItem = TypeActionMenuItem.Nothing;

        // Проверить равенство
        public override bool Equals(object obj)
        {
            var other = obj as ActionMenuItem;
            // Name and image are ignored, which keeps Equals consistent with GetHashCode below.
            return other != null && other.typeActionMenuItem == typeActionMenuItem;
        }

        // Наименование
        public override string ToString()
        {
            return this.name;
        }

        // Вернуть уникальный код
        public override int GetHashCode()
        {
            return (int)typeActionMenuItem;
        }
    }
}
