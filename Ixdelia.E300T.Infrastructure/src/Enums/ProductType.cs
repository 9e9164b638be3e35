/*
 * Two product kinds; P is 0 and the default, and P3D is 1.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum ProductType
    {
        P,
        P3D
    }
}
