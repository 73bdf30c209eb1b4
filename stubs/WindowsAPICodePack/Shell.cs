// Stand-in for the Windows API Code Pack's shell objects (Microsoft.WindowsAPICodePack.Shell): a file's media
// property read from the file itself. The encoding date is read from an MP4/QuickTime movie header; for a file
// whose format it can't read the property is absent (null), as the shell reports it.
using System;
using System.IO;
using System.Text;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    public interface IShellProperty
    {
        object ValueAsObject { get; }
    }
}

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellProperty<T> : IShellProperty
    {
        internal ShellProperty(T value) => Value = value;

        public T Value { get; }

        public object ValueAsObject => Value;
    }

    public class ShellObject : IDisposable
    {
        private ShellObject(string path) => Properties = new ShellProperties(path);

        /// <summary>The shell object of an existing file; a path that names nothing throws, as the shell does.</summary>
        public static ShellObject FromParsingName(string parsingName)
        {
            if (!File.Exists(parsingName)) throw new FileNotFoundException("The shell found no item at this path.", parsingName);
            return new ShellObject(parsingName);
        }

        public ShellProperties Properties { get; }

        public void Dispose()
        {
        }
    }

    public class ShellProperties
    {
        internal ShellProperties(string path) => System = new ShellSystemProperties(path);

        public ShellSystemProperties System { get; }
    }

    public class ShellSystemProperties
    {
        internal ShellSystemProperties(string path) => Media = new ShellMediaProperties(path);

        public ShellMediaProperties Media { get; }
    }

    public class ShellMediaProperties
    {
        private readonly string _path;

        internal ShellMediaProperties(string path) => _path = path;

        /// <summary>When the media was encoded, in local time; null when the file doesn't say.</summary>
        public ShellProperty<DateTime?> DateEncoded => new ShellProperty<DateTime?>(ReadMovieCreationTime(_path)?.ToLocalTime());

        /// <summary>The creation time in the movie header box (moov/mvhd) of an MP4/QuickTime file.</summary>
        private static DateTime? ReadMovieCreationTime(string path)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                var end = reader.BaseStream.Length;
                while (reader.BaseStream.Position + 8 <= end)
                {
                    var start = reader.BaseStream.Position;
                    long size = ReadUInt32(reader);
                    var type = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    if (size == 1) size = (long)ReadUInt64(reader);
                    else if (size == 0) size = end - start;
                    if (size < 8 || start + size > end) return null;

                    if (type == "moov")
                    {
                        end = start + size; // look into the movie box's children
                        continue;
                    }
                    if (type == "mvhd")
                    {
                        var version = reader.ReadByte();
                        reader.ReadBytes(3);
                        var seconds = version == 1 ? ReadUInt64(reader) : ReadUInt32(reader);
                        if (seconds == 0) return null;
                        return new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
                    }
                    reader.BaseStream.Position = start + size;
                }
            }
            return null;
        }

        private static uint ReadUInt32(BinaryReader reader)
        {
            var b = reader.ReadBytes(4);
            return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
        }

        private static ulong ReadUInt64(BinaryReader reader) => (ulong)ReadUInt32(reader) << 32 | ReadUInt32(reader);
    }
}
