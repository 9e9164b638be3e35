using System;

namespace Ixdelia.BendMaster.Infrastructure.Repositories
{
    // OrderStatistics 实体类
    public class OrderStatistics
    {
        // 统计日期
        public DateTime Date { get; set; }

        // 当日产量
        public int TotalProduced { get; set; }

        // 平均一件耗时（秒）
        public double AverageOneCostTime { get; set; }

        // 机器人平均节拍
        public double RobotAverageCycleTime { get; set; }

        // 合格率（百分比）
        public double GoodRate { get; set; }
    }
}
