/*
 * Property-only attribute recording whether a parameter is a main one, whether it is affected by
 * others, and which parameter commands it affects; all three are fixed when it is constructed.
 */
using System;
using System.Collections.Generic;

namespace Ixdelia.E300T.Infrastructure.Attributes
{
    /// <summary>
    /// 属性影响字段， 有些属性将会在更新视图UI也触发另外一些指令去重新获取参数并且更新视图UI。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AffectParameterAttribute : Attribute
    {
        public AffectParameterAttribute(bool isAffected = false, bool isMainParameter = false, params ParameterCommand[] affectParameters)
        {
            // The params array is copied into a new list, so passing no commands gives an empty
            // list, while an explicit null array throws.
            AffectParameters = new List<ParameterCommand>(affectParameters);
            IsAffected = isAffected;
            IsMainParameter = isMainParameter;
        }

        /// <summary>
        /// 受影响的属性
        /// </summary>
        public List<ParameterCommand> AffectParameters { get; }

        /// <summary>
        /// 是否是主属性， 如果是主属性的话， 当主属性变化的时候会触发关联属性的变化
        /// </summary>
        public bool IsMainParameter { get; }

        /// <summary>
        /// 是否被影响， 如果当前数值受到别的影响，那么将会在别的属性变化的时候， 被动触发
        /// </summary>
        public bool IsAffected { get; }
    }
}
