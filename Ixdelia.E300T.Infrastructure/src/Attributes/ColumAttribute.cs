/*
 * Holds a column index set once in the constructor; with no AttributeUsage declared, it can mark
 * any target.
 */
using System;

namespace Ixdelia.E300T.Infrastructure.Attributes
{
    /// <summary>
    /// 列号属性， 当通过datagrid展示的时候， 这个属性将会标识参数应该出现在的列
    /// </summary>
    public class ColumAttribute : Attribute
    {
        public ColumAttribute(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }
}
