/*
 * Prism event with an untyped object payload, which subscribers cast as needed.
 */
using Prism.Events;

namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class UpdateStateIconEvent : PubSubEvent<object>
    {

    }
}
