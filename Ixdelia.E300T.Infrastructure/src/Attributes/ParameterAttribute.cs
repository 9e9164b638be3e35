using System;

namespace Ixdelia.E300T.Infrastructure.Attributes
{
    /// <summary>
    /// 参数属性：设置对应的指令代号，比如
    /// <br/> 一个属性对应的指令碼
    ///   <example>EgripType 代表 Egrip的类型指令</example>
    ///
    /// </summary>
    [AttributeUsage(AttributeTargets.Property|AttributeTargets.Field)]
    public class ParameterAttribute : Attribute
    {
        /// <summary>
        /// By default a parameter is step-based, written to the controller, and neither a length
        /// nor a pressure value.
        /// </summary>
        public ParameterAttribute(ParameterCommand command, bool isStepNumber = true, bool islengthparameter = false,
            bool isPressureParameter = false,bool isWriteValue=true)
        {
            Command = command;
            IsStepNumber = isStepNumber;
            // Only length parameters take part in mm/inch conversion.
            IsLengthParameter = islengthparameter;
            IsPressureParameter = isPressureParameter;
            // When false, the value is not sent to the controller.
            IsWriteValue = isWriteValue;
        }

        /// <summary>
        /// <inheritdoc cref="ParameterCommand"/>
        /// </summary>
        public ParameterCommand Command { get; }

        /// <summary>
        /// 是否是步进全局标记
        /// <param name="true"> 是</param>
        /// <param name="false"> 不是</param>
        /// </summary>
        public bool IsStepNumber { get; }
        /// <summary>
        /// 是否是长度类型的值， 当为是的时候该属性将会被参与mm或者是inch的转化
        /// </summary>
        public bool IsLengthParameter { get; }

        public bool IsPressureParameter { get; }

        /// <summary>
        /// 如果需要下发给控制器则设置为true
        /// </summary>
        public bool IsWriteValue { get; }
    }
}
