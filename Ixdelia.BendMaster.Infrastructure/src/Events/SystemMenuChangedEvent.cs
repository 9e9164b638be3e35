/*
 * Prism event carrying a string that names the selected system menu.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class SystemMenuChangedEvent:Prism.Events.PubSubEvent<string>
    {
    }
}
