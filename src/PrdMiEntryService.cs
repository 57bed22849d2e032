/*
 * Defines two request and view shapes for production process entries. The first pairs an entry id
 * with a planned execution quantity. The second wraps a PrdMiEntry with executable and dispatched
 * quantity totals, plus first-process and last-process flags that start as false.
 */
using Furion.DependencyInjection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;
using System.Data.Common;
using Yitter.IdGenerator;

namespace Lanvirex.Application;

public class PrdOperReportStartWorkQtyInput
{
    /// <summary>
    /// 生产加工单ID
    /// </summary>
    public long EntryId { get; set; }

    /// <summary>
    /// 计划执行数量
    /// </summary>
    public decimal ExecQty { get; set; }
}

/// <summary>
/// 加工单详情
/// </summary>
public class PrdMiEntryInfo
{
    public PrdMiEntry MiEntry { get; set; }

    public decimal CanExecQty { get; set; }

    public decimal TotalDispatchQty { get; set; }



    /// <summary>
    /// 是否为第一工序
    /// </summary>
    public bool IsFirstProcess { get; set; } = false;

    /// <summary>
    /// 是否为最后工序
    /// </summary>
    public bool IsLastProcess { get; set; } = false;

}
