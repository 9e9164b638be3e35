/*
 * Prism event that hands the changed DownMoudle instance to its subscribers.
 */
using Ixdelia.BendMaster.Infrastructure.Models;
using Prism.Events;

namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class DownMoudleChangedEvent : PubSubEvent<DownMoudle>
    {
    }
}
