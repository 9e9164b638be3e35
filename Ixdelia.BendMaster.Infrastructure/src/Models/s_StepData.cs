/*
 * Mutable struct of public fields describing one step: material values, angle and its corrections,
 * die and punch geometry, axis targets, retreat, pressing and decompression values, and a repeat
 * count. As a value type, it is copied whole on assignment or when passed by value.
 */
namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public struct s_StepData
    {
        public double thickness;
        public double length;
        public double MatStrth;
        public double EModule;
        public double BendingMode;
        public double stepA;
        public double stepACorr1;
        public double stepACorr2;
        /// <summary>
        /// dieType and RepeatCnt are the only int fields; every other field is double.
        /// </summary>
        public int dieType;
        public double dieV;
        public double dier;
        public double dieB;
        public double dieheight;
        public double hemHo;
        public double punchheight;
        public double X_destpos;
        public double X_corrdist;
        public double R_destpos;
        public double R_corrdist;
        public double Z1_destpos;
        public double Z2_destpos;
        public double C_disturb;
        public double Y1_destpos;
        public double Y2_destpos;
        public double X_retreatdis;
        public double MutePos;
        public double OpeningDis;
        public double X_Safearea;
        public double R_Transition;
        public double PressingForce;
        public double clampingpoint;
        public double Y1_depth;
        public double Y2_depth;
        public double DecompressionDA;
        public double DecompressionTimer;
        public double DecompressionSpeed;
        public double Decompression;
        public int RepeatCnt;
        public double PressingSpeed;
    }
}
