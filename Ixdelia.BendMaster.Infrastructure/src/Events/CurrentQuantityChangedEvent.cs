/*
 * Prism event that publishes the current quantity as an integer count.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class CurrentQuantityChangedEvent: Prism.Events.PubSubEvent<int>
    {
    }
}
