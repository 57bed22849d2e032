/*
 * Log row for a colour-box check. It stores the product barcode both as an id with a navigation
 * and as text, next to the box barcode text and the report template name.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity.Prd;

/// <summary>彩盒校验记录：产品条码与彩盒条码一致时记下</summary>
[SugarTable(null, "彩盒校验记录")]
public class PrdColorBoxCheckRecord : EntityTenant
{
    public long BarcodeId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(BarcodeId))]
    public BdBarcode BarcodeEntity { get; set; }
    public string BarcodeCode { get; set; }
    public string BoxBarcodeCode { get; set; }
    public string ReportTemplateName { get; set; }
    public DateTime VerificationTime { get; set; }
}
