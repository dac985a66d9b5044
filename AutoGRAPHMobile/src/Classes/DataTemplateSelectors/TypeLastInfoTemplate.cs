/*
 * Declares an enum of six template kinds, numbered from zero in the listed order.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using AutoGRAPHMobile.MyElements;
using AutoGRAPHMobile.Server;
using AutoGRAPHMobile.Classes;

namespace AutoGRAPHMobile.Classes.DataTemplateSelectors {
	enum TypeLastInfoTemplate {
		CELL,
		HEADER,
		ONLY_IMAGE,
		LIST_ONROW,
		LIST,
		CONV
	}
}
