/*
 * Prism event that passes a Digital model instance to subscribers.
 */
using Ixdelia.BendMaster.Infrastructure.Models;
using Prism.Events;

namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class OperateDigitalChangedEvent: PubSubEvent<Digital>
    {
    }
}
