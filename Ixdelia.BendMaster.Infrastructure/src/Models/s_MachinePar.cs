/*
 * Mutable struct of public fields holding axis limits, overrun settings, axis enables, C
 * calibration positions, tonnage and width. As a value type, every assignment or by-value pass
 * copies all the fields, so changes made to a copy do not reach the original.
 */
namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public struct s_MachinePar
    {
        public double toolrefdistance;
        public double X_minlimit;
        public double X_maxlimit;
        public double R_minlimit;
        public double R_maxlimit;
        public double Y_minlimit;
        public double Y_maxlimit;
        public double Z1_minlimit;
        public double Z1_maxlimit;
        public double Z2_minlimit;
        public double Z2_maxlimit;
        /// <summary>
        /// The overrun enables are stored as double, unlike the int axis enable fields further
        /// down.
        /// </summary>
        public double X_OverRunEnable;
        public double X_OverRunDistance;
        public double R_OverRunEnable;
        public double R_OverRunDistance;
        public double Z_OverRunEnable;
        public double Z_OverRunDistance;
        public double Y1Y2_AllowDiffMax;
        public double Y_Decomposition_Mode;
        public double PressingSpeedLimitAllow;
        /// <summary>
        /// The axis enable flags are int, and default(s_MachinePar) leaves these and every other
        /// field at zero.
        /// </summary>
        public int Y_enable;
        public int X_enable;
        public int R_enable;
        public int Z_enable;
        public int C_enable;
        public double C_machine_cali_pos_min;
        public double C_machine_cali_pos_max;
        public double C_hydrau_cali_pos_min;
        public double C_hydrau_cali_pos_max;
        public double Z1Z2_distance_min;
        public double MachineTonnage;
        public double MachineWidth;
    }
}
