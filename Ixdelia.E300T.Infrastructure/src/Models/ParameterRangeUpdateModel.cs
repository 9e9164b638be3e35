/*
 * Singleton that copies axis limits into the Max or Min of other stored parameters. UpdateRange
 * reflects over its own properties, reads the current value of the parameter named by each
 * ParameterAttribute from the container's ParameterManager, and writes it into every target listed
 * in the UpdateRangeAttribute. It then saves the manager once. UpdateRange reads only the
 * properties' attributes, never their values.
 */
using Ixdelia.E300T.Infrastructure.Attributes;
using Ixdelia.E300T.Infrastructure.Extensions;
using Ixdelia.E300T.UI.Models;
using Prism.Ioc;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Ixdelia.E300T.Infrastructure.Models
{
    public class ParameterRangeUpdateModel
    {
        /// <summary>
        /// The private constructor leaves Instance as the only way to get an object.
        /// </summary>
        private ParameterRangeUpdateModel()
        {

        }

        public static ParameterRangeUpdateModel Instance { get; } = new ParameterRangeUpdateModel();

        [Parameter(ParameterCommand.Y_sAxisYParZ_AxisMax, true)]
        [Ixdelia.E300T.Infrastructure.Attributes.UpdateRange(Ixdelia.E300T.Infrastructure.Attributes.UpdateRangeType.Max, true,
            ParameterCommand.DestPosY1_0, ParameterCommand.EB_DestPosY1,
            ParameterCommand.DestPosY2_0, ParameterCommand.EB_DestPosY2)]
        public Parameter YMax { get; set; }


        [Parameter(ParameterCommand.Y_sAxisYParZ_AxisMin, true)]
        [Ixdelia.E300T.Infrastructure.Attributes.UpdateRange(Ixdelia.E300T.Infrastructure.Attributes.UpdateRangeType.Min, true,
            ParameterCommand.DestPosY1_0, ParameterCommand.EB_DestPosY1,
            ParameterCommand.DestPosY2_0, ParameterCommand.EB_DestPosY2)]
        public Parameter YMin { get; set; }

        /// <summary>
        /// Has no attributes, so UpdateRange skips it.
        /// </summary>
        public Parameter RMin { get; set; }


        public void UpdateRange()
        {
            // Resolved from the Prism container on each call, so it works on whatever
            // ParameterManager instance is registered.
            ParameterManager manager = ContainerLocator.Container.Resolve<ParameterManager>();
            PropertyInfo[] properties = this.GetType().GetProperties();
            foreach (PropertyInfo info in properties)
            {
                ParameterAttribute? parameterAttribute = info.GetCustomAttribute<ParameterAttribute>();
                if (parameterAttribute is null) continue;
                // The boxed value is read before the UpdateRangeAttribute check and assigned to
                // targets as-is, without conversion.
                object parameterValue = manager.GetByKey(parameterAttribute.Command).Value;

                UpdateRangeAttribute? updateRangeAttribute = info.GetCustomAttribute<Ixdelia.E300T.Infrastructure.Attributes.UpdateRangeAttribute>();
                if (updateRangeAttribute is null) continue;

                foreach (var item in updateRangeAttribute.Targets)
                {
                    // For YMax, DestPosY1_0 and DestPosY2_0 each expand to indexes 1 through 99,
                    // while the two EB targets are set directly: 2 × 99 + 2 = 200 parameters
                    // receive the value.
                    if (updateRangeAttribute.IsStepValue && !item.ToString().Contains("EB"))//步骤的范围更新
                    {
                        for (int i = 1; i <= 99; i++)
                        {
                            Parameter p = manager.GetByKey(item.GetTargetIndexCommand(i));
                            switch (updateRangeAttribute.UpdateRangeType)
                            {
                                case Ixdelia.E300T.Infrastructure.Attributes.UpdateRangeType.Max:
                                    p.Max = parameterValue;
                                    break;
                                case Ixdelia.E300T.Infrastructure.Attributes.UpdateRangeType.Min:
                                    p.Min = parameterValue;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // This branch handles targets without step expansion, one lookup per
                        // listed command.
                        Parameter p = manager.GetByKey(item);
                        switch (updateRangeAttribute.UpdateRangeType)
                        {
                            case Ixdelia.E300T.Infrastructure.Attributes.UpdateRangeType.Max:
                                p.Max = parameterValue;
                                break;
                            case Ixdelia.E300T.Infrastructure.Attributes.UpdateRangeType.Min:
                                p.Min = parameterValue;
                                break;
                        }
                    }
                }
            }
            // GetByKey returns the manager's own instances, so this single Save persists every Max
            // and Min change made above.
            manager.Save();
        }
    }
}
