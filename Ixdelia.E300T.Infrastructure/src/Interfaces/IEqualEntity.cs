/*
 * Generic contract with a single method, EqualEntity, that compares against a T; it is
 * contravariant in T.
 */
namespace Ixdelia.E300T.Infrastructure.Interfaces
{
    public interface IEqualEntity<in T>
    {
        bool EqualEntity(T t);
    }
}
