/*
 * Marks a parameter as None, Length or Pressure, where None is the zero default.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum ParameterSpecialType
    {
        None,
        Length,
        Pressure
    }
}
