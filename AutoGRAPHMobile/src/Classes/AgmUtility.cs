/*
 * Static helpers for the app's UI and services: formatting speeds and addresses, choosing status
 * colours, probing network, culture, IP and UTC offset, emailing logs, and turning server icon
 * paths into cache paths for ContentManager. GetStatusIcons first normalises slashes and drops
 * segments after the file name (ExtractingColorFromPath), then maps the path per
 * StatusesDefinedType, using ModifyStatusIconsPath for every type but Device. GetColorMatrix
 * builds a 5x5 matrix that EditColorMatrix later fills with a hue. The same file holds small
 * event-argument types, date-boundary extensions for period selection, and DetailProps, which
 * keeps a start/end/current date triple in step.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.Messaging;
using System;
using System.Globalization;
using System.Linq;
using System.IO;
using AutoGRAPHMobile.ViewModels;
using AutoGRAPHMobile.Classes.Contents;
using AutoGRAPHMobile.Server;
using AutoGRAPHMobile.Resources;
using XamarinLibrary;
using System.Net;
using AutoGRAPHMobile.Dependency;

namespace AutoGRAPHMobile.Classes
{
    public class AgmUtility
    {
        const string UK_LOCALE = "uk-UA";
        const string RU_LOCALE = "ru-RU";

        /// <summary>
        /// Below 10 the speed keeps one decimal, otherwise it is rounded to a whole number, e.g.
        /// 9.46 gives "9.5" and 12.6 gives "13", each followed by the unit resource; 9.96 prints as
        /// "10.0" because the branch tests the raw value.
        /// </summary>
        internal static string FormatSpeed(double _speed)
        {
            if (_speed < 10)
                return string.Format("{0:f1} {1}", _speed, AGResources.StringKmH);
            else
                return String.Format("{0:f0} {1}", _speed, AGResources.StringKmH);
        }

        /// <summary>
        /// NODATA gets a fixed hex colour; every other state reads "TextColorCarName" from the
        /// application resources, so that key must be defined there.
        /// </summary>
        internal static Color SetBackgroundColorSpeed(CarState state)
        {
            if (state == CarState.NODATA)
            {
                return Color.FromHex("#E0E0E0");
            }
            else
            {
                return (Color)Xamarin.Forms.Application.Current.Resources["TextColorCarName"];
            }
        }
        /// <summary>
        /// Each of the four states maps to its own fixed colour, with NODATA matching the value
        /// used in SetBackgroundColorSpeed; any other enum value falls through to the fallback
        /// after the switch.
        /// </summary>
        internal static Color SetBackgroundColorDtDiff(CarState state)
        {
            switch (state)
            {
                case CarState.OK:
                    return Color.FromHex("#007f01");
                case CarState.WARN:
                    return Color.FromHex("#f1b51c");
                case CarState.FAIL:
                    return Color.FromHex("#cb4c32");
                case CarState.NODATA:
                    return Color.FromHex("#E0E0E0");

            }
            return Color.FromHex("#000000");
        }

        /// <summary>
        /// A null or empty address yields an empty string whatever the distance. Distances under
        /// 1000 are printed in metres as an integer; larger ones are divided by 1000 and printed
        /// with two decimals, e.g. 1234 gives "1.23" with the km unit. Numbers use the current
        /// culture's format.
        /// </summary>
        internal static string FormatAddress(string _address, int _distance, string _source)
        {
            if (string.IsNullOrEmpty(_address))
                return string.Empty;

            if (_distance < 1000)
                return String.Format("{0}, ({1:d} {2}, {3})", _address, _distance, AGResources.StringM, _source);
            else
            {
                float distKm = (_distance / 1000f);
                return String.Format("{0}, ({1:f2} {2}, {3})", _address, distKm, AGResources.StringKm, _source);
            }
        }

        /// <summary>
        /// Можно использовать только через Device.BeginInvokeOnMainThread
        /// </summary>
        /// <returns></returns>
        public static string GetDeviceIdWithoutCache()
        {
            try
            {
                return Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Проверка подключения к интернету
        /// </summary>
        /// <returns></returns>
        internal static InternetСonnectionOption GetInternetСonnectionOption()
        {
            // WIFI is returned only when there is full internet access and WiFi is among the
            // active profiles; internet over any other profile gives OTHER, any lesser access
            // gives NO, and an exception from Xamarin.Essentials gives ERROR.
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    if (Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
                        return InternetСonnectionOption.WIFI;
                    else
                        return InternetСonnectionOption.OTHER;
                }
                return InternetСonnectionOption.NO;
            }
            catch
            {
                return InternetСonnectionOption.ERROR;
            }
        }

        /// <summary>
        /// Отправка архива логов на почту
        /// </summary>
        internal static void SendLogsToEmail(string mailTo, string nameApp)
        {
            // The platform service builds the email message; it receives the recipient, a subject
            // made of the app name and Device.RuntimePlatform, and an empty string.
            var platform = DependencyService.Get<IBasePlatformAgm>();
            IEmailTask task = CrossMessaging.Current.EmailMessenger;
            if (task.CanSendEmail)
            {
                try
                {
                    task.SendEmail(platform.SendEmailAndLogs(mailTo, $"{nameApp} {Device.RuntimePlatform}", string.Empty));
                }
                catch (Exception ex)
                {
                    // Any failure while building or sending is shown to the user as an alert with
                    // the exception text rather than rethrown.
                    ManagerUserDialogs.UserDialogsInstanceAlert(ex.Message, AGResources.StringError);
                }
            }
            else
            {
                // Devices that cannot send email get a not-supported alert instead.
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringNotSupported, AGResources.StringError);
            }
        }

        /// <summary>
        /// Получить IP адресс текущего устройства
        /// </summary>
        /// <returns></returns>
        internal static string GetMyIp()
        {
            try
            {
                IPAddress[] localIPs;
                // Resolves the addresses of the local host name; the loop returns on its first
                // pass, so the result is the first address in that list.
                localIPs = Dns.GetHostAddresses(Dns.GetHostName());

                for (int i = 0; i < localIPs.Length; i++)
                {
                    return localIPs[i].ToString();
                }
            }
            catch { }

            // Reached when the host has no addresses or resolution threw.
            return "0.0.0.0";
        }

        /// <summary>
        /// пока так: DateTimeOffset.Now дает резко меняющиеся результаты на некоторых устройствах
        /// и приходится перепроверять DT ответа с текущим временем
        /// </summary>
        /// <returns></returns>
        internal static int GetOffsetUtcMin()
        {
            // Offset of the local time zone at the current moment, so daylight saving in force now
            // is included; e.g. UTC+3 gives 180.
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            return (int)offset.TotalMinutes;
        }

        /// <summary>
        /// Учитывая что в ios "platformStrings": ["uk","ru"]
        /// а на некоторых устройствах это uk-UA, что, в свою очередь, не админит сервер
        /// то заменим uk-UA на ru-RU
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentCulture(bool isReplaceUk)
        {
            // CultureInfo.ToString gives the culture name such as "uk-UA"; only that exact name is
            // swapped, and only when isReplaceUk is true.
            string culture = CultureInfo.CurrentCulture.ToString();
            if (isReplaceUk && culture == UK_LOCALE)
                culture = RU_LOCALE;
            return culture;
        }

        /// <summary>
        /// По типу пути иконки преобразуем нестандартный вид пути в требуемый
        /// На выходе относительный путь без расширения
        /// </summary>
        private static string ModifyStatusIconsPath(string baseFolder, string path)
        {
            // Null or empty paths are returned unchanged.
            if (!string.IsNullOrEmpty(path))
            {
                path = path.Trim().Replace("\\", "/");
                //отрезаем все в path до baseFolder, path может быть прописан файловой системой
                //поэтому удаляем все элементы пути до baseFolder для корректной работы
                int idx = path.IndexOf(baseFolder);
                if (idx != -1)
                {
                    path = path.Substring(idx);
                    //убираем расширение файла и получаем путь для кешированной иконки
                    path = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path));
                }
                else //cбор нужного пути для кешированной иконки
                    path = Path.Combine(baseFolder, Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path));
            }
            return path;
        }

        /// <summary>
        /// Получить иконку по типу StatusesDefined
        /// image на сервере формирутся в виде StatusIcons/.../status/StatusCategories/Event/0_save.png
        /// </summary>
        /// <param name="image"></param>
        /// <param name="statusesDefinedType"></param>
        /// <returns></returns>
        internal static ImageSource GetStatusIcons(string image, StatusesDefinedType statusesDefinedType, bool isClone)
        {
            // Stays null for a null or empty image or a type not handled by the switch, so callers
            // must accept a null ImageSource.
            ImageSource source = null;
            if (!string.IsNullOrEmpty(image))
            {
                image = image.Trim().Replace("\\", "/");
                // Trailing segments after the file name are dropped before any type-specific
                // mapping, so the extension removal in ModifyStatusIconsPath sees the real file
                // name.
                image = ExtractingColorFromPath(image);
                switch (statusesDefinedType)
                {
                    case StatusesDefinedType.Condition:
                        image = ModifyStatusIconsPath(ContentManager.BASE_STATUS_ICONS, image);
                        source = ContentManager.GetStatusIconsImageSource(image, isClone);
                        break;
                    case StatusesDefinedType.Device:
                        // Device icons keep only the bare file name; folder and extension are
                        // discarded before the car image lookup.
                        image = Path.GetFileNameWithoutExtension(image);
                        source = ContentManager.GetCarImageSource(image, isClone);
                        break;
                    case StatusesDefinedType.GeoFence:
                        // GeoFence and Driver paths get their folder renamed to the local icon
                        // folder before ModifyStatusIconsPath looks for the base folder.
                        image = image.Replace("Geo/", "GeoFenceIcons/");
                        image = ModifyStatusIconsPath(ContentManager.BASE_GEO_FENCE_ICONS, image);
                        source = ContentManager.GetStatusIconsImageSource(image, isClone);
                        break;
                    case StatusesDefinedType.Driver:
                        image = image.Replace("Driver/", "DriverIcons/");
                        image = ModifyStatusIconsPath(ContentManager.BASE_DRIVER_ICONS, image);
                        source = ContentManager.GetStatusIconsImageSource(image, isClone);
                        break;
                    case StatusesDefinedType.Implement:
                        image = ModifyStatusIconsPath(ContentManager.BASE_IMPLEMENT_ICONS, image);
                        source = ContentManager.GetStatusIconsImageSource(image, isClone);
                        break;
                    case StatusesDefinedType.Task:
                        image = ModifyStatusIconsPath(ContentManager.BASE_TASK_ICONS, image);
                        source = ContentManager.GetStatusIconsImageSource(image, isClone);
                        break;
                }
            }
            return source;
        }

        /// <summary>
        /// Отбрасываем элементы пути после имени файла иконки
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private static string ExtractingColorFromPath(string image)
        {
            // Walks slashes from the end; each segment after a slash that has no '.' is cut off,
            // and the walk stops at the first segment that has one. Example:
            // "StatusIcons/a/0_save.png/x" loses "/x" and stops at "0_save.png". A path without
            // any slash is returned unchanged.
            if (!string.IsNullOrEmpty(image))
            {
                image = image.Trim().Replace("\\", "/");

                string str = image;
                int from = image.Length - 1;

                while (from != -1)
                {
                    // After a cut, from equals the new length; the string overload of LastIndexOf
                    // accepts that and searches from the last character.
                    from = image.LastIndexOf("/", from);
                    if (from != -1)
                    {
                        if (image.Substring(from + 1).Contains('.'))
                            break;
                        else
                            image = image.Substring(0, from);
                    }
                }

                // If cutting emptied the string, as with "/abc" that has no dot anywhere, the
                // normalised original is restored.
                if (string.IsNullOrEmpty(image))
                    image = str;
            }
            return image;
        }

        /// <summary>
        /// Fills only the top-left 3x3 block, so the matrix needs at least three rows of three;
        /// alpha and offset entries from GetColorMatrix are kept. Row 0 takes the hue's R, G, B
        /// (0..1 in Xamarin.Forms) and rows 1 and 2 both take (1 - component) / 2. Example: hue (1,
        /// 0, 0.5) gives row 0 = 1, 0, 0.5 and rows 1 and 2 = 0, 0.5, 0.25.
        /// </summary>
        internal static void EditColorMatrix(float[][] matrix, Color hue)
        {
            var R = (float)hue.R;
            var kR = (1 - R) * 0.5f;
            var kGr = (1 - R) * 0.5f;

            var G = (float)hue.G;
            var kG = (1 - G) * 0.5f;
            var kGg = (1 - G) * 0.5f;

            var B = (float)hue.B;
            var kB = (1 - B) * 0.5f;
            var kGb = (1 - B) * 0.5f;

            matrix[0][0] = R;
            matrix[0][1] = G;
            matrix[0][2] = B;

            matrix[1][0] = kR;
            matrix[1][1] = kG;
            matrix[1][2] = kB;

            matrix[2][0] = kGr;
            matrix[2][1] = kGg;
            matrix[2][2] = kGb;
        }

        /// <summary>
        /// A 5x5 identity whose [3][3] entry is A, i.e. colours pass through unchanged and alpha is
        /// scaled by A.
        /// </summary>
        internal static float[][] GetColorMatrix(float A)
        {
            float[][] matrix = new float[][] { new float[] { 1, 0, 0, 0, 0 }
                , new float[] { 0, 1, 0, 0, 0 }, new float[] { 0, 0, 1, 0, 0 }, new float[] { 0, 0, 0, A, 0 }
                , new float[] { 0, 0, 0, 0, 1 } };
            return matrix;
        }
    }
    /// <summary>
    /// для передачи вью модели
    /// </summary>
    public class BarElementManager : System.ComponentModel.INotifyPropertyChanged
    {
        public Command<BrStgItmViewModel> UncheckButtonCommand { get; set; }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stored for callers of the manager; it is not invoked in this class.
        /// </summary>
        internal Action<BaseDetail> Clicked;

        internal BrStgItmViewModel LastVm { get; set; }

        internal BarElementManager(Action<BaseDetail> clicked)
        {
            // The command does not change state itself: it raises PropertyChanged with a
            // CvButtonEventArgs carrying the view model, so a listener must cast the args to read
            // which item was unchecked.
            UncheckButtonCommand = new Command<BrStgItmViewModel>((vm) =>
            {
                PropertyChanged?.Invoke(this, new CvButtonEventArgs(vm, nameof(UncheckButtonCommand)));
            });
            Clicked = clicked;
        }
    }

    /// <summary>
    /// PropertyChanged args that also carry the view model, so one event can pass both the command
    /// name and the item.
    /// </summary>
    class CvButtonEventArgs : System.ComponentModel.PropertyChangedEventArgs
    {
        internal BrStgItmViewModel vm;
        internal CvButtonEventArgs(BrStgItmViewModel vm, string propertyName) : base(propertyName)
        {
            this.vm = vm;
        }
    }

    public class BarStageClickedEventArgs
    {
        internal BaseDetail Bd;
        internal BarStageClickedEventArgs(BaseDetail bd)
        {
            Bd = bd;
        }
    }

    /// <summary>
    /// элемент утилиты для вычисления границ даты
    /// </summary>
    static class DateTimeExtensions
    {
        /// <summary>
        /// Uses the current thread culture's first weekday. Example with Monday first and dt on
        /// Sunday: 0 - 1 = -1, plus 7 is 6, so it goes back six days to Monday; the time part is
        /// dropped.
        /// </summary>
        public static DateTime FirstDayOfWeek(this DateTime dt)
        {
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            int diff = dt.DayOfWeek - culture.DateTimeFormat.FirstDayOfWeek;
            if (diff < 0)
            {
                diff += 7;
            }
            return dt.AddDays(-diff).Date;
        }
        public static DateTime FirstDayOfPreviousWeek(this DateTime dt)
        {
            DateTime startOfThisWeek = dt.FirstDayOfWeek();

            DateTime startOfPreviousWeek = startOfThisWeek.AddDays(-7);
            return startOfPreviousWeek.AddTicks(1); //add tick to make it work in switch statement (string "period")
        }
        /// <summary>
        /// Returns this week's start at midnight, i.e. the previous week's end as an exclusive
        /// boundary.
        /// </summary>
        public static DateTime LastDayOfPreviousWeek(this DateTime dt)
        {
            return dt.FirstDayOfWeek();
        }

        public static DateTime FirstDayOfMonth(this DateTime dt)
        {
            // The result has midnight time and Kind Unspecified whatever dt had.
            return new DateTime(dt.Year, dt.Month, 1);
        }
        public static DateTime FirstDayOfPreviousMonth(this DateTime dt)
        {
            return dt.FirstDayOfMonth().AddMonths(-1);
        }
        public static DateTime LastDayOfPreviousMonth(this DateTime dt)
        {
            return dt.FirstDayOfMonth();
        }
        /// <summary>
        /// Months are split into ten-day periods: days 1–10, 11–20 and 21 to month end; e.g. day 25
        /// gives the 21st.
        /// </summary>
        public static DateTime FirstDayOfDecade(this DateTime dt)
        {
            int day = dt.Day;
            if (day <= 10)
            {
                return dt.FirstDayOfMonth();
            }
            else if (day > 20)
            {
                return dt.FirstDayOfMonth().AddDays(20);
            }
            else
            {
                return dt.FirstDayOfMonth().AddDays(10);
            }
        }

        public static DateTime FirstDayOfQuarter(this DateTime dt)
        {
            int month = dt.Month;
            if (month <= 3)
            {
                return new DateTime(dt.Year, 1, 1);
            }
            else if (month > 3 && month <= 6)
            {
                return new DateTime(dt.Year, 4, 1);
            }
            else if (month > 6 && month <= 9)
            {
                return new DateTime(dt.Year, 7, 1);
            }
            else
            {
                return new DateTime(dt.Year, 10, 1);
            }
        }

        public static DateTime FirstDayOfPreviousDecade(this DateTime dt)
        {
            // Steps one minute back from the current period's start into the previous period and
            // takes its start; e.g. 5 March gives 1 March, then the last day of February at 23:59,
            // then 21 February.
            return dt.FirstDayOfDecade().AddMinutes(-1).FirstDayOfDecade();
        }

        public static DateTime LastDayOfPreviousDecade(this DateTime dt)
        {
            return dt.FirstDayOfDecade();
        }

        public static DateTime FirstDayOfPreviousQuarter(this DateTime dt)
        {
            // Three months back from the quarter start, so January moves to October of the
            // previous year.
            return dt.FirstDayOfQuarter().AddMonths(-3);
        }

        public static DateTime LastDayOfPreviousQuarter(this DateTime dt)
        {
            return dt.FirstDayOfQuarter();
        }
    }

    /// <summary>
    /// элемент утилиты для вычисления границ даты
    /// </summary>
    class DetailProps
    {
        internal DateTime startDate;
        internal DateTime endDate;
        /// <summary>
        /// Initialised at construction, so a default instance covers the day on which it was
        /// created.
        /// </summary>
        internal DateTime currentDate = DateTime.Now;

        internal DetailProps()
        {
            // Default range is that day from 00:00:00 to 23:59:00, keeping the Kind of
            // currentDate.
            startDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 0, 0, 0, currentDate.Kind);
            endDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 23, 59, 0, currentDate.Kind);
        }

        internal void SetStartEnd(DateTime startDate, DateTime endDate)
        {
            this.startDate = startDate;
            this.endDate = endDate;
            // currentDate follows the new start so it stays inside the range.
            currentDate = startDate;
        }

        internal void SetCurrentDate(DateTime currentDate)
        {
            this.currentDate = currentDate;
            // Rebuilds the same 00:00–23:59 range for the given day, discarding any custom range
            // from SetStartEnd.
            startDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 0, 0, 0, currentDate.Kind);
            endDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 23, 59, 0, currentDate.Kind);
        }
    }
}
