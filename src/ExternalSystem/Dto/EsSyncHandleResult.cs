using Furion.DependencyInjection;

namespace Lanvirex.Application.ExternalSystem.Dto;

/// <summary>
/// 推送同步的结果对象（因为批次处理的关系，这里保存下来的结果不是针对单张单据，而是针对该批次里的所有单据）
/// </summary>
/// <remarks>
/// 参考以下代码，以加深理解。
/// <code>
/// // 单张单据的推送逻辑里要返回这个结果对象的话，应该照下面的代码这样
/// return new EsSyncHandleResult[]
/// {
///     new EsSyncHandleResult(
///         es.SettingNumber,
///         es.BizKey,
///         billToken.Parent.BillNo,
///         targetBizBill.BillNo,
///         status,
///         "推送到其它业务系统成功。"
///     )
/// };
/// </code>
/// </remarks>
[SuppressSniffer]
public class EsSyncHandleResult
{
    /// <summary>
    /// Stores every argument as given with no checks, so null or empty values pass through; one
    /// instance describes the whole batch, not a single bill.
    /// </summary>
    public EsSyncHandleResult(string settingNumber, string esBizKey, string billNo, string targetBillNo, EsSyncHandleStatus status, string message)
    {
        // Assignment order has no effect; the parameter list order differs from the property
        // declaration order, so positional callers must follow the constructor.
        this.SettingNumber  = settingNumber;
        this.EsBizKey = esBizKey;
        this.BillNo = billNo;
        this.TargetBillNo = targetBillNo;
        this.Status = status;
        this.Message = message;
    }

    /// <summary>
    /// 对应的设置编号
    /// </summary>
    public string SettingNumber { get; set; }

    /// <summary>
    /// 对应的业务编号
    /// </summary>
    public string EsBizKey { get; set; }

    /// <summary>
    /// 来源单据号
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 同步后单据号
    /// </summary>
    public string TargetBillNo { get; set; }

    /// <summary>
    /// 返回消息
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// 同步结果的枚举型值
    /// </summary>
    public EsSyncHandleStatus Status { get; set; }
}
