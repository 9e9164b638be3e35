/*
 * Fixed-layout struct of machine parameters: soft-limit pairs per axis, overrun settings, axis
 * presence flags, C-axis calibration ranges and machine size figures.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace Ixdelia.E300T.Infrastructure.Models
{
    /// <summary>
    /// Sequential layout fixes the field order in memory, so adding, removing or reordering fields
    /// shifts every later offset seen by the marshalled counterpart.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct s_MachinePar
    {
        public double toolrefdistance;

        public double X_minlimit; //X油缸 软限位最小值

        public double X_maxlimit; //X油缸软限位最大值

        public double R_minlimit; //R轴最小位置

        public double R_maxlimit;  //R轴最大位置

        public double Y_minlimit;
        public double Y_maxlimit;
        public double Z1_minlimit;
        public double Z1_maxlimit;
        public double Z2_minlimit;
        public double Z2_maxlimit;

        public double X_OverRunEnable;     //X油缸(d)  软限位拓展功能是否开启, 0-< 关闭, 1- >开启

        public double X_OverRunDistance;   //X油缸最大拓展距离, 仅做显示

        public double R_OverRunEnable;     //R轴      (d) 软限位拓展功能是否开启

        public double R_OverRunDistance;   //R轴最大拓展距离, 仅做显示

        public double Z_OverRunEnable;     //Z轴软限位拓展功能是否开启

        public double Z_OverRunDistance;   //Z轴最大拓展距离, 仅做显示

        public double Y1Y2_AllowDiffMax;  //Y1Y2允许差值

        public double Y_Decomposition_Mode; //滑块分解模式


        public double PressingSpeedLimitAllow; // 允许速度限制


        /// <summary>
        /// The presence flags are int while the overrun enables above are double; each field's type
        /// sets its size and alignment in the layout.
        /// </summary>
        public int Y_enable;  //Y轴有无

        public int X_enable; //X轴有无

        public int R_enable; //R轴有无

        public int Z_enable; //Z轴有无

        public int C_enable; //C轴有无

        /// <summary>
        /// Min and max calibration position pairs, first for C_machine and then for C_hydrau.
        /// </summary>
        public double C_machine_cali_pos_min;
        public double C_machine_cali_pos_max;

        public double C_hydrau_cali_pos_min;
        public double C_hydrau_cali_pos_max;


        public double Z1Z2_distance_min; //Z1Z2分离距离软限位

        public double MachineTonnage;   //机床吨位

        public double MachineWidth;  //机床宽度



    };
}
