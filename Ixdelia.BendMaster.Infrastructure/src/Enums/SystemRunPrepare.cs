/*
 * Prism event with no payload; subscribers receive only the notification.
 */
using Prism.Events;

namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public class SystemRunPrepare:PubSubEvent
    { }
}
