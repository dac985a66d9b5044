/*
 * A mutable start/end pair for a selected period. The default constructor covers today from
 * 00:00:00 to 23:59:00, using the kind of DateTime.Now. SetDateTime stores both ends without
 * checking their order.
 */
using System;

namespace AutoGRAPHMobile.Classes
{
    /// <summary>
    /// Класс интервала времени выбора.
    /// </summary>
    public class SelectorDateTimeSpan
    {
        public DateTime StartDate;

        public DateTime EndDate;

        public SelectorDateTimeSpan()
        {
            DateTime now = DateTime.Now;
            StartDate = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, now.Kind);
            // Seconds are zero, so any time after 23:59:00 falls outside the default span.
            EndDate = new DateTime(now.Year, now.Month, now.Day, 23, 59, 0, now.Kind);
        }

        public SelectorDateTimeSpan(DateTime startDate, DateTime endDate)
        {
            SetDateTime(startDate, endDate);
        }

        internal void SetDateTime(DateTime startDate, DateTime endDate)
        {
            StartDate = startDate;
            EndDate = endDate;
        }
    }
}
