// Stands in for the phone's finger on the activity's toolbar search box (the SearchView that the app's
// search page renderer opens in the toolbar): finds it when it is open, reads and types its query.
using Android.Views;
using AndroidX.AppCompat.Widget;
using Xamarin.Forms.Platform.Android;

namespace DeviceStandIn
{
    internal static class SearchBox
    {
        /// <summary>The expanded search box of the activity's toolbar, or null.</summary>
        public static SearchView Find()
        {
            var toolbar = Headless.CurrentActivity?.FindViewById<Toolbar>(AutoGRAPHMobile.Droid.Resource.Id.toolbar);
            if (toolbar == null)
                return null;
            IMenu menu = toolbar.Menu;
            for (int i = 0; i < menu.Size(); i++)
            {
                var item = menu.GetItem(i);
                if (item.IsActionViewExpanded && item.ActionView is SearchView search)
                    return search;
            }
            return null;
        }

        public static string Query(object search) => ((SearchView)search).Query;

        /// <summary>Types text into the box (the app searches on each change); the same text again presses the search key.</summary>
        public static void Type(object search, string text)
        {
            var view = (SearchView)search;
            if (view.Query == (text ?? ""))
                view.Submit();
            else
                view.Type(text);
        }
    }
}
