using System;

namespace Ixdelia.E300T.Infrastructure.Interfaces
{
    /// <summary>
    /// A named item with a creation time and an Equal test; it is contravariant in T.
    /// </summary>
    public interface IEqual<in T>
    {
        bool Equal(T t);

        /// <summary>
        /// 名称
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// DateTime Created
        /// </summary>
        DateTime DateTimeCreated { get; set; }
    }
}
