// Stand-in for the dialogs of Xamarin.Forms' Android platform and of Android's permission request: each
// dialog is printed and stays open until a caller (a test, or a person's script) answers it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using global::Android.Content.PM;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms.Platform.Android
{
    public class Dialog
    {
        readonly Action<string> answer;

        internal Dialog(string kind, string title, string message, IEnumerable<string> buttons, Action<string> answer)
        {
            Kind = kind; Title = title; Message = message; Buttons = buttons.Where(b => b != null).ToList(); this.answer = answer;
        }

        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }

        // Taps the button: the dialog closes and whoever opened it gets the answer.
        public void Answer(string button)
        {
            if (!Buttons.Contains(button)) throw new ArgumentException($"{Kind} \"{Title}\" has no button \"{button}\"");
            if (!Dialogs.Close(this)) throw new InvalidOperationException($"{Kind} \"{Title}\" is not open");
            answer(button);
        }

        internal string Line => Kind + ": " + string.Join(" | ", new[] { Title, Message }.Where(t => t != null)) + " | " + string.Join(" ", Buttons.Select(b => "[" + b + "]"));
    }

    public static class Dialogs
    {
        static readonly List<Dialog> open = new List<Dialog>();
        static TaskCompletionSource<bool> opened = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public static IReadOnlyList<Dialog> Open { get { lock (open) return open.ToArray(); } }

        // The dialog on top, waiting until one opens.
        public static async Task<Dialog> WaitAsync(TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                Task signal;
                lock (open)
                {
                    if (open.Count > 0) return open[open.Count - 1];
                    signal = opened.Task;
                }
                var left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero || await Task.WhenAny(signal, Task.Delay(left)) != signal)
                    throw new TimeoutException("No dialog opened within " + timeout);
            }
        }

        internal static void Show(Dialog dialog)
        {
            lock (open)
            {
                open.Add(dialog);
                global::Android.Screen.Print(dialog.Line);
                opened.TrySetResult(true);
                opened = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            }
        }

        internal static bool Close(Dialog dialog) { lock (open) return open.Remove(dialog); }

        // Forms sends its alerts and action sheets through the MessagingCenter.
        static readonly object subscriber = new object();
        static bool subscribed;
        internal static void Subscribe()
        {
            if (subscribed) return;
            subscribed = true;
            MessagingCenter.Subscribe<Page, Internals.AlertArguments>(subscriber, Page.AlertSignalName, (page, a) =>
                Show(new Dialog("Alert", a.Title, a.Message, new[] { a.Accept, a.Cancel }, b => a.SetResult(b == a.Accept))));
            MessagingCenter.Subscribe<Page, Internals.ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, a) =>
                Show(new Dialog("ActionSheet", a.Title, null, a.Buttons.Concat(new[] { a.Destruction, a.Cancel }), b => a.SetResult(b))));
        }
    }
}

namespace Android
{
    // Android's runtime permissions: each starts denied; asking shows the system's dialog.
    internal static class Permissions
    {
        static readonly Dictionary<string, Permission> state = new Dictionary<string, Permission>();

        internal static Permission Check(string permission) { lock (state) return state.TryGetValue(permission, out var p) ? p : Permission.Denied; }
        internal static bool WasDenied(string permission) { lock (state) return state.ContainsKey(permission) && state[permission] == Permission.Denied; }

        internal static void Request(App.Activity activity, string[] permissions, int requestCode)
        {
            var asked = permissions.Where(p => Check(p) != Permission.Granted).ToList();
            void Done() => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(Check).ToArray());
            // When every permission is already granted, the result is delivered before
            // RequestPermissions returns; Android delivers it later, after the call.
            if (asked.Count == 0) { Done(); return; }
            var what = string.Join(", ", asked.Select(p => p == Manifest.Permission.WriteExternalStorage ? "photos, media, and files on your device" : p));
            var app = AppManifest.Label ?? activity.GetType().Name;
            Dialogs.Show(new Dialog("Permission", $"Allow {app} to access {what}?", null, new[] { "Allow", "Deny" }, b =>
            {
                // One answer sets every asked permission; Android asks per permission group, which
                // can give mixed results.
                lock (state) foreach (var p in asked) state[p] = b == "Allow" ? Permission.Granted : Permission.Denied;
                Done();
            }));
        }
    }
}
