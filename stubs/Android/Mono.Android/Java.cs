// Stands in for Mono.Android's Java bindings: Java.Lang.Object, Java.Util.Locale, Java.IO.File and
// FileOutputStream (files are plain System.IO files here).
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Java.Lang
{
    /// <summary>Base of every Android type; may wrap a plain value (an int tag, a string token).</summary>
    public class Object : IDisposable
    {
        public Object() { }

        internal Object(object value) => Value = value;

        internal object Value { get; }

        public static implicit operator Object(int value) => new Object(value);

        public static explicit operator int(Object value) => (int)value.Value;

        public override string ToString() => Value?.ToString() ?? base.ToString();

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing) { }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        private readonly string _tag;

        private Locale(string tag) => _tag = tag;

        /// <summary>The host's culture written the Android way ("en_US"); Android's default when the host has none.</summary>
        public static Locale Default
        {
            get
            {
                var name = CultureInfo.CurrentUICulture.Name;
                return new Locale(string.IsNullOrEmpty(name) ? "en_US" : name.Replace('-', '_'));
            }
        }

        public override string ToString() => _tag;
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) => AbsolutePath = System.IO.Path.GetFullPath(path);

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child)) { }

        public string AbsolutePath { get; }

        /// <summary>Creates the folder; false when it exists already or its parent is missing.</summary>
        public bool Mkdir()
        {
            if (Directory.Exists(AbsolutePath) || System.IO.File.Exists(AbsolutePath)) return false;
            if (!Directory.Exists(System.IO.Path.GetDirectoryName(AbsolutePath))) return false;
            Directory.CreateDirectory(AbsolutePath);
            return true;
        }

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);

        public bool Delete()
        {
            if (System.IO.File.Exists(AbsolutePath)) { System.IO.File.Delete(AbsolutePath); return true; }
            if (Directory.Exists(AbsolutePath) && Directory.GetFileSystemEntries(AbsolutePath).Length == 0) { Directory.Delete(AbsolutePath); return true; }
            return false;
        }
    }

    public class OutputStream : Java.Lang.Object
    {
        private readonly Stream _stream;

        protected OutputStream(Stream stream) => _stream = stream;

        public Task WriteAsync(byte[] buffer) => _stream.WriteAsync(buffer, 0, buffer.Length);

        public void Flush() => _stream.Flush();

        public void Close() => _stream.Dispose();

        protected override void Dispose(bool disposing) => _stream.Dispose();
    }

    public class FileOutputStream : OutputStream
    {
        public FileOutputStream(File file) : base(new FileStream(file.AbsolutePath, FileMode.Create, FileAccess.Write)) { }
    }
}
