namespace Ixdelia.E300T.UI.Components;

public enum ToolType
{
    Punch,
    Die
}

public enum ButtonState
{
    Show, //凸凹模按钮显示选择
    Edit //凸凹模按钮修改文本
}

/// <summary>
/// Connection state of the machine, from cable down to normal communication.
/// </summary>
public enum ConnectedStatus
{
    CableDisconnected, //连接线断开
    CommunicationError, //通讯错误
    CommunicationNormal //通讯正常
}

public enum ButtonType
{
    InputButton,
    DropDownButton
}

public enum EditMode //编辑模式
{
    Single, //单个
    Block //块
}
