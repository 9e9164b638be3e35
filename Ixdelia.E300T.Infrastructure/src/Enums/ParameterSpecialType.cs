/*
 * None is 0 and the default, followed by Length at 1 and Pressure at 2.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum ParameterSpecialType
    {
        None,
        Length,
        Pressure
    }
}
