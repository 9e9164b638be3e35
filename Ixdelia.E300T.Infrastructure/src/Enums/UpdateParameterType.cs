/*
 * Two update sources; FromOtherParemeter is 0 and FromKeyBoard is 1.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum UpdateParameterType
    {
        FromOtherParemeter,
        FromKeyBoard
    } 
}
