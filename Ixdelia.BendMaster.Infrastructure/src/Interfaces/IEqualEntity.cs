/*
 * Single-method contract, contravariant in T, that compares this object with another through
 * EqualEntity.
 */
namespace Ixdelia.BendMaster.Infrastructure.Interfaces
{
    public interface IEqualEntity<in T>
    {
        bool EqualEntity(T t);
    }
}
