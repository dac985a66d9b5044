/*
 * Carries swipe and touch events from a list's bindable commands to code that listens on
 * PropertyChanged. Each command raises PropertyChanged with its own name. DownCommand and
 * SwipeCell send a SwipeCellEventArgs carrying either the touch point or the swiped cell and its
 * two timings, so a listener reads the property name to know which fields are filled. SwipeCell
 * also tracks whether some cell is currently swiped open, and it reports a change of that state as
 * IsSwipedCell before its own event.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Xamarin.Forms;

namespace AutoGRAPHMobile.Classes
{
    // Распространить параметр вниз
    public class SwipeCellEventArgs : PropertyChangedEventArgs
    {
        internal ViewCell viewCell;
        internal uint timeOff;
        internal uint timeOn;
        /// <summary>
        /// Only the touch constructor sets this. The other constructor leaves it null, and the
        /// touch constructor in turn leaves the cell null and both times zero.
        /// </summary>
        internal MR.Gestures.DownUpEventArgs downPoint;

       public SwipeCellEventArgs(SwipeCellItemParam swipeCellItemParam, string propertyName) : base(propertyName)
        {
            viewCell = swipeCellItemParam.viewCell;
            timeOff = swipeCellItemParam.timeOff;
            timeOn = swipeCellItemParam.timeOn;
        }

        // Создать
        public SwipeCellEventArgs(MR.Gestures.DownUpEventArgs downPoint, string propertyName) : base(propertyName)
        {
            this.downPoint = downPoint;
        }

    }

    /// <summary>
    /// Names the swiped cell and two durations. SwipeCell reads a null cell as no cell being
    /// swiped.
    /// </summary>
    public class SwipeCellItemParam
    {
        internal ViewCell viewCell;
        internal uint timeOff;
        internal uint timeOn;

        public SwipeCellItemParam(ViewCell viewCell, uint timeOff, uint timeOn)
        {
            this.viewCell = viewCell;
            this.timeOff = timeOff;
            this.timeOn = timeOn;
        }
    }

    // Параметры событий для работы с списком
    public class SwipeListParam : INotifyPropertyChanged
    {
        // подключить обработчик событи
        public Command<EventArgs> EnableEventCommand { get; set; }
        // отключить обработчик событи
        public Command<EventArgs> DisableEventCommand { get; set; }
        // обработчик события "наведение" (во время свайпинга не обновлять)
        public Command<MR.Gestures.DownUpEventArgs> DownCommand { get; set; }
        // событие "свайп"
        public Command<SwipeCellItemParam> SwipeCell { get; set; }

        // Событие изменения свойства привязки
        public event PropertyChangedEventHandler PropertyChanged;
        // Страница, к которой относится список
        internal ContentPage contentPage;



        // Создать
        public SwipeListParam()
        {
            DownCommand = new Command<MR.Gestures.DownUpEventArgs>(
                (MR.Gestures.DownUpEventArgs downPoint) =>
                {
                    if (PropertyChanged != null)
                        PropertyChanged(this, new SwipeCellEventArgs(downPoint, propertyName: "DownCommand"));
                });


            SwipeCell = new Command<SwipeCellItemParam>(
                (SwipeCellItemParam scip) =>
                {
                    // A null parameter becomes an item with no cell and both times set to 1, so it
                    // is handled as closing any open swipe.
                    var swipeCellItemParam = scip == null ? new SwipeCellItemParam(null, 1, 1) : scip;
                    // IsSwipedCell changes only on a transition: while open, a call with no cell
                    // closes it; while closed, a call with a cell opens it. Swiping another cell
                    // while one is open sends no IsSwipedCell event.
                    if (_IsSwipedCell)
                    {
                        if (swipeCellItemParam.viewCell == null)
                        {
                            _IsSwipedCell = false;
                            if (PropertyChanged != null)
                                PropertyChanged(this, new PropertyChangedEventArgs("IsSwipedCell"));
                        }
                    }
                    else
                    {
                        if (swipeCellItemParam.viewCell != null)
                        {
                            _IsSwipedCell = true;
                            if (PropertyChanged != null)
                                PropertyChanged(this, new PropertyChangedEventArgs("IsSwipedCell"));
                        }
                    }

                    // Raised on every call, whether or not the swipe state changed, after any
                    // IsSwipedCell notification.
                    if (PropertyChanged != null)
                        PropertyChanged(this, new SwipeCellEventArgs(swipeCellItemParam, propertyName: "SwipeCell"));
                });


            EnableEventCommand = new Command<EventArgs>(
                (EventArgs ea) =>
                {
                    // Enable and Disable carry no data; listeners see only the property name.
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("EnableEventCommand"));
                });

            DisableEventCommand = new Command<EventArgs>(
                (EventArgs ea) =>
                {
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("DisableEventCommand"));
                });
        }

        private bool _IsSwipedCell = false;
        /// <summary>
        /// Read-only from outside; it changes only through the SwipeCell command.
        /// </summary>
        public bool IsSwipedCell
        {
            get
            {
                return _IsSwipedCell;
            }
        }

        // Вернуть наименование
        public override string ToString()
        {
            // Returns empty text until contentPage is assigned.
            if (contentPage == null)
                return string.Empty;
            return contentPage.ToString();
        }

    }

}
