/*
 * Flattens a bending product and one of its steps into a single s_StepData value. The two
 * overloads do the same mapping, one for EsayBending with EsayBendingStep and one for Product with
 * Step. Material and thickness come from the product; axis targets, compensations, speeds and
 * unload settings come from the step; die geometry comes from the step's upper and lower dies.
 * Every number goes through GetDoubleValue, so a shown calculated value takes precedence over
 * Value, and a null parameter or value becomes 0.0.
 */
using Ixdelia.E300T.Infrastructure.Models;

namespace Ixdelia.E300T.Infrastructure.Extensions
{
    public static class ProductExtenion
    {
        public static s_StepData GetS_Step(this EsayBending pro, EsayBendingStep step)
        {
            // Starts from the default value, so any field not assigned below keeps zero.
            s_StepData data = default;
            data.C_disturb = step.CCompensate.GetDoubleValue();
            // EModule and MatStrth come from the product's material, so every step of one product
            // sends the same values.
            data.EModule = pro.Material.EMoudle.GetDoubleValue();
            data.MatStrth = pro.Material.Strength.GetDoubleValue();
            data.MutePos = step.SpeedChangePoint.GetDoubleValue();
            data.OpeningDis = step.YReturnPosition.GetDoubleValue();
            data.PressingForce = step.BendPressure.GetDoubleValue();
            data.R_corrdist = step.RCompansate.GetDoubleValue();
            data.X_corrdist = step.XCompensate.GetDoubleValue();
            data.R_destpos = step.RTarget.GetDoubleValue();
            data.Y1_destpos = step.Y1TargetPosition.GetDoubleValue();
            data.X_retreatdis = step.X_Back.GetDoubleValue();
            // Thickness is taken per product, not per step.
            data.thickness = pro.Thickness.GetDoubleValue();
            data.Y2_destpos = step.Y2TargetPosition.GetDoubleValue();
            data.X_destpos = step.X_Targte.GetDoubleValue();
            data.Z1_destpos = step.Z1TargetPosition.GetDoubleValue();
            data.Z2_destpos = step.Z2TargetPosition.GetDoubleValue();
            data.clampingpoint = step.BeamCatchPosition.GetDoubleValue();
            // dieB comes from the punch (UpMoudle) angle, while dieV, dieheight, X_Safearea and
            // dier come from the lower die (DownMoudle).
            data.dieB = step.UpMoudle.Angle.GetDoubleValue();
            data.dieV = step.DownMoudle.VLength.GetDoubleValue();
            // Only a standard V die maps to dieType 0; every other shape maps to 1.
            data.dieType = step.DownMoudle.ShapeType == DieType.STANDARD_DIE ? 0 : 1;
            data.stepACorr1 = step.AngleCompensate1.GetDoubleValue();
            data.stepACorr2 = step.AngleCompensate2.GetDoubleValue();
            data.R_Transition = step.TransitionR.GetDoubleValue();
            data.dieheight = step.DownMoudle.Height.GetDoubleValue();
            // hemHo is not read from the step; it is always sent as 0.0.
            data.hemHo = 0.0;
            data.X_Safearea = step.DownMoudle.SLength.GetDoubleValue();
            data.punchheight = step.UpMoudle.Height.GetDoubleValue();
            data.stepA = step.Angle.GetDoubleValue();
            data.dier = step.DownMoudle.Ra.GetDoubleValue();
            data.OpeningDis = step.YReturnPosition.GetDoubleValue();
            data.Y1_depth = step.DepthCompensate1.GetDoubleValue();
            data.Y2_depth = step.DepthCompensate2.GetDoubleValue();
            data.length = step.Length.GetDoubleValue();
            // Flat bending maps to mode 3 (flattening) and general bending to mode 1 (air bending).
            data.BendingMode = step.BendType == BendType.FlatBend ? 3 : 1;
            data.DecompressionDA = step.UnloadSpeed.GetDoubleValue();
            data.DecompressionTimer = step.UnLoadTime.GetDoubleValue();
            data.DecompressionSpeed = step.UnloadSecSpeed.GetDoubleValue();
            data.Decompression = step.UnloadDistance.GetDoubleValue();
            // The cast to int truncates toward zero, so a repeat count of 2.9 becomes 2.
            data.RepeatCnt = (int)step.RepeatCount.GetDoubleValue();
            data.PressingSpeed = step.WorkingSpeed.GetDoubleValue();
            return data;
        }
        /// <summary>
        /// Same mapping as the EsayBending overload, field for field, including the die-type and
        /// bending-mode choices, for Product and Step.
        /// </summary>
        public static s_StepData GetS_Step(this Product pro, Step step)
        {
            s_StepData data = default;
            data.C_disturb = step.CCompensate.GetDoubleValue();
            data.EModule = pro.Material.EMoudle.GetDoubleValue();
            data.MatStrth = pro.Material.Strength.GetDoubleValue();
            data.MutePos = step.SpeedChangePoint.GetDoubleValue();
            data.OpeningDis = step.YReturnPosition.GetDoubleValue();
            data.PressingForce = step.BendPressure.GetDoubleValue();
            data.R_corrdist = step.RCompansate.GetDoubleValue();
            data.X_corrdist = step.XCompensate.GetDoubleValue();
            data.R_destpos = step.RTarget.GetDoubleValue();
            data.Y1_destpos = step.Y1TargetPosition.GetDoubleValue();
            data.X_retreatdis = step.X_Back.GetDoubleValue();
            data.thickness = pro.Thickness.GetDoubleValue();
            data.Y2_destpos = step.Y2TargetPosition.GetDoubleValue();
            data.X_destpos = step.X_Targte.GetDoubleValue();
            data.Z1_destpos = step.Z1TargetPosition.GetDoubleValue();
            data.Z2_destpos = step.Z2TargetPosition.GetDoubleValue();
            data.clampingpoint = step.BeamCatchPosition.GetDoubleValue();
            data.dieB = step.UpMoudle.Angle.GetDoubleValue();
            data.dieV = step.DownMoudle.VLength.GetDoubleValue();
            // STANDARD_DIE gives 0 and any other shape gives 1, as in the overload above.
            data.dieType = step.DownMoudle.ShapeType == DieType.STANDARD_DIE ? 0 : 1;
            data.stepACorr1 = step.AngleCompensate1.GetDoubleValue();
            data.stepACorr2 = step.AngleCompensate2.GetDoubleValue();
            data.R_Transition = step.TransitionR.GetDoubleValue();
            data.dieheight = step.DownMoudle.Height.GetDoubleValue();
            data.hemHo = 0.0;
            data.X_Safearea = step.DownMoudle.SLength.GetDoubleValue();
            data.punchheight = step.UpMoudle.Height.GetDoubleValue();
            data.stepA = step.Angle.GetDoubleValue();
            data.dier = step.DownMoudle.Ra.GetDoubleValue();
            data.OpeningDis = step.YReturnPosition.GetDoubleValue();
            data.Y1_depth = step.DepthCompensate1.GetDoubleValue();
            data.Y2_depth = step.DepthCompensate2.GetDoubleValue();
            data.length = step.Length.GetDoubleValue();
            // FlatBend gives 3 and any other bend type gives 1.
            data.BendingMode = step.BendType == BendType.FlatBend ? 3 : 1;
            data.DecompressionDA = step.UnloadSpeed.GetDoubleValue();
            data.DecompressionTimer = step.UnLoadTime.GetDoubleValue();
            data.DecompressionSpeed = step.UnloadSecSpeed.GetDoubleValue();
            data.Decompression = step.UnloadDistance.GetDoubleValue();
            // Truncated toward zero, as in the other overload.
            data.RepeatCnt = (int)step.RepeatCount.GetDoubleValue();
            data.PressingSpeed = step.WorkingSpeed.GetDoubleValue();
            return data;
        }
    }
}
