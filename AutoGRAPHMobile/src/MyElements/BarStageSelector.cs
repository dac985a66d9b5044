/*
 * Shows a horizontal, snapping strip of stage buttons and reports which stage the user taps. Init
 * must run before the view is laid out, because OnSizeAllocated reads the layout object and item
 * count that Init sets. Item 0 is built from images only, and each detail follows it, so detail i
 * sits at index i + 1. One shared element manager links all items and forwards taps to
 * OnStageClicked. OnScrolled records the visible index range, which the scroll methods and
 * RotateScroll read back. SetSelectIndex arms a one-shot scroll that ScrollToLastElement then
 * performs.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.ViewModels;
using BarSelectorTouchTracking = AutoGRAPHMobile.Classes.BarSelectorTouchTracking;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;

namespace AutoGRAPHMobile.MyElements
{
    public class BarStageSelector : CollectionView
    {
        /// <summary>
        /// Smaller of the item count and maxVisibleElements. It is the divisor when OnSizeAllocated
        /// spreads the width, and it is at least 1 after Init when maxVisibleElements is positive.
        /// </summary>
        private int _itemsToShow;

        /// <summary>
        /// Width each item is assumed to take when OnSizeAllocated computes the spare space to give
        /// to spacing.
        /// </summary>
        private const double ITEM_WIDTH = 46;

        private LinearItemsLayout _linearLayout;

        private double _width;
        private double _height;

        /// <summary>
        /// First and last visible item indices, as last reported by OnScrolled. On iOS the first
        /// index holds the centre item instead.
        /// </summary>
        private int _firstVisibleItemIndex;
        private int _lastVisibleIndex;

        /// <summary>
        /// Position in ButtonArray of the selected item. It is offset by one from the detail index
        /// because position 0 holds the leading image-only item.
        /// </summary>
        private int _lastIndex;

        /// <summary>
        /// Set by SetSelectIndex and cleared by the first ScrollToLastElement call, so the
        /// selection is scrolled into view only once.
        /// </summary>
        internal bool _isNeedScrolling;

        /// <summary>
        /// On iOS, OnScrolled records indices only while this is true. Touches and the scroll
        /// methods set it, and OnSizeAllocated clears it, so scroll events fired by a relayout do
        /// not overwrite the saved range.
        /// </summary>
        private bool _isNeedUpdateIndex;

        public event EventHandler<BarStageClickedEventArgs> OnStageClicked;

        private ObservableCollection<BrStgItmViewModel> ButtonArray
        {
            get;
            set;
        } = new ObservableCollection<BrStgItmViewModel>();

        public BarStageSelector()
        {
        }

        internal void Init(IList<BaseDetail> listOfDetails, string imageChecked, string imageUnchecked, int maxVisibleElements)
        {
            // One manager is shared by every item, so each item can see the last checked view
            // model, and any tap reaches CallOnStageClicked.
            BarElementManager elementManager = new BarElementManager(CallOnStageClicked);
            ButtonArray.Add(new BrStgItmViewModel(imageChecked, imageUnchecked, elementManager));
            if (listOfDetails != null && listOfDetails.Count > 0)
            {
                foreach (BaseDetail bd in listOfDetails)
                {
                    ButtonArray.Add(new BrStgItmViewModel(bd, elementManager));
                }
            }
            // Example: 3 details plus the leading item make 4 items. With maxVisibleElements 5
            // this gives 4, and with 3 it gives 3.
            if (ButtonArray.Count < maxVisibleElements)
            {
                _itemsToShow = ButtonArray.Count;
            }
            else
            {
                _itemsToShow = maxVisibleElements;
            }

            ItemsSource = ButtonArray;

            // End-aligned mandatory snapping makes every scroll settle with a whole item at the
            // right edge, matching the ScrollToPosition.End calls used below.
            _linearLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
            {
                SnapPointsAlignment = SnapPointsAlignment.End,
                SnapPointsType = SnapPointsType.Mandatory,
            };
            SetValue(ItemsLayoutProperty, _linearLayout);

            ItemTemplate = new DataTemplate(typeof(BrStgItmView));

            if (Device.RuntimePlatform == Device.iOS)
            {
                ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem;
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
                // On iOS, any touch on the strip re-enables index tracking, so scrolls the user
                // makes by hand update the visible range.
                BarSelectorTouchTracking.BarSelectorTouchEffect effect = new BarSelectorTouchTracking.BarSelectorTouchEffect();
                effect.TouchAction += (sender, e) =>
                {
                    _isNeedUpdateIndex = true;
                };
                Effects.Add(effect);
            }
        }

        internal void SetSelectIndex(int index)
        {
            _isNeedUpdateIndex = true;
            // Valid detail indices 0..Count-2 map to index + 1. Anything else, such as -1, selects
            // the leading item 0. Example: with 4 items, index 2 gives 3 and index 5 gives 0.
            if (index < ButtonArray.Count - 1 && index >= 0)
            {
                _lastIndex = index + 1;
            }
            else
            {
                _lastIndex = 0;
            }
            _isNeedScrolling = true;
            ButtonArray[_lastIndex].IsChecked = true;
            // Recording the item as the manager's LastVm lets a later tap on another item uncheck
            // it.
            ButtonArray[_lastIndex].Manager.LastVm = ButtonArray[_lastIndex];

            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the strip is assumed to start at its first page, so the last visible
                // index is one page minus one.
                _lastVisibleIndex = _itemsToShow - 1;
            }
        }

        internal void ScrollRight()
        {
            if(Device.RuntimePlatform == Device.iOS)
            {
                _isNeedUpdateIndex = true;
                ScrollTo(_lastVisibleIndex + 1, -1, ScrollToPosition.End, true);
            }
            else
            {
                // Android case: the list sits at its start but reports a last index beyond one
                // page, so it scrolls to that last index rather than one past it.
                if (_lastVisibleIndex > (_itemsToShow - 1) & _firstVisibleItemIndex == 0)
                {
                    ScrollTo(_lastVisibleIndex, -1, ScrollToPosition.End, true);
                }
                else
                {
                    ScrollTo(_lastVisibleIndex + 1, -1, ScrollToPosition.End, true);
                }
            }
        }

        internal void ScrollLeft()
        {
            _isNeedUpdateIndex = true;
            // At index 0 there is nothing to the left, so no scroll is requested.
            if(_lastVisibleIndex > 0) ScrollTo(_lastVisibleIndex - 1, -1, ScrollToPosition.End, true);
        }

        internal void ScrollToLastElement()
        {
            _isNeedUpdateIndex = true;
            if (_isNeedScrolling)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // On Android the scroll is queued on the main thread to run later, not called
                    // directly.
                    Device.BeginInvokeOnMainThread(() => { ScrollTo(_lastIndex, -1, ScrollToPosition.End, true); });
                }
                else
                {
                    ScrollTo(_lastIndex, -1, ScrollToPosition.End, true);
                }
                _isNeedScrolling = false;
            }
        }

        protected override void OnScrolled(ItemsViewScrolledEventArgs e)
        {
            base.OnScrolled(e);
            if(Device.RuntimePlatform == Device.iOS)
            {
                if (_isNeedUpdateIndex)
                {
                    _firstVisibleItemIndex = e.CenterItemIndex;
                    _lastVisibleIndex = e.LastVisibleItemIndex;
                }
            }
            else
            {
                _firstVisibleItemIndex = e.FirstVisibleItemIndex;
                _lastVisibleIndex = e.LastVisibleItemIndex;
            }
        }

        /// <summary>
        /// Restores the saved position after a size change. A last index of 0 means nothing to
        /// restore. When the first index is 0 it scrolls to one before the saved last index.
        /// </summary>
        private void RotateScroll(int firstIndex, int lastIndex)
        {
            if(lastIndex != 0)
            {
                if(firstIndex == 0)
                {
                    ScrollTo((lastIndex - 1), -1, ScrollToPosition.End, true);
                }
                else
                {
                    ScrollTo(lastIndex, -1, ScrollToPosition.End, true);
                }
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            _isNeedUpdateIndex = false;

            // Spare width per slot is spread over the gaps. Example: Width 300 with 5 items gives
            // a slot of 60, spare 14, and spacing 14 + 14/4 = 17.5, cast to 17.
            double startWidth = Width / _itemsToShow;
            double spareWidth = Math.Max(0, startWidth - ITEM_WIDTH);
            // A single item has no gap to spread the spare width over, so its spacing is zero.
            _linearLayout.ItemSpacing = _itemsToShow > 1 ? (int)(spareWidth + (spareWidth / (_itemsToShow - 1))) : 0;

            // Spacing is recomputed on every allocation, but the scroll position is restored only
            // when the size really changed.
            if (_width != width || _height != height)
            {
                _width = width;
                _height = height;

                if (Device.RuntimePlatform == Device.iOS)
                {
                    Device.BeginInvokeOnMainThread(() =>{ RotateScroll(_firstVisibleItemIndex, _lastVisibleIndex); });
                }
                else
                {
                    RotateScroll(_firstVisibleItemIndex, _lastVisibleIndex);
                }
            }
        }

        /// <summary>
        /// Raised through the shared manager with the tapped item's detail. If nothing has
        /// subscribed, the tap is ignored.
        /// </summary>
        private void CallOnStageClicked(BaseDetail bd)
        {
            if (OnStageClicked != null)
            {
                OnStageClicked.Invoke(this, new BarStageClickedEventArgs(bd));
            }
        }
    }
}
