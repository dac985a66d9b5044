// Stands in for the Java interop layer of Mono.Android: Java.Lang.Object/String, Java.IO.File and Android.Runtime
// (IJavaObject, JavaCast, ResourceIdManager). Java.IO.File maps the phone's paths (/data/data/<package>, /sdcard)
// onto the folders the headless phone uses (Headless.DataDir, Headless.ExternalStorageDir).
using System.Collections.Generic;
using System.Linq;

namespace Android.Runtime
{
    public partial interface IJavaObject : System.IDisposable { }

    public static partial class Extensions
    {
        public static T JavaCast<T>(this IJavaObject instance) where T : class, IJavaObject
        {
            if (instance == null) return null;
            // A managed type test only: Mono.Android's JavaCast checks the Java object's class and
            // can return a new wrapper, so a cast that works on a device can throw here.
            return instance as T ?? throw new System.InvalidCastException($"{instance.GetType()} is not {typeof(T)}");
        }
    }

    public static partial class ResourceIdManager
    {
        /// <summary>
        /// Empty here; Mono.Android's version refreshes the app's resource id values.
        /// </summary>
        public static void UpdateIdValues() { }
    }
}

namespace Java.Lang
{
    public partial class Object : Android.Runtime.IJavaObject
    {
        public bool IsDisposed { get; private set; }
        public void Dispose() { Dispose(true); System.GC.SuppressFinalize(this); }
        /// <summary>
        /// Only sets the flag; Mono.Android's Dispose releases the Java peer handle.
        /// </summary>
        protected virtual void Dispose(bool disposing) { IsDisposed = true; }
        public static explicit operator string(Object value) => value?.ToString();
    }

    public sealed partial class String : Object
    {
        private readonly string _value;
        public String(string value) { _value = value; }
        public override string ToString() => _value;
        public override bool Equals(object obj) => obj is String s && s._value == _value;
        public override int GetHashCode() => _value.GetHashCode();
    }
}

namespace Java.IO
{
    public partial class IOException : System.IO.IOException
    {
        public IOException(string message) : base(message) { }
    }

    public partial class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    public partial class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = MapPath(path); }
        public File(string parent, string child) : this(System.IO.Path.Combine(MapPath(parent), child)) { }
        public File(File parent, string child) : this(parent.AbsolutePath, child) { }

        public string AbsolutePath { get; }
        public string Path => AbsolutePath;
        public string Name => System.IO.Path.GetFileName(AbsolutePath);
        public string Parent => System.IO.Path.GetDirectoryName(AbsolutePath);
        public bool IsDirectory => System.IO.Directory.Exists(AbsolutePath);
        public bool IsFile => System.IO.File.Exists(AbsolutePath);

        public bool Exists() => IsFile || IsDirectory;
        public long Length() => IsFile ? new System.IO.FileInfo(AbsolutePath).Length : 0;

        public bool Mkdirs()
        {
            if (Exists()) return false;
            System.IO.Directory.CreateDirectory(AbsolutePath);
            return true;
        }

        public bool CreateNewFile()
        {
            if (Exists()) return false;
            if (!System.IO.Directory.Exists(Parent)) throw new IOException("No such file or directory: " + AbsolutePath);
            System.IO.File.WriteAllBytes(AbsolutePath, new byte[0]);
            return true;
        }

        public bool Delete()
        {
            if (IsFile) { System.IO.File.Delete(AbsolutePath); return true; }
            if (IsDirectory && !System.IO.Directory.EnumerateFileSystemEntries(AbsolutePath).Any()) { System.IO.Directory.Delete(AbsolutePath); return true; }
            return false;
        }

        /// <summary>Null when the folder is missing or not a folder, as on Android.</summary>
        public File[] ListFiles()
        {
            if (!IsDirectory) return null;
            // Sorted ordinally, unlike java.io.File.listFiles, whose order is unspecified.
            return System.IO.Directory.EnumerateFileSystemEntries(AbsolutePath).OrderBy(p => p, System.StringComparer.Ordinal)
                .Select(p => new File(p)).ToArray();
        }

        public override string ToString() => AbsolutePath;

        /// <summary>
        /// Collapses doubled slashes like java.io.File and maps the app's folders of a phone
        /// (/data/data/&lt;package&gt;, /data/user/0/&lt;package&gt;, /sdcard, /storage/emulated/0) to the headless folders.
        /// </summary>
        internal static string MapPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return path;
            while (path.Contains("//")) path = path.Replace("//", "/");
            if (path.Length > 1) path = path.TrimEnd('/');
            var package = Xamarin.Forms.Platform.Android.Headless.PackageName;
            if (package != null)
            {
                foreach (var prefix in new[] { "/data/data/" + package, "/data/user/0/" + package })
                    if (path == prefix || path.StartsWith(prefix + "/"))
                        return Join(Xamarin.Forms.Platform.Android.Headless.AppDataRoot, path.Substring(prefix.Length));
            }
            foreach (var prefix in new[] { "/sdcard", "/storage/emulated/0" })
                if (path == prefix || path.StartsWith(prefix + "/"))
                    return Join(Xamarin.Forms.Platform.Android.Headless.ExternalStorageDir, path.Substring(prefix.Length));
            return path;
        }

        static string Join(string root, string rest) => rest.Length == 0 ? root : root + rest;
    }
}
