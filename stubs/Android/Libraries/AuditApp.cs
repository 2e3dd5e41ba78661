// Stand-in for AuditApp (the "rate this app" prompt): keeps the prompt settings the application
// configures; ShowRatingPrompt opens the prompt as a dialog (printed, open until answered), and
// "Rate now" opens the app's store page (an intent).
using System;
using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace AuditApp.Android
{
    public class AndroidInterceptAudit
    {
        public static AndroidInterceptAudit Instance { get; } = new AndroidInterceptAudit();

        public int UsesUntilPrompt { get; set; }
        public TimeSpan TimeUntilPrompt { get; set; }
        public string UserIdentifierHint { get; set; }
        public string UserCommentValidationText { get; set; }
        public TimeSpan RemindLaterTimeToWait { get; set; }

        public void ShowRatingPrompt(Context context)
        {
            Dialogs.Show(new Dialog("Rating prompt", "How do you like the app?", null, new[] { "Rate now", "Remind me later", "No thanks" }, button =>
            {
                if (button == "Rate now")
                    context.StartActivity(new Intent(Intent.ActionView).SetDataAndType(new global::Android.Net.Uri("market://details?id=" + context.PackageName), null));
            }));
        }
    }
}
