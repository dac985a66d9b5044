/*
 * A Xamarin.Forms view that lets the user choose a start and end date-time with four pickers, or a
 * preset period from a popup list, and passes each resulting range to the editDate delegate.
 * Picker events go to EditStartEnd, which joins each date with its time, keeps start strictly
 * before end, and then calls CallEditDate. Values set from code go through SetStartDateTime and
 * SetEndDateTime, which detach the change handlers while writing so the write does not re-enter
 * EditStartEnd. SetMode picks which controls are visible, and in OneDay mode the range is pinned
 * to the whole of the chosen start day.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.DeviceInfo;
using Rg.Plugins.Popup.Extensions;
using XamarinLibrary;
using XamarinLibrary.Logs;
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Resources;

namespace AutoGRAPHMobile.MyElements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectorDateTime : ContentView
    {
        /// <summary>
        /// Receives (start, end) after every accepted change or preset selection; when null,
        /// changes are applied to the pickers but nobody is notified.
        /// </summary>
        internal EditSelectorDateTime editDate;
        /// <summary>
        /// Set only by SetMode and read by dpStartDate_DateSelected to decide whether a new start
        /// date resets the hidden pickers to a full-day range.
        /// </summary>
        private ModeSelectorDateTime mode;
        /// <summary>
        /// Non-null while the period popup is open, so a second tap on the button does nothing; it
        /// is cleared on close, on a failed push and on an exception.
        /// </summary>
        private SelectPopupList<TimeIntervalItems> _selectPopupListTimeIntervals;

        public SelectorDateTime()
        {
            InitializeComponent();

            abSelectPeriod.TextButton = AGResources.StringSelectPeriod.ToUpper();
            abSelectPeriod.callback = () =>
            {
                if (_selectPopupListTimeIntervals == null)
                    try
                    {
                        LogUtility.NavigationLogging("SelectPopupListTimeIntervals", this, ChangeUiActionType.Create);

                        _selectPopupListTimeIntervals = new SelectPopupList<TimeIntervalItems>(
                            AGResources.StringPeriod.ToUpper(),
                            Color.FromHex("#3e79b2"),
                            TimeIntervalList.Intervals,
                            "Name",
                            AGResources.StringCancel.ToUpper());

                        _selectPopupListTimeIntervals.ImageButtonClose = "buttonLogin.png";
                        _selectPopupListTimeIntervals.TextColorClose = (Color)Application.Current.Resources["TextColorButton"];
                        // SetDateTime bypasses EditStartEnd, so the preset range is written to the
                        // pickers without the start-before-end adjustment and then reported
                        // directly.
                        _selectPopupListTimeIntervals.resultItemSelect = (interval) =>
                        {
                            var selTime = interval.GetTimeInterval();
                            var selStartDate = selTime.StartDate;
                            var selEndDate = selTime.EndDate;

                            SetDateTime(selStartDate, selEndDate);
                            CallEditDate(selStartDate, selEndDate);
                        };
                        // Clearing the field here lets the next tap on the button build and open a
                        // fresh popup.
                        _selectPopupListTimeIntervals.ClosePopup += (_sender, _e) =>
                        {
                            _selectPopupListTimeIntervals = null;
                            LogUtility.NavigationLogging("SelectPopupListTimeIntervals", this, ChangeUiActionType.Pop);
                        };
                        // The push runs asynchronously, so its failures show up in this
                        // continuation rather than in the catch block. The continuation runs on
                        // the synchronization context captured here, and it resets the field so
                        // the button keeps working.
                        Navigation.PushPopupAsync(_selectPopupListTimeIntervals, true)
                            .ContinueWith((resPush) =>
                            {
                                var ex = resPush?.Exception;
                                if (ex != null)
                                {
                                    _selectPopupListTimeIntervals = null;
                                    App.LoggingService.Error(ex.Message);
                                }
                            }, TaskScheduler.FromCurrentSynchronizationContext());
                    }
                    catch (Exception _e)
                    {
                        _selectPopupListTimeIntervals = null;
                        App.LoggingService.Error($"SelectTimeInterval: {_e.Message}");
                    };
            };
        }

        /// <summary>
        /// Shows or hides the labels, pickers and period button for the given mode, and stores the
        /// mode for later date events.
        /// </summary>
        internal void SetMode(ModeSelectorDateTime mode)
        {
            this.mode = mode;
            if (mode == ModeSelectorDateTime.OneDay)
            {
                labelTo.IsVisible = false;
                labelFrom.IsVisible = false;
                dpStartDate.IsVisible = true;
                dpStartTime.IsVisible = false;
                dpEndDate.IsVisible = false;
                dpEndTime.IsVisible = false;
                abSelectPeriod.IsVisible = false;

                // In OneDay mode only the start date is visible. The hidden start time and end
                // pickers are forced to 00:00 and 23:59 of the same day, with handlers detached so
                // each write does not report a range. For example, start date 5th gives 5th 00:00
                // to 5th 23:59.
                var startDate = dpStartDate.Date;
                dpStartTime.PropertyChanged -= dpStartTime_PropertyChanged;
                dpStartTime.Time = new TimeSpan(0, 0, 0);
                dpStartTime.PropertyChanged += dpStartTime_PropertyChanged;
                
                dpEndDate.DateSelected -= dpEndDate_DateSelected;
                dpEndDate.Date = startDate;
                dpEndDate.DateSelected += dpEndDate_DateSelected;

                dpEndTime.PropertyChanged -= dpEndTime_PropertyChanged;
                dpEndTime.Time = new TimeSpan(23, 59, 0);
                dpEndTime.PropertyChanged += dpEndTime_PropertyChanged;

                // The single call reports the full-day range; start is already before end, so
                // nothing is adjusted.
                EditStartEnd(TypeEditorChanged.StartDate);
            }
            else if (mode == ModeSelectorDateTime.None)
            {
                labelTo.IsVisible = false;
                labelFrom.IsVisible = false;
                dpStartDate.IsVisible = false;
                dpStartTime.IsVisible = false;
                dpEndDate.IsVisible = false;
                dpEndTime.IsVisible = false;
                abSelectPeriod.IsVisible = false;
            }
            else
            {
                labelTo.IsVisible = true;
                labelFrom.IsVisible = true;
                dpStartDate.IsVisible = true;
                dpStartTime.IsVisible = true;
                dpEndDate.IsVisible = true;
                dpEndTime.IsVisible = true;
                abSelectPeriod.IsVisible = true;
            }
        }

        /// <summary>
        /// Writes both sides without firing picker events or notifying editDate, and it does not
        /// check that start is before end.
        /// </summary>
        internal void SetDateTime(DateTime startDateTime, DateTime ensDateTime)
        {
            SetStartDateTime(startDateTime);
            SetEndDateTime(ensDateTime);
        }

        /// <summary>
        /// Only the date pickers are limited, so on the maximum date any time of day can still be
        /// chosen.
        /// </summary>
        internal void SetMaxDateTime(DateTime maxDateTime)
        {
            dpStartDate.MaximumDate = maxDateTime;
            dpEndDate.MaximumDate = maxDateTime;
        }

        internal void UnfocusSelectorDateTime()
        {
            dpStartDate.Unfocus();
            dpStartTime.Unfocus();
            dpEndDate.Unfocus();
            dpEndTime.Unfocus();
        }

        /// <summary>
        /// In OneDay mode a new start date moves the hidden end date with it and restores the
        /// 00:00–23:59 times before the range is checked and reported.
        /// </summary>
        private void dpStartDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            if (mode == ModeSelectorDateTime.OneDay)
            {
                var newDate = e.NewDate;
                dpStartTime.PropertyChanged -= dpStartTime_PropertyChanged;
                dpStartTime.Time = new TimeSpan(0, 0, 0);
                dpStartTime.PropertyChanged += dpStartTime_PropertyChanged;

                dpEndDate.DateSelected -= dpEndDate_DateSelected;
                dpEndDate.Date = newDate;
                dpEndDate.DateSelected += dpEndDate_DateSelected;

                dpEndTime.PropertyChanged -= dpEndTime_PropertyChanged;
                dpEndTime.Time = new TimeSpan(23, 59, 0);
                dpEndTime.PropertyChanged += dpEndTime_PropertyChanged;
            }

            EditStartEnd(TypeEditorChanged.StartDate);
        }

        /// <summary>
        /// PropertyChanged fires for every bindable property, so only changes to Time are handled.
        /// </summary>
        private void dpStartTime_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
                EditStartEnd(TypeEditorChanged.StartTime);
        }

        private void dpEndDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            EditStartEnd(TypeEditorChanged.EndDate);
        }

        private void dpEndTime_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
                EditStartEnd(TypeEditorChanged.EndTime);
        }

        /// <summary>
        /// Seconds are dropped and each DateTime takes its Kind from its date picker. The side the
        /// user just edited wins, and the other side moves to one minute away. For example, end
        /// 11:00 and a new start 12:00 makes end 12:01; start 10:00 and a new end 09:30 makes start
        /// 09:29.
        /// </summary>
        private void EditStartEnd(TypeEditorChanged typeEditor)
        {
            var _editStartDateValue = dpStartDate.Date;
            var _editStartTimeValue = dpStartTime.Time;
            var startDate = new DateTime(_editStartDateValue.Year, _editStartDateValue.Month,
                _editStartDateValue.Day, _editStartTimeValue.Hours, _editStartTimeValue.Minutes,
                0, _editStartDateValue.Kind);

            var _editEndDateValue = dpEndDate.Date;
            var _editEndTimeValue = dpEndTime.Time;
            var endDate = new DateTime(_editEndDateValue.Year, _editEndDateValue.Month,
                _editEndDateValue.Day, _editEndTimeValue.Hours, _editEndTimeValue.Minutes,
                0, _editEndDateValue.Kind);

            if (typeEditor == TypeEditorChanged.StartDate || typeEditor == TypeEditorChanged.StartTime)
            {
                if (startDate >= endDate)
                {
                    endDate = startDate.AddMinutes(1);
                    // Written with handlers detached, so the adjusted end does not trigger another
                    // EditStartEnd call.
                    SetEndDateTime(endDate);
                }
            }
            else
            {
                if (endDate <= startDate)
                {
                    startDate = endDate.AddMinutes(-1);
                    // Same reason as above for the start side, which avoids a recursive edit.
                    SetStartDateTime(startDate);
                }
            }

            CallEditDate(startDate, endDate);
        }

        /// <summary>
        /// The date picker receives the full DateTime and the time picker receives its time of day.
        /// Detaching each handler around its write keeps programmatic updates silent.
        /// </summary>
        private void SetStartDateTime(DateTime startDateTime)
        {
            dpStartDate.DateSelected -= dpStartDate_DateSelected;
            dpStartDate.Date = startDateTime;
            dpStartDate.DateSelected += dpStartDate_DateSelected;
            dpStartTime.PropertyChanged -= dpStartTime_PropertyChanged;
            dpStartTime.Time = startDateTime.TimeOfDay;
            dpStartTime.PropertyChanged += dpStartTime_PropertyChanged;
        }

        private void SetEndDateTime(DateTime endDateTime)
        {
            dpEndDate.DateSelected -= dpEndDate_DateSelected;
            dpEndDate.Date = endDateTime;
            dpEndDate.DateSelected += dpEndDate_DateSelected;
            dpEndTime.PropertyChanged -= dpEndTime_PropertyChanged;
            dpEndTime.Time = endDateTime.TimeOfDay;
            dpEndTime.PropertyChanged += dpEndTime_PropertyChanged;
        }

        /// <summary>
        /// The only place the delegate is invoked. Both user edits and preset selections end here.
        /// </summary>
        private void CallEditDate(DateTime startDate, DateTime endDate)
        {
            if (editDate != null)
                editDate(startDate, endDate);
        }

        /// <summary>
        /// Tells EditStartEnd which side the user changed. Start values make the end move, and end
        /// values make the start move.
        /// </summary>
        private enum TypeEditorChanged
        {
            StartDate,
            StartTime,
            EndDate,
            EndTime
        }
    }
}
