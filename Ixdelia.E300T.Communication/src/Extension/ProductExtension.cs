/*
 * Turns a bending product's parameter properties into scaled integers and sends them through an
 * IParameterReadWrite. Both DownLoad overloads handle each property that carries a writable
 * ParameterAttribute the same way: get or look up its Parameter, use the calculated value when
 * flagged, add any correction value, adjust a few named properties by die height, then multiply by
 * Rate and floor. The EsayBending overload covers the product and its selected step in one list
 * write. The Product overload writes the product values first, then walks every step and returns
 * their values packed 35 per step.
 */
using Ixdelia.E300T.Communication.Interfaces;
using Ixdelia.E300T.Infrastructure.Attributes;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Extensions;
using Ixdelia.E300T.Infrastructure.Models;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ixdelia.E300T.Communication.Extension
{
    public static class ProductExtension
    {
        /// <summary>
        /// Gathers the product-level values, then those of SelectedStep, into one list so that a
        /// single Write call sends both; each sent value is a scaled integer, not the displayed
        /// decimal.
        /// </summary>
        public static void DownLoad(this EsayBending product, IParameterReadWrite readWrite)
        {
            var toWriteParams = new List<Parameter>();

            //写入整体模具数据
            var propList = product.GetType().GetProperties();
            // Only properties with a ParameterAttribute whose IsWriteValue is set are sent; such
            // product properties must hold a Parameter, since Clone is called without a null
            // check.
            foreach (var prop in propList)
            {
                var att = prop.GetCustomAttribute<ParameterAttribute>();
                if (att is null || !att.IsWriteValue)
                {
                    continue;
                }

                var param = prop.GetValue(product) as Parameter;
                var toUpdate = param.Clone() as Parameter;

                // When ShowCalculateValue is set, CalculateValue replaces Value before scaling, so
                // the number sent is the calculated one.
                if (toUpdate.ShowCalculateValue)
                {
                    toUpdate.Value = toUpdate.CalculateValue;
                }

                // The value goes through GetPointString with 2, is parsed as a decimal, multiplied
                // by Rate and floored. If the string parses as 12.34 and Rate is 100, 1234.00
                // floors to 1234. A negative result such as -12.5 floors to -13, not -12.
                decimal value = decimal.Parse("".GetPointString(toUpdate.Value.ToString(), 2)) * (decimal)toUpdate.Rate;
                int integerVal = (int)Math.Floor(value);
                toUpdate.Value = integerVal;

                toWriteParams.Add(toUpdate);
            }

            //写入当前步数据
            var currentStep = product.SelectedStep;

            // Step properties are filtered the same way, but a step property may hold a plain
            // number instead of a Parameter.
            var stepProps = currentStep.GetType().GetProperties();

            foreach (var prop in stepProps)
            {
                var att = prop.GetCustomAttribute<ParameterAttribute>();
                if (att is null || !att.IsWriteValue)
                {
                    continue;
                }

                var param = prop.GetValue(currentStep) as Parameter;

                Parameter toUpdate = null;

                // If the property is not a Parameter, its definition is looked up in
                // ParameterManager by the attribute's Command. Its Value is then set from the
                // property, which must hold a boxed int or the cast throws.
                if (param is not null)
                {
                    toUpdate = ((Parameter)prop.GetValue(currentStep)).Clone() as Parameter;
                }
                else
                {
                    var container = ContainerLocator.Container.Resolve<IContainerProvider>();
                    toUpdate = container.Resolve<ParameterManager>().GetByKey(att.Command);
                    toUpdate.Value = (int)prop.GetValue(currentStep);
                }

                if (toUpdate.ShowCalculateValue)
                {
                    toUpdate.Value = toUpdate.CalculateValue;
                }

                // NeedCorrectAttribute names another command. The value of each step property
                // whose ParameterAttribute.Command equals it is added, so 30 plus a correction of
                // 1.5 gives 31.5 before scaling.
                var correct = prop.GetCustomAttribute<NeedCorrectAttribute>();

                if (correct is not null)
                {
                    var baseProps = currentStep.GetType().GetProperties();
                    foreach (var baseProp in baseProps)
                    {
                        var baseatt = baseProp.GetCustomAttribute<ParameterAttribute>();
                        if (baseatt is null || !(baseatt.Command == correct.CorrectCommand))
                            continue;

                        toUpdate.Value = double.Parse(toUpdate.Value?.ToString()) + (baseProp.GetValue(currentStep) as Parameter).GetDoubleValue();
                    }
                }

                // These overrides run after the correction, so for TransitionR and DieHeight they
                // replace it. TransitionR becomes R_XZeroValue plus DownMoudle.Height, so 50 + 120
                // gives 170. RTarget is offset by that Height, and DieHeight is set to the Height
                // itself.
                if (prop.Name == nameof(currentStep.TransitionR))
                {
                    var _manager = ContainerLocator.Container.Resolve<ParameterManager>();
                    toUpdate.Value = _manager.GetByKey(ParameterCommand.R_XZeroValue)
                           .GetDoubleValue() + currentStep.DownMoudle.Height.GetDoubleValue();
                }
                else if (prop.Name == nameof(currentStep.RTarget))
                {
                    toUpdate.Value = toUpdate.GetDoubleValue() + currentStep.DownMoudle.Height.GetDoubleValue();
                }
                else if (prop.Name == nameof(currentStep.DieHeight))
                {
                    toUpdate.Value = currentStep.DownMoudle.Height.GetDoubleValue();
                }

                // This is the same two-decimal, Rate and floor conversion used for the product
                // values.
                decimal value = decimal.Parse("".GetPointString(toUpdate.Value.ToString(), 2)) * (decimal)toUpdate.Rate;
                int integerVal = (int)Math.Floor(value);
                toUpdate.Value = integerVal;

                toWriteParams.Add(toUpdate);
            }

            // One list write sends the product and step values together; its int result is not
            // used here.
            readWrite.Write(toWriteParams);
        }

        /// <summary>
        /// Unlike the EsayBending overload, this one writes the product values at once. The values
        /// for every step are not written; they are returned in a flat array of 35 slots per step.
        /// </summary>
        public static double[] DownLoad(this Product product, IParameterReadWrite readWrite)
        {
            var toWriteParams = new List<Parameter>();

            //写入整体数据
            var propList = product.GetType().GetProperties();
            foreach (var prop in propList)
            {
                var att = prop.GetCustomAttribute<ParameterAttribute>();
                if (att is null || !att.IsWriteValue)
                {
                    continue;
                }

                var param = prop.GetValue(product) as Parameter;
                var toUpdate = param.Clone() as Parameter;

                if (toUpdate.ShowCalculateValue) toUpdate.Value = toUpdate.CalculateValue;

                decimal value = decimal.Parse("".GetPointString(toUpdate.Value.ToString(), 2)) * (decimal)toUpdate.Rate;
                int integerVal = (int)Math.Floor(value);
                toUpdate.Value = integerVal;

                toWriteParams.Add(toUpdate);
            }

            readWrite.Write(toWriteParams);

            var toWriteStepParams = new List<Parameter>();

            // The array holds 35 slots times StepNumber. With StepNumber 3 it has 105 entries, and
            // the second step (i = 1) fills slots 35 to 69. A StepNumber of 0 gives an empty
            // array.
            double[] mdbaData = new double[35 * Convert.ToInt32(product.StepNumber.Value)];

            for (int i = 0; i < Convert.ToInt32(product.StepNumber.Value); i++)
            {
                // Steps are taken by Index from 1 up to StepNumber, whatever their order in the
                // list; First throws if an index is missing.
                var step = product.Steps.First(s => s.Index == i + 1);
                //写入当前步数据
                var stepProps = step.GetType().GetProperties();

                foreach (var prop in stepProps)
                {
                    var att = prop.GetCustomAttribute<ParameterAttribute>();
                    if (att is null || !att.IsWriteValue)
                    {
                        continue;
                    }
                    var param = prop.GetValue(step) as Parameter;

                    Parameter? toUpdate = null;

                    if (param is not null)
                    {
                        toUpdate = (prop.GetValue(step) as Parameter).Clone() as Parameter;
                    }
                    else
                    {
                        var container = ContainerLocator.Container.Resolve<IContainerProvider>();
                        // The attribute's command is mapped through GetTargetIndexCommand with
                        // step.Index before the lookup, whereas the single-step overload uses the
                        // command directly.
                        toUpdate = container.Resolve<ParameterManager>().GetByKey(att.Command.GetTargetIndexCommand(step.Index));
                        toUpdate.Value = (int)prop.GetValue(step);
                    }

                    if (toUpdate.ShowCalculateValue) toUpdate.Value = toUpdate.CalculateValue;

                    var correct = prop.GetCustomAttribute<NeedCorrectAttribute>();

                    if (correct is not null)
                    {
                        var baseProps = step.GetType().GetProperties();
                        foreach (var baseProp in baseProps)
                        {
                            var baseatt = baseProp.GetCustomAttribute<ParameterAttribute>();
                            if (baseatt is null || !baseatt.Command.Equal(correct.CorrectCommand))
                                continue;

                            var toUpdateVal = double.Parse(toUpdate.Value?.ToString());

                            var baseParam = baseProp.GetValue(step) as Parameter;
                            toUpdate.Value = toUpdateVal + baseParam?.GetDoubleValue();
                        }
                    }

                    // These are the same overrides as in the single-step overload, applied per
                    // step with that step's own DownMoudle.Height.
                    if (prop.Name == nameof(step.TransitionR))
                    {
                        var _manager = ContainerLocator.Container.Resolve<ParameterManager>();
                        toUpdate.Value = _manager.GetByKey(ParameterCommand.R_XZeroValue)
                               .GetDoubleValue() + step.DownMoudle.Height.GetDoubleValue();
                    }
                    else if (prop.Name == nameof(step.RTarget))
                    {
                        toUpdate.Value = toUpdate.GetDoubleValue() + step.DownMoudle.Height.GetDoubleValue();
                    }
                    else if (prop.Name == nameof(step.DieHeight))
                    {
                        toUpdate.Value = step.DownMoudle.Height.GetDoubleValue();
                    }

                    decimal value = decimal.Parse("".GetPointString(toUpdate.Value.ToString(), 2)) * (decimal)toUpdate.Rate;
                    int integerVal = (int)Math.Floor(value);
                    toUpdate.Value = integerVal;

                    toWriteStepParams.Add(toUpdate);
                }

                // Each slot is filled from the scaled parameter whose key, once GetKeyNoStepIndex
                // removes the step index, matches a fixed name. First throws if the step lacks any
                // of these names. Slots 6, 14, 16, 22 and 30 to 34 are always 0.
                mdbaData[i * 35 + 0] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "DestPosX").Value);
                mdbaData[i * 35 + 1] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "DestPosR").Value);
                mdbaData[i * 35 + 2] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "DeflectC").Value);
                mdbaData[i * 35 + 3] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "DestPosY1").Value);
                mdbaData[i * 35 + 4] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "DestPosY2").Value);
                mdbaData[i * 35 + 5] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "RetreatPositionX").Value);
                mdbaData[i * 35 + 6] = 0;
                mdbaData[i * 35 + 7] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == nameof(step.BeamCatchPosition)).Value);
                mdbaData[i * 35 + 8] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == nameof(step.SpeedChangePoint)).Value);
                mdbaData[i * 35 + 9] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "Decompression").Value);
                mdbaData[i * 35 + 10] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "OpeningPosition").Value);
                mdbaData[i * 35 + 11] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == nameof(step.SafeAreaX)).Value);
                mdbaData[i * 35 + 12] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == nameof(step.TransitionR)).Value);
                mdbaData[i * 35 + 13] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "RepeatCnt").Value);
                mdbaData[i * 35 + 14] = 0;
                mdbaData[i * 35 + 15] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == nameof(step.StepDelay)).Value);
                mdbaData[i * 35 + 16] = 0;
                mdbaData[i * 35 + 17] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "PressingForce").Value);
                mdbaData[i * 35 + 18] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "PressingSpeed").Value);
                mdbaData[i * 35 + 19] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "WaitForRetract").Value);
                mdbaData[i * 35 + 20] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "HoldingTime").Value);
                mdbaData[i * 35 + 21] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "DecompressionDA").Value);
                mdbaData[i * 35 + 22] = 0;
                mdbaData[i * 35 + 23] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "DecompressionTimer").Value);
                mdbaData[i * 35 + 24] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "DecompressionSpeed").Value);
                mdbaData[i * 35 + 25] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "Multi_BendingMode").Value);
                mdbaData[i * 35 + 26] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == nameof(step.DieHeight)).Value);
                mdbaData[i * 35 + 27] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "StopFingerLevel").Value);
                mdbaData[i * 35 + 28] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "DestPosZ1").Value);
                mdbaData[i * 35 + 29] = Convert.ToInt32(toWriteStepParams.First(s => s.ParameterKey.GetKeyNoStepIndex() == "DestPosZ2").Value);
                mdbaData[i * 35 + 30] = 0;
                mdbaData[i * 35 + 31] = 0;
                mdbaData[i * 35 + 32] = 0;
                mdbaData[i * 35 + 33] = 0;
                mdbaData[i * 35 + 34] = 0;

                // The list is cleared for each step, so the lookups above only see the current
                // step's parameters.
                toWriteStepParams.Clear();
            }
            // The values are whole numbers stored as doubles, in step order.
            return mdbaData;
        }
    }
}
