using AutoGRAPHMobile.Server;
using Xamarin.Forms;

namespace AutoGRAPHMobile.Classes.Brands
{
    /// <summary>
    /// Базовая реализация для менеджера бренда
    /// </summary>
    public class BaseBrandManager
    {
        /// <summary>
        /// Set by brand subclasses in their constructors; the base constructor does not set it.
        /// </summary>
        internal TypeStartApp typeStartApp;
        /// <summary>
        /// Название приложения для отправки логов
        /// </summary>
        internal string NameApp;

        /// <summary>
        /// Set only for Android and iOS; on any other platform it stays null and labels use the
        /// system font.
        /// </summary>
        protected string fontFamily;
        /// <summary>
        /// Computed once per instance from the platform's medium label size, so every row built by
        /// a brand uses the same size.
        /// </summary>
        protected double fontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        /// <summary>
        /// 18 horizontal and 6 vertical units around every row label. The name is used as written
        /// by all subclasses.
        /// </summary>
        protected Thickness magrin = new Thickness(18.0, 6.0);

        /// <summary>
        /// The Android value names the font file inside assets followed by "#" and the family name;
        /// iOS takes only the family name registered with the app.
        /// </summary>
        internal BaseBrandManager()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    {
                        fontFamily = "RobotoCondensed-SK-Regular.ttf#Roboto Condensed";
                        break;
                    }
                case Device.iOS:
                    {
                        fontFamily = "Roboto Condensed";
                        break;
                    }
            }
        }

        /// <summary>
        /// Возвращает вью с формой входа
        /// </summary>
        internal virtual ILoginData GetLoginView()
        {
            // Default for brands without a login form; callers get null.
            return null;
        }

        /// <summary>
        /// Возвращает вью с информацией о приложении
        /// </summary>
        /// <param name="cAllWhatsNew">Команда с действием при выборе строки с историей изменения</param>
        internal virtual TableView GetAbout(Command cAllWhatsNew)
        {
            // Brands without an About page return null, so callers must handle a missing table.
            return null;
        }

        /// <summary>
        /// Возвращает вью с инфорфацией для поддержки
        /// </summary>
        internal virtual TableView GetSupport()
        {
            // Brands without a support page return null, so callers must handle a missing table.
            return null;
        }

        //--------------------------------------------- Цвета и бэкграунды
        /// <summary>
        /// Фоновое изображение стартового окна
        /// </summary>
        internal virtual ImageSource GetStartBackgroundImage()
        {
            // Default means no background image; the page background colour shows instead.
            return null;
        }
        /// <summary>
        /// Фоновое изображение главного меню
        /// </summary>
        internal virtual ImageSource GetMainMenuBackgroundImage()
        {
            return null;
        }
        /// <summary>
        /// Цвет текста версии на окне регистрации
        /// </summary>
        internal virtual Color GetTextColorStPgVersion()
        {
            // All colour defaults are transparent, so any element a brand does not override
            // becomes invisible rather than taking a platform colour.
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет фона главного меню
        /// </summary>
        internal virtual Color GetMainMenuBackgroundColor()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет текста главного меню
        /// </summary>
        internal virtual Color GetTextColorMainMenu()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет текста кнопок в приложениии
        /// </summary>
        internal virtual Color GetTextColorButton()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет текста настроек
        /// </summary>
        internal virtual Color GetTextColorSettings()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет текста вторичных настроек, например, во время загрузки
        /// </summary>
        internal virtual Color GetTextColorSecSettings()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет линии разделяющей секции в настройках
        /// </summary>
        internal virtual Color GetSeparatorColorSettings()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет текста шапки списка транспорта
        /// </summary>
        internal virtual Color GetTextColorHeaderLastInfo()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет текста последних изменений в настройках
        /// </summary>
        internal virtual Color GetTextColorItemLastInfo()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет текста в стартовом окне
        /// </summary>
        internal virtual Color GetTextColor()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет фона бэкграунда меню карты
        /// </summary>
        internal virtual Color GetMapMenuBackgroundColor()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет бэкграунда карточки с информацией о транспорте
        /// </summary>
        internal virtual Color GetCellCarBackgroundColor()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет текста названия транспорта
        /// </summary>
        internal virtual Color GetTextColorCarName()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет границы рамки DatePicker
        /// </summary>
        internal virtual Color GetBorderColorDatePicker()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет включенного Switch
        /// </summary>
        internal virtual Color GetSwitchCheckedColor()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет выключенного Switch
        /// </summary>
        internal virtual Color GetSwitchUnCheckedColor()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет текста последних обновлений
        /// </summary>
        internal virtual Color GetTextColorLastWhatsNew()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Цвет текста версии в последних обновлений
        /// </summary>
        internal virtual Color GetTextColorHeaderLastWhatsNew()
        {
            return Color.Transparent;
        }
        /// <summary>
        /// Partner details are hidden by default; a brand must override this to show them.
        /// </summary>
        internal virtual bool ShowPartnerInfo(PartnerInfo partnerInfo)
        {
            return false;
        }
        /// <summary>
        /// Unlike the other colour defaults this one is opaque white, so the refresh indicator
        /// stays visible without an override.
        /// </summary>
        internal virtual Color GetRefreshControlColor()
        {
            return Color.White;
        }
        internal virtual Color GetButtonBackgroundColor()
        {
            return Color.Transparent;
        }
    }
}
