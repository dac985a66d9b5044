using Android.App;
using Android.Content;
using Android.OS;

namespace AGMobileCommonLibrary.Droid
{
    /// <summary>
    /// Listens for the SMS Retriever broadcast and, on success, starts the system consent screen
    /// from the stored activity; the result comes back to that activity's OnActivityResult under
    /// SMS_CONSENT_REQUEST.
    /// </summary>
    public class SmsVerificationReceiver : BroadcastReceiver
    {
        /// <summary>
        /// DroidSmsOneTimeCodeReceiver.OnActivityResult matches on this value, so it must stay
        /// distinct from every other request code the activity uses.
        /// </summary>
        internal const int SMS_CONSENT_REQUEST = 2;  // Set to an unused request code

        private Activity _activity = null;
        internal Activity Activity { get { return _activity; } }

        // Constructor takes the activity context so it can start the consent Activity:
        internal SmsVerificationReceiver(Activity activity)
        {
            _activity = activity;
        }

        // Call this function to start listening for a broadcast. Must unregister
        // upon success or failure.
        internal void RegisterReceiver()
        {
            IntentFilter filter = new IntentFilter(Android.Gms.Auth.Api.Phone.SmsRetriever.SmsRetrievedAction);
            // Passing SendPermission means only a sender holding that permission can deliver the
            // broadcast to this receiver.
            _activity.RegisterReceiver(this, filter, Android.Gms.Auth.Api.Phone.SmsRetriever.SendPermission, null);
        }

        // Call this function to stop listening for a broadcast. Must unregister
        // upon success or failure.
        internal void UnregisterReceiver()
        {
            // Unregistering a receiver that is not currently registered makes Android throw, so
            // each call must follow exactly one RegisterReceiver.
            _activity.UnregisterReceiver(this);
        }

        // This function is called when the SmsRetriever sends messages to this
        // app via a Broadcast Intent.
#pragma warning disable CS0672, CS0618
        public override void OnReceive(Android.Content.Context context, Intent intent)
        {
            if (intent == null) 
                return;

            if (Android.Gms.Auth.Api.Phone.SmsRetriever.SmsRetrievedAction == intent.Action)
            {
                Bundle extras = intent.Extras;
                if (extras != null)
                {
                    // A missing or wrongly typed status leaves this null and the broadcast is
                    // ignored.
                    Android.Gms.Common.Apis.Statuses smsRetrieverStatus = extras.Get(Android.Gms.Auth.Api.Phone.SmsRetriever.ExtraStatus) as Android.Gms.Common.Apis.Statuses;

                    if (smsRetrieverStatus != null)
                    {
                        switch (smsRetrieverStatus.StatusCode)
                        {
                            case Android.Gms.Common.Apis.CommonStatusCodes.Success:
                                {
                                    Intent consentIntent = extras.GetParcelable(Android.Gms.Auth.Api.Phone.SmsRetriever.ExtraConsentIntent) as Intent;

                                    if (consentIntent != null)
                                    {
                                        try
                                        {
                                            // The consent intent opens a system screen; the SMS
                                            // text only arrives later through the activity result,
                                            // never in this broadcast.
                                            _activity.StartActivityForResult(consentIntent, SMS_CONSENT_REQUEST);
                                        }
                                        catch (System.Exception exc)
                                        {
                                            AutoGRAPHMobile.App.LoggingService.Error($"SMS consent: {exc.Message}");
                                        }
                                    }
                                }
                                break;
                            default:
                                // Any other status, such as a timeout, ends handling without
                                // starting the consent screen.
                                return;

                        }
                    }
                }
            }
        }
#pragma warning restore CS0672, CS0618
    }
}
