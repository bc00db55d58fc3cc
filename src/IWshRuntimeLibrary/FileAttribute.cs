/*
 * Bit-flag file attributes that combine with OR, for example ReadOnly | Hidden is 3. Normal is 0
 * and means no bits are set.
 */
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComVisible(true)]
    public enum FileAttribute
    {
        Normal = 0,
        ReadOnly = 1,
        Hidden = 2,
        System = 4,
        Volume = 8,
        Directory = 0x10,
        Archive = 0x20,
        Alias = 0x400,
        Compressed = 0x800,
    }
}
