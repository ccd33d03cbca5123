using System;
using System.Text;
using System.IO;

namespace Nokia.CareSuite.ApplicationLauncher.Shell32
{
    /// <summary>
    /// Contains information about a group of files being transferred.  This is a contiguous block of 
    /// memory containing cItems and then an array of fileDescriptors of size cItems.
    /// </summary>
    public sealed class FileGroupDescriptor
    {
        /// <summary>
        /// This count is written as the first 4 bytes of the block.
        /// </summary>
        private int cItems;
        private FileDescriptor[] fd;

        /// <summary>
        /// Creates a new FILEGROUPDESCRIPTOR.
        /// </summary>
        public FileGroupDescriptor(FileDescriptor[] fds)
        {
            // With null input the count stays 0 and there are no descriptors, so ToArray returns
            // only the 4-byte count.
            if (fds != null)
            {
                cItems = fds.Length;
                fd = fds;
            }
        
        }

        /// <summary>
        /// Layout is the count followed by each descriptor back to back, 592 bytes each. For
        /// example, two files give 4 + 2 × 592 = 1188 bytes. BitConverter uses machine byte order,
        /// which is little-endian on Windows.
        /// </summary>
        public byte[] ToArray()
        {
            byte[] rgb;

            MemoryStream ms = new MemoryStream();

            rgb = BitConverter.GetBytes(cItems);
            ms.Write(rgb, 0, rgb.Length);

            if (fd != null)
            {
                foreach (FileDescriptor f in fd)
                {
                    rgb = f.ToArray();
                    ms.Write(rgb, 0, rgb.Length);
                }
            }

            return ms.ToArray();
        }

    }
}
