/*
 * Plain data shapes for a product's bending program. A product carries a thickness, a material
 * name, an image string, its bend steps and a tool configuration list. Each step holds a target
 * angle, Y1 and Y2 deflections, X, R, Z1 and Z2 axis targets, and the punch and die used for it.
 * None of these types raise change notification or check values, and the lists and nested objects
 * are null until assigned.
 */
using System.Collections.Generic;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class OPCUAProductInfo
    {
        //名称
        public string Name { get; set; }
        //厚度
        public double Thickness { get; set; }
        //材料
        public string Material { get; set; }
        //图片
        public string ProductImage { get; set; }
        //折弯步骤
        public List<OPCUAStepInfo> Steps { get; set; }
        /// <summary>
        /// 工具配置
        /// </summary>
        public List<ToolConfiguration>ToolConfiguration { get; set; }
    }
    /// <summary>
    /// 折弯步骤
    /// </summary>
    public class OPCUAStepInfo
    {
        //步骤编号
        public int Index { get; set; }
        //角度
        public double Angle { get; set; }
        //Y1轴偏转
        public double Alpha_Y1 { get; set; }
        //Y2轴偏转
        public double Alpha_Y2 { get; set; }
        //X轴坐标
        public double XTargte { get; set; }
        //R轴坐标
        public double RTarget { get; set; }
        //Z1轴坐标
        public double Z1Target { get; set; }
        //Z2轴坐标
        public double Z2Target { get; set; }
        //上模信息
        public OPCUAUpMoudleInfo Punch { get; set; }
        //下模信息
        public OPCUADownMoudleInfo Die { get; set; }
    }

    /// <summary>
    /// Describes one tool placement; Type is free text here rather than an enum.
    /// </summary>
    public class ToolConfiguration
    {
        //角度
        public double Angle { get; set; }
        //高度
        public double Height { get; set; }
        //长度
        public double Length { get; set; }
        //位置
        public double Location { get; set; }
        //半径
        public double Radius { get; set; }
        //工具名称
        public string ToolName { get; set; }
        //类型
        public string Type { get; set; }
        //V开口
        public double VOpening { get; set; }
    }

    /// <summary>
    /// 折弯步骤上模具信息
    /// </summary>
    public class OPCUAUpMoudleInfo
    {
        /// <summary>
        /// A step's punch reduced to name, radius, angle and height.
        /// </summary>
        public string Name { get; set; }
        public double Ra { get; set; }
        public double Angle { get; set; }
        public double Height { get; set; }
    }

    /// <summary>
    /// 折弯步骤下模具信息
    /// </summary>
    public class OPCUADownMoudleInfo
    {
        /// <summary>
        /// A step's die; it has the same fields as the punch plus the V opening length.
        /// </summary>
        public string Name { get; set; }
        public double VLength { get; set; }
        public double Ra { get; set; }
        public double Angle { get; set; }
        public double Height { get; set; }
    }
}
