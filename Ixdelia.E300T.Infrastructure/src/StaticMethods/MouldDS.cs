/*
 * Sequential ANSI struct holding a type string and seven float dimensions, laid out in declaration
 * order for marshalling.
 */
using System.Runtime.InteropServices;

namespace Ixdelia.E300T.Infrastructure.StaticMethods
{
    /// <summary>
    /// 解析对应的类型
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MouldDS
    {
        /// <summary>
        /// 类型
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string type;

        /// <summary>
        /// Each dimension is a float, so it takes four bytes in the layout.
        /// </summary>
        public float height;

        public float width;

        public float angle;

        public float radius;

        public float hem_height;

        public float hem_width;

        public float v_open_width;
    }
}
