using Prism.Events;

namespace Ixdelia.E300T.Infrastructure.Events
{
    /// <summary>
    /// 权限变更事件
    /// </summary>
    public class AuthorityChangeEvent : PubSubEvent<int>
    {
    }
}
