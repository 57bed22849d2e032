namespace Lanvirex.Core.Enum.Plc;

/// <summary>
/// 报警处理状态
/// </summary>
public enum OpcDataHandleStatus
{
    未处理 = 0,
    Unhandled = 未处理,
    已处理 = 1,
}
