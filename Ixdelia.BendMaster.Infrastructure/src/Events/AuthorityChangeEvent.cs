/*
 * Prism event that publishes an authority level as a plain integer.
 */
using Prism.Events;

namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class AuthorityChangeEvent: PubSubEvent<int>
    {
    }
}
