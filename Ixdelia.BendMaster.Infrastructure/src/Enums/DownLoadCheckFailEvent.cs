/*
 * Prism event carrying an int paired with an untyped object payload.
 */
using Prism.Events;
using System;

namespace Ixdelia.BendMaster.Infrastructure.Enums
{
    public class DownLoadCheckFailEvent : PubSubEvent<Tuple<int,Object>>
    {
    }
}
