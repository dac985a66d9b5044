// Stands in for the MR.Gestures package's views (Grid, ScrollView, ListView): Forms views that
// also report touch gestures. Without renderers the gestures come from the phone stand-in
// through the public Raise* methods. A disabled view gets no gestures, as on a phone.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace MR.Gestures
{
    public class Grid : Xamarin.Forms.Grid
    {
        public event EventHandler<DownUpEventArgs> Down;
        public event EventHandler<DownUpEventArgs> Up;
        public event EventHandler<TapEventArgs> Tapped;
        public event EventHandler<PanEventArgs> Panning;
        public event EventHandler<PanEventArgs> Panned;

        public void RaiseDown(DownUpEventArgs e)
        {
            if (IsEnabled)
                Down?.Invoke(this, e);
        }

        public void RaiseUp(DownUpEventArgs e)
        {
            if (IsEnabled)
                Up?.Invoke(this, e);
        }

        public void RaiseTapped(TapEventArgs e)
        {
            if (IsEnabled)
                Tapped?.Invoke(this, e);
        }

        /// <summary>Raised while the finger moves.</summary>
        public void RaisePanning(PanEventArgs e)
        {
            if (IsEnabled)
                Panning?.Invoke(this, e);
        }

        /// <summary>Raised once when the finger is lifted after a pan.</summary>
        public void RaisePanned(PanEventArgs e)
        {
            if (IsEnabled)
                Panned?.Invoke(this, e);
        }
    }

    public class ScrollView : Xamarin.Forms.ScrollView
    {
        /// <summary>Executed with the PanEventArgs while the finger moves.</summary>
        public ICommand PanningCommand { get; set; }

        /// <summary>Executed with the PanEventArgs when the finger is lifted after a pan.</summary>
        public ICommand PannedCommand { get; set; }

        public void RaisePanning(PanEventArgs e)
        {
            Execute(PanningCommand, e);
        }

        public void RaisePanned(PanEventArgs e)
        {
            Execute(PannedCommand, e);
        }

        void Execute(ICommand command, object parameter)
        {
            if (IsEnabled && command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }

    public class ListView : Xamarin.Forms.ListView
    {
        public ListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }
    }
}
