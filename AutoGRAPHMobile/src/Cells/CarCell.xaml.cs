/*
 * Implements a car list cell whose layout comes from XAML; the Get overrides hand its named
 * elements to the base cell, so the shared swipe and gesture logic in CarBaseCell works on them.
 * The constructor binds three action buttons to the first three entries of App.arraySwipeViewParam
 * and gives each a callback. One button runs the list's swipe command on this cell; the others
 * send a car action through CallActionButton to the car's event manager. Gesture handlers only
 * forward to base methods. EnableEvent, DisableEvent and StackLayoutTappedEvent attach or detach
 * them depending on whether the cell is swiped.
 */
namespace AutoGRAPHMobile.Cells
{
    using System;
    using System.ComponentModel;
    using Classes;
    using Microsoft.AspNetCore.SignalR.Client;
    using MR.Gestures;
    using MyElements;
    using Rg.Plugins.Popup.Extensions;
    using Rg.Plugins.Popup.Services;
    using ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using FFImageLoading.Forms;
    using System.Timers;
    using FFImageLoading.Work;
    using FFImageLoading.Transformations;
    using XamarinLibrary;
    using Grid = Xamarin.Forms.Grid;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarCell : CarBaseCell
    {

        public CarCell()
        {
            // The named elements used below exist only after InitializeComponent, so it must run
            // first.
            InitializeComponent();
            // Adds a 20 by 20 status image with no source to gridStatuses, passing marginLeft by
            // reference so AddImage can update the running left margin.
            AddImage(gridStatuses, null, 20, 20, ref marginLeft);
            // Entries 0, 1 and 2 of App.arraySwipeViewParam map to map, track and still in that
            // order, so that array needs at least three entries.
            buttomMap.BindingContext = App.arraySwipeViewParam[0];
            buttomTrack.BindingContext = App.arraySwipeViewParam[1];
            buttomStill.BindingContext = App.arraySwipeViewParam[2];

            buttomToMap.callback = ()=> {
                // Builds a SwipeCellItemParam with this cell and the off and on states and passes
                // it to the list's SwipeCell command.
                gSwipeListParam.SwipeCell.Execute(new SwipeCellItemParam(this, SWIPE_CELL_OFF, SWIPE_CELL_ON));
            };
            buttomMap.callback = () =>
            {
                CallActionButton((car) => {
                    car.managerEvent.GoToMap(car);
                });
            };
            buttomTrack.callback = () =>
            {
                CallActionButton((car) => {
                    car.managerEvent.GoToMapTrack(car);
                });
            };
            buttomStill.callback = () =>
            {
                CallActionButton((car) => {
                    car.managerEvent.TappedStill(car);
                });
            };
        }

        protected override ColorSpaceTransformation GetColorSpaceTransformation()
        {
            // Assumes the first transformation on imageCar is a ColorSpaceTransformation; the as
            // cast yields null otherwise.
            return imageCar.Transformations[0] as ColorSpaceTransformation;
        }

        protected override Grid GetGridStatuses()
        {
            return gridStatuses;
        }

        protected override void StackLayoutTappedEvent(bool isSwipedCell)
        {
            // When IsEnableEvent is false, press handlers stay as they are whatever the swipe
            // state.
            if (IsEnableEvent)
            {
                if (isSwipedCell)
                {
                    // A swiped cell drops its down and up handlers; a fresh delegate removes the
                    // one already attached, because delegates compare equal by target and method.
                    stackLayoutTapped.Down -= new EventHandler<DownUpEventArgs>(stackLayoutTapped_Down);
                    stackLayoutTapped.Up -= new EventHandler<DownUpEventArgs>(stackLayoutTapped_Up);
                }
                else
                {
                    stackLayoutTapped.Down += new EventHandler<DownUpEventArgs>(stackLayoutTapped_Down);
                    stackLayoutTapped.Up += new EventHandler<DownUpEventArgs>(stackLayoutTapped_Up);
                }
            }
        }

        protected override void DisableEvent(bool isSwipedCell)
        {
            // Down and up handlers are touched only for a cell that is not swiped, which matches
            // StackLayoutTappedEvent detaching them once the cell is swiped.
            if (!isSwipedCell)
            {
                stackLayoutTapped.Down -= new EventHandler<DownUpEventArgs>(stackLayoutTapped_Down);
                stackLayoutTapped.Up -= new EventHandler<DownUpEventArgs>(stackLayoutTapped_Up);
            }
            stackLayoutTapped.Tapped -= new EventHandler<TapEventArgs>(stackLayoutTapped_Tapped);
            baseGrid.Panning -= new EventHandler<PanEventArgs>(baseGrid_Panning);
            baseGrid.Panned -= new EventHandler<PanEventArgs>(baseGrid_Panned);
        }

        protected override void EnableEvent(bool isSwipedCell)
        {
            if (!isSwipedCell)
            {
                stackLayoutTapped.Down += new EventHandler<DownUpEventArgs>(stackLayoutTapped_Down);
                stackLayoutTapped.Up += new EventHandler<DownUpEventArgs>(stackLayoutTapped_Up);
            }
            stackLayoutTapped.Tapped += new EventHandler<TapEventArgs>(stackLayoutTapped_Tapped);
            baseGrid.Panning += new EventHandler<PanEventArgs>(baseGrid_Panning);
            baseGrid.Panned += new EventHandler<PanEventArgs>(baseGrid_Panned);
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
            // Full swipe distance is the button strip width plus the right padding of its
            // container, for example 150 + 10 = 160.
            return stackLayoutOnlyButtom.WidthRequest + stackLayoutButtom.Padding.Right;
        }


        private void CarCell_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards to the base class, which decides how the cell reacts to the changed
            // property.
            CellPropertyChanged(e);
        }

        void stackLayoutTapped_Down(object sender, DownUpEventArgs e)
        {
            CarOnDown(e);
        }

        void stackLayoutTapped_Up(object sender, DownUpEventArgs e)
        {
            CarOnUp(e);
        }

        void stackLayoutTapped_Tapped(object sender, TapEventArgs e)
        {
            CarOnTapped();
        }

        void baseGrid_Panning(object sender, PanEventArgs e)
        {
            // Each pan update is handed to the base class, which moves the cell as the finger
            // moves.
            CellPanning(e);
        }

        void baseGrid_Panned(object sender, PanEventArgs e)
        {
            // On release, the base class settles the cell in its final swipe position.
            CellPanned();
        }


    }
}
