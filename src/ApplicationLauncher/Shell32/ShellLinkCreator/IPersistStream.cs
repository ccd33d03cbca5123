using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Nokia.CareSuite.ApplicationLauncher.Shell32.ShellLinkCreator
{
    /// <summary>
    /// The COM IPersistStream interface, which saves an object to and loads it from an IStream.
    /// The methods are declared in the order of the native vtable, IPersist's GetClassID first.
    /// </summary>
    [ComImport]
    [Guid("00000109-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPersistStream
    {
        /// <summary>Retrieves the class identifier of the object.</summary>
        void GetClassID(out Guid pClassID);

        /// <summary>Returns 0 (S_OK) when the object changed since it was last saved, else 1 (S_FALSE).</summary>
        [PreserveSig]
        int IsDirty();

        /// <summary>Initializes the object from the stream, starting at its current position.</summary>
        void Load([In, MarshalAs(UnmanagedType.Interface)] IStream pStm);

        /// <summary>Saves the object to the stream, starting at its current position.</summary>
        void Save([In, MarshalAs(UnmanagedType.Interface)] IStream pStm, [MarshalAs(UnmanagedType.Bool)] bool fClearDirty);

        /// <summary>Retrieves the size in bytes of the stream needed to save the object.</summary>
        void GetSizeMax(out long pcbSize);
    }
}
