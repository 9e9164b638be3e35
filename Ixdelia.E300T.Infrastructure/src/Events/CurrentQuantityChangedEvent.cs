using Prism.Events;

namespace Ixdelia.E300T.Infrastructure.Events
{
    /// <summary>
    /// 当前生产数量变更
    /// </summary>
    public class CurrentQuantityChangedEvent : PubSubEvent<int>
    {
    }
}
