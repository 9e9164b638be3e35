namespace ObvaZo
{
/// <summary> %坐标系 0：轴坐标系  1：基坐标系 2：工具坐标系 3：工件坐标系</summary> 
public enum E_CoordType_CLI
{
    axisCoord = 0,
    worldCoord = 1,
    toolCoord = 2,
    usrCoord = 3,
    /// <summary>
    /// Marks an invalid or unknown frame and lies outside the four frames the summary lists.
    /// </summary>
    errCoord = 4,
}
/// <summary> %距离类型 0：负方向，1：正方向</summary> 
public enum E_DistentionType_CLI
{
    negative = 0,
    forward = 1,
}
/// <summary> %IO类型 数字输入 数字输出 模拟输出 模拟输入</summary> 
public enum E_IOType_CLI
{
    DI = 0,
    DO = 1,
    AO = 2,
    AI = 3,
    /// <summary>
    /// Simulated channels start at 11, not 4, so they never overlap the physical kinds 0 to 3 and
    /// each value stays unique.
    /// </summary>
    SIM_DI = 11,
    SIM_DO = 12,
    SIM_AI = 13,
    SIM_AO = 14,
}
/// <summary> 运行模式 单步，连续</summary> 
public enum E_RunModeType_CLI
{
    /// <summary>
    /// Run modes start at 1, so 0 is not a valid run mode.
    /// </summary>
    step = 1,
    sustain = 2,
    errRunMode = 3,
}
/// <summary> 运行状态</summary> 
public enum E_RunStatusType_CLI
{
    running = 1,
    suspend = 2,
    stop = 3,
    errRunStatus = 4,
}
/// <summary> %范围类型</summary> 
public enum E_ScopeType_CLI
{
    system = 0,
    /// <summary>
    /// The @ prefix lets the keyword "global" serve as a member name.
    /// </summary>
    @global = 1,
    project = 2,
    local = 3,
}
/// <summary> 伺服状态 断电 上电 错误状态</summary> 
public enum E_ServoStatusType_CLI
{
    ServoOff = 0,
    ServoOn = 1,
    errStatus = 2,
}
/// <summary> 系统模式 手动 自动 远程 禁止 混合 API</summary> 
public enum E_SysModeType_CLI
{
    manualMode = 0,
    autoMode = 1,
    remoteMode = 2,
    banMode = 3,
    mutil = 4,
    API = 5,
    errSysMode = 6,
}
/// <summary> 用户坐标系类型</summary> 
public enum E_UserCoordType_CLI
{
    UsrCoord = 0,
    ExtCoord = 1,
}
/// <summary> %值类型</summary> 
public enum E_VarType_CLI
{
    OtherType = 0,
    intType = 1,
    realType = 2,
    aposType = 3,
    cposType = 4,
    strType = 5,
    RealIntArray = 6,
    tooType = 7,
    userType = 8,
    SpeedType = 9,
    ExtTcpType = 10,
    CposArray = 11,
    AposArray = 12,
}

}
