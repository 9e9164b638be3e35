/*
 * Length units mm and inch, with mm as the zero default value.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum LengthUnit
    {
        mm,
        inch
    }
}
