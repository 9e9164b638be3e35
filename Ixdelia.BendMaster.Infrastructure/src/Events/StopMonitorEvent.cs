/*
 * Prism event with a boolean payload about stopping monitoring.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class StopMonitorEvent:Prism.Events.PubSubEvent<bool>
    {
    }
}
