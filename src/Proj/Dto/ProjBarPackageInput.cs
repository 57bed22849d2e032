/*
 * Extends the base barcode paging filter with customer short name, ASN, a nullable sync-status
 * flag and an update-time range.
 */
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Proj.Dto;

/// <summary>
/// 条码分页输入
/// </summary>
public class ProjBarPackageInput : BarPackageInput
{
    /// <summary>
    /// 客户简称
    /// </summary>
    public string CustShortName { get; set; }

    public string Asn { get; set; }
    /// <summary>
    /// 是否同步asn成功
    /// </summary>
    public SyncAlnedorType? IsSendAsn { get; set; }
    /// <summary>
    /// Virtual, so a derived input can override these two bounds.
    /// </summary>
    public virtual DateTime? UpdateTimeBegin { get; set; }
    public virtual DateTime? UpdateTimeEnd { get; set; }
}
