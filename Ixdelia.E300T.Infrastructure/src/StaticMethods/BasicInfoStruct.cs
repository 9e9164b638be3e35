/*
 * Interop structs: one pairs a raw pointer with an int count, and the other holds a managed
 * BasicInfo array.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixdelia.E300T.Infrastructure.StaticMethods
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]

    public struct MouldBasicData
    {
        public IntPtr mouldBasicData;

        public int count; 
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MouldBasicDataArray
    {
        public BasicInfo[] mouldBasicInfo;
    }
}
