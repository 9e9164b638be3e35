using System;

namespace Ixdelia.E300T.Infrastructure.Attributes;
/// <summary>
/// 初始化属性， 关键词标识初始化该类型的关键词 是实体类型的第一个元素， 或者 笛卡尔坐标系的第一个参数= 关键字
/// </summary>
public class InitAttribute : Attribute
{
    public string InitKey { get; }

    /// <summary>
    /// Key that marks the first element of the entity, or the first Cartesian coordinate.
    /// </summary>
    public InitAttribute(string initKey)
    {
        InitKey = initKey;
    }
}
