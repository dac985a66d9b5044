/*
 * Contract for services that differ per platform; its read-only properties expose push server and
 * market type settings that each implementation fixes.
 */
using AutoGRAPHMobile.Classes.Notifications;
using Xamarin.Forms;
using Plugin.Messaging;

namespace AutoGRAPHMobile.Dependency {
	public interface IBasePlatformAgm {
		IEmailMessage SendEmailAndLogs(string mailto, string caption, string text);
		void RemoveOldRepository();
		string LogConfigPath { get; }
		Classes.PushServerType PushServerType { get; }
		Classes.MarketType MarketType { get; }
	}
}
