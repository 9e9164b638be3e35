/*
 * Holds one point's value, declared type, parameters of type T and update time; Clone is shallow,
 * so Value and a reference-type Parameter are shared.
 */
using Ixdelia.E300T.Communication.Enums;
using System;

namespace Ixdelia.E300T.Communication.Models
{
    public class Tag<T> : ICloneable
    {
     
        public object Value { get; set; }

        public T Parameter { get; set; }

        public DataType DataType { get; set; }

        public string Name { get; set; }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public DateTime UpdateTime { get; set; }
    }
}
