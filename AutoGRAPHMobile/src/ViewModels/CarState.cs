/*
 * Car state enum with explicit numeric values.
 */
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using AutoGRAPHMobile.Classes.Contents;
using AutoGRAPHMobile.Server;
using AutoGRAPHMobile.Dependency;
using System.Net.Http;

namespace AutoGRAPHMobile.ViewModels {
	/// <summary>
	/// NODATA stands apart at 100, and no member is zero, so default(CarState) matches no named
	/// state.
	/// </summary>
	internal enum CarState { OK = 1, WARN = 2, FAIL = 3, NODATA = 100 }
}
