namespace Ixdelia.BendMaster.Infrastructure.Events
{
    /// <summary>
    /// Carries step and repeat progress as a StepRepeateCountInfo.
    /// </summary>
    public class StepRepeatCountRefreshEvent:Prism.Events.PubSubEvent<StepRepeateCountInfo>
    {
    }

    /// <summary>
    /// Plain snapshot with no change notification; publish a new instance for each update.
    /// </summary>
    public class StepRepeateCountInfo
    {
        /// <summary>
        /// 总步数
        /// </summary>
        public int TotalStep { get; set; }
        /// <summary>
        /// 当前步数
        /// </summary>
        public int CurrentStep { get; set; }
        /// <summary>
        /// 总重复次数
        /// </summary>
        public int TotalRepeatCount { get; set; }
        /// <summary>
        /// 当前重复次数
        /// </summary>
        public int CurrentRepeat { get; set; }
    }
}
