/*
 * Runtime-callable wrapper for the COM file object named by the Guid. Each extern method is
 * forwarded to the COM object through the DispId shown. DefaultMember makes Path the member used
 * when the object itself is read as a value.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport]
    [Guid("C7C3F5B5-88A3-11D0-ABCB-00A0C90FFFC0")]
    [DefaultMember("Path")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class FileClass : IFile, File
    {
        /// <summary>
        /// Force defaults to false, so a plain call uses the COM default behaviour for read-only
        /// files.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x4b0)]
        public virtual extern void Delete([In] bool Force = false);
        /// <summary>
        /// OverWriteFiles defaults to true, so an existing destination is replaced unless the
        /// caller passes false.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x4b2)]
        public virtual extern void Copy([In, MarshalAs(UnmanagedType.BStr)] string Destination, [In] bool OverWriteFiles = true);
        [DispId(0x4b4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Move([In, MarshalAs(UnmanagedType.BStr)] string Destination);
        /// <summary>
        /// The default arguments open the file for reading with Tristate.TristateFalse as the
        /// format.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x44c)]
        public virtual extern TextStream OpenAsTextStream([In] IOMode IOMode = IWshRuntimeLibrary.IOMode.ForReading, [In] Tristate Format = Tristate.TristateFalse);
    }
}
