using AutoGRAPHMobile.Server;
using System;
using System.Globalization;
using System.Web;

namespace AutoGRAPHMobile.Classes.Maps
{
    // Параметры расширения данных для отображения трека на карте
    internal class TrackParamMapPage
    {
        // Дата и время начала загрузки данных
        internal DateTime StartTime;
        // Дата и время окончания загрузки данных
        internal DateTime EndTime;
        // Тип отображения местоположения
        internal TrackOnMapPage TrackLimited;

        // Культура для работы данных
        private CultureInfo _ciUS = new CultureInfo("en-US");

        // Несколько локаций
        internal string StrScriptCarTrackRefresh = string.Empty;
        // Конкретное местоположение
        internal string StrScriptShowLocation = string.Empty;

        internal TrackParamMapPage(long carId, DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
            TrackLimited = TrackOnMapPage.Limited;

            // Only the track script is set here; StrScriptShowLocation stays empty.
            StrScriptCarTrackRefresh = $"carTrackRefresh({carId:d},'{MapScriptToWeb.getMapDateTimeString(startTime)}','{MapScriptToWeb.getMapDateTimeString(endTime)}')";
        }

        internal TrackParamMapPage(long carId, string stageName, int status, DateTime startTime, DateTime endTime, double latitude, double longitude)
        {
            StartTime = startTime;
            EndTime = endTime;
            TrackLimited = TrackOnMapPage.Limited;

            // Only the location script is set here. {5:R} keeps every decimal of the coordinates,
            // and stageName is escaped for the quoted script string.
            StrScriptShowLocation = string.Format(_ciUS, "showLocation({0:d},'{1}',{2:d},'{3}','{4}',{5:R},{6:R})", carId, HttpUtility.JavaScriptStringEncode(stageName), status, MapScriptToWeb.getMapDateTimeString(startTime), MapScriptToWeb.getMapDateTimeString(endTime), latitude, longitude);
        }
    }
}
