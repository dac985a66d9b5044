/*
 * A list cell for a Car that shows a row of tinted status icons and can slide its content left to
 * reveal a button panel. Derived cells supply the actual layouts through the virtual getters; the
 * base class only moves, shows and hides them. Swipe state is coordinated through a SwipeListParam
 * taken from the bound car, whose property-change notifications drive the handlers here. Pan and
 * tap gestures feed requests into SwipeCell.Execute, and ChangedSwipe turns each
 * SwipeCellEventArgs into an open animation (SwipeCellL) or a close animation (SwipeCellR).
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Resources;
using AutoGRAPHMobile.ViewModels;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using MR.Gestures;
using Grid = Xamarin.Forms.Grid;
using Xamarin.Forms;
using XamarinLibrary;
using XamarinLibrary.Dependency;
using Color = System.Drawing.Color;

namespace AutoGRAPHMobile.Cells
{
    /// <summary>
    /// Derived cells must override the layout getters: with the base versions returning null, the
    /// swipe and status code would fail on the first member access.
    /// </summary>
    public class CarBaseCell : ViewCell
    {
        #region property

        /// <summary>
        /// X offset where the next appended status icon is placed; AddImage advances it by each
        /// icon's width plus 2.
        /// </summary>
        internal double marginLeft;

        /// <summary>
        /// Colour matrix for the derived cell's main transformation; OnRGBAWMatrixChanged copies
        /// each new value into it.
        /// </summary>
        public static readonly BindableProperty RGBAWMatrixProperty =
            BindableProperty.Create(nameof(RGBAWMatrix), typeof(float[][]), typeof(CarBaseCell), default(float[][]),
                BindingMode.OneWay, null, OnRGBAWMatrixChanged);

        public float[][] RGBAWMatrix
        {
            get => (float[][]) GetValue(RGBAWMatrixProperty);
            set => SetValue(RGBAWMatrixProperty, value);
        }

        /// <summary>
        /// Status icons to show; each new array is applied to the status grid by AddImages.
        /// </summary>
        public static readonly BindableProperty ImageStatusesProperty =
            BindableProperty.Create(nameof(ImageStatuses), typeof(PropImageStatus[]), typeof(CarBaseCell), default(PropImageStatus[]),
                BindingMode.OneWay, null, OnImageStatusesChanged);

        public PropImageStatus[] ImageStatuses

        {
            get => (PropImageStatus[]) GetValue(ImageStatusesProperty);
            set => SetValue(ImageStatusesProperty, value);
        }

        /// <summary>
        /// Decides whether the next tap counts: set on touch-down when no cell is swiped, cleared
        /// by vertical movement on Android, by a swipe opening, or after a tap.
        /// </summary>
        protected bool IsTappedEnabled;
        protected PropertyDescriptorCollection propertyDescriptorCollection;
        /// <summary>
        /// Shared swipe coordinator taken from the first bound car; it is held for the life of the
        /// cell.
        /// </summary>
        protected SwipeListParam gSwipeListParam;

        /// <summary>
        /// Whether this particular cell is open, as opposed to the shared IsSwipedCell on
        /// gSwipeListParam.
        /// </summary>
        protected bool IsSwipedCell;

        /// <summary>
        /// Written by EnableEventCell and DisableEventCell.
        /// </summary>
        protected bool IsEnableEvent = true;

        /// <summary>
        /// Running open animation, or null when idle; a non-null value stops a second open
        /// animation from starting.
        /// </summary>
        protected Task<bool> tSwipeL;

        protected Task<bool> tSwipeR;

        /// <summary>
        /// Animation lengths in milliseconds passed through SwipeCellItemParam: timeOff for
        /// closing, timeOn for opening.
        /// </summary>
        protected const uint SWIPE_CELL_OFF = 200;

        protected const uint SWIPE_CELL_ON = 250;

        /// <summary>
        /// Leftward drag distance that commits the swipe, larger on iOS than on other platforms.
        /// </summary>
        protected const int PANNING_OFFSET_AND = 40;

        protected const int PANNING_OFFSET_IOS = 60;

        /// <summary>
        /// Cancelling these prevents the cleanup continuation of an animation from running once the
        /// opposite animation has started.
        /// </summary>
        protected CancellationTokenSource ctsSwipeCellL = new CancellationTokenSource();

        protected CancellationTokenSource ctsSwipeCellR = new CancellationTokenSource();

        /// <summary>
        /// Touch-down Y, compared on release to tell a tap from a scroll.
        /// </summary>
        private double _centerYcarOnDown;

        #endregion property

        #region static method

        /// <summary>
        /// Appends one icon to parent at the current marginLeft. With marginLeft 0 and width 20,
        /// the icon sits at 0 and the next one at 22. A null status still adds an image with an
        /// empty source and a default transformation, so slot positions stay stable.
        /// </summary>
        internal static void AddImage(Grid parent, PropImageStatus itemProp, int width, int height,
            ref double marginLeft)
        {
            var imageStatus = new CachedImage();
            if (itemProp != null)
            {
                imageStatus.Source = itemProp.Image;
                imageStatus.Transformations.Add(
                    new ColorSpaceTransformation(itemProp.RGBAWMatrix));
            }
            else
            {
                imageStatus.Source = null;
                imageStatus.Transformations.Add(new ColorSpaceTransformation());
            }

            imageStatus.WidthRequest = width;
            imageStatus.HeightRequest = height;
            imageStatus.HorizontalOptions = LayoutOptions.Start;
            imageStatus.VerticalOptions = LayoutOptions.Center;
            imageStatus.Margin = new Thickness(marginLeft, 0, 0, 0);
            marginLeft += width + 2;
            parent.Children.Add(imageStatus);
        }

        /// <summary>
        /// Updates the grid in place: existing children are reused slot by slot, extra statuses are
        /// appended, and surplus children are hidden rather than removed. A null or empty array
        /// leaves only the first child visible, with its source cleared.
        /// </summary>
        internal static void AddImages(Grid gridStatuses, PropImageStatus[] arrayIsStatuses,
            ref double marginLeft)
        {
            if (arrayIsStatuses != null && arrayIsStatuses.Length > 0)
            {
                // The reuse path relies on each child having been built by AddImage, so the colour
                // transformation is the one at index 0.
                if (gridStatuses.Children.Count > 0)
                {
                    var iView = 0;
                    for (var i = 0; i < arrayIsStatuses.Length; i++)
                        if (iView < gridStatuses.Children.Count)
                        {
                            gridStatuses.Children[iView].IsVisible = true;
                            // A non-CachedImage child still takes a slot and is made visible
                            // without being updated.
                            if(gridStatuses.Children[iView] is CachedImage imageStatus)
                            {
                                var status = arrayIsStatuses[i];
                                // A null status empties the image, as AddImage does.
                                imageStatus.Source = status?.Image;
                                if (status != null)
                                    ((ColorSpaceTransformation) imageStatus.Transformations[0]).RGBAWMatrix =
                                        status.RGBAWMatrix;
                                imageStatus.ReloadImage();
                            }

                            iView++;
                        }
                        else
                        {
                            AddImage(gridStatuses, arrayIsStatuses[i], 20, 20, ref marginLeft);
                            iView++;
                        }

                    // Hides children left over from a longer earlier array so they can be reused
                    // later.
                    for (; iView < gridStatuses.Children.Count; iView++) gridStatuses.Children[iView].IsVisible = false;
                }
                else
                    foreach (var status in arrayIsStatuses)
                        AddImage(gridStatuses, status, 20, 20, ref marginLeft);
            }
            else
                for (var i = 0; i < gridStatuses.Children.Count; i++)
                    if (i > 0)
                    {
                        // Only the first slot is kept, as an empty placeholder.
                        gridStatuses.Children[i].IsVisible = false;
                    }
                    else
                    {
                        gridStatuses.Children[i].IsVisible = true;
                        if(gridStatuses.Children[i] is CachedImage imageStatus)
                        {
                            imageStatus.Source = null;
                        }
                    }
        }

        #endregion static method

        #region base method

        /// <summary>
        /// Pan end: if the drag did not commit an open, the content is snapped back and the button
        /// panel hidden again.
        /// </summary>
        protected void CellPanned()
        {
            var stackLayout = GetStackLayout();

            if (!IsSwipedCell)
                if (stackLayout.Bounds.Left >= 0)
                {
                    var stackLayoutButtom = GetStackLayoutButtom();
                    stackLayoutButtom.IsEnabled = false;
                    stackLayoutButtom.IsVisible = false;
                    stackLayout.TranslationX = 0;
                }
        }

        /// <summary>
        /// Pan handler for leftward drags on a closed cell. Below the trigger distance the content
        /// follows the finger with the buttons shown; past it the content is pinned at -trig and an
        /// open request is sent for this cell.
        /// </summary>
        protected void CellPanning(PanEventArgs e)
        {
            var stackLayout = GetStackLayout();

            if (e.TotalDistance.X < 0 && !IsSwipedCell)
                if (stackLayout.Bounds.Left >= 0)
                {
                    var trig = Device.RuntimePlatform == Device.iOS ? PANNING_OFFSET_IOS : PANNING_OFFSET_AND;
                    if (e.TotalDistance.X < -trig)
                    {
                        stackLayout.TranslationX = -trig;
                        // Open duration scales with the distance still to travel. For example, a
                        // full offset of 200 with trigger 40 gives 250 * 160 / 200 = 200 ms.
                        var timeOn = (uint) (SWIPE_CELL_ON * (GetFullOffset() - trig) / GetFullOffset());
                        gSwipeListParam.SwipeCell.Execute(new SwipeCellItemParam(this, SWIPE_CELL_OFF, timeOn));
                        return;
                    }

                    var stackLayoutButtom = GetStackLayoutButtom();
                    stackLayoutButtom.IsEnabled = true;
                    stackLayoutButtom.IsVisible = true;
                    stackLayout.TranslationX = e.TotalDistance.X;
                }
        }

        /// <summary>
        /// Taps are allowed only when no cell in the shared state is open, so the first tap on an
        /// open list just closes it.
        /// </summary>
        protected void CarOnDown(DownUpEventArgs e)
        {
            if(gSwipeListParam != null)
            {
                IsTappedEnabled = !gSwipeListParam.IsSwipedCell;
            }           
            _centerYcarOnDown = e.Center.Y;
        }

        protected void CarOnUp(DownUpEventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android && IsTappedEnabled)
            {
                // More than 2 units of vertical travel is treated as a scroll rather than a tap.
                if(Math.Abs(_centerYcarOnDown - e.Center.Y) > 2)
                {
                    IsTappedEnabled = false;
                }
            }            
        }

        /// <summary>
        /// After reporting the tap it closes any open swipe, then disables taps until the next
        /// touch-down.
        /// </summary>
        protected void CarOnTapped()
        {
            if (BindingContext is Car car && IsTappedEnabled)
            {
                car.managerEvent.TappedCell(car);
                gSwipeListParam.SwipeCell.Execute(null);
            }
            IsTappedEnabled = false;
        }

        /// <summary>
        /// Any property change closes this cell if it is open. The first BindingContext change to a
        /// Car subscribes to five SwipeListParam properties, and the null check on
        /// propertyDescriptorCollection keeps that subscription to one per cell.
        /// </summary>
        protected void CellPropertyChanged(PropertyChangedEventArgs e)
        {
            if (IsSwipedCell)
                gSwipeListParam.SwipeCell.Execute(null);

            if (BindingContext is Car car &&
                e.PropertyName == "BindingContext" && propertyDescriptorCollection is null)
            {
                gSwipeListParam = car.managerEvent.SwipeListParam;
                propertyDescriptorCollection =
                    TypeDescriptor.GetProperties(gSwipeListParam);
                propertyDescriptorCollection["DownCommand"].AddValueChanged(gSwipeListParam, GlobalDownCell);
                propertyDescriptorCollection["IsSwipedCell"].AddValueChanged(gSwipeListParam, SwipeChangeCell);
                propertyDescriptorCollection["SwipeCell"].AddValueChanged(gSwipeListParam, ChangedSwipe);
                propertyDescriptorCollection["EnableEventCommand"].AddValueChanged(gSwipeListParam, EnableEventCell);
                propertyDescriptorCollection["DisableEventCommand"].AddValueChanged(gSwipeListParam, DisableEventCell);
            }
        }

        #endregion

        #region abstract method

        /// <summary>
        /// Hooks for derived cells; the base implementations do nothing or return null or 0.
        /// </summary>
        protected virtual void StackLayoutTappedEvent(bool isSwipedCell)
        {
        }

        protected virtual ColorSpaceTransformation GetColorSpaceTransformation()
        {
            return null;
        }

        protected virtual Grid GetGridStatuses()
        {
            return null;
        }

        protected virtual Grid GetStackLayoutOnlyButtom()
        {
            return null;
        }

        protected virtual Grid GetStackLayout()
        {
            return null;
        }

        protected virtual Grid GetStackLayoutButtom()
        {
            return null;
        }

        protected virtual AnimatedButton GetButtomToMap()
        {
            return null;
        }

        /// <summary>
        /// Total slide distance of an open cell, also used as the divisor in CellPanning.
        /// </summary>
        protected virtual double GetFullOffset()
        {
            return 0;
        }

        protected virtual void EnableEvent(bool isSwipedCell)
        {
        }

        protected virtual void DisableEvent(bool isSwipedCell)
        {
        }

        #endregion abstract method

        #region method

        /// <summary>
        /// Runs a panel button's action only while this cell is open. With billing enabled it
        /// closes the swipe (animated on desktop, otherwise through a null request) and then
        /// invokes the action. Without billing it closes and shows the parse error message if there
        /// is one, or else the billing message.
        /// </summary>
        protected void CallActionButton(Action<Car> actionButton)
        {
            if (IsSwipedCell)
            {
                if (BindingContext is Car car)
                {
                    if (car.IsEnabledBilling())
                    {
                        if (Device.Idiom == TargetIdiom.Desktop)
                            gSwipeListParam.SwipeCell.Execute(new SwipeCellItemParam(null,
                                SWIPE_CELL_OFF, SWIPE_CELL_ON));
                        else
                            gSwipeListParam.SwipeCell.Execute(null);
                        actionButton?.Invoke(car);
                    }
                    else
                    {
                        gSwipeListParam.SwipeCell.Execute(new SwipeCellItemParam(null,
                            SWIPE_CELL_OFF, SWIPE_CELL_ON));
                        ManagerUserDialogs.UserDialogsInstanceAlert(
                            car.IsErrorParse ? car.msgErrorParse : AGResources.StringBilling,
                            AGResources.StringError);
                    }
                }
                else
                    gSwipeListParam.SwipeCell.Execute(null);
            }
        }


        /// <summary>
        /// Assumes the derived cell returns a non-null transformation.
        /// </summary>
        protected static void OnRGBAWMatrixChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is CarBaseCell cbc)
            {
                cbc.GetColorSpaceTransformation().RGBAWMatrix = (float[][]) newValue;
            }
        }


        /// <summary>
        /// Passing marginLeft by ref lets icons appended on later updates continue after earlier
        /// ones.
        /// </summary>
        protected static void OnImageStatusesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is CarBaseCell cbc)
            {
                AddImages(cbc.GetGridStatuses(), (PropImageStatus[]) newValue, ref cbc.marginLeft);
            }
        }

        /// <summary>
        /// Mirrors the shared open state into the derived layout and blocks taps while any cell is
        /// open.
        /// </summary>
        protected void SwipeChangeCell(object sender, EventArgs e)
        {
            if (sender is SwipeListParam p)
            {
                if (p.IsSwipedCell)
                {
                    StackLayoutTappedEvent(true);
                    IsTappedEnabled = false;
                }
                else
                    StackLayoutTappedEvent(false);
            }
        }

        /// <summary>
        /// With SwipeCellEventArgs, an open cell closes when the touch lands outside its button
        /// grid. The grid's coordinates are measured against the content page. Any other event args
        /// close through a null request.
        /// </summary>
        protected void GlobalDownCell(object sender, EventArgs e)
        {
            if (e is SwipeCellEventArgs args)
            {
                if (IsSwipedCell)
                {
                    var point = args.downPoint.Center;
                    var buttonsGrid = GetStackLayoutOnlyButtom();

                    var c = DependencyService.Get<IManagerVisualElement>().GetCoordinates(buttonsGrid,
                        gSwipeListParam.contentPage);
                    // An empty rectangle means the grid position is unknown, so the cell closes.
                    if (c.IsEmpty || !c.Contains((float) point.X, (float) point.Y))
                        gSwipeListParam.SwipeCell.Execute(new SwipeCellItemParam(null, SWIPE_CELL_OFF,
                            SWIPE_CELL_ON));
                }
            }
            else
            {
                gSwipeListParam.SwipeCell.Execute(null);
            }
        }

        /// <summary>
        /// Dispatches a swipe request: this cell opens from its current translation, other cells
        /// close with timeOff, and any other args close immediately with zero length.
        /// </summary>
        protected void ChangedSwipe(object sender, EventArgs e)
        {
            if (e is SwipeCellEventArgs args)
            {
                if (ReferenceEquals(args.viewCell, this))
                {
                    var stackLayout = GetStackLayout();

                    SwipeCellL(args.timeOn, stackLayout.TranslationX);
                }
                else
                {
                    SwipeCellR(args.timeOff);
                }
            }
            else
            {
                SwipeCellR(0);
            }
        }

        /// <summary>
        /// Enable and disable handlers pass the shared open state to the derived cell.
        /// </summary>
        protected void EnableEventCell(object sender, EventArgs e)
        {
            IsEnableEvent = true;
            if (sender is SwipeListParam p)
            {
                EnableEvent(p.IsSwipedCell);
            }
        }

        protected void DisableEventCell(object sender, EventArgs e)
        {
            IsEnableEvent = false;
            if (sender is SwipeListParam p)
            {
                DisableEvent(p.IsSwipedCell);
            }
        }

        /// <summary>
        /// Opens the cell. It cancels a pending close cleanup, disables the map button, shows the
        /// panel, and then animates the content's bounds left.
        /// </summary>
        protected void SwipeCellL(uint lenght, double offset)
        {
            if (!IsSwipedCell)
            {
                ctsSwipeCellR.Cancel();
                tSwipeR = null;
                IsSwipedCell = true;
                var animatedButton = GetButtomToMap();
                var stackLayoutButtom = GetStackLayoutButtom();
                animatedButton.IsEnabled = false;
                stackLayoutButtom.IsEnabled = true;
                stackLayoutButtom.IsVisible = true;
                animatedButton.ImageButton = ImageSource.FromFile("SwipeR.png");
                if (tSwipeL is null)
                {
                    ctsSwipeCellL = new CancellationTokenSource();
                    // offset is the current negative TranslationX, so the layout moves by the
                    // remainder. With full offset 200 and translation -40, f is 160, and together
                    // with the translation the content ends 200 units left.
                    var f = GetFullOffset() + offset;
                    var stackLayout = GetStackLayout();
                    var rec = new Rectangle(stackLayout.Margin.Left - f, stackLayout.Y, stackLayout.Width,
                        stackLayout.Height);
                    var uiScheduleAnim = TaskScheduler.FromCurrentSynchronizationContext();
                    tSwipeL = stackLayout.LayoutTo(rec, lenght, Easing.CubicIn);
                    // The continuation runs on the UI context and clears tSwipeL so a later open
                    // can animate again.
                    tSwipeL.ContinueWith(res => 
                    { 
                        tSwipeL = null;  
                    }, ctsSwipeCellL.Token, TaskContinuationOptions.None, uiScheduleAnim);
                }
            }
        }

        /// <summary>
        /// Closes the cell. It cancels the open continuation, then animates the bounds back to the
        /// left margin.
        /// </summary>
        protected void SwipeCellR(uint lenght)
        {
            if (IsSwipedCell)
            {
                ctsSwipeCellL.Cancel();
                tSwipeL = null;
                IsSwipedCell = false;
                if (tSwipeR is null)
                {
                    ctsSwipeCellR = new CancellationTokenSource();
                    var stackLayout = GetStackLayout();
                    var rec = new Rectangle(stackLayout.Margin.Left, stackLayout.Y, stackLayout.Width,
                        stackLayout.Height);
                    var uiScheduleAnim = TaskScheduler.FromCurrentSynchronizationContext();
                    tSwipeR = stackLayout.LayoutTo(rec, lenght, Easing.CubicIn);
                    // The cleanup runs on the UI thread after the slide. It re-enables the map
                    // button, hides the panel, resets the translation left by panning, and clears
                    // tSwipeR.
                    tSwipeR.ContinueWith(
                        res =>
                        {
                            var animatedButton = GetButtomToMap();
                            var stackLayoutButtom = GetStackLayoutButtom();
                            animatedButton.IsEnabled = true;
                            stackLayoutButtom.IsEnabled = false;
                            stackLayoutButtom.IsVisible = false;
                            stackLayout.TranslationX = 0;
                            animatedButton.ImageButton = ImageSource.FromFile("SwipeL.png");
                            tSwipeR = null;
                        }, ctsSwipeCellR.Token, TaskContinuationOptions.None, uiScheduleAnim);
                }
            }
        }

        #endregion method
    }
}
