/*
 * Carries the outcome of a login: the built Account, results of the car and status content
 * downloads, server traits, and two-factor data. Defaults give the unset fields known values: a
 * new CarrierOptions, an UNKNOWN connection option, and an empty two-factor token.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Classes.Contents;
using AutoGRAPHMobile.Server;
using Xamarin.Forms;
using XamarinLibrary;

namespace AutoGRAPHMobile.ViewModels
{
    class LoginServerResult : BaseServerResult
    {
        internal Account account;
        internal ResultDownloadContent resultDownloadContentCars;
        internal ResultDownloadContent resultDownloadContentStatuses;
        internal bool IsOldWeb;
        internal CarrierOptions carrierOptions = new CarrierOptions();
        internal InternetСonnectionOption internetСonnectionOption = InternetСonnectionOption.UNKNOWN;
        internal int OffsetUtcMin;
        internal TwoFA Type2FA;
        internal string Token2FA = string.Empty;
    }
}
