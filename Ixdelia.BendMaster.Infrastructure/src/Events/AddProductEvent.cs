/*
 * Prism event that passes a Product instance from publisher to subscribers.
 */
using Ixdelia.BendMaster.Infrastructure.Models;
using Prism.Events;

namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class AddProductEvent: PubSubEvent<Product>
    {
    }
}
