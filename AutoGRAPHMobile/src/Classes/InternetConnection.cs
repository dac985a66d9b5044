/*
 * Shared enumerations for connection state, push service, external menu actions, app stores,
 * startup mode and report time ranges; the file holds no logic.
 */
using Acr.UserDialogs;
using Xamarin.Forms;

namespace AutoGRAPHMobile.Classes
{
    /// <summary>
    /// This enum and TypeIntervals are internal to the assembly, while the other enums here are
    /// public.
    /// </summary>
    enum InternetСonnectionOption
    {
        /// <summary>
        /// ERROR is the first member, so a field of this type that is never assigned reads as ERROR
        /// (value 0).
        /// </summary>
        ERROR,
        NO,
        WIFI,
        OTHER,
        UNKNOWN
    }

    public enum PushServerType
    {
        FCM,
        HCM
    }

    public enum TypeActionMenuItem
    {
        YandexNav,
        YandexMaps,
        GoogleMaps,
        TwoGisNav,
        YandexGo,
        UberRussiaTaxi,
        AppleMaps,
        CityMobilTaxi,
        Nothing
    }

    public enum MarketType
    {
        GOOGLE_PLAY,
        APP_STORE,
        HUAWEI_APP_GALLERY
    }

    public enum TypeStartApp
    {
        AGMobile,
        JalvaFen
    }

    enum TypeIntervals
    {
        BeginHour,
        BeginDay,
        BeginWeek,
        BeginDecade,
        BeginMonth,
        BeginQuarter,
        Last15Minuts,
        Last30Minuts,
        LastHour,
        LastDay,
        LastWeek,
        LastMonth,
        PreviousHour,
        PreviousDay,
        PreviousWeek,
        PreviousDecade,
        PreviousMonth,
        PreviousQuarter
    }
}
