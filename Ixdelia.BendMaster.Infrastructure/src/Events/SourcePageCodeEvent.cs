/*
 * Prism event that carries a page code string to its subscribers.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class SourcePageCodeEvent: Prism.Events.PubSubEvent<string>
    {
    }
}
