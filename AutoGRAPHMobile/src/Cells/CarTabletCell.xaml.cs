/*
 * Tablet layout of a car list cell whose swipe, tap and pan behaviour is inherited from
 * CarBaseCell and pointed at this layout's XAML elements through the overridden getters. The
 * constructor binds three action buttons to shared entries in App.arraySwipeViewParam and gives
 * each one a callback. The Enable, Disable and StackLayoutTapped methods attach or detach the
 * gesture handlers. Down and Up handlers are only attached while the cell is not swiped, and the
 * Tapped and pan handlers are managed independently of that state. Each handler forwards straight
 * to a base-class method.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.ViewModels;
using FFImageLoading.Transformations;
using MR.Gestures;
using Rg.Plugins.Popup.Extensions;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinLibrary;
using Grid = Xamarin.Forms.Grid;

namespace AutoGRAPHMobile.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarTabletCell : CarBaseCell
    {
        public CarTabletCell()
        {
            InitializeComponent();
            // marginLeft is passed by reference, so this call can change the field's value before
            // later status images use it.
            CarBaseCell.AddImage(gridStatuses, null, 20, 20, ref marginLeft);

            // Indexes 0, 1 and 2 of the shared array map to the map, track and still buttons, so
            // that array needs at least three entries.
            buttomMap.BindingContext = App.arraySwipeViewParam[0];
            buttomTrack.BindingContext = App.arraySwipeViewParam[1];
            buttomStill.BindingContext = App.arraySwipeViewParam[2];

            buttomToMap.callback = () =>
            {
                // Runs the shared swipe command with this cell and both swipe-state constants
                // rather than acting on a car directly.
                gSwipeListParam.SwipeCell.Execute(new SwipeCellItemParam(this, SWIPE_CELL_OFF, SWIPE_CELL_ON));
            };

            buttomMap.callback = () =>
            {
                CallActionButton((car) =>
                {
                    car.managerEvent.GoToMap(car);
                });
            };

            buttomTrack.callback = () =>
            {
                CallActionButton((car) =>
                {
                    car.managerEvent.GoToMapTrack(car);
                });
            };

            buttomStill.callback = () =>
            {
                CallActionButton((car) =>
                {
                    car.managerEvent.TappedStill(car);
                });
            };
        }

        protected override FFImageLoading.Transformations.ColorSpaceTransformation GetColorSpaceTransformation()
        {
            // The cast uses "as", so it yields null if the first transformation is not a
            // ColorSpaceTransformation.
            return imageCar.Transformations[0] as FFImageLoading.Transformations.ColorSpaceTransformation;
        }

        protected override Grid GetGridStatuses()
        {
            return gridStatuses;
        }

        protected override void StackLayoutTappedEvent(bool isSwipedCell)
        {
            // Nothing changes while events are disabled, which leaves EnableEvent and DisableEvent
            // in control of the handlers.
            if (IsEnableEvent)
            {
                // Once swiped, the cell stops receiving Down and Up, and un-swiping attaches them
                // again.
                if (isSwipedCell)
                {
                    stackLayoutTapped.Down -= stackLayoutTapped_Down;
                    stackLayoutTapped.Up -= stackLayoutTapped_Up;
                }
                else
                {
                    stackLayoutTapped.Down += stackLayoutTapped_Down;
                    stackLayoutTapped.Up += stackLayoutTapped_Up;
                }
            }
        }

        protected override void DisableEvent(bool isSwipedCell)
        {
            // Down and Up are only detached when not swiped, because in the swiped state
            // StackLayoutTappedEvent has already removed them.
            if (!isSwipedCell)
            {
                stackLayoutTapped.Down -= stackLayoutTapped_Down;
                stackLayoutTapped.Up -= stackLayoutTapped_Up;
            }

            stackLayoutTapped.Tapped -= stackLayoutTapped_Tapped;
            baseGrid.Panning -= baseGrid_Panning;
            baseGrid.Panned -= baseGrid_Panned;
        }

        protected override void EnableEvent(bool isSwipedCell)
        {
            // Mirrors DisableEvent, so Down and Up are not attached while the cell stays swiped.
            if (!isSwipedCell)
            {
                stackLayoutTapped.Down += stackLayoutTapped_Down;
                stackLayoutTapped.Up += stackLayoutTapped_Up;
            }

            stackLayoutTapped.Tapped += stackLayoutTapped_Tapped;
            baseGrid.Panning += baseGrid_Panning;
            baseGrid.Panned += baseGrid_Panned;
        }

        protected override Grid GetStackLayoutOnlyButtom()
        {
            return stackLayoutOnlyButtom;
        }

        protected override Grid GetStackLayout()
        {
            return stackLayout;
        }

        protected override Grid GetStackLayoutButtom()
        {
            return stackLayoutButtom;
        }

        protected override AnimatedButton GetButtomToMap()
        {
            return buttomToMap;
        }

        protected override double GetFullOffset()
        {
            // The full swipe distance is the button strip width plus the right padding, for
            // example 150 + 10 = 160.
            return stackLayoutOnlyButtom.WidthRequest + stackLayoutButtom.Padding.Right;

        }

        #region Event

        private void CarBaseCell_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CellPropertyChanged(e);
        }

        private void stackLayoutTapped_Down(object sender, DownUpEventArgs e)
        {
            CarOnDown(e);
        }

        private void stackLayoutTapped_Up(object sender, DownUpEventArgs e)
        {
            CarOnUp(e);
        }

        private void stackLayoutTapped_Tapped(object sender, TapEventArgs e)
        {
            CarOnTapped();
        }

        private void baseGrid_Panning(object sender, PanEventArgs e)
        {
            CellPanning(e);
        }

        private void baseGrid_Panned(object sender, PanEventArgs e)
        {
            CellPanned();
        }

        #endregion
    }
}
