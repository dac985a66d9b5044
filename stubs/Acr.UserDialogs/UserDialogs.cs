// Stands in for Acr.UserDialogs (UserDialogs.Instance.Toast): the toast is Android's Toast, which the phone records.
using System;
using Xamarin.Forms.Platform.Android;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Toast(string message, TimeSpan? dismissTimer = null);
    }

    public static partial class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogsImpl();

        public static void Init(Android.App.Activity activity) { }
    }

    internal sealed class UserDialogsImpl : IUserDialogs
    {
        /// <summary>Shown on the UI thread (at once when called there); longer than 2 s counts as a long toast.</summary>
        public IDisposable Toast(string message, TimeSpan? dismissTimer = null)
        {
            var length = dismissTimer > TimeSpan.FromSeconds(2) ? Android.Widget.ToastLength.Long : Android.Widget.ToastLength.Short;
            Action show = () => Android.Widget.Toast.MakeText(Headless.CurrentActivity ?? Android.App.Application.Context, message, length).Show();
            if (Headless.IsUiThread) show(); else Headless.Post(show);
            return new Done();
        }

        private sealed class Done : IDisposable { public void Dispose() { } }
    }
}
