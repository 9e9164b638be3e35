/*
 * Prism events: four are payload-free signals, WPE_WorkPieceShowStyleChange carries an integer
 * style, and WPE_SelectedGeometryTypeChange carries a list of boolean flags.
 */
using Prism.Events;
using System.Collections.Generic;

namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class WPE_SetBasePlane:PubSubEvent
    {
    }

    public class WPE_DeleteBend:PubSubEvent
    { }
    public class WPE_Show3DFold : PubSubEvent
    { }
    public class WPE_Show3DStretch : PubSubEvent
    { }

    public class WPE_WorkPieceShowStyleChange : PubSubEvent<int>
    { }

    public class WPE_SelectedGeometryTypeChange:PubSubEvent<List<bool>>
    { }
}
