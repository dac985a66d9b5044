/*
 * Defines the preset time ranges offered for selection, each one a display name plus an interval
 * kind. GetTimeInterval turns the kind into a start and end computed from the current local time
 * at the moment of the call, so the same item gives different ranges on different calls. Ranges
 * that run up to now end at midnight starting tomorrow rather than at the current moment. The
 * Previous ranges end at the start of the current hour or day, or at the end given by the date
 * helper methods.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using AutoGRAPHMobile.Resources;

namespace AutoGRAPHMobile.Classes
{
    // Интервал времени
    internal class TimeIntervalItems
    {
        // Вернуть наименование
        public string Name { get; set; }
        // тип интервала времени
        internal TypeIntervals typeIntervals;

        // Вернуть временной интервал
        internal SelectorDateTimeSpan GetTimeInterval()
        {
            // Both values are read once per call. td is midnight today and tm is midnight
            // tomorrow, the end used by every range that runs up to now.
            var dt = DateTime.Now.ToLocalTime();
            var td = DateTime.Today;
            var tm = td.AddDays(1);
            switch (typeIntervals)
            {
                case TypeIntervals.BeginHour: 
                    // The start of the current hour: at 14:37:25 the start is 14:00:00.
                    return new SelectorDateTimeSpan(td.AddHours(dt.Hour), tm);
                case TypeIntervals.BeginDay:
                    return new SelectorDateTimeSpan(td, tm); 
                case TypeIntervals.BeginWeek: 
                    // Week, decade, month and quarter starts come from the date helper methods,
                    // and each of these ranges runs to midnight tomorrow.
                    return new SelectorDateTimeSpan(dt.FirstDayOfWeek(), tm);
                case TypeIntervals.BeginDecade: 
                    return new SelectorDateTimeSpan(dt.FirstDayOfDecade(), tm);
                case TypeIntervals.BeginMonth: 
                    return new SelectorDateTimeSpan(dt.FirstDayOfMonth(), tm);
                case TypeIntervals.BeginQuarter: 
                    return new SelectorDateTimeSpan(dt.FirstDayOfQuarter(), tm);
                case TypeIntervals.Last15Minuts: 
                    // Relative ranges count back from the exact current time. At 14:37,
                    // Last15Minuts starts at 14:22 and LastDay at 14:37 yesterday, and both end at
                    // midnight tomorrow.
                    return new SelectorDateTimeSpan(dt.AddMinutes(-15), tm);
                case TypeIntervals.Last30Minuts: 
                    return new SelectorDateTimeSpan(dt.AddMinutes(-30), tm);
                case TypeIntervals.LastHour: 
                    return new SelectorDateTimeSpan(dt.AddHours(-1), tm);
                case TypeIntervals.LastDay: 
                    return new SelectorDateTimeSpan(dt.AddHours(-24), tm);
                case TypeIntervals.LastWeek: 
                    // Calendar ranges start at midnight. LastWeek covers today plus the six days
                    // before it, seven dates in all.
                    return new SelectorDateTimeSpan(td.AddDays(-6), tm);
                case TypeIntervals.LastMonth: 
                    // One month back plus one day: on the 15th the start is the 16th of the
                    // previous month. On the 31st after a 30-day month, AddMonths gives the 30th,
                    // so the start is the 1st of the current month.
                    return new SelectorDateTimeSpan(td.AddMonths(-1).AddDays(1), tm);
                // Just after midnight dt.Hour is 0, so the range becomes 23:00 to 00:00 of the
                // previous evening.
                case TypeIntervals.PreviousHour: 
                    // The whole previous hour, ending at the start of the current hour: at 14:37 it
                    // is 13:00 to 14:00.
                    return new SelectorDateTimeSpan(td.AddHours(dt.Hour - 1), td.AddHours(dt.Hour));
                case TypeIntervals.PreviousDay: 
                    return new SelectorDateTimeSpan(td.AddDays(-1), td);
                case TypeIntervals.PreviousWeek: 
                    return new SelectorDateTimeSpan(dt.FirstDayOfPreviousWeek(), dt.LastDayOfPreviousWeek());
                case TypeIntervals.PreviousDecade: 
                    return new SelectorDateTimeSpan(dt.FirstDayOfPreviousDecade(), dt.LastDayOfPreviousDecade());
                case TypeIntervals.PreviousMonth: 
                    return new SelectorDateTimeSpan(dt.FirstDayOfPreviousMonth(), dt.LastDayOfPreviousMonth());
                case TypeIntervals.PreviousQuarter: 
                    return new SelectorDateTimeSpan(dt.FirstDayOfPreviousQuarter(), dt.LastDayOfPreviousQuarter());
            }
            // Any kind not handled above, such as a value added to TypeIntervals, makes this
            // method return null.
            return null;
        }

        // Наименование
        public override string ToString()
        {
            return this.Name;
        }
    }

    // Список интервалов времени
    internal class TimeIntervalList
    {
        /// <summary>
        /// Built once, on first use of the class, so the Name strings are read from the resources
        /// at that moment. In this list BeginQuarter comes before BeginMonth and PreviousQuarter
        /// before PreviousMonth, unlike in the switch.
        /// </summary>
        internal static List<TimeIntervalItems> Intervals = new List<TimeIntervalItems>
        {
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringBeginHour, typeIntervals=TypeIntervals.BeginHour },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringBeginDay, typeIntervals=TypeIntervals.BeginDay },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringBeginWeek, typeIntervals=TypeIntervals.BeginWeek },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringBeginDecade, typeIntervals=TypeIntervals.BeginDecade },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringBeginQuarter, typeIntervals=TypeIntervals.BeginQuarter },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringBeginMonth, typeIntervals=TypeIntervals.BeginMonth },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringLast15Minuts, typeIntervals=TypeIntervals.Last15Minuts },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringLast30Minuts, typeIntervals=TypeIntervals.Last30Minuts },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringLastHour, typeIntervals=TypeIntervals.LastHour },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringLastDay, typeIntervals=TypeIntervals.LastDay },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringLastWeek, typeIntervals=TypeIntervals.LastWeek },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringLastMonth, typeIntervals=TypeIntervals.LastMonth },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringPreviousHour, typeIntervals=TypeIntervals.PreviousHour },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringPreviousDay, typeIntervals=TypeIntervals.PreviousDay },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringPreviousWeek, typeIntervals=TypeIntervals.PreviousWeek },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringPreviousDecade, typeIntervals=TypeIntervals.PreviousDecade },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringPreviousQuarter, typeIntervals=TypeIntervals.PreviousQuarter },
            new TimeIntervalItems{ Name=AGResources_TimeIntervals.StringPreviousMonth, typeIntervals=TypeIntervals.PreviousMonth },
        };
    }
}
