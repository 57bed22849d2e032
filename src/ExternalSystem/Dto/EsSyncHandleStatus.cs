namespace Lanvirex.Application.ExternalSystem.Dto;

/// <summary>
/// 同步处理结果
/// </summary>
public enum EsSyncHandleStatus
{
    /// <summary>成功</summary>
    Success = 0,
    /// <summary>失败</summary>
    Fail = 1,
}
