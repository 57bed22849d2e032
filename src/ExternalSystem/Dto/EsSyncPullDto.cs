using Admin.NET.Core;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.ExternalSystem.Dto;

/// <summary>
/// 查询拉取的input（input remake，适用于工作服务器的内部拉取）
/// </summary>
public class EsSyncPullInput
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
/// 查询拉取的input（input remake，适用于工作服务器的内部拉取，后续将代替原EsSyncPUllInput）
/// </summary>
public class EsSyncPullInput2: EsSyncPullInput
{
    /// <summary>
    /// Source bill number used to narrow an internal pull; left null, only the time window and
    /// inherited settings apply.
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
/// 拉取单据的结果
/// </summary>
public class EsSyncPullResult
{
    /// <summary>
    /// 业务编号
    /// </summary>
    public string BizKey { get; set; }

    /// <summary>
    /// 查询参数（目前是注入的对象序列化后的文本内容，便于外部查看自己提交的是啥）
    /// </summary>
    public string Param { get; set; }

    /// <summary>
    /// 查询结果
    /// </summary>
    public IList<Dictionary<string, object?>> Result { get; set; }
}
