/*
 * Maps one line of a batch adjustment bill. The line names a source batch and a destination batch,
 * each with its own produce and expiry dates. It also carries a required area and location, a
 * single quantity, unit, owner and optional auxiliary property. Barcodes scanned for the line load
 * through BarcodeEntries by EntryId. Derived Number and Name helpers return null when their
 * navigation was not included.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>批次调整单分录</summary>
[SugarTable(null, "批次调整单分录")]
public class StkBatchAdjustEntry : EntryEntityBase
{
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public string MaterialNumber => Material?.Number;
    public string MaterialName => Material?.Name;
    /// <summary>
    /// The source batch joins BdBatchFile by its batch number text.
    /// </summary>
    [SugarColumn(Length = 100, IsNullable = true)]
    public string SrcBatchNo { get; set; }
    /// <summary>
    /// SrcBatchFile and DestBatchFile both target BdBatchFile through different string keys, so
    /// including one does not load the other.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(SrcBatchNo), nameof(BdBatchFile.BatchNo))]
    public BdBatchFile SrcBatchFile { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? SrcProduceDate { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? SrcExpiryDate { get; set; }
    /// <summary>
    /// The destination side mirrors the source fields.
    /// </summary>
    [SugarColumn(Length = 100, IsNullable = true)]
    public string DestBatchNo { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DestBatchNo), nameof(BdBatchFile.BatchNo))]
    public BdBatchFile DestBatchFile { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? DestProduceDate { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? DestExpiryDate { get; set; }
    public long WhAreaId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WhAreaId))]
    public BdWhArea WhArea { get; set; }
    public string WhAreaNumber => WhArea?.Number;
    public string WhAreaName => WhArea?.Name;
    public long WhLocId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WhLocId))]
    public BdWhLoc WhLoc { get; set; }
    public string WhLocNumber => WhLoc?.Number;
    public string WhLocName => WhLoc?.Name;
    [SugarColumn(IsNullable = true)]
    public long? ContainerId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(ContainerId))]
    public BdContainer Container { get; set; }
    public string ContainerNumber => Container?.Number;
    /// <summary>
    /// One quantity serves both batches; there is no separate destination quantity.
    /// </summary>
    public decimal Qty { get; set; }
    public long UnitId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }
    public string UnitNumber => Unit?.Number;
    public string UnitName => Unit?.Name;
    public long OwnerId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(OwnerId))]
    public BdOwner Owner { get; set; }
    public string OwnerNumber => Owner?.Number;
    public string OwnerName => Owner?.Name;
    [SugarColumn(IsNullable = true)]
    public long? AuxPropValueId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(AuxPropValueId))]
    public BdAuxPropValue AuxPropValue { get; set; }
    public string AuxPropValueNumber => AuxPropValue?.Number;
    public string AuxPropValueName => AuxPropValue?.Name;
    [SugarColumn(Length = 500, IsNullable = true)]
    public string EntryMemo { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string EsEntryId { get; set; }
    /// <summary>
    /// Matches StkBatchAdjustBarcodeEntry.RelEntryId to this line's EntryId.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(StkBatchAdjustBarcodeEntry.RelEntryId), nameof(EntryId))]
    public List<StkBatchAdjustBarcodeEntry> BarcodeEntries { get; set; }
}
