/*
 * Marshalable record for one entry, made of three ANSI string fields followed by a shape type and
 * float geometry values.
 */
using System.Runtime.InteropServices;

namespace Ixdelia.E300T.Infrastructure.StaticMethods
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]

    public struct BasicInfo 
    {
        /// <summary>
        /// LPStr marshals each string as a pointer to a null-terminated ANSI string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string ID; 

        [MarshalAs(UnmanagedType.LPStr)]
        public string date;

        [MarshalAs(UnmanagedType.LPStr)]
        public string imageStr;

        public int shapeType;


        public float angle;

        public float height;

        public float radius;

        public float v_open_width;
    }
}
