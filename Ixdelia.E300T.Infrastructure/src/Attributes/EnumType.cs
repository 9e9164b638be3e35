/*
 * Enum with two choices, Items at 0 and Index at 1.
 */
using System;

namespace Ixdelia.E300T.Infrastructure.Attributes
{
    public enum EnumType
    {
        Items,
        Index
    }
}
