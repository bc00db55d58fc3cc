/*
 * Runtime-callable wrapper for the COM drive collection named by the Guid. With ComImport,
 * creating the class activates that COM class, and member calls go to the COM object instead of
 * managed code.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport]
    [ComVisible(true)]
    [Guid("C7C3F5B2-88A3-11D0-ABCB-00A0C90FFFC0")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DrivesClass : IDriveCollection, Drives, IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard enumerator id, and the custom marshaler turns the COM
        /// IEnumVARIANT into a .NET IEnumerator so foreach works.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [DispId(-4)]
        public virtual extern IEnumerator GetEnumerator();
    }
}
