/*
 * Declares the kinds of definition a status can be based on, plus a two-value node kind.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Net.Http;
using AutoGRAPHMobile.Classes.Contents;

namespace AutoGRAPHMobile.Server {
	/// <summary>
	/// Public, unlike TypeSubNodes, so it can appear in public signatures.
	/// </summary>
	public enum StatusesDefinedType {
		Condition,
		Value,
		Device,
		GeoFence,
		Driver,
		Implement,
		Route,
		GeoFenceType,
		StatusType,
		Bits,
		Task
	}

	enum TypeSubNodes {
		ORG,
		GRP
	}
}
