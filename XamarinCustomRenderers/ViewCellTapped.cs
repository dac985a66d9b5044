using System.Windows.Input;
using Xamarin.Forms;

namespace XamarinCustomRenderers
{
    /// <summary>
    /// A view cell for table views that runs Command when the row is tapped.
    /// </summary>
    public class ViewCellTapped : ViewCell
    {
        public ICommand Command { get; set; }

        protected override void OnTapped()
        {
            base.OnTapped();
            if (Command != null && Command.CanExecute(null))
                Command.Execute(null);
        }
    }
}
