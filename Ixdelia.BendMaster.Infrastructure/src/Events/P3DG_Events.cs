/*
 * Prism event types used as messages between components. Most carry no payload, so publishing one
 * is a bare signal. P3DG_RefreshBtnShow carries a list of objects, and P3DG_RefreshFingerStyle and
 * P3DG_ShowErrorWindow each carry an integer.
 */
using Prism.Events;
using System;
using System.Collections.Generic;

namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class P3DG_ShowPlane:PubSubEvent
    {
    }
    public class P3DG_ShowMoudle : PubSubEvent
    {
    }
    public class P3DG_ShowMachine: PubSubEvent
    {
    }
    public class P3DG_Show2D : PubSubEvent
    {
    }
    public class P3DG_Show3D : PubSubEvent
    {
    }
    public class P3DG_EditStep : PubSubEvent
    {
    }
    public class P3DG_MoveZ : PubSubEvent
    {
    }
    public class P3DG_ModifyAllBend : PubSubEvent
    {
    }
    public class P3DG_MovePlane : PubSubEvent
    {
    }
    public class P3DG_Regenerate : PubSubEvent
    {
    }
    public class P3DG_ChangeSide : PubSubEvent
    {
    }
    public class P3DG_SingleStepBend : PubSubEvent
    {
    }
    public class P3DG_SingleStepUnfold : PubSubEvent
    {
    }

    /// <summary>
    /// The list holds untyped entries, so subscribers must know the type and order of each element.
    /// </summary>
    public class P3DG_RefreshBtnShow : PubSubEvent<List<Object>>
    {
    }

    public class P3DG_FirstFingerStep : PubSubEvent
    {
    }
    public class P3DG_SecondFingerStep : PubSubEvent
    {
    }
    /// <summary>
    /// Integer payload; publisher and subscriber must agree on what each value means.
    /// </summary>
    public class P3DG_RefreshFingerStyle : PubSubEvent<int>
    {
    }
    public class P3DG_ShowErrorWindow : PubSubEvent<int>
    {
    }
    public class P3DG_CloseErrorWindow : PubSubEvent
    {
    }
    public class P3DG_ManualArrangement : PubSubEvent
    {
    }

    public class P3DG_OnlyStepArrangement : PubSubEvent
    {
    }

    

}
