/*
 * Supplies car and status icons as Xamarin.Forms image sources, looked up by key. Two static
 * dictionaries map each key to a holder object, which keeps one shared ImageSource and can build a
 * fresh one on request. A dictionary is either set by its Init call or, if it is still null at the
 * first lookup, built from the assembly's embedded resources. The Clear calls reset a dictionary
 * to null, so the next lookup rebuilds it from those resources. An unknown car key yields the
 * no-image picture, while an unknown status key yields null.
 */
using Xamarin.Forms;
using System.Reflection;
using System;
using System.Collections.Generic;
using System.IO;

namespace AutoGRAPHMobile.Classes.Contents
{
    internal class ContentManager
    {
        // Меню с функциями
        public const string BASE_TASK_ICONS = "TaskIcons";
        // Навесное оборудование
        public const string BASE_IMPLEMENT_ICONS = "ImplementIcons";
        // Водители
        public const string BASE_DRIVER_ICONS = "DriverIcons";
        // Геозоны
        public const string BASE_GEO_FENCE_ICONS = "GeoFenceIcons";
        // Статусы
        public const string BASE_STATUS_ICONS = "StatusIcons";


        // Разделитель элементов
        public const string PATH_SEPARATOR = "/";

        // Путь до пустой картинки
        private const string PATH_NO_IMAGE = "AutoGRAPHMobile.Resources.Cars.NoImage.png";
        
        // Нулевая картинка
        internal static Xamarin.Forms.ImageSource ims = ImageSource.FromResource("AutoGRAPHMobile.Resources.Cars.default.01.png");

        // Картинка по умолчанию
        static Xamarin.Forms.ImageSource NO_IMAGE = ImageSource.FromResource(PATH_NO_IMAGE);

        // Словарь иконок для автомобилей
        private static Dictionary<string, ImageSourcePropsBase> dictionaryCars = null;

        // Статусы
        private static Dictionary<string, ImageSourcePropsBase> dictionaryStatusIcons  = null;

        /// <summary>
        /// Инициализация списка иконок автомобилей
        /// </summary>
        /// <param name="keyValuePairs"></param>
        // Инциализация словаря иконок
        public static void InitDictionaryCars(Dictionary<string, ImageSourcePropsBase> keyValuePairs)
        {
            // A null or empty dictionary is ignored, so the previous one, or the embedded-resource
            // fallback, stays in effect. A non-empty dictionary is kept by reference, not copied.
            if (keyValuePairs != null && keyValuePairs.Count > 0)
                dictionaryCars = keyValuePairs;
        }

        public static void InitDictionaryStatusIcons(Dictionary<string, ImageSourcePropsBase> keyValuePairs)
        {
            if (keyValuePairs != null && keyValuePairs.Count > 0)
                dictionaryStatusIcons = keyValuePairs;
        }
        public static void ClearDictionaryCars()
        {
            // The next GetCarImageSource call rebuilds this dictionary from the embedded
            // resources.
            dictionaryCars = null;
        }

        public static void ClearDictionaryStatusIcons()
        {
            dictionaryStatusIcons = null;
        }
        
        // Вернуть иконку нужного списка
        public static ImageSource GetCarImageSource(string name, bool IsClone)
        {
            // Если словарь не загружен, взять встроенные ресурсы
            if (dictionaryCars == null)
                dictionaryCars = GetResource("AutoGRAPHMobile.Resources.Cars.default.", string.Empty);

            // IsClone true asks for a new ImageSource instead of the shared cached one, both for a
            // found icon and for the no-image picture.
            if ( string.IsNullOrEmpty(name) || !dictionaryCars.ContainsKey(name)) 
                return GetNoImage(IsClone);

            return dictionaryCars[name].GetImageSource(IsClone);
        }

        // Вернуть иконку статуса
        public static ImageSource GetStatusIconsImageSource(string name, bool IsClone)
        {
            if (dictionaryStatusIcons == null)
                dictionaryStatusIcons = GetResource("AutoGRAPHMobile.Resources.StatusIcons.", BASE_STATUS_ICONS);

            if (string.IsNullOrEmpty(name) || !dictionaryStatusIcons.ContainsKey(name))
                return null;

            return dictionaryStatusIcons[name].GetImageSource(IsClone);
        }

