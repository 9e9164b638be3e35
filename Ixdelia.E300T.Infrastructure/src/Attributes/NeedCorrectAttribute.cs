/*
 * Restricted to properties, it stores one parameter command given at construction and exposes it
 * read-only, so it cannot be changed later.
 */
using System;

namespace Ixdelia.E300T.Infrastructure.Attributes
{
    /// <summary>
    /// 需要比较标记， 如果属性标记了该属性，那么当GET后， 需要将值与UI值比较， 如果不一样，那么需要下发对应指令设置。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NeedCorrectAttribute : Attribute
    {
        public NeedCorrectAttribute(ParameterCommand correctCommand)
        {
            CorrectCommand = correctCommand;
        }

        public ParameterCommand CorrectCommand { get; }
    }
}
