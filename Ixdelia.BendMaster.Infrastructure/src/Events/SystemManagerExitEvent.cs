/*
 * Prism event with no payload, published as a bare exit notification.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class SystemManagerExitEvent: Prism.Events.PubSubEvent
    {
    }
}
