/*
 * Lets native code read and write a MemoryStream as a COM IStream, for example when the shell link
 * persists through IPersistStream. Read, Write, Seek and SetSize forward to the MemoryStream and
 * report counts through optional native pointers. Stat returns an empty structure, and the other
 * members throw NotImplementedException.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;

namespace Nokia.CareSuite.ApplicationLauncher.Shell32
{
    internal class WinStream : MemoryStream, IStream
    {
        #region IStream Members

        public void Clone(out IStream ppstm)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public void Commit(int grfCommitFlags)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public void LockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            // Bytes always land at the start of pv. The actual count, which may be below cb at the
            // end of the stream, is written back only when the caller passed a non-null pointer.
            int read = base.Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbRead, read);
            }
        }

        public void Revert()
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            // dwOrigin is cast directly because the COM seek origins 0, 1 and 2 match SeekOrigin
            // Begin, Current and End. The new position is reported as a 64-bit value.
            long pos = base.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero)
            {
                Marshal.WriteInt64(plibNewPosition, pos);
            }
        }

        public void SetSize(long libNewSize)
        {
            base.SetLength(libNewSize);
        }

        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            // Every STATSTG field is left at its default, so callers asking for the size or name
            // get zero or null.
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG();
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            base.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
            {
                // cb is reported as the count written because MemoryStream.Write either stores all
                // the bytes or throws.
                Marshal.WriteInt32(pcbWritten, cb);
            }
        }

        #endregion
    }
}
