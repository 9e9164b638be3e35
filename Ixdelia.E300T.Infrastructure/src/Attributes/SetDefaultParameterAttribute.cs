/*
 * Property-only attribute holding one parameter command, passed to the constructor and exposed
 * read-only as ValueFromParameter for later lookup.
 */
using System;

namespace Ixdelia.E300T.Infrastructure.Attributes
{
    /// <summary>
    /// 表示绑定一个绝对长度参数为该属性的初始值
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SetDefaultParameterAttribute : Attribute
    {
        public SetDefaultParameterAttribute(ParameterCommand command)
        {
            ValueFromParameter = command;
        }

        public ParameterCommand ValueFromParameter { get; }
    }
}
