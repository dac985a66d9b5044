using Newtonsoft.Json;
using Xamarin.Forms;
using AutoGRAPHMobile.Localization;
using Xamarin.Essentials;
using AutoGRAPHMobile.MyElements;
using NLog;
using AutoGRAPHMobile.Classes.Contents;
using AutoGRAPHMobile.Classes.Cars;
using AutoGRAPHMobile.ViewModels.Stats;
using AutoGRAPHMobile.Classes.Maps;
using AutoGRAPHMobile.LocalBase;
using AutoGRAPHMobile.ModelsView;
using AutoGRAPHMobile.Server.QueryObjects;

namespace AutoGRAPHMobile.ViewModels {
	/// <summary>
	/// Raised with the tapped stage item to show that stage on the map.
	/// </summary>
	internal delegate void OnClickToMapStages(StageResultItem stageResultItem);
}