        // Создать словарь из статических ресурсов
        private static Dictionary<string, ImageSourcePropsBase> GetResource(string filter, string addKeyString)
        {
            Dictionary<string, ImageSourcePropsBase> imgInfos = new Dictionary<string, ImageSourcePropsBase>();
            foreach (string filename in typeof(ContentManager).GetTypeInfo().Assembly.GetManifestResourceNames())
            {
                if (filename.StartsWith(filter)) 
                {
                    // Worked key: with the filter AutoGRAPHMobile.Resources.Cars.default., the
                    // resource AutoGRAPHMobile.Resources.Cars.default.01.png becomes 01.png and
                    // then 01. Inner dots turn into '/', so a.b.png gives a/b.
                    string s = Path.GetFileNameWithoutExtension(filename.Remove(0, filter.Length));
                    // With an empty prefix, Path.Combine returns the key unchanged. With
                    // StatusIcons, the key x becomes StatusIcons/x on platforms whose separator is
                    // '/'.
                    s = Path.Combine(addKeyString, s.Replace(".", PATH_SEPARATOR));
                    // Add throws on a repeated key, which happens if two resources differ only in
                    // their extension.
                    imgInfos.Add(s, new ImageSourcePropsResource(filename));
                }
            }
            return imgInfos;
        }
        
        // Вернуть пустую иконку
        private static ImageSource GetNoImage(bool IsNew)
        {
            // Same rule as the icon holders: false returns the single instance created at type
            // initialization, and true builds a new one.
            if (!IsNew)
                return NO_IMAGE;

            return ImageSource.FromResource(PATH_NO_IMAGE);
        }
    }

    // Отображение процесса скачивания двоичного потока
    internal class DownloadBytesProgress
    {
        // Процент скачивания
        public int percent = 0;
        // Имя файла
        public string nameFile = null;

        /// <summary>
        /// Pairs a file name with its download percentage. Both are stored as given, with no range
        /// check on percent.
        /// </summary>
        public DownloadBytesProgress(string nameFile, int percent)
        {
            this.nameFile = nameFile;
            this.percent = percent;
        }
    }

    // Хранение информации об Иконке в Xamarin.Forms.ImageSource
    // Предназначено для работы со списком автомобилей
    internal class ImageSourcePropsBase
    {
        // Уже созданный ImageSource
        protected Xamarin.Forms.ImageSource imageSource;
        // Адрес хранения ресурса - файл или ресурс
        protected string resPath;

        // Создание объекта хранения информации для создания иконки в Xamarin.Forms.ImageSource
        internal ImageSourcePropsBase(string resPath)
        {
            // The base class never creates imageSource; the derived classes fill it in their
            // constructors.
            this.resPath = resPath;
        }

        internal virtual ImageSource GetImageSource(bool IsNew)
        {
            return null;
        }
    }

    // Объект хранения информации для создания иконки в Xamarin.Forms.ImageSource
    internal class ImageSourcePropsFile : ImageSourcePropsBase
    {
        internal ImageSourcePropsFile(string resPath)
            : base(resPath)
        {
            imageSource = Xamarin.Forms.ImageSource.FromFile(resPath);
        }

        internal override ImageSource GetImageSource(bool IsNew)
        {
            // IsNew false returns the cached instance shared by all callers; true builds a
            // separate ImageSource from the same file path on each call.
            if (!IsNew)
                return imageSource;

            return Xamarin.Forms.ImageSource.FromFile(resPath);
        }
    }

    // Объект хранения информации для создания иконки в Xamarin.Forms.ImageSource
    internal class ImageSourcePropsResource : ImageSourcePropsBase
    {
        internal ImageSourcePropsResource(string resPath)
            :base(resPath)
        {
            // Same pattern as the file holder, except that resPath names an embedded resource.
            imageSource = Xamarin.Forms.ImageSource.FromResource(resPath);
        }

        internal override Xamarin.Forms.ImageSource GetImageSource(bool IsNew)
        {
            if (!IsNew)
                return imageSource;

            return Xamarin.Forms.ImageSource.FromResource(resPath);
        }
    }
}
