/*
 * Stores application preferences in the Plugin.Settings key-value store through static Get/Save
 * pairs, each pair using one of the key constants below. Booleans and strings are stored directly,
 * and the getter returns a default when the key was never written. Objects such as the map, the
 * detail, the organization, the login info, the date span and the group stack are stored as
 * Newtonsoft JSON strings and deserialized on read. Getters behave differently when nothing is
 * stored: some return null, others return a new object, so callers must know which applies.
 * Several object Save methods ignore null and keep the earlier value.
 */
#region

using AutoGRAPHMobile.Server;
using System;
using XamarinLibrary.Logs;
using Xamarin.Forms;
using AutoGRAPHMobile.ViewModels;
using static AutoGRAPHMobile.App;
using XamarinLibrary.Dependency;
using System.Collections.Generic;
using Plugin.Settings;
using Newtonsoft.Json;

#endregion

namespace AutoGRAPHMobile.Classes
{
    /// <summary>
    /// Класс настроек приложения.
    /// </summary>
    public class SettingsClass
    {
        #region Ключи

        /// <summary>
        /// Each constant's string value is the storage key. Changing a value makes previously saved
        /// settings unreachable, and the getter then returns its default.
        /// </summary>
        private const string kDomain = "kDomain";
        private const string kLogin = "kLogin";
        private const string kPassword = "kPassword";

        private const string kLastModifiedContent = "kLastModifiedContent";

        /// <summary>
        /// These values differ from their constant names, so a search for a stored key must use the
        /// string, for example "showStops" rather than kShowStops.
        /// </summary>
        private const string kShowStops = "showStops";
        private const string kShowTracks = "showTracks";
        private const string kShowPoints = "showPoints";
        private const string kShowPointsLabels = "showPointsLabels";
        private const string kShowPointsImages = "showPointsImages";
        private const string kShowPointsContour = "showPointsContour";

        private const string kCurrentMap = "kCurrentMap";
        private const string kCurrentDetail = "kCurrentDetail";

        private const string kAutoStart = "kAutoStart";

        private const string kSaveLocalOrg = "kSaveLocalOrg";
        private const string kCurrentOrg = "kCurrentOrg";
        private const string kScreenBrightControl = "kScreenBrightControl";
        private const string kAutoRefreshCarsList = "kAutoRefreshCarsList";

        /// <summary>
        /// Written by SaveDay and read by GetDay, which SelectorDateTimeService uses to restore its
        /// day flag.
        /// </summary>
        private const string kDay = "kDay";

        private const string kShowCumulativeCell = "kShowCumulativeCell";

        private const string kLineByLineDetail = "kLineByLineDetail";

        private const string kLastLoginInfo = "kLastLoginInfo";

        private const string kLastTokenGcm = "kLastTokenGcm";

        private const string kCarFocusMode = "kCarFocusMode";
        private const string kUseVolumeButtons = "kUseVolumeButtons";
        private const string kMapCache = "kMapCache";
        private const string kLastAppVersion = "kLastAppVersion";

        /// <summary>
        /// Holds the JSON of the selected SelectorDateTimeSpan, written with local time-zone
        /// handling.
        /// </summary>
        private const string kSelectorDateTimeSpan = "kSelectorDateTimeSpan";

        private const string kStackGroups = "kStackGroups";

        #endregion

        #region Ключи локальной группы органиазации

        /// <summary>
        /// Boolean flag written by SaveLastOpenGroup; it reads as false until first saved.
        /// </summary>
        private const string kLastOpenGroup = "kLastOpenGroup";
        #endregion

        #region Домен (сервер)

        /// <summary>
        /// Сохранить домен.
        /// </summary>
        /// <param name="domain">Домен.</param>
        internal static void SaveDomain(string domain)
        {
            // AddOrUpdateValue replaces any existing value for the key, so only the last domain
            // saved is kept.
            CrossSettings.Current.AddOrUpdateValue(kDomain, domain);
        }

        /// <summary>
        /// Получить домен.
        /// </summary>
        /// <returns>Домен.</returns>
        internal static string GetDomain()
        {
            // Returns an empty string, not null, when nothing has been saved, so callers should
            // test for an empty string.
            return CrossSettings.Current.GetValueOrDefault(kDomain, string.Empty);
        }

        #endregion

        #region Логин

        /// <summary>
        /// Сохранить логин.
        /// </summary>
        /// <param name="login">Логин</param>
        internal static void SaveLogin(string login)
        {
            CrossSettings.Current.AddOrUpdateValue(kLogin, login);
        }

