/*
 * Three punch kinds numbered 0 to 2 in declaration order.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum PunchType
    {
        STANDARD_PUNCH,         //标准折弯上模
        STANDARD_HEM_PUNCH,    //标准压平上模
        STANDARD_AIR_HEM_PUNCH // 自由压弯压平上模
    }
}
