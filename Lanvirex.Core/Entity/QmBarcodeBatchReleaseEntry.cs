/*
 * One barcode on a batch release bill, with the quantity applied for and both the Id and the bill
 * number of the source MI bill and inspection bill.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>条码批量放行单明细</summary>
[SugarTable(null, "条码批量放行单明细")]
public class QmBarcodeBatchReleaseEntry : EntryEntityBase
{
    public long BarcodeId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(BarcodeId))]
    public BdBarcode Barcode { get; set; }
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public long? ApplyOperId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(ApplyOperId))]
    public EngOper ApplyOper { get; set; }
    /// <summary>
    /// Not a column: it reads the name from ApplyOper and is null when ApplyOperId is null or the
    /// navigation was not loaded.
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public string ApplyOperName => ApplyOper?.Name;
    public decimal ApplyQty { get; set; }
    public long MiId { get; set; }
    public string MiBillNo { get; set; }
    public long InspectId { get; set; }
    public string InspectBillNo { get; set; }
}