        /// <summary>
        /// Получить логин.
        /// </summary>
        /// <returns>Логин.</returns>
        internal static string GetLogin()
        {
            // Same empty-string default as GetDomain.
            return CrossSettings.Current.GetValueOrDefault(kLogin, string.Empty);
        }

        #endregion

        #region Пароль

        internal static void SavePassword(string password)
        {
            CrossSettings.Current.AddOrUpdateValue(kPassword, password);
        }

        internal static string GetPassword()
        {
            // Returns an empty string when no password has been saved.
            return CrossSettings.Current.GetValueOrDefault(kPassword, string.Empty);
        }

        #endregion
        #region Последнее изменение контента

        internal static void SaveLastModifiedContent(ParamContentFile paramContentFile)
        {
            // The whole object, including its dictionary, is serialized and replaces the earlier
            // JSON, so entries missing from the new dictionary are not kept.
            string paramContentFile_string = JsonConvert.SerializeObject(paramContentFile);
            CrossSettings.Current.AddOrUpdateValue(kLastModifiedContent, paramContentFile_string);
        }

        internal static ParamContentFile GetLastModifiedContentStatuses()
        {
            string paramContentFile_string = CrossSettings.Current.GetValueOrDefault(kLastModifiedContent, string.Empty);

            // Empty or whitespace-only stored text means nothing was saved. Malformed JSON is not
            // caught here and makes JsonConvert throw.
            if (!string.IsNullOrWhiteSpace(paramContentFile_string))
            {
                return JsonConvert.DeserializeObject<ParamContentFile>(paramContentFile_string);
            }

            // Returns a new empty instance rather than null, so callers can use its dictionary
            // without a null check.
            return new ParamContentFile();
        }

        #endregion

        #region Отображать./Скрыть сводную информацию в ячейки

        internal static bool GetShowCumulativeCell()
        {
            // Defaults to true until a value is saved.
            return CrossSettings.Current.GetValueOrDefault(kShowCumulativeCell, true);
        }

        internal static void SaveShowCumulativeCell(bool showCumulativeCell)
        {
            CrossSettings.Current.AddOrUpdateValue(kShowCumulativeCell, showCumulativeCell);
        }
        #endregion

        #region Краткий отчет по движению

        internal static bool GetLineByLineDetail()
        {
            // Defaults to false until a value is saved.
            return CrossSettings.Current.GetValueOrDefault(kLineByLineDetail, false);
        }

        internal static void SaveLineByLineDetail(bool lineByLineDetail)
        {
            CrossSettings.Current.AddOrUpdateValue(kLineByLineDetail, lineByLineDetail);
        }

        #endregion

        #region Сохранение параметров - отображение данных на карте

        #region Значение маркеров выбора

        /// <summary>
        /// Показывать или нет точки на карте
        /// </summary>
        /// <returns>
        /// true - отобрать, false - нет
        /// </returns>
        internal static bool GetShowPoints()
        {
            // Among the map display flags, points, stops, labels and images default to false,
            // while tracks and contours default to true.
            return CrossSettings.Current.GetValueOrDefault(kShowPoints, false);
        }

        /// <summary>
        /// Показывать или нет точки на карте
        /// </summary>
        /// <param name="showPoints">
        /// true - отобрать, false - нет
        /// </param>
        internal static void SaveShowPoints(bool showPoints)
        {
            CrossSettings.Current.AddOrUpdateValue(kShowPoints, showPoints);
        }

        #endregion

        #region Значение маркера выбора трека

        /// <summary>
        /// Показывать или нет трек (линия стика точек)
        /// </summary>
        /// <returns>true - отобрать, false - нет
        /// </returns>
        internal static bool GetShowTracks()
        {
            return CrossSettings.Current.GetValueOrDefault(kShowTracks, true);
        }

        /// <summary>
        /// Показывать или нет трек (линия стика точек)
        /// </summary>
        /// <param name="showTracks">true - отобрать, false - нет
        /// </param>
        internal static void SaveShowTracks(bool showTracks)
        {
            CrossSettings.Current.AddOrUpdateValue(kShowTracks, showTracks);
        }

        #endregion

        #region Значение маркера выбор остановок

        /// <summary>
        /// Показывать или нет остановки
        /// </summary>
        /// <returns>
        /// true - отобрать, false - нет
        /// </returns>
        internal static bool GetShowStops()
        {
            return CrossSettings.Current.GetValueOrDefault(kShowStops, false);
        }

