/*
 * Attribute that stores a key string and an EnumType, both fixed at construction and read-only
 * afterwards.
 */
using System;

namespace Ixdelia.BendMaster.Infrastructure.Attributes;

public class InitDropDownEnumAttribute : Attribute
{
    public InitDropDownEnumAttribute(string initKey, EnumType initType)
    {
        InitKey = initKey;
        InitType = initType;
    }

    public EnumType InitType { get; }

    public string InitKey { get; }
}
