/*
 * Contract pairing an Equal comparison with Name and DateTimeCreated properties; it is
 * contravariant in T.
 */
using System;

namespace Ixdelia.BendMaster.Infrastructure.Interfaces
{
    public interface IEqual<in T>
    {
        bool Equal(T t);
        string Name { get; set; }
        DateTime DateTimeCreated { get; set; }
    }
}