        /// <summary>
        /// Показывать или нет остановки
        /// </summary>
        /// <param name="showStops">
        /// true - отобрать, false - нет
        /// </param>
        internal static void SaveShowStops(bool showStops)
        {
            CrossSettings.Current.AddOrUpdateValue(kShowStops, showStops);
        }

        #endregion

        #region Значение маркера выбора меток точек

        internal static bool GetShowPointsLabels()
        {
            return CrossSettings.Current.GetValueOrDefault(kShowPointsLabels, false);
        }

        internal static void SaveShowPointsLabels(bool showPointsLabels)
        {
            CrossSettings.Current.AddOrUpdateValue(kShowPointsLabels, showPointsLabels);
        }

        #endregion

        #region Значение маркера выбора картинок точек на карте

        internal static bool GetShowPointsImages()
        {
            return CrossSettings.Current.GetValueOrDefault(kShowPointsImages, false);
        }

        internal static void SaveShowPointsImages(bool showPointsImages)
        {
            CrossSettings.Current.AddOrUpdateValue(kShowPointsImages, showPointsImages);
        }

        #endregion

        #region Значение маркера выбора контура точек

        internal static bool GetShowPointsContour()
        {
            return CrossSettings.Current.GetValueOrDefault(kShowPointsContour, true);
        }

        internal static void SaveShowPointsContour(bool showPointsContour)
        {
            CrossSettings.Current.AddOrUpdateValue(kShowPointsContour, showPointsContour);
        }

        #endregion

        #endregion

        #region Сохранение параметров - карта

        internal static void SaveCurrentMap(MapData map)
        {
            // Serialized with default Newtonsoft settings, so only the members JSON.NET writes for
            // MapData are kept.
            string map_string = JsonConvert.SerializeObject(map);
            CrossSettings.Current.AddOrUpdateValue(kCurrentMap, map_string);
        }

        internal static MapData GetCurrentMap()
        {
            string map_string = CrossSettings.Current.GetValueOrDefault(kCurrentMap, string.Empty);

            if (!string.IsNullOrWhiteSpace(map_string))
            {
                return JsonConvert.DeserializeObject<MapData>(map_string);
            }

            // Returns null when no map was saved, unlike GetLastModifiedContentStatuses, which
            // returns an empty object; callers must handle the null.
            return null;
        }

        #endregion

        #region Сохранение параметров - последний раздел "отчетов"

        internal static void SaveCurrentDetail(BaseDetail detail)
        {
            // Serialized from the object's runtime type; on read it is deserialized as BaseDetail,
            // the declared type.
            string detail_string = JsonConvert.SerializeObject(detail);
            CrossSettings.Current.AddOrUpdateValue(kCurrentDetail, detail_string);
        }

        internal static BaseDetail GetCurrentDetail()
        {
            string detail_string = CrossSettings.Current.GetValueOrDefault(kCurrentDetail, string.Empty);

            if (!string.IsNullOrWhiteSpace(detail_string))
            {
                return JsonConvert.DeserializeObject<BaseDetail>(detail_string);
            }

            // Returns null when nothing was saved.
            return null;
        }

        #endregion

        #region Сохранение параметров - автостарт

        internal static bool GetAutoStart()
        {
            // Defaults to true until a value is saved.
            return CrossSettings.Current.GetValueOrDefault(kAutoStart, true);

        }

        internal static void SaveAutoStart(bool isAutoStart)
        {
            CrossSettings.Current.AddOrUpdateValue(kAutoStart, isAutoStart);

        }

        #endregion

        #region Сохранение параметров - локализация группы органиазации

        internal static void SaveCurrentOrganization(OrganizationData org)
        {
            string detail_string = JsonConvert.SerializeObject(org);
            CrossSettings.Current.AddOrUpdateValue(kCurrentOrg, detail_string);
        }

        internal static OrganizationData GetCurrentOrganization()
        {
            string detail_string = CrossSettings.Current.GetValueOrDefault(kCurrentOrg, string.Empty);

            if (!string.IsNullOrWhiteSpace(detail_string))
            {
                return JsonConvert.DeserializeObject<OrganizationData>(detail_string);
            }

            // Returns null when no organization was saved.
            return null;
        }

        #endregion

        #region Сохранение параметров - локализация групп органиазаций


        internal static bool GetSaveLocalOrg()
        {
            // Defaults to false until a value is saved.
            return CrossSettings.Current.GetValueOrDefault(kSaveLocalOrg, false);
        }

