/*
 * Declares two enums: the possible results of fetching content, and which zip bundle of files to
 * load.
 */
using System.IO.Compression;
using System.Net.Http;
using Newtonsoft.Json;

namespace AutoGRAPHMobile.Classes.Contents {
	/// <summary>
	/// UNKNOWN is listed first, so it is the zero value that an unset status holds.
	/// </summary>
	enum StatusDownloadContent {
		UNKNOWN,
		LOADED_NO_FOLDER,
		LOADED_MODIFIED,
		LOADED_NEW_SHA,
		NOT_LOADED_NOT_FOUND,
		NOT_LOADED_NOT_MODIFIED,
		NOT_LOADED_EQUAL_SHA,
		EXCEPTION_LOAD,
		EXCEPTION_READ
	}

	enum TypeZipLoadFiles {
		CAR_ZIP,
		STATUS_ICONS_ZIP
	}
}
