/*
 * Two-member enum; LineEqual is 0 and the default, and LineNotEqual is 1.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum ArcType
    {
        LineEqual,
        LineNotEqual
    }
}
