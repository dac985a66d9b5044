/*
 * Declares a date range callback type and the selector modes, where None is the zero default.
 */
using System;
using Xamarin.Forms;
using AutoGRAPHMobile.ViewModels;

namespace AutoGRAPHMobile.MyElements {
	delegate void EditSelectorDateTime(DateTime startDate, DateTime endDate);

	enum ModeSelectorDateTime {
		None,
		OneDay,
		ManyDay
	}
}
