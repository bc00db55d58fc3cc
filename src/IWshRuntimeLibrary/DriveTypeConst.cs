/*
 * COM-visible drive kinds, numbered 0 to 5, with 0 meaning an unknown type.
 */
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComVisible(true)]
    public enum DriveTypeConst
    {
        UnknownType = 0,
        Removable = 1,
        Fixed = 2,
        Remote = 3,
        CDRom = 4,
        RamDisk = 5,
    }
}
