/*
 * Declares three Prism events: a failed download check carrying an int and an object, an
 * operate-mode change carrying an int, and a payload-less run-prepare signal.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    using System;
    using Prism.Events;

    public class DownLoadCheckFailEvent : PubSubEvent<Tuple<int,object>>
    { }

    public class OperateModeChangedEvent : PubSubEvent<int>
    { }

    public class SystemRunPrepare : PubSubEvent
    { }
}
