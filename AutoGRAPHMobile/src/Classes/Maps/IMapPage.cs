/*
 * Declares the contract of a map page and an enum of two track limit modes.
 */
using System;
using Xamarin.Forms;
using AutoGRAPHMobile.ViewModels;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;

namespace AutoGRAPHMobile.Classes.Maps {
	interface IMapPage {
		/// <summary>
		/// Everything the page needs to show its URL arrives in this one call.
		/// </summary>
		void SetCurrentUrl(string url, Account account, TrackParamMapPage trackParam, string title, string comment, Car car);
		MapPage GetPage();
		/// <summary>
		/// Implementers raise this with the standard sender and EventArgs signature.
		/// </summary>
		event EventHandler ShowSelectorMaps;
	}

	enum TrackOnMapPage { Limited, NotLimited };
}
