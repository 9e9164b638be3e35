/*
 * Gives one shared object whose attributed properties copy a limit parameter's current value into
 * the Max or Min of other parameters. UpdateRange finds these properties by reflection and reads
 * and writes all values through the ParameterManager resolved from the Prism container. It then
 * saves once. Step-indexed target commands are spread out to 99 indexed commands, and other
 * targets are updated once.
 */
using Ixdelia.BendMaster.Infrastructure.Attributes;
using Ixdelia.BendMaster.Infrastructure.Extensions;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.UI.Models;
using Newtonsoft.Json;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class ParameterRangeUpdateModel
    {
        /// <summary>
        /// The private constructor and the static Instance mean callers share this single object.
        /// </summary>
        private ParameterRangeUpdateModel() { }
        public static ParameterRangeUpdateModel Instance { get; } = new ParameterRangeUpdateModel();


        /// <summary>
        /// UpdateRange reads only the Command from the Parameter attribute. From the UpdateRange
        /// attribute it reads the range type, the step flag and the listed target commands.
        /// </summary>
        [Parameter(ParameterCommand.Y_sAxisYParZ_AxisMax, true, false, false, true)]
        [UpdateRange(UpdateRangeType.Max, true,
            ParameterCommand.DestPosY1_0,
            ParameterCommand.EB_DestPosY1,
            ParameterCommand.DestPosY2_0,
            ParameterCommand.EB_DestPosY2)]
        public Parameter YMax { get; set; }

        [Parameter(ParameterCommand.Y_sAxisYParZ_AxisMin, true, false, false, true)]
        [UpdateRange(UpdateRangeType.Min, true,
            ParameterCommand.DestPosY1_0,
            ParameterCommand.EB_DestPosY1,
            ParameterCommand.DestPosY2_0,
            ParameterCommand.EB_DestPosY2)]
        public Parameter YMin { get; set; }
        /// <summary>
        /// RMin has no attributes, so UpdateRange skips it.
        /// </summary>
        public Parameter RMin { get; set; }




        public void UpdateRange()
        {
            var parameterManager = ContainerLocator.Container.Resolve<ParameterManager>();
            // GetProperties also returns the static Instance property, but Instance has no
            // ParameterAttribute and is skipped.
            foreach (var propertyInfo in this.GetType().GetProperties())
            {
                var para = propertyInfo.GetCustomAttribute<ParameterAttribute>();
                if (para == null) continue;
                // The source value is kept as object and assigned unchanged, so targets get
                // whatever type the source parameter stores.
                object value = parameterManager.GetByKey(para.Command).Value;
                var updateRange = propertyInfo.GetCustomAttribute<UpdateRangeAttribute>();
                if (updateRange == null) continue;
                foreach (ParameterCommand target in updateRange.Targets)
                {
                    // A target counts as step-indexed only when the step flag is set and its enum
                    // name does not contain "EB". In that case the commands that
                    // GetTargetIndexCommand returns for indices 1 through 99 are updated. For
                    // example, DestPosY1_0 touches 99 parameters, while EB_DestPosY1 touches only
                    // itself.
                    if (updateRange.IsStepValue &&!target.ToString().Contains("EB"))
                    {
                        for (int i = 1; i <= 99; i++)
                        {
                            var targetParameter = parameterManager.GetByKey(target.GetTargetIndexCommand(i));
                            switch (updateRange.UpdateRangeType)
                            {
                                case UpdateRangeType.Max:
                                    targetParameter.Max = value;
                                    break;
                                case UpdateRangeType.Min:
                                    targetParameter.Min = value;
                                    break;
                                // Range types other than Max and Min leave the target unchanged.
                                default:
                                    break;
                            }
                        }
                    }
                    else
                    {
                        var targetParameter = parameterManager.GetByKey(target);
                        switch (updateRange.UpdateRangeType)
                        {
                            case UpdateRangeType.Max:
                                targetParameter.Max = value;
                                break;
                            case UpdateRangeType.Min:
                                targetParameter.Min = value;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // Saving once after every property and target is handled means the parameters are
            // written out a single time for the whole update.
            parameterManager.Save();
        }
    }
}
