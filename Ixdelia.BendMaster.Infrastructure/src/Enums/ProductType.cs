/*
 * Product kinds P and P3D, valued 0 and 1 in declaration order.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum ProductType
    {
        P,
        /// <summary>
        /// 3dmodel产品文件
        /// </summary>
        P3D,
    }
}
