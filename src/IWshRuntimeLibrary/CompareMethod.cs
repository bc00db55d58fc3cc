/*
 * COM-visible comparison modes whose numeric values are passed across COM.
 */
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComVisible(true)]
    public enum CompareMethod
    {
        BinaryCompare = 0,
        TextCompare = 1,
        DatabaseCompare = 2,
    }
}
