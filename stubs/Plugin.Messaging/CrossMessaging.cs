// Stands in for Plugin.Messaging (CrossMessaging, EmailMessageBuilder): an e-mail leaves the app as Android's
// ACTION_SEND / ACTION_SEND_MULTIPLE intent with recipients, subject, body and attachment paths (the phone records it).
using System.Collections.Generic;
using System.Linq;

namespace Plugin.Messaging
{
    public interface IEmailMessage
    {
        List<string> Recipients { get; }
        string Subject { get; }
        string Message { get; }
        List<string> Attachments { get; }
    }

    public interface IEmailTask
    {
        bool CanSendEmail { get; }
        void SendEmail(IEmailMessage email);
    }

    public interface IMessaging
    {
        IEmailTask EmailMessenger { get; }
    }

    public static partial class CrossMessaging
    {
        public static IMessaging Current { get; } = new MessagingImplementation();
    }

    internal sealed class MessagingImplementation : IMessaging
    {
        public IEmailTask EmailMessenger { get; } = new EmailTask();
    }

    internal sealed class EmailMessage : IEmailMessage
    {
        public List<string> Recipients { get; } = new List<string>();
        public string Subject { get; set; }
        public string Message { get; set; }
        public List<string> Attachments { get; } = new List<string>();
    }

    public partial class EmailMessageBuilder
    {
        /// <summary>
        /// This builder has only To, Subject, Body and WithAttachment; the plugin's builder also
        /// offers Cc, Bcc and an HTML body.
        /// </summary>
        private readonly EmailMessage _email = new EmailMessage();

        public EmailMessageBuilder To(string to) { if (!string.IsNullOrWhiteSpace(to)) _email.Recipients.Add(to); return this; }
        public EmailMessageBuilder Subject(string subject) { _email.Subject = subject; return this; }
        public EmailMessageBuilder Body(string body) { _email.Message = body; return this; }
        public EmailMessageBuilder WithAttachment(Java.IO.File file) { _email.Attachments.Add(file.AbsolutePath); return this; }
        public IEmailMessage Build() => _email;
    }

    internal sealed class EmailTask : IEmailTask
    {
        /// <summary>True when the phone has an e-mail app (Headless.HasEmailApp).</summary>
        public bool CanSendEmail => Xamarin.Forms.Platform.Android.Headless.HasEmailApp;

        public void SendEmail(IEmailMessage email)
        {
            var intent = new Android.Content.Intent(email.Attachments.Count > 1 ? Android.Content.Intent.ActionSendMultiple : Android.Content.Intent.ActionSend);
            intent.PutExtra(Android.Content.Intent.ExtraEmail, email.Recipients.ToArray());
            if (email.Subject != null) intent.PutExtra(Android.Content.Intent.ExtraSubject, email.Subject);
            if (email.Message != null) intent.PutExtra(Android.Content.Intent.ExtraText, email.Message);
            if (email.Attachments.Count > 0) intent.PutExtra(Android.Content.Intent.ExtraStream, email.Attachments.Select(a => "file://" + a).ToArray());
            intent.AddFlags(Android.Content.ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }
    }
}
