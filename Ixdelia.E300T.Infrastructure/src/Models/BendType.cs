/*
 * Two bend methods; GeneralBend is 0 and the default, and FlatBend is 1.
 */
namespace Ixdelia.E300T.Infrastructure.Models
{
    public enum BendType
    {
        GeneralBend,  //一般弯曲工法
        FlatBend      //压平工法
    }
}
