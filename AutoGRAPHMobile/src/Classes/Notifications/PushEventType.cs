/*
 * Public enum telling a received push message apart from a tap that starts the app.
 */
using AutoGRAPHMobile.ViewModels;

namespace AutoGRAPHMobile.Classes.Notifications {
	public enum PushEventType {
		ReceivedMessage,
		ClickForStartApp
	}
}
