/*
 * Contract for logging in to and disconnecting from a SignalR hub connection.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Xamarin.Forms;

namespace AutoGRAPHMobile.SignalR {
	interface IHubConnectionControl {
		void UserLogin(int idorg);
		void Disconnect();
		/// <summary>
		/// This four-argument Equals is a separate overload, not an override of object.Equals.
		/// </summary>
		bool Equals(string domain, int userId, string userLogin, string userName);
	}
}
