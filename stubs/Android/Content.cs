// Stand-in for Mono.Android's Android.Content (contexts, intents, the clipboard, assets) and the app's
// AndroidManifest.xml, read from the output folder. Started intents and the clipboard are printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using global::Android.Content.Res;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    // The head's AndroidManifest.xml beside the app, when it is there.
    internal static class AppManifest
    {
        internal static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        static readonly Lazy<XElement> root = new Lazy<XElement>(() =>
        {
            var path = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            return File.Exists(path) ? XElement.Load(path) : null;
        });
        internal static XElement Root => root.Value;
        internal static string Label => (string)Root?.Element("application")?.Attribute(A + "label");
    }
}

namespace Android.Content
{
    public class Context
    {
        static readonly AssetManager assets = new AssetManager();
        static readonly ClipboardManager clipboard = new ClipboardManager();

        public virtual Context ApplicationContext => this;
        public AssetManager Assets => assets;
        /// <summary>
        /// With no manifest beside the app, the package falls back to the lowercased namespace of
        /// the context's type; on Android it always comes from the installed app.
        /// </summary>
        public string PackageName => (string)AppManifest.Root?.Attribute("package") ?? GetType().Namespace?.ToLowerInvariant();

        /// <summary>
        /// Only "clipboard" gives a service here; Android also returns other system services by
        /// name, where this gives null.
        /// </summary>
        public object GetSystemService(string name) => name == "clipboard" ? clipboard : null;

        // No other app is installed to take the intent: it is shown.
        public void StartActivity(Intent intent) => Screen.Print(intent.ToString());
    }

    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 1 }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly List<KeyValuePair<string, object>> extras = new List<KeyValuePair<string, object>>();

        public Intent(string action) { Action = action; }

        public string Action { get; }
        public string Type { get; private set; }
        public global::Android.Net.Uri Data { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        Intent Put(string name, object value) { extras.RemoveAll(e => e.Key == name); extras.Add(new KeyValuePair<string, object>(name, value)); return this; }
        object Get(string name) => extras.FirstOrDefault(e => e.Key == name).Value;

        // As on Android, setting the type alone clears the data.
        public Intent SetType(string type) { Type = type; Data = null; return this; }
        public Intent SetDataAndType(global::Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).Put(ExtraIntent, target).Put(ExtraTitle, title);

        public override string ToString()
        {
            if (Action == ActionChooser) return Get(ExtraIntent) + " chooser=" + Get(ExtraTitle);
            var text = "Intent: " + Action;
            if (Type != null) text += " type=" + Type;
            if (Data != null) text += " data=" + Data;
            if (extras.Count > 0)
                text += " extras={" + string.Join(", ", extras.Select(e => e.Key + "=" + (e.Value is string[] a ? "[" + string.Join(", ", a) + "]" : e.Value))) + "}";
            return text;
        }
    }

    public sealed class ClipData
    {
        internal string Text;
        /// <summary>
        /// The label is dropped here; Android's ClipData keeps it in its description.
        /// </summary>
        public static ClipData NewPlainText(string label, string text) => new ClipData { Text = text };
    }

    public sealed class ClipboardManager
    {
        ClipData clip;
        public ClipData PrimaryClip
        {
            get => clip;
            set { clip = value; Screen.Print("Clipboard: " + value?.Text); }
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
}

namespace Android.Content.Res
{
    // The app's assets are the head's Assets folder copied beside it.
    public sealed class AssetManager
    {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Assets");

        public Stream Open(string fileName) => File.OpenRead(Path.Combine(Root, fileName));

        public string[] List(string path)
        {
            var folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) return new string[0];
            return Directory.EnumerateFileSystemEntries(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }
    }
}
