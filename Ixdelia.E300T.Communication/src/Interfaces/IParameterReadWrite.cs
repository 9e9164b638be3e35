/*
 * Abstracts reading and writing Parameter values singly or as lists. It also exposes connection
 * state, readiness flags, and a heartbeat monitor that reports state changes per ConnectionType
 * through an event.
 */
using Ixdelia.E300T.Communication.Enums;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixdelia.E300T.Communication.Interfaces
{
    public interface IParameterReadWrite
    {
        #region 操作方法

        int Read(Parameter param);


        /// <summary>
        /// The single-parameter write is asynchronous, while the list write returns synchronously;
        /// ProductExtension uses the list form.
        /// </summary>
        Task<int> Write(Parameter param);


        int Read(List<Parameter> param);

        int Write(List<Parameter> param);
        #endregion

        #region 属性
        CommunicationStatus State { get; }

        /// <summary>
        /// 是否准备好了
        /// </summary>
        bool IsReady { get; }

        bool IsPCReady { get; }
        #endregion

        #region 上下位机状态监视

        event Action<ConnectionType, bool> NotifyHeartBeatStateChange;

        void StartMonitorHeart();

        #endregion
    }
}
