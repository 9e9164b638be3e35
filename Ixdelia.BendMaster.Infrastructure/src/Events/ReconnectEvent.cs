/*
 * Prism event with no payload; subscribers receive a bare reconnect signal.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class ReConnectEvent:Prism.Events.PubSubEvent
    {
    }
}
