/*
 * Prism event carrying a string that identifies the activated menu.
 */
using Prism.Events;

namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class MainMenuActiveEvent:PubSubEvent<string>
    {
    }
}
