/*
 * Defines the Android application object. On start-up it registers itself for activity lifecycle
 * callbacks and sets the audit prompt library's timing and texts. Whenever an activity is created,
 * started or resumed, it is recorded as the current activity for the CurrentActivity plugin, so
 * code that needs the foreground activity gets the latest one. The other lifecycle callbacks do
 * nothing.
 */
using System;
using Android.App;
using Android.Runtime;
using Plugin.CurrentActivity;
using Android.Content;
using AndroidHUD;
using AuditApp.Android;
using Android.OS;
namespace DynamicTemplateMaker.Droid
{
    //You can specify additional application information in this attribute
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Xamarin.Android uses this JNI-handle constructor when the runtime creates the
        /// application instance.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer):base(handle,transfer)
        {
        }
        public override void OnCreate()
        {
            base.OnCreate();
            RegisterActivityLifecycleCallbacks(this);
            var audit = AndroidInterceptAudit.Instance;
            // Sets one use and 60 seconds as the prompt thresholds, and 10 seconds as the
            // remind-later wait.
            audit.UsesUntilPrompt = 1;                                   
            audit.TimeUntilPrompt = new TimeSpan(0, 0, 60);                         
            audit.UserIdentifierHint = "Enter email";                         
            audit.UserCommentValidationText = "Please provide proper email address";         
            audit.RemindLaterTimeToWait = new TimeSpan(0, 0, 10);
        }
        public bool IsUserIdValid(string userId)
        {
            // Accepts exactly five characters: "ab123" passes and "abc" fails. A null id throws.
            return userId.Length == 5;
        }
        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
            
        }

        public void OnActivityPaused(Activity activity)
        {
            
        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
            
        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
           
        }
    }
}
