using System;

namespace Ixdelia.BendMaster.Infrastructure.Infrastructures
{
    /// <summary>
    /// 订单图表数据点：某产品在某天的生产数量
    /// </summary>
    public record OrderDailyCount(string ProductName, DateTime Date, int Count);
}
