/*
 * Prism event with no payload, signalling that the password changed.
 */
using Prism.Events;

namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class PassWordChangedEvent:PubSubEvent
    {
    }
}
