// Stand-in for Mono.Android's files and uris (Java.IO.File, FileOutputStream, Android.Net.Uri,
// Android.Webkit.MimeTypeMap) and the support library's FileProvider: device files are plain files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using global::Android.Content;

namespace Java.IO
{
    public class File
    {
        public File(string pathname) { Path = pathname; }
        public File(File parent, string child) { Path = parent.Path.TrimEnd('/') + "/" + child; }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        // Makes this one folder; like Java, fails if it exists or its parent does not.
        public bool Mkdir()
        {
            if (Exists() || !Directory.Exists(System.IO.Path.GetDirectoryName(AbsolutePath))) return false;
            Directory.CreateDirectory(Path);
            return true;
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(Path)) { System.IO.File.Delete(Path); return true; }
            if (!Directory.Exists(Path) || Directory.EnumerateFileSystemEntries(Path).Any()) return false;
            Directory.Delete(Path);
            return true;
        }

        public override string ToString() => Path;
    }

    public class FileOutputStream
    {
        readonly FileStream stream;
        public FileOutputStream(File file) { stream = new FileStream(file.Path, FileMode.Create, FileAccess.Write); }
        public void Write(byte[] buffer) => stream.Write(buffer, 0, buffer.Length);
        public void Flush() => stream.Flush();
        public void Close() => stream.Dispose();
    }
}

namespace Android.Net
{
    public sealed class Uri
    {
        readonly string text;
        internal Uri(string text) { this.text = text; }

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + Encode(file.AbsolutePath));
        internal static string Encode(string path) => string.Join("/", path.Split('/').Select(System.Uri.EscapeDataString));
        public override string ToString() => text;
    }
}

namespace Android.Webkit
{
    public sealed class MimeTypeMap
    {
        /// <summary>
        /// Only these four extensions are known here; Android's map knows many more, such as png,
        /// which gives null here.
        /// </summary>
        static readonly Dictionary<string, string> types = new Dictionary<string, string>
        {
            ["doc"] = "application/msword",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["pdf"] = "application/pdf",
            ["txt"] = "text/plain",
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension) => extension != null && types.TryGetValue(extension, out var type) ? type : null;

        // The text after the last dot of the url's last segment, or "" when that segment has odd characters.
        public static string GetFileExtensionFromUrl(string url)
        {
            url = (url ?? "").Split('#')[0].Split('?')[0];
            var name = url.Substring(url.LastIndexOf('/') + 1);
            var dot = name.LastIndexOf('.');
            return dot >= 0 && Regex.IsMatch(name, @"^[a-zA-Z_0-9.\-()%]+$") ? name.Substring(dot + 1) : "";
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class FileProvider
    {
        // Maps the file under a root of the provider's paths resource to content://<authority>/<root name>/<rest>.
        // Without a manifest beside the app there is nothing to check: the whole path follows the authority.
        public static global::Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var path = file.AbsolutePath;
            var manifest = AppManifest.Root;
            if (manifest == null) return new global::Android.Net.Uri("content://" + authority + global::Android.Net.Uri.Encode(path));
            var provider = manifest.Descendants("provider").FirstOrDefault(p => ((string)p.Attribute(AppManifest.A + "authorities") ?? "").Split(';').Contains(authority))
                ?? throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            var resource = (string)provider.Element("meta-data")?.Attribute(AppManifest.A + "resource") ?? "";
            var pathsFile = Path.Combine(AppContext.BaseDirectory, "Resources", "xml", resource.Replace("@xml/", "") + ".xml");
            var files = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // Only external-path and files-path elements count here; Android's FileProvider also
            // reads others such as cache-path, so a file under those roots throws here where
            // Android gives a uri.
            var roots = new Dictionary<string, string> { ["external-path"] = global::Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, ["files-path"] = files };
            var match = (File.Exists(pathsFile) ? XElement.Load(pathsFile).Elements() : Enumerable.Empty<XElement>())
                .Where(e => roots.ContainsKey(e.Name.LocalName))
                .Select(e => (name: (string)e.Attribute("name"), root: Path.GetFullPath(Path.Combine(roots[e.Name.LocalName], (string)e.Attribute("path") ?? ".")).TrimEnd('/')))
                .Where(r => path.StartsWith(r.root + "/"))
                .OrderByDescending(r => r.root.Length).FirstOrDefault();
            if (match.name == null) throw new ArgumentException("Failed to find configured root that contains " + path);
            return new global::Android.Net.Uri("content://" + authority + "/" + System.Uri.EscapeDataString(match.name) + "/" + global::Android.Net.Uri.Encode(path.Substring(match.root.Length + 1)));
        }
    }

    public static class ContextCompat
    {
        public static global::Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) => Permissions.Check(permission);
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        // True once the user has denied the permission, as Android does until "don't ask again".
        public static bool ShouldShowRequestPermissionRationale(global::Android.App.Activity activity, string permission) => Permissions.WasDenied(permission);

        public static void RequestPermissions(global::Android.App.Activity activity, string[] permissions, int requestCode) => Permissions.Request(activity, permissions, requestCode);
    }
}
