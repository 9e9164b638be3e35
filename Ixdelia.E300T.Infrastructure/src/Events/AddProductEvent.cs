/*
 * Prism pub-sub event that carries a Product as its payload.
 */
using Ixdelia.E300T.Infrastructure.Models;
using Prism.Events;

namespace Ixdelia.E300T.Infrastructure.Events
{
    public class AddProductEvent:PubSubEvent<Product>
    {
    }
}
