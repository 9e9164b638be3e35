/*
 * Holds a row index from the constructor; unlike the column attribute, its RowIndex property has a
 * public setter over the backing field.
 */
using System;

namespace Ixdelia.E300T.Infrastructure.Attributes
{
    /// <summary>
    /// 行号属性， 当通过datagrid展示的时候， 这个属性将会标识参数应该出现在的行
    /// </summary>
    public class RowIndexAttribute : Attribute
    {
        private int _rowIndex;

        public int RowIndex
        {
            get => _rowIndex;
            set => _rowIndex = value;
        }

        public RowIndexAttribute(int index)
        {
            _rowIndex = index;
        }
    }
}
