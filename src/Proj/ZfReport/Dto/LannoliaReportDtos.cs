using Admin.NET.Core;
using Lanvirex.Core.Enum.Zf;
#region

#endregion
namespace Lanvirex.Application.Proj.ZfReport.Dto;




/// <summary>
/// Page input for process-record reports; every filter is optional.
/// </summary>
public class ZfReportPageInput : BasePageInput
{
    /// <summary>
    ///  产线
    /// </summary>
    public string? PrdLine { get; set; }

    /// <summary>
    /// 设备名
    /// </summary>
    public string? DeviceName { get; set; }

    /// <summary>
    /// 工序名
    /// </summary>
    public string? ProcessName { get; set; }

    /// <summary>
    /// 显示序列号
    /// </summary>
    public string? Barcode { get; set; }

    /// <summary>
    /// 订单号码
    /// </summary>
    public string? MoBillNo { get; set; }
    /// <summary>
    /// 料号
    /// </summary>
    public string? MaterialNumber { get; set; }

    /// <summary>
    /// 品名
    /// </summary>
    public string? MaterialName { get; set; }
    
    /// <summary>
    /// 开始时间
    /// </summary>
    public DateTime? CreateTimeBegin { get; set; }

    /// <summary>
    /// 结束时间
    /// </summary>
    public DateTime? CreateTimeEnd { get; set; }
}

/// <summary>
/// Shared by both spot-check queries; Date matches exactly, while CreateTimeBegin and CreateTimeEnd
/// bound creation time.
/// </summary>
public class ZfSpotCheckReportPageInput  : BasePageInput
{
    /// <summary>
    /// 产线
    /// </summary>
    public ZfEquipment? Equipment {get;set;}
    
    /// <summary>
    /// 状态
    /// </summary>
    public  ZfStatus? Status {get;set;}
    /// <summary>
    /// 料号
    /// </summary>
    public string? PartNumber {get;set;}
    
    /// <summary>
    /// 日期
    /// </summary>
    public DateTime? Date {get;set;}
    
    
    /// <summary>
    /// 开始时间
    /// </summary>
    public DateTime? CreateTimeBegin { get; set; }

    /// <summary>
    /// 结束时间
    /// </summary>
    public DateTime? CreateTimeEnd { get; set; }
    
    /// <summary>
    /// Matched as a substring against the record's Barcodes or the log's Barcode.
    /// </summary>
    public  string? Barcode {get;set;}


}
