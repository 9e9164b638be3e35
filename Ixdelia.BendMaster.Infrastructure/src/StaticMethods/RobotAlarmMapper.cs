/*
 * Maps numeric robot alarm ids to a pair of an integer level and a Chinese message text, held in
 * one dictionary that the constructor builds. Callers usually go through the lazily created
 * Instance and then call GetLevel or GetMessage with an id; both look the id up in the same table.
 * An unknown id falls back to level 3 and a null message, so callers always get a level but must
 * cope with a missing text.
 */
using System;
using System.Collections.Generic;

namespace Ixdelia.BendMaster.Infrastructure.StaticMethods
{
    /// <summary>
    /// 机械手等级映射
    /// </summary>
    public class RobotAlarmMapper
    {
        /// <summary>
        /// Created on the first read of Instance and then kept for the life of the process; nothing
        /// here ever resets it.
        /// </summary>
        private static RobotAlarmMapper _instance;
        /// <summary>
        /// The key is the alarm id, Item1 is the level (the table uses 1 to 4) and Item2 is the
        /// message text. It is filled once in the constructor, and GetLevel and GetMessage only
        /// read it.
        /// </summary>
        private Dictionary<int, Tuple<int, string>> RobotAlarmInfo;

        /// <summary>
        /// The null check creates the mapper on first use, so the table is built when an alarm is
        /// first mapped rather than when the type loads.
        /// </summary>
        public static RobotAlarmMapper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RobotAlarmMapper();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The constructor is public, so code can also build separate mappers, and each one holds
        /// its own copy of the table.
        /// </summary>
        public RobotAlarmMapper()
        {
            // The collection initializer calls Add for every entry, so listing an id twice throws
            // ArgumentException here and Instance fails on first use. Entries are not sorted
            // (90003 comes before 90002, for example), which makes no difference to lookup.
            RobotAlarmInfo = new Dictionary<int, Tuple<int, string>>()
            {
                 {79999, new Tuple<int,string>(1,"料已经取完")},
                 {70043, new Tuple<int,string>(2,"请检查机器人位置再执行 Bend_Close 指令" )},
                 {70044, new Tuple<int,string>(2,"折弯过程中光幕被打断" )},
                 {70045, new Tuple<int, string>(2, "气压过低")},
                 {70046, new Tuple<int, string>(2, "光幕被遮挡")},
                 {70047, new Tuple<int, string>(2, "输入参数超范围")},
                 {70048, new Tuple<int, string>(2, "等待后挡指到位信号超时")},

                 {70050, new Tuple<int, string>(2, "复位失败")},
                 {70051, new Tuple<int, string>(2, "运动到位失败")},
                 {70054, new Tuple<int, string>(2, "程序名称为空")},
                 {70061, new Tuple<int, string>(2, "折弯跟随动态参数设置失败")},
                 {70100, new Tuple<int, string>(2, "折弯软件未激活")},
                 {70200, new Tuple<int, string>(2, "折弯板料参数为 0, 请先执行板料参数设置指令")},
                 {70201, new Tuple<int, string>(2, "折弯角度调整失败")},
                 {90003, new Tuple<int, string>(1, "订单或单张板料加工完成")},
                 {90002, new Tuple<int, string>(1, "板料已全部加工完成")},
                 {90001, new Tuple<int, string>(2, "机器人抓料去设置异常")},
                 {80072, new Tuple<int, string>(1, "机器人连接成功")},
                 {88802, new Tuple<int, string>(3, "执行运动指令中，不允许设置 JOG 使能！")},
                 {88803, new Tuple<int, string>(3, "JOG 使能中，不可以执行运动指令！")},
                 {88804, new Tuple<int, string>(3, "执行运动指令中，不允许设置 Mot 使能！")},
                 {88806, new Tuple<int, string>(3, "当前 TOOL 加载中，不允许修改！")},
                 {88807, new Tuple<int, string>(3, "当前 UserCoord 加载中，不允许修改！")},
                 {88808, new Tuple<int, string>(3, "当前 LoadPayLoad 加载中，不允许修改！")},
                 {88809, new Tuple<int, string>(3, "当前 TOOL 不存在，修改失败！")},
                 {88810, new Tuple<int, string>(3, "当前 UserCoord 不存在，修改失败！")},
                 {88811, new Tuple<int, string>(3, "当前 LoadPayLoad 不存在，修改失败！")},
                 {88812, new Tuple<int, string>(3, "当前 TOOL 不存在，加载失败！")},
                 {88813, new Tuple<int, string>(3, "当前 UserCoord 不存在，加载失败！")},
                 {88814, new Tuple<int, string>(3, "当前 LoadPayLoad 不存在，加载失败！")},
                 {88815, new Tuple<int, string>(3, "机器人运动中，不允许加载！")},
                 {88816, new Tuple<int, string>(3, "当前机器人不在暂停状态，继续运动失败！")},
                 {88817, new Tuple<int, string>(3, "API 没有授权，不可以执行运动指令！")},

                 {1003, new Tuple<int, string>(3, "全局速度设置超出范围！")},
                 {5103, new Tuple<int, string>(3, "不能朝远离正软限位方向运动")},
                 {5104, new Tuple<int, string>(3, "不能朝远离负软限位方向运动")},
                 {5105, new Tuple<int, string>(3, "手动已达正软限位")},
                 {5106, new Tuple<int, string>(3, "手动已达负软限位")},
                 {5107, new Tuple<int, string>(3, "其他关节正处于硬限位中")},
                 {5108, new Tuple<int, string>(3, "奇异点附近不能进行轴点动")},
                 {5109, new Tuple<int, string>(3, "点动逼近奇异点减速停")},
                 {5111, new Tuple<int, string>(3, "寸动参数设置超范围")},
                 {5686, new Tuple<int, string>(3, "指令起点在奇异位置")},
                 {5687, new Tuple<int, string>(3, "指令终点在奇异位置")},
                 {5688, new Tuple<int, string>(3, "指令起终点跨奇异位置")},

                 {5709, new Tuple<int, string>(3, "轨迹运行过程中存在奇异位置，请重新示教")},
                 {6100, new Tuple<int, string>(3, "目标位置在奇异位置")},
                 {6101, new Tuple<int, string>(3, "关节超过最大软限位")},
                 {6102, new Tuple<int, string>(3, "关节超过最小软限位")},
                 {6503, new Tuple<int, string>(3, "安全门打开")},
                 {6900, new Tuple<int, string>(3, "急停按下")},
                 {6901, new Tuple<int, string>(3, "急停按下不能励磁")},

                 {6902, new Tuple<int, string>(3, "外部急停按下")},
                 {6904, new Tuple<int, string>(3, "外部急停按下不能励磁")},
                 {7400, new Tuple<int, string>(3, "EtherCAT通讯报警：从站未到OP状态")},
                 {52744, new Tuple<int, string>(3, "安全门打开，禁止启动程序")},
                 {201, new Tuple<int, string>(4, "设置系统模式失败，不支持该模式！")},
                 {202, new Tuple<int, string>(4, "系统模式切换导致程序报警停止！")},
                 {203, new Tuple<int, string>(4, "系统切换到远程模式，自动加载程序失败！")},
                 {204, new Tuple<int, string>(4, "系统切换到远程模式，启动设置全局速度失败！")},
                 {205, new Tuple<int, string>(4, "远程模式下，启动程序失败！")},
                 {206, new Tuple<int, string>(4, "远程模式下，停止程序失败！")},
                 {207, new Tuple<int, string>(4, "安全门打开，程序转到暂停状态！")},
                 {208, new Tuple<int, string>(4, "多工位加载程序失败！请检查预约程序的正确性！")},
                 {209, new Tuple<int, string>(4, "与示教器断开连接，暂停运动！")},
                 {211, new Tuple<int, string>(4, "系统模式切换导致程序报警暂停！")},
                 {651, new Tuple<int, string>(4, "指令中阐述数量异常！")},
                 {652, new Tuple<int, string>(4, "指令中位置点数据异常！")},
                 {902, new Tuple<int, string>(4, "2D视觉拍照命令触发失败！")},
                 {961, new Tuple<int, string>(4, "1~8号输出口为系统输出口，禁止用户操作！")},
                 {70002, new Tuple<int, string>(4, "对正位姿超出传感器量程")},
                 {70003, new Tuple<int, string>(4, "寻位点计算失败")},
                 {70004, new Tuple<int, string>(4, "对正旋转失败")},
                 {70005, new Tuple<int, string>(4, "对正失败")},
                 {70006, new Tuple<int, string>(4, "旋转角度过大")},

                 {70007, new Tuple<int, string>(4, "前进距离过大")},

                 {70017, new Tuple<int, string>(4, "等待变速点超时")},
                 {70018, new Tuple<int, string>(4, "折弯同步失败")},
                 {70019, new Tuple<int, string>(4, "折弯数据写入失败")},
                 {70020, new Tuple<int, string>(4, "折弯数据点异常")},
                 {70021, new Tuple<int, string>(4, "等待夹紧点超时")},
                 {70022, new Tuple<int, string>(4, "等待换步信号超时")},
                 {70023, new Tuple<int, string>(4, "等待下死点超时")},
                 {70024, new Tuple<int, string>(4, "等待上死点超时")},
                 {70025, new Tuple<int, string>(4, "跟随匀速时间小于 0")},
                 {70026, new Tuple<int, string>(4, "等待卸荷点超时" )},
                 {70027, new Tuple<int, string>(4, "跟随加减速时间小于 0.15" )},
                 {70028, new Tuple<int, string>(4, "跟随同步异常状态")},
                 {70037, new Tuple<int, string>(4, "等待 Ready 信号超时")},
                 {70038, new Tuple<int, string>(4, "等待上死点信号超时")},
                 {70039, new Tuple<int, string>(4, "等待夹紧点信号超时")},
                 {70040, new Tuple<int, string>(4, "等待下死点信号超时")}
            };
        }

        /// <summary>
        /// Returns Item1 for a known id and 3 otherwise. Example: GetLevel(79999) gives 1,
        /// GetLevel(6900) gives 3 from its entry, and GetLevel(12345), which is not listed, also
        /// gives 3. This method alone cannot tell an unknown id from a listed level-3 alarm;
        /// GetMessage returns null for the unknown one.
        /// </summary>
        public int GetLevel(int id)
        {
            // ContainsKey followed by the indexer is two lookups. Because the table is never
            // written after construction, the entry cannot disappear between them.
            if (RobotAlarmInfo.ContainsKey(id))
            {
                return RobotAlarmInfo[id].Item1;
            }
            return 3;  //默认停机
        }

        /// <summary>
        /// Returns the stored text exactly as written, in Chinese; no translation is applied here.
        /// </summary>
        public string GetMessage(int id)
        {
            if (RobotAlarmInfo.ContainsKey(id))
            {
                return RobotAlarmInfo[id].Item2;
            }
            // Null, not an empty string, marks an unknown id, so callers that display or
            // concatenate the result must check it first.
            return null;
        }
    }
}
