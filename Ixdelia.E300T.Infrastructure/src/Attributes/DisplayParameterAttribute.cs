/*
 * Ties a member to one parameter command, stored read-only; with no AttributeUsage declared, it
 * can be applied to any kind of target.
 */
using System;

namespace Ixdelia.E300T.Infrastructure.Attributes
{
    /// <summary>
    /// 显示参数属性， 指定某个属性时的时候生成ui展示面板的时候， 对应的指令字段是什么
    /// </summary>
    public class DisplayParameterAttribute : Attribute
    {
        public DisplayParameterAttribute(ParameterCommand _command)
        {
            Command = _command;
        }

        public ParameterCommand Command { get; }
    }
}