        internal static void SaveSaveLocalOrg(bool saveLocalOrg)
        {
            CrossSettings.Current.AddOrUpdateValue(kSaveLocalOrg, saveLocalOrg);
        }

        #endregion

        #region Сохранение параметров - управление яркостью экрана

        internal static bool GetScreenBrightControl()
        {
            // Defaults to false until a value is saved.
            return CrossSettings.Current.GetValueOrDefault(kScreenBrightControl, false);
        }

        internal static void SaveScreenBrightControl(bool screenBrightControl)
        {
            CrossSettings.Current.AddOrUpdateValue(kScreenBrightControl, screenBrightControl);
        }

        #endregion

        #region Сохранение параметров - автоматическое обновление списка контроля автомобилей

        internal static bool GetAutoRefreshCarsList()
        {
            // Defaults to false until a value is saved.
            return CrossSettings.Current.GetValueOrDefault(kAutoRefreshCarsList, false);
        }

        internal static void SaveAutoRefreshCarsList(bool autoRefreshCarsList)
        {
            CrossSettings.Current.AddOrUpdateValue(kAutoRefreshCarsList, autoRefreshCarsList);
        }

        #endregion

        #region День или ночь

        internal static bool GetDay()
        {
            // Defaults to true. SelectorDateTimeService.Init reads it once to set up its handler.
            return CrossSettings.Current.GetValueOrDefault(kDay, true);
        }

        internal static void SaveDay(bool isDay)
        {
            CrossSettings.Current.AddOrUpdateValue(kDay, isDay);
        }
        #endregion

        #region Сохранение параметров - elementSelectMonth - SelectorDateTimeSpan

        internal static SelectorDateTimeSpan GetSelectorDateTimeSpan()
        {
            string timeSpan = CrossSettings.Current.GetValueOrDefault(kSelectorDateTimeSpan, string.Empty);
            // Only an empty string falls back here, unlike the whitespace checks in the other
            // getters. The fallback is a span for the current day, from 00:00 to 23:59.
            if (string.IsNullOrEmpty(timeSpan))
            {
                return new SelectorDateTimeSpan();
            }

            // Local handling converts the stored times to local time on read, matching how
            // SaveSelectorDateTimeSpan wrote them.
            return JsonConvert.DeserializeObject<SelectorDateTimeSpan>(timeSpan, new JsonSerializerSettings() { DateTimeZoneHandling = DateTimeZoneHandling.Local });
        }

        internal static void SaveSelectorDateTimeSpan(SelectorDateTimeSpan timeSpan)
        {
            // A null span is ignored, and the previously saved span stays in place.
            if (timeSpan != null)
            {
                string st = JsonConvert.SerializeObject(timeSpan, new JsonSerializerSettings() { DateTimeZoneHandling = DateTimeZoneHandling.Local });
                CrossSettings.Current.AddOrUpdateValue(kSelectorDateTimeSpan, st);
            }
        }
        #endregion


        #region Сохранение параметров - LastLoginInfo

        internal static void SaveLastLoginInfo(LastLoginInfo lastLoginInfo)
        {
            // Null is ignored, so the last saved login info remains.
            if (lastLoginInfo != null)
            {
                string lastLoginInfo_string = JsonConvert.SerializeObject(lastLoginInfo);
                CrossSettings.Current.AddOrUpdateValue(kLastLoginInfo, lastLoginInfo_string);
            }
        }

        public static LastLoginInfo GetLastLoginInfo()
        {
            string lastLoginInfo_string = CrossSettings.Current.GetValueOrDefault(kLastLoginInfo, string.Empty);

            if (!string.IsNullOrWhiteSpace(lastLoginInfo_string))
            {
                return JsonConvert.DeserializeObject<LastLoginInfo>(lastLoginInfo_string);
            }

            // Returns null when nothing was saved.
            return null;
        }
        #endregion


        #region Сохранение параметров - Id токена Firebase Cloud Messaging

        public static void SaveLastTokenGcm(string tokengcm)
        {
            // Any string, including an empty one, is stored as given.
            CrossSettings.Current.AddOrUpdateValue(kLastTokenGcm, tokengcm);
        }

        public static string GetLastTokenGcm()
        {
            // Returns an empty string when no token has been saved.
            return CrossSettings.Current.GetValueOrDefault(kLastTokenGcm, string.Empty);
        }
        #endregion

