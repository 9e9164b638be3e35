/*
 * Prism event whose payload is a single integer index value.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class AddIOIndexChangedEvent: Prism.Events.PubSubEvent<int>
    {
    }
}
