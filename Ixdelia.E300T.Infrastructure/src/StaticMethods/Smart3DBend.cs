using System.Runtime.InteropServices;

namespace Ixdelia.E300T.Infrastructure.StaticMethods
{
    /// <summary>
    /// 3D bend library: frees the buffers its generated bend data points to.
    /// </summary>
    public static class Smart3DBend
    {
        [DllImport("Smart3DBend.dll", EntryPoint = "ReleaseGenerateObject", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReleaseGenerateObject();
    }
}
