using Lanvirex.Application.ExternalSystem.Dto;

namespace Lanvirex.Application.ExternalSystem;

/// <summary>
/// 外部系统推送服务：按命名 "EsType:SettingNumber" 注册
/// </summary>
public interface IEsSyncPushService
{
    /// <summary>推送上一次推送时间之后的单据</summary>
    Task<List<EsSyncHandleResult>> PushByLastPushTime();

    /// <summary>按时间区间或单号推送</summary>
    Task<List<EsSyncHandleResult>> Push(DateTime? queryBeginTime = null, DateTime? queryEndTime = null, IList<string>? queryBillNos = null);
}
