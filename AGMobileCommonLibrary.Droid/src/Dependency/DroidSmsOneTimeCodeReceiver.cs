/*
 * Lets the shared app receive a one-time code from an SMS through Android's SMS User Consent flow.
 * InitDependency registers the service and must run before Start or Stop, which use the receiver
 * it creates. Start listens for the retriever broadcast and begins consent for the stored sender.
 * The receiver then opens the consent screen, and the activity forwards the result to
 * OnActivityResult, which publishes the message text through MessagingCenter under
 * KeySmsMessageReceived.
 */
using Android.App;
using Android.Content;
using AutoGRAPHMobile.Classes.Notifications;
using AutoGRAPHMobile.Dependency;
using Xamarin.Forms;

namespace AGMobileCommonLibrary.Droid.Dependency
{
    public class DroidSmsOneTimeCodeReceiver : ISmsOneTimeCodeReceiver
    {
        private static string _senderName;
        private static SmsVerificationReceiver _smsVerificationReceiver = null;

        public static void InitDependency(Activity activity, string senderName)
        {
            DependencyService.Register<ISmsOneTimeCodeReceiver, DroidSmsOneTimeCodeReceiver>();
            _senderName = senderName;
            _smsVerificationReceiver = new SmsVerificationReceiver(activity);
        }

        public static void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {                        
            // Results with other request codes are ignored, and so are consents that the user
            // declined or cancelled.
            if (requestCode == SmsVerificationReceiver.SMS_CONSENT_REQUEST)
            {
                if (resultCode == Result.Ok)
                {                                        
                    string message = data.GetStringExtra(Android.Gms.Auth.Api.Phone.SmsRetriever.ExtraSmsMessage);                    
                    var param = new SmsNotificationParam(_senderName, message);
                    MessagingCenter.Send<SmsNotificationParam>(param, "KeySmsMessageReceived");
                }
            }
        }

        public void Start()
        {
            _smsVerificationReceiver.RegisterReceiver();
            Android.Gms.Auth.Api.Phone.SmsRetriever.GetClient(_smsVerificationReceiver.Activity).StartSmsUserConsent(_senderName);                        
        }

        public void Stop()
        {                        
            _smsVerificationReceiver.UnregisterReceiver();
        }
    }
}
