/*
 * Declares the shared Prism pub/sub events that let modules signal each other through the event
 * aggregator without direct references. Subscribers get each type by GetEvent and must expect
 * exactly its payload type. Payload-less events are pure signals, while the others carry a string
 * code, a number, a flag, a list or a tuple. StepRepeateCountInfo is the only plain data class
 * here and is the payload of StepRepeatCountRefreshEvent.
 */
namespace Ixdelia.E300T.Infrastructure.Events
{
    using System;
    using System.Collections.Generic;
    using Prism.Events;

    /// <summary>
    /// Carries the Exception itself, so subscribers can read its type and message rather than a
    /// bare flag.
    /// </summary>
    public class IODisconenectEvent : PubSubEvent<Exception>
    {
    }
    public class MainMenuActiveEvent : PubSubEvent<string>
    {
    }

    /// <summary>
    /// The list's per-index meaning is not fixed by this type; publisher and subscribers must agree
    /// on the order.
    /// </summary>
    public class MD_RefreshBtn : PubSubEvent<List<bool>>
    {
    }
    public class MD_LeaveEvent : PubSubEvent
    {
    }
    /// <summary>
    /// 多次循环事件
    /// 用于判断SingleRun界面中键盘区域的L1-L8和R1-R4点击变色
    /// 及流水条里面的变色行清空
    /// </summary>
    public class MultiRunInputClickedEvent : PubSubEvent<string>
    {
    }

    public class NotificationBusyingCloseEvent : PubSubEvent<bool>
    {
    }
    /// <summary>
    /// 界面状态改变（enter,leave）
    /// 参数code和fromConditionTriiger
    /// </summary>
    public class PageStateChangeEvent : PubSubEvent<Tuple<string,int>>
    {
    }

    public class PassWordChangedEvent : PubSubEvent
    {
    }

    /// <summary>
    /// This and the following payload-less P3DG events are command signals; subscribers act on
    /// Publish() alone.
    /// </summary>
    public class P3DG_ShowPlane : PubSubEvent
    {
    }
    public class P3DG_ShowMoudle : PubSubEvent
    {
    }
    public class P3DG_ShowMachine : PubSubEvent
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
    /// Elements are typed as object, so each subscriber must cast them to the types the publisher
    /// put in.
    /// </summary>
    public class P3DG_RefreshBtnShow : PubSubEvent<List<object>>
    {
    }

    public class P3DG_FirstFingerStep : PubSubEvent
    { }
    public class P3DG_SecondFingerStep : PubSubEvent
    {
    }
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
    { }

    public class P3DG_OnlyStepArrangement : PubSubEvent
    { }

    /// <summary>
    /// 重新连接设备事件
    /// </summary>
    public class ReConnectEvent : PubSubEvent
    {
    }

    /// <summary>
    /// Carries the new rate as an int.
    /// </summary>
    public class RefreshRateChange : PubSubEvent<int>
    {
    }
    /// <summary>
    /// 已选择新的产品文件
    /// 参数：当前产品文件夹名，V3.6.4版本后直接为产品pgm序号：001-400
    /// ip在Auto界面发送wpac1
    /// </summary>
    public class SelectedProductChanged : PubSubEvent<string> { }

    /// <summary>
    /// 显示/隐藏模具C轴
    /// </summary>
    public class ShowCChangedEvent : PubSubEvent<bool>
    {
    }
    /// <summary>
    /// 显示/隐藏模具R轴
    /// </summary>
    public class ShowRChangedEvent : PubSubEvent<bool>
    {
    }

    /// <summary>
    /// 显示/隐藏模具Z轴
    /// </summary>
    public class ShowZChangedEvent : PubSubEvent<bool>
    {
    }
    /// <summary>
    /// 单次循环按键点击
    /// </summary>
    public class SingleRunInputClickedEvent : PubSubEvent<string>
    {
    }

    /// <summary>
    /// Carries a page code string identifying the source page.
    /// </summary>
    public class SourcePageCodeEvent : PubSubEvent<string>
    {
    }
    /// <summary>
    /// 步进模式表示的步骤次数更新
    /// </summary>
    public class StepRepeatCountRefreshEvent : PubSubEvent<StepRepeateCountInfo>
    {
    }

    /// <summary>
    /// 步骤次数和重复次数信息
    /// </summary>
    public class StepRepeateCountInfo
    {
        /// <summary>
        /// 程序总步骤数
        /// </summary>
        public int TotalStep { get; set; }
        /// <summary>
        /// 当前程序执行步骤序号
        /// </summary>
        public int CurrentStep { get; set; }
        /// <summary>
        /// 总重复次数
        /// </summary>
        public int TotalRepeatCount { get; set; }
        /// <summary>
        /// 当前执行次数
        /// </summary>
        public int CurrentRepeat { get; set; }
    }
    /// <summary>
    /// 监控位置：true为开启监控，false为关闭监控
    /// </summary>
    public class StopMonitorEvent : PubSubEvent<bool>
    {
    }
    /// <summary>
    /// Payload-less signal; subscribers receive no data.
    /// </summary>
    public class SystemManagerExitEvent : PubSubEvent
    {
    }
    //系统菜单改变事件-发布界面Code
    public class SystemMenuChangedEvent : PubSubEvent<string> { }

    public class SystemRunEvent : PubSubEvent<string>
    {
    }
    /// <summary>
    /// The payload is typed as Object, so any value can be published and subscribers must check or
    /// cast it.
    /// </summary>
    public class UnitChangeEvent : PubSubEvent<Object> { }

    /// <summary>
    /// 更新状态图标事件
    /// </summary>
    public class UpdateStateIconEvent : PubSubEvent<object>
    {
    }
    /// <summary>
    /// This and the following payload-less WPE events are command signals.
    /// </summary>
    public class WPE_SetBasePlane : PubSubEvent
    {
    }
    public class WPE_DeleteBend : PubSubEvent
    {
    }
    public class WPE_Show3DFold : PubSubEvent { }
    public class WPE_Show3DStretch : PubSubEvent { }

    /// <summary>
    /// The show style is passed as an int code.
    /// </summary>
    public class WPE_WorkPieceShowStyleChange : PubSubEvent<int>
    {
    }
    /// <summary>
    /// A list of flags whose per-index meaning is not fixed by this type.
    /// </summary>
    public class WPE_SelectedGeometryTypeChange : PubSubEvent<List<bool>>
    {
    }
}
