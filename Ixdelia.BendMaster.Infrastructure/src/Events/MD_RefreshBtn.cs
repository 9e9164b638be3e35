/*
 * Prism event whose payload is a list of boolean flags.
 */
using System.Collections.Generic;

namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class MD_RefreshBtn:Prism.Events.PubSubEvent<List<bool>>
    {
    }
}