        #region Сохранение параметров - CarFocusMode - Режим - Машина в фокусе

        /// <summary>
        /// Получить параметр "Машина в фокусе".
        /// </summary>
        internal static bool GetCarFocusMode()
        {
            // Defaults to false until a value is saved.
            return CrossSettings.Current.GetValueOrDefault(kCarFocusMode, false);
        }

        /// <summary>
        /// Сохранить параметр "Машина в фокусе".
        /// </summary>
        internal static void SaveCarFocusMode(bool isFocus)
        {
            CrossSettings.Current.AddOrUpdateValue(kCarFocusMode, isFocus);
        }

        #endregion

        #region Сохранение параметров - UseVolumeButtons - Звук громче/тише

        /// <summary>
        /// Получить параметр "Звук громче/тише".
        /// </summary>
        internal static bool GetUseVolumeButtons()
        {
            // The default depends on the platform: false on iOS and true on every other platform,
            // until a value is saved.
            return CrossSettings.Current.GetValueOrDefault(kUseVolumeButtons, Device.RuntimePlatform != Device.iOS);
        }

        /// <summary>
        /// Сохранить параметр "Звук громче/тише".
        /// </summary>
        /// <param name="isUse"></param>
        internal static void SaveUseVolumeButtons(bool isUse)
        {
            CrossSettings.Current.AddOrUpdateValue(kUseVolumeButtons, isUse);
        }

        #endregion

        #region MapCache

        /// <summary>
        /// Параметр "Кеширование карт - вкл./выкл."
        /// </summary>
        public static bool GetMapCache()
        {
            // Defaults to false until a value is saved.
            return CrossSettings.Current.GetValueOrDefault(kMapCache, false);
        }

        internal static void SaveMapCache(bool isCache)
        {
            CrossSettings.Current.AddOrUpdateValue(kMapCache, isCache);
        }
        #endregion

        #region Версия АвтоГРАФ-Мобайл

        /// <summary>
        /// Получить последнюю запущенную версию мобильного приложения.
        /// </summary>
        /// <returns>
        /// Последнюю запущенную версию мобильного приложения.
        /// </returns>
        internal static Version GetLastAppVersion()
        {
            // Stored as Version.ToString(), for example "2.5.1", which the Version constructor
            // parses back into the same version.
            string lastAppVersion = CrossSettings.Current.GetValueOrDefault(kLastAppVersion, string.Empty);
            if (string.IsNullOrEmpty(lastAppVersion))
            {
                // Returns null when no version has been saved.
                return null;
            }

            // A stored string that is not a valid version makes the constructor throw, and nothing
            // here catches it.
            return new Version(lastAppVersion);
        }

        /// <summary>
        /// Сохранить последнюю запущенную версию мобильного приложения.
        /// </summary>
        /// <param name="curVersion">
        /// Текущая запущенную версию мобильного приложения.
        /// </param>
        internal static void SaveLastAppVersion(Version curVersion)
        {
            // A null version is ignored, keeping the version stored before.
            if (curVersion != null)
            {
                CrossSettings.Current.AddOrUpdateValue(kLastAppVersion, curVersion.ToString());
            }
        }

        #endregion

        #region Сохранение параметров - Локальная группа органиазации

        internal static StackGroups GetStackGroups()
        {
            string stackGroups_string = CrossSettings.Current.GetValueOrDefault(kStackGroups, string.Empty);

            if (!string.IsNullOrWhiteSpace(stackGroups_string))
            {
                return JsonConvert.DeserializeObject<StackGroups>(stackGroups_string);
            }

            // Returns a new empty StackGroups rather than null when nothing was saved.
            return new StackGroups();
        }

        internal static void SaveStackGroups(StackGroups stackGroups)
        {
            // Null is ignored, so the earlier stack stays stored.
            if(stackGroups != null)
            {
                string detail_string = JsonConvert.SerializeObject(stackGroups);
                CrossSettings.Current.AddOrUpdateValue(kStackGroups, detail_string);
            }
        }

        #endregion

        #region Сохранение параметров - Последняя открытая группа при авторизации

        internal static bool GetLastOpenGroup()
        {
            // Defaults to false until a value is saved.
            return CrossSettings.Current.GetValueOrDefault(kLastOpenGroup, false);
        }

        internal static void SaveLastOpenGroup(bool lastOpenGroup)
        {
            CrossSettings.Current.AddOrUpdateValue(kLastOpenGroup, lastOpenGroup);
        }
        #endregion


    }
}
