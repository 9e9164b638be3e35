/*
 * Prism event that carries one string payload to its subscribers.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class SystemRunEvent: Prism.Events.PubSubEvent<string>
    {
    }
}
