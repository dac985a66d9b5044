/*
 * A page that keeps search behaviour in delegates the owning code assigns, and the service methods
 * call them when set. StartSearch and EndSearch also flip IsStartSearch, while StopSearch invokes
 * its delegate only. IsSearch is false while no check delegate is assigned.
 */
using Xamarin.Forms;
using System.Linq;

namespace AutoGRAPHMobile.CustomRenderers
{
    public delegate void SearchCommand(string text);
    public delegate void EmptyFunc();
    public delegate bool IsActSearch();

    public class SearchPage : BaseContentPage
    {
        internal SearchCommand dSearchCommand;
        internal EmptyFunc dEndSearch;
        public EmptyFunc dStartSearch;
        public EmptyFunc dStopSearch;
        public IsActSearch dIsActSearch;

        public bool IsStartSearch { get; private set; }
        #region Service Methods
        internal void StartSearch()
        {
            IsStartSearch = true;
            dStartSearch?.Invoke();
        }

        internal void StopSearch()
        {
            dStopSearch?.Invoke();
        }

        internal bool IsSearch()
        {
            return dIsActSearch != null && dIsActSearch();
        }

        public void StartSearchCommand(string text)
        {
            dSearchCommand?.Invoke(text);
        }

        public void EndSearch()
        {
            IsStartSearch = false;
            dEndSearch?.Invoke();
        }

        /// <summary>
        /// True only when this page is the top of its navigation stack; an empty stack gives false.
        /// </summary>
        public bool IsLastNavigationStack()
        {
            return Navigation.NavigationStack.LastOrDefault() == this;
        }
        #endregion
    }
}
