using System;

namespace Ixdelia.E300T.Infrastructure.Attributes
{
    /// <summary>
    /// 参数限制属性， 该属性对应的参数的取值范围
    /// </summary>
    public class UpdateRangeAttribute : Attribute
    {
        /// <summary>
        /// Targets receive this property's value as their max or min, depending on updateRangeType.
        /// </summary>
        public UpdateRangeAttribute(UpdateRangeType updateRangeType, bool isStepValue = true,
            params ParameterCommand[] targets)
        {
            UpdateRangeType = updateRangeType;
            IsStepValue = isStepValue;
            // The array is stored as passed, not copied.
            Targets = targets;
        }

        /// <summary>
        /// 限制范围值是distance还是 速度步进
        /// </summary>
        public bool IsStepValue { get; }

        /// <summary>
        /// 限制范围的max or min 值的目标属性对应的指令
        /// </summary>
        public ParameterCommand[] Targets { get; }

        /// <summary>
        /// 取值类型， max or min
        /// </summary>
        public UpdateRangeType UpdateRangeType { get; }
    }
}
