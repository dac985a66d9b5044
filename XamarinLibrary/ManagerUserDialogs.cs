using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace XamarinLibrary
{
    /// <summary>
    /// Alerts and confirmations over the current main page, shown from any thread.
    /// </summary>
    public static class ManagerUserDialogs
    {
        const string OkText = "OK";

        /// <summary>
        /// Shows message with an OK button; onOk runs after the user closes it.
        /// </summary>
        public static void UserDialogsInstanceAlert(string message, string title = null, Action onOk = null)
        {
            OnUiThread(async () =>
            {
                var page = Application.Current?.MainPage;
                if (page == null)
                    return;
                await page.DisplayAlert(title, message, OkText);
                onOk?.Invoke();
            });
        }

        /// <summary>
        /// Asks message with okText and cancelText buttons; onResult gets true for okText. The
        /// task ends with the same answer.
        /// </summary>
        public static Task<bool> GetConfirmConfig(string message, string okText, string cancelText, Action<bool> onResult)
        {
            var answer = new TaskCompletionSource<bool>();
            OnUiThread(async () =>
            {
                var page = Application.Current?.MainPage;
                var ok = page != null && await page.DisplayAlert(null, message, okText, cancelText);
                onResult?.Invoke(ok);
                answer.TrySetResult(ok);
            });
            return answer.Task;
        }

        static void OnUiThread(Func<Task> show)
        {
            async void Run() => await show();

            if (Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(Run);
            else
                Run();
        }
    }
}
