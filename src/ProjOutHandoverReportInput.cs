using System;
using Admin.NET.Core;
using System.Collections.Generic;

namespace Lanvirex.Application;

/// <summary>
/// These are filters for the handover report. Every string and date is optional.
/// </summary>
public class ProjOutHandoverReportInput : BasePageInput
{
    /// <summary>
    /// 交接单号
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 工序任务单号
    /// </summary>
    public string WorkBillNo { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 产品物料编码
    /// </summary>
    public string ProductMaterialNumber { get; set; }

    /// <summary>
    /// 产品物料名称
    /// </summary>
    public string ProductMaterialName { get; set; }

    /// <summary>
    /// 工序任务单号
    /// </summary>
    public string TaskBillNo { get; set; }

    /// <summary>
    /// 单据类型
    /// </summary>
    public string BillType { get; set; }

    /// <summary>
    /// 生产班组编码
    /// </summary>
    public List<string> WorkGroup { get; set; }

    /// <summary>
    /// 生产批号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 交接单时间(起始)
    /// </summary>
    public DateTime? CreateTimeBegin { get; set; }

    /// <summary>
    /// 交接单时间(结束)
    /// </summary>
    public DateTime? CreateTimeEnd { get; set; }

    /// <summary>
    /// 工序任务更新时间(起始)
    /// </summary>
    public DateTime? DateBegin { get; set; }

    /// <summary>
    /// 工序任务更新时间(结束)
    /// </summary>
    public DateTime? DateEnd { get; set; }

    /// <summary>
    /// 工序任务更新人
    /// </summary>
    public string TaskUpdateUserName { get; set; }
}
