/*
 * Prism event that publishes a dialog's state as one boolean value.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class DialogStateChangedEvent: Prism.Events.PubSubEvent<bool>
    {
    }
}
