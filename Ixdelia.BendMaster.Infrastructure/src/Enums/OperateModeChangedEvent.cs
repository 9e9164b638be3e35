/*
 * Prism event that announces an operate-mode change as an integer code.
 */
using Prism.Events;

namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public class OperateModeChangedEvent : PubSubEvent<int>
    {
    }
}
