/*
 * Two update sources, FromOtherParemeter (0) and FromKeyBoard (1).
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public enum UpdateParameterType
    {
        FromOtherParemeter,
        FromKeyBoard
    }
}
