// Stand-in for Mono.Android's Android.App, Android.OS and Android.Runtime: the application and its
// activity with Android's lifecycle. Android itself calls the Perform* steps; here the launcher does.
using System;
using System.Collections.Generic;
using System.IO;
using global::Android.Content;
using global::Android.Content.PM;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        static Application current;
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        // Android makes the app's private files folder (.NET's Personal folder) before the app runs.
        public Application(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
        {
            current = this;
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.Create);
        }

        // The application's own context; one exists for the process even before the head's is made.
        public static global::Android.Content.Context Context => current ?? new Application(IntPtr.Zero, default);

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (callbacks) callbacks.Add(callback); }
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (callbacks) callbacks.Remove(callback); }

        internal static void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            // Before any Application exists, activity events reach no callbacks; on Android the
            // application is always created first.
            if (current == null) return;
            IActivityLifecycleCallbacks[] all;
            lock (current.callbacks) all = current.callbacks.ToArray();
            foreach (var callback in all) call(callback);
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, global::Android.OS.Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, global::Android.OS.Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public class Activity : Context
    {
        public override Context ApplicationContext => Application.Context;

        // Android's own steps (ActivityThread); each runs the activity's callback.
        public void PerformCreate(global::Android.OS.Bundle bundle) => OnCreate(bundle);
        public void PerformStart() => OnStart();
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformStop() => OnStop();
        public void PerformDestroy() => OnDestroy();

        protected virtual void OnCreate(global::Android.OS.Bundle savedInstanceState) => Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnStart() => Application.Dispatch(c => c.OnActivityStarted(this));
        protected virtual void OnResume() => Application.Dispatch(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => Application.Dispatch(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Application.Dispatch(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Application.Dispatch(c => c.OnActivityDestroyed(this));

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}

namespace Android.OS
{
    /// <summary>
    /// Holds no values here, unlike Android's Bundle, which stores saved key-value state.
    /// </summary>
    public sealed class Bundle { }

    public static class Environment
    {
        // External storage is the folder "external" in the device's home ($HOME).
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "external");
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }

        /// <summary>
        /// Fixed true here; on Android it depends on the device's storage.
        /// </summary>
        public static bool IsExternalStorageEmulated => true;
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public static class ResourceIdManager
    {
        // Android renumbers library resource ids here; this host has no library resources to renumber.
        public static void UpdateIdValues() { }
    }
}
