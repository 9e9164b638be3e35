/*
 * Prism event that carries a single boolean flag to its subscribers.
 */
using Prism.Events;

namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class DialogEvent:PubSubEvent<bool>
    {
    }
}
