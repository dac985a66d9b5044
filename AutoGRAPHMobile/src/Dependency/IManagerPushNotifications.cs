/*
 * Single-method contract for refreshing the push token; it returns void, so callers cannot await
 * it or see a result.
 */
using Newtonsoft.Json;
using Xamarin.Forms;
using AutoGRAPHMobile.ViewModels;
using AutoGRAPHMobile.Classes;
using System.Net.Http;
using static System.Net.Mime.MediaTypeNames;
using AutoGRAPHMobile.Classes.Notifications;

namespace AutoGRAPHMobile.Dependency {
	public interface IManagerPushNotifications {
		void RefreshToken();
	}
}
