using Admin.NET.Core;

namespace Lanvirex.Application.ExternalSystem.Dto;

/// <summary>
/// 推送数据到另一个业务系统的input
/// </summary>
public class EsSyncPushInput
{
    /// <summary>
    /// 外部系统间接口配置
    /// </summary>
    public string? SettingNumber { get; set; }

    /// <summary>
    /// 外部系统间接口类型
    /// </summary>
    public string? EsType { get; set; }
}

/// <summary>
/// Same shape as the pull input, adding bill number and time window for internal pushes on top of
/// the setting and type fields.
/// </summary>
public class EsSyncPushInput2: EsSyncPushInput
{
    /// <summary>
    /// Source bill number to push; leave null to select by time window instead.
    /// </summary>
    public string? BillNo { get; set; }

    /// <summary>
    /// 开始时间
    /// </summary>
    /// <example>2020-09-01 00:00:00</example>
    public DateTime? BeginTime { get; set; }

    /// <summary>
    /// 结束时间
    /// </summary>
    /// <example>2020-09-30 23:59:59</example>
    public DateTime? EndTime { get; set; }
}

/// <summary>
/// 推送数据的结果
/// </summary>
public class EsSyncPushResult
{
    /// <summary>
    /// 业务编号
    /// </summary>
    public string BizKey { get; set; }

    /// <summary>
    /// 请求参数（目前是注入的对象序列化后的文本内容，便于外部查看自己提交的是啥）
    /// </summary>
    public string Param { get; set; }

    /// <summary>
    /// 请求结果
    /// </summary>
    public string Result { get; set; }

    /// <summary>
    /// 是否成功
    /// </summary>
    public bool IsSuccess { get; set; }

    /// <summary>
    /// 消息内容
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// 推送后目标单据Id
    /// </summary>
    public string TargetId { get; set; }

    /// <summary>
    /// 推送后目标单据号
    /// </summary>
    public string TargetBillNo { get; set; }
}

/// <summary>
/// 推送数据到另一个业务系统的参数基类
/// </summary>
public class EsBasePush
{
    /// <summary>
    /// 调用推送服务时的对应的原数据Id（主表）
    /// </summary>
    public string BillId { get; set; }

    /// <summary>
    /// 来源单据的单据编码（主表）
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 单据创建人
    /// </summary>
    public SysUser CreateUser { get; set; }
}


/// <summary>
/// 推送数据到另一个业务系统的参数基类（泛型）
/// </summary>
public class EsBasePush<T>: EsBasePush where T : class
{
    /// <summary>
    /// 数据体
    /// </summary>
    public T Data { get; set; }
}
