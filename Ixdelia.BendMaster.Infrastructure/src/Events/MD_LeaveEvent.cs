/*
 * Prism event with no payload; publishing it simply notifies subscribers.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class MD_LeaveEvent:Prism.Events.PubSubEvent
    {
    }
}
