/*
 * Holds application-wide settings as plain auto-properties: product, path, language, theme, units,
 * per-axis point counts, and robot and connection settings. Nothing raises change notifications,
 * so readers must fetch values again to see updates. Only a few properties have initializers.
 * Unset strings stay null, numbers stay zero, enums take their zero member, and DateTimeCreated
 * stays DateTime.MinValue.
 */
using System;
using System.Reflection;

using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.UI.Components;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class TheApp : IEqual<TheApp>
    {
        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        public string Name { get; set; } = "TheAppManager";

        public string CurrentProductName { get; set; } = string.Empty;
        public string ProgramPath { get; set; } = string.Empty;

        public LangageType CurrentLanguage { get; set; }

        public ThemeType CurrentThemeColor { get; set; }

        /// <summary>
        /// CurrentStepIndex starts at 0, and nothing here bounds it against a step count.
        /// </summary>
        public int CurrentStepIndex { get; set; }

        public bool IsDebug { get; set; }

        public LengthUnit CurrentLengthUnit { get; set; }

        public PressureUnit CurrentPressureUnit { get; set; }

        /// <summary>
        /// Each axis has its own point count, and all four start at zero.
        /// </summary>
        public int NumberOfPointForXAxis { get; set; }
        public int NumberofPointForYAxis { get; set; }
        public int NumberofPointForRAxis { get; set; }
        public int NumberofPointForCAxis { get; set; }

        public DateTime DateTimeCreated { get; set; }
        public double ToolRef { get; set; }
        public double MachineWidth { get; set; } = 3200;//机床宽度，用来设定步序模板长度

        public bool Equal(TheApp t)
        {
            return true;
        }
        //机器人IP
        public string RobotIP {  get; set; }
        //OPCUA服务器IP
        public string _opcuaServerUrl {  get; set; } = "opc.tcp://localhost:51210/UA/SampleServer";
        //socket服务端口
        public string _socketPort { get; set; } = "39151";
        //前角度探头位置
        public double _sensorReference1 { get; set; }
        //后角度探头位置
        public double _sensorReference2 { get; set; }
        //上移方向
        public int _upMoveCoordinate { get; set; }
        public string _upMoveDirection { get; set; }
        //下移方向
        public int _downMoveCoordinate { get; set; }
        public string _downMoveDirection { get; set; }
        //左移方向
        public int _leftMoveCoordinate { get; set; }
        public string _leftMoveDirection { get; set; }
        //右移方向
        public int _rightMoveCoordinate { get; set; }
        public string _rightMoveDirection { get; set; }
        //XYZ坐标值
        public string _worldCoordinateX { get; set; }
        public string _worldCoordinateY { get; set; }
        public string _worldCoordinateZ { get; set; }
        //工作区域
        public double _xRangeMin { get; set; }
        public double _xRangeMax { get; set; }
        public double _yRangeMin { get; set; }
        public double _yRangeMax { get; set; }
        public double _zRangeMin { get; set; }
        public double _zRangeMax { get; set; }
        //A1到A7
        public double _a1 { get; set; }
        public double _a2 { get; set; }
        public double _a3 { get; set; }
        public double _a4 { get; set; }
        public double _a5 { get; set; }
        public double _a6 { get; set; }
        public double _a7 { get; set; }

        /// <summary>
        /// The robot speed bounds are ints and, like the axis ranges, are not compared to each
        /// other.
        /// </summary>
        public int _robotSpeed_RangeMax { get; set; }
        public int _robotSpeed_RangeMin { get; set; }
        //本地服务IP
        public string _localIp { get; set; }
    }
}
