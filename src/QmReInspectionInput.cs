using Admin.NET.Core;

namespace Lanvirex.Application;

/// <summary>
/// Paging filter for batches due for re-inspection; paging fields come from BasePageInput. Each
/// criterion is nullable, so a null or empty value can be treated as no filter, and a null
/// NextInspectionDate leaves the due-date criterion unset.
/// </summary>
public class QmReInspectionInput : BasePageInput
{
    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 是否电镀物料
    /// </summary>
    public bool? IsPlated { get; set; }

    /// <summary>
    /// 库位编码
    /// </summary>
    public string WhLocNumber { get; set; }

    /// <summary>
    /// 库位名称
    /// </summary>
    public string WhLocName { get; set; }

    /// <summary>
    /// 下次质检日期
    /// </summary>
    public DateTime? NextInspectionDate { get; set; }

    /// <summary>
    /// 物料Id集合
    /// </summary>
    public List<long> MaterialsId { get; set; } = new();

    /// <summary>
    /// 有值时只列出今天及以前到期的
    /// </summary>
    public DateTime? InspectionDate { get; set; }
}
