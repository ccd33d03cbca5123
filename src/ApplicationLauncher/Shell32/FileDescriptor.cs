/*
 * Builds the byte image of one shell file descriptor record. The constructor stores each supplied
 * value and sets a flag bit for it. ToArray then writes the flags, followed by every field in a
 * fixed order, with zeros for absent values. The name field is padded to a fixed width, so records
 * stay the same length and FileGroupDescriptor can join them after its count.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;

namespace Nokia.CareSuite.ApplicationLauncher.Shell32
{
    /// <summary>
    /// Describes a file being transfered.  This is the stuff that represents what would be a traditional FileInfo object.
    /// </summary>
    public sealed class FileDescriptor
    {
        /// <summary>
        /// The name field holds this many UTF-16 characters, so ToArray pads the encoded name out
        /// to 520 bytes.
        /// </summary>
        private const int MAX_PATH = 260;

        /// <summary>
        /// Starts as None; each constructor step ORs in the bit for a value it stores, so a reader
        /// of the bytes knows which fields are meaningful.
        /// </summary>
        private FileDescriptorFlags _fileDescriptorFlags = FileDescriptorFlags.None;
        private Guid _clsid = Guid.Empty;
        private Size _sizel = Size.Empty;
        private Point _pointl = Point.Empty;
        private FileAttributes _fileAttributes;
        private DateTime? _creationTime;
        private DateTime? _lastAccessTime;
        private DateTime? _lastWriteTime;
        private UInt64? _fileSize;
        private string _fileName;

        /// <summary>
        /// The short form uses the one dateTime for creation, access and write times, with Normal
        /// attributes and no class id, size or point, so those flags stay clear.
        /// </summary>
        public FileDescriptor(string fileName, UInt64 fileSize, DateTime? dateTime, bool progress, bool link)
            : this(Guid.Empty, Size.Empty, Point.Empty, FileAttributes.Normal, dateTime, dateTime, dateTime, fileName, fileSize, progress, link)
        { 
        }

        /// <summary>
        /// Creates a new FILEDESCRIPTOR structure that describes a file being transfered.  This needs to refelect a FileInfo or other
        /// okbject that actually represents the file being transfered.
        /// </summary>
        /// <param name="clsid"></param>
        /// <param name="sizel"></param>
        /// <param name="pointl"></param>
        /// <param name="fileAttributes"></param>
        /// <param name="creationTime"></param>
        /// <param name="lastAccessTime"></param>
        /// <param name="lastWriteTime"></param>
        /// <param name="fileName"></param>
        /// <param name="fileSize"></param>
        /// <param name="progress"></param>
        /// <param name="link"></param>
        public FileDescriptor(Guid clsid, Size sizel, Point pointl, FileAttributes fileAttributes, DateTime? creationTime, DateTime? lastAccessTime, DateTime? lastWriteTime, string fileName, UInt64? fileSize, bool progress, bool link)
        {
            _fileAttributes = fileAttributes;
            _fileName = fileName;

            // An empty Guid means no class id: the field stays all zero and its flag stays clear.
            if (clsid != Guid.Empty)
            {
                _fileDescriptorFlags |= FileDescriptorFlags.Clsid;
                _clsid = clsid;
            }

            // Size and point share one flag, so the point is stored only when a non-empty size is
            // given; a point passed with Size.Empty is dropped.
            if (sizel != Size.Empty)
            {
                _fileDescriptorFlags |= FileDescriptorFlags.SizePoint;

                _sizel = sizel;
                _pointl = pointl;
            }

            // The attributes flag is set in every case, even when the attributes are just
            // FileAttributes.Normal.
            _fileDescriptorFlags |= FileDescriptorFlags.Attributes;
            _fileAttributes = fileAttributes;

            if (creationTime.HasValue)
            {
                _fileDescriptorFlags |= FileDescriptorFlags.CreateTime;
                _creationTime = creationTime;
            }

            if (lastAccessTime.HasValue)
            {
                _fileDescriptorFlags |= FileDescriptorFlags.AccessTime;
                _lastAccessTime = lastAccessTime;
            }

            if (lastWriteTime.HasValue)
            {
                _fileDescriptorFlags |= FileDescriptorFlags.WriteTime;
                _lastWriteTime = lastWriteTime;
            }

            if (fileSize.HasValue)
            {
                _fileDescriptorFlags |= FileDescriptorFlags.FileSize;
                _fileSize = fileSize;
            }

            if (progress) _fileDescriptorFlags |= FileDescriptorFlags.ProgressUI;
            if (link) _fileDescriptorFlags |= FileDescriptorFlags.LinkUI;
        }

        /// <summary>
        /// Returns the current FILEDESCRIPTOR instance as a byte array.
        /// </summary>
        /// <returns></returns>
        public byte[] ToArray()
        {
            byte[] rgb;

            MemoryStream ms = new MemoryStream();

            // Each field goes out with BitConverter in machine byte order, flags first, then class
            // id, size, point and attributes.
            rgb = BitConverter.GetBytes((UInt32)_fileDescriptorFlags);
            ms.Write(rgb, 0, rgb.Length);

            rgb = _clsid.ToByteArray();
            ms.Write(rgb, 0, rgb.Length);

            rgb = BitConverter.GetBytes(_sizel.Width);
            ms.Write(rgb, 0, rgb.Length);

            rgb = BitConverter.GetBytes(_sizel.Height);
            ms.Write(rgb, 0, rgb.Length);

            rgb = BitConverter.GetBytes(_pointl.X);
            ms.Write(rgb, 0, rgb.Length);

            rgb = BitConverter.GetBytes(_pointl.Y);
            ms.Write(rgb, 0, rgb.Length);

            rgb = BitConverter.GetBytes((UInt32)_fileAttributes);
            ms.Write(rgb, 0, rgb.Length);

            // A missing time is written as zero. A present one goes through ToFileTime, which
            // converts it to UTC and counts 100-nanosecond ticks since 1601.
            rgb = BitConverter.GetBytes(_creationTime.HasValue ? _creationTime.Value.ToFileTime() : 0L);
            ms.Write(rgb, 0, rgb.Length);

            rgb = BitConverter.GetBytes(_lastAccessTime.HasValue ? _lastAccessTime.Value.ToFileTime() : 0L);
            ms.Write(rgb, 0, rgb.Length);

            rgb = BitConverter.GetBytes(_lastWriteTime.HasValue ? _lastWriteTime.Value.ToFileTime() : 0L);
            ms.Write(rgb, 0, rgb.Length);


            // The 64-bit size is split into two 32-bit halves, written high first. For example,
            // 5,000,000,000 (0x12A05F200) gives high 1 and low 0x2A05F200; with no size, both
            // halves are zero.
            UInt32 higherFileSize = 0, lowerFileSize = 0;

            if (_fileSize.HasValue)
            {
                higherFileSize = (UInt32)((_fileSize.Value >> 32) & 0xFFFFFFFF);
                lowerFileSize = (UInt32)(_fileSize.Value & 0xFFFFFFFF);
            }

            rgb = BitConverter.GetBytes(higherFileSize);
            ms.Write(rgb, 0, rgb.Length);

            rgb = BitConverter.GetBytes(lowerFileSize);
            ms.Write(rgb, 0, rgb.Length);

            // The name is written as UTF-16 with no terminator, and the padding zeros end it. For
            // example, "a.txt" is 10 bytes followed by 510 zeros. A name of 260 or more characters
            // gets no padding, and the record grows past the fixed length.
            rgb = Encoding.Unicode.GetBytes(_fileName);
            ms.Write(rgb, 0, rgb.Length);

            int paddingLength = (MAX_PATH * 2) - rgb.Length;

            for (int j = 0; j < paddingLength; j++)
            {
                ms.WriteByte(0);
            }

            return ms.ToArray();
        }
    }
}
