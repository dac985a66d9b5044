// Stands in for Google Play services (Android.Gms.Tasks, Android.Gms.Common, the SMS User Consent API of
// Android.Gms.Auth.Api.Phone), Firebase Cloud Messaging (Firebase.Messaging: token per install kept in the app's
// data folder, RemoteMessage from a message bundle) and Xamarin.Android.Net.AndroidClientHandler.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Headless = Xamarin.Forms.Platform.Android.Headless;

namespace Android.Gms.Tasks
{
    public partial interface IOnSuccessListener : Android.Runtime.IJavaObject
    {
        void OnSuccess(Java.Lang.Object result);
    }

    /// <summary>A Play services task: success listeners run on the UI thread once it completes.</summary>
    public partial class Task : Java.Lang.Object
    {
        private readonly System.Threading.Tasks.Task<Java.Lang.Object> _task;
        internal Task(System.Threading.Tasks.Task<Java.Lang.Object> task) { _task = task; }
        internal static Task Run(System.Func<Java.Lang.Object> work) => new Task(System.Threading.Tasks.Task.Run(work));
        internal static Task Done(Java.Lang.Object result) => new Task(System.Threading.Tasks.Task.FromResult(result));

        public bool IsComplete => _task.IsCompleted;
        public bool IsSuccessful => _task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion;
        public Java.Lang.Object Result => _task.Result;

        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            _task.ContinueWith(t =>
            {
                if (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion) Headless.Post(() => listener.OnSuccess(t.Result));
            });
            return this;
        }
    }
}

namespace Android.Gms.Common
{
    public static partial class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
        public const int ServiceInvalid = 9;
    }

    public partial class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        /// <summary>The headless phone has Play services.</summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
        public bool IsUserResolvableError(int errorCode) => errorCode == 1 || errorCode == 2 || errorCode == 3 || errorCode == 9;
        public string GetErrorString(int errorCode) => errorCode switch
        {
            0 => "SUCCESS", 1 => "SERVICE_MISSING", 2 => "SERVICE_VERSION_UPDATE_REQUIRED", 3 => "SERVICE_DISABLED",
            9 => "SERVICE_INVALID", _ => "UNKNOWN_ERROR_CODE(" + errorCode + ")",
        };
    }
}

namespace Android.Gms.Common.Apis
{
    public static partial class CommonStatusCodes
    {
        public const int Success = 0;
        public const int Timeout = 15;
    }

    public partial class Statuses : Java.Lang.Object
    {
        public Statuses(int statusCode) { StatusCode = statusCode; }
        public int StatusCode { get; }
    }
}

namespace Android.Gms.Auth.Api.Phone
{
    public static partial class SmsRetriever
    {
        public const string SmsRetrievedAction = "com.google.android.gms.auth.api.phone.SMS_RETRIEVED";
        public const string SendPermission = "com.google.android.gms.auth.api.phone.permission.SEND";
        public const string ExtraStatus = "com.google.android.gms.auth.api.phone.EXTRA_STATUS";
        public const string ExtraConsentIntent = "com.google.android.gms.auth.api.phone.EXTRA_CONSENT_INTENT";
        public const string ExtraSmsMessage = "com.google.android.gms.auth.api.phone.EXTRA_SMS_MESSAGE";

        public static SmsRetrieverClient GetClient(Activity activity) => new SmsRetrieverClient();
        public static SmsRetrieverClient GetClient(Context context) => new SmsRetrieverClient();
    }

    public partial class SmsRetrieverClient : Java.Lang.Object
    {
        /// <summary>Arms the consent flow for the next SMS from senderPhoneNumber (null: any sender).</summary>
        public Android.Gms.Tasks.Task StartSmsUserConsent(string senderPhoneNumber)
        {
            Headless.ArmSmsConsent(senderPhoneNumber);
            return Android.Gms.Tasks.Task.Done(null);
        }
    }

    /// <summary>The consent screen's intent (carried in EXTRA_CONSENT_INTENT); it holds the SMS the user may allow.</summary>
    internal sealed partial class SmsConsentIntent : Intent
    {
        internal SmsConsentIntent(string sender, string message) : base("com.google.android.gms.auth.api.phone.ACTION_USER_CONSENT")
        {
            Sender = sender; Message = message;
        }
        internal string Sender { get; }
        internal string Message { get; }
    }
}

namespace Firebase.Messaging
{
    public partial class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();
        /// <summary>The install's token (made on first use, kept in the app's data folder).</summary>
        public Android.Gms.Tasks.Task GetToken() => Android.Gms.Tasks.Task.Run(() => new Java.Lang.String(Headless.GetOrCreateFcmToken()));
        /// <summary>Forgets the token; the next GetToken makes a new one.</summary>
        public Android.Gms.Tasks.Task DeleteToken() => Android.Gms.Tasks.Task.Run(() => { Headless.DeleteFcmToken(); return (Java.Lang.Object)null; });
    }

    public partial class RemoteMessage : Java.Lang.Object
    {
        private readonly Bundle _bundle;
        public RemoteMessage(Bundle bundle) { _bundle = bundle ?? new Bundle(); }

        /// <summary>google.sent_time in ms since 1970; 0 when the bundle holds no FCM message.</summary>
        public long SentTime => _bundle.GetLong("google.sent_time");
        public string MessageId => _bundle.GetString("google.message_id") ?? _bundle.GetString("message_id");
        public string From => _bundle.GetString("from");

        /// <summary>The data payload: every key except FCM's own (google.*, gcm.*, from, collapse_key, message_type).</summary>
        public IDictionary<string, string> Data =>
            _bundle.KeySet().Where(k => !k.StartsWith("google.") && !k.StartsWith("gcm.") && k != "from" && k != "collapse_key" && k != "message_type")
                .ToDictionary(k => k, k => _bundle.GetString(k));
    }

    public partial class FirebaseMessagingService : Service
    {
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnDeletedMessages() { }
    }
}

namespace Xamarin.Android.Net
{
    /// <summary>Android's native HTTP handler: here a plain HttpClientHandler (the host map applies through HttpClient.DefaultProxy).</summary>
    public partial class AndroidClientHandler : System.Net.Http.HttpClientHandler
    {
        public AndroidClientHandler() { }
    }
}
