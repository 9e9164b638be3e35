namespace Ixdelia.BendMaster.UI.Components
{
    /// <summary>
    /// Robot controller run mode.
    /// </summary>
    public enum RobotRunMode
    {
        Manual, //手动
        Auto, //自动
        errRunMode, //错误代码
        Unknown, //未知模式
        Remote, //远程模式
    }
}
