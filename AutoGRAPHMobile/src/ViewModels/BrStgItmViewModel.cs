/*
 * View model for one selectable item in a stage bar. It pairs a BaseDetail, or none, with checked
 * and unchecked images, and reports selection to a BarElementManager.
 */
using AutoGRAPHMobile.Classes;
using Xamarin.Forms;

namespace AutoGRAPHMobile.ViewModels
{
    public class BrStgItmViewModel
    {
        internal BaseDetail Detail;
        internal BarElementManager Manager;
        private bool _isChecked;
        private ImageSource _imageChecked;
        private ImageSource _imageUnchecked;

        public ImageSource ImageChecked { get { return this._imageChecked; } }
        public ImageSource ImageUnchecked { get { return this._imageUnchecked; } }

        internal BrStgItmViewModel(BaseDetail detail, BarElementManager manager)
        {
            Detail = detail;
            _imageChecked = detail.resIconChecked;
            _imageUnchecked = detail.resIcon;
            Manager = manager;
        }

        /// <summary>
        /// This constructor leaves Detail null, so selecting the item passes null to
        /// Manager.Clicked.
        /// </summary>
        internal BrStgItmViewModel(ImageSource imageChecked, ImageSource imageUnchecked, BarElementManager manager)
        {
            Manager = manager;
            Detail = null;
            _imageChecked = imageChecked;
            _imageUnchecked = imageUnchecked;
        }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                }

                // The manager is notified on every assignment of true, even when the item is
                // already checked. Assigning false only updates the field.
                if (value == true)
                {
                    Manager.Clicked(Detail);
                }
            }
        }
    }
}
