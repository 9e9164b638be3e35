/*
 * Bit-flag values over uint that combine with bitwise OR to express several members at once.
 */
using System;
namespace Ixdelia.BendMaster.Infrastructure.StaticMethods
{
    /// <summary>
    /// With Flags, ToString lists the combined members; for example, Terminate | VmRead is 17 and
    /// prints as "Terminate, VmRead".
    /// </summary>
    [Flags]
    public enum ProcessAccess : uint
    {
        Terminate = 1U,
        CreateThread = 2U,
        SetSessionId = 4U,
        VmOperation = 8U,
        VmRead = 16U,
        VmWrite = 32U,
        DupHandle = 64U,
        CreateProcess = 128U,
        SetQuota = 256U,
        SetInformation = 512U,
        QueryInformation = 1024U,
        SetPort = 2048U,
        /// <summary>
        /// SuspendResume shares 2048 with SetPort, so the two are the same bit and cannot be told
        /// apart once set.
        /// </summary>
        SuspendResume = 2048U,
        QueryLimitedInformation = 4096U,
        Synchronize = 1048576U
    }
}
