/*
 * Declares a delegate type for handlers that take one StageResultItem and return nothing.
 */
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Essentials;
using AutoGRAPHMobile.MyElements;
using NLog;
using AutoGRAPHMobile.Classes.Contents;
using AutoGRAPHMobile.Classes.Maps;

namespace AutoGRAPHMobile.ViewModels {
	internal delegate void OnClickToMapStages(StageResultItem stageResultItem);
}
