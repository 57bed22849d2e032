using System;
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

/// <summary>
/// 线边退料单输入参数
/// </summary>
public class StkReturnLineSideInput : BasePageInput
{
    /// <summary>
    /// 单据编号
    /// </summary>
    public string BillNo { get; set; }
    /// <summary>
    /// 审核状态
    /// </summary>
    public DocumentStatus? DocumentStatus { get; set; }
    /// <summary>
    /// 日期开始
    /// </summary>
    public DateTime? DateBegin { get; set; }
    /// <summary>
    /// 日期结束
    /// </summary>
    public DateTime? DateEnd { get; set; }
    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }
    /// <summary>
    /// 条码
    /// </summary>
    public string Barcode { get; set; }
    /// <summary>
    /// 批次号
    /// </summary>
    public string BatchNo { get; set; }
    /// <summary>
    /// 是否打印
    /// </summary>
    public PrintStatus? IsPrinted { get; set; }
    /// <summary>
    /// 单据备注
    /// </summary>
    public string Memo { get; set; }
    /// <summary>
    /// 单据行备注
    /// </summary>
    public string EntryMemo { get; set; }
}
