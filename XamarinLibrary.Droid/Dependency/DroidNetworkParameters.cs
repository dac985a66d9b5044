using Android.Content;
using Android.Telephony;
using XamarinLibrary.Dependency;

namespace XamarinLibrary.Droid.Dependency
{
    public class DroidNetworkParameters : INetworkParameters
    {
        /// <summary>
        /// The operator from the TelephonyManager; the strings are empty on a phone without a SIM.
        /// </summary>
        public CarrierOptions GetCarrierOptions()
        {
            var telephonyManager = (TelephonyManager)CurrentActivity.Activity.GetSystemService(Context.TelephonyService);
            return new CarrierOptions
            {
                OperatorName = telephonyManager.NetworkOperatorName ?? string.Empty,
                CountryIso = telephonyManager.NetworkCountryIso ?? string.Empty,
                SimOperatorName = telephonyManager.SimOperatorName ?? string.Empty,
            };
        }
    }
}
