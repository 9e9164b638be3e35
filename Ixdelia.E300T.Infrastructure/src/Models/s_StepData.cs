using System.Runtime.InteropServices;
using System.Windows;

namespace Ixdelia.E300T.Infrastructure.Models
{
    /// <summary>
    /// Sequential layout matches the native step record by field order, so any reordering or change
    /// of type shifts every later field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct s_StepData
    {

        public double thickness;//板材厚度
        public double length; //板长
        public double MatStrth; //材料强度
        public double EModule; //杨氏模量
        /// <summary>
        /// Mode codes are whole numbers held in a double: 1 is air bending, 2 is bottom bending and
        /// 3 is flattening.
        /// </summary>
        public double BendingMode; //成型模式 1:空气弯曲 2:底弯 3:压平

        public double stepA; //角度

        public double stepACorr1;//保压回弹角度补偿 F+-

        public double stepACorr2;//保压最大回弹角度 B

        /// <summary>
        /// This int takes 4 bytes, and 4 padding bytes follow it so that dieV sits on an 8-byte
        /// boundary.
        /// </summary>
        public int dieType; //模具类型

        public double dieV; //模具开口
        public double dier; //模具角半径
        public double dieB; // 模具角度
        public double dieheight; //模具高度
        public double hemHo;
        public double punchheight; //模具高度
        public double X_destpos; //X轴目标位置

        public double X_corrdist; //X轴微调

        public double R_destpos; //R轴目标位置

        public double R_corrdist; //R轴微调

        public double Z1_destpos; //Z1目标位置

        public double Z2_destpos; //Z2目标位置

        public double C_disturb; //格线下压绕线距离

        public double Y1_destpos; //Y1目标位置

        public double Y2_destpos; //Y2目标位置

        public double X_retreatdis; //X轴退让距离

        public double MutePos; //静音位置

        public double OpeningDis; //快下转慢下距离

        public double X_Safearea; //X轴工艺区针对R轴防撞

        public double R_Transition; //R轴过渡

        public double PressingForce; //成型压力

        public double clampingpoint; //压板距离

        public double Y1_depth; //制动起始深度

        public double Y2_depth; //制动起始深度

        public double DecompressionDA; //泄压动作位置

        public double DecompressionTimer; //泄压时间

        public double DecompressionSpeed; //泄压速度

        public double Decompression; //泄压幅度


        /// <summary>
        /// This int is also followed by 4 padding bytes before the double PressingSpeed.
        /// </summary>
        public int RepeatCnt; //折弯次数

        public double PressingSpeed; //成型速度






    }
}
