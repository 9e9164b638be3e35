/*
 * Prism event that passes a string from the clicked input to subscribers.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class MultiRunInputClickedEvent: Prism.Events.PubSubEvent<string>
    {
    }
}
