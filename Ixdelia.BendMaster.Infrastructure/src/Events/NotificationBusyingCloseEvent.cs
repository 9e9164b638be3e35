/*
 * Prism event that carries one boolean value to its subscribers.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class NotificationBusyingCloseEvent:Prism.Events.PubSubEvent<bool>
    {
    }
}
