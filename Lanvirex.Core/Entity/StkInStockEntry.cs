/*
 * Holds one line of an other-inbound bill. The line names the material, batch and dates that
 * arrive, an optional source area and location, a required destination area and location, and the
 * quantity, unit, owner, container and aux value. Id columns are what is stored. The paired
 * navigation properties and the *Number and *Name shortcuts read the related master rows only
 * after SqlSugar loads them. Source bill and task columns record what the line came from, and
 * BarcodeEntries gathers the scanned barcodes booked against it.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>其他入库单分录</summary>
[SugarTable(null, "其他入库单分录")]
public class StkInStockEntry : EntryEntityBase
{
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    /// <summary>
    /// These shortcuts use the null-conditional operator, so they return null instead of throwing
    /// when Material was not included in the query.
    /// </summary>
    public string MaterialNumber => Material?.Number;
    public string MaterialName => Material?.Name;
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BatchNo { get; set; }
    /// <summary>
    /// Joins this line's BatchNo text to BdBatchFile.BatchNo instead of to the batch file's primary
    /// key, so a batch file is matched by number alone.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(BatchNo), nameof(BdBatchFile.BatchNo))]
    public BdBatchFile BatchFile { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? ProduceDate { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? ExpiryDate { get; set; }
    /// <summary>
    /// The source area and location are nullable columns, while the destination pair below is
    /// required, so a line can be saved with no recorded origin but never without a destination.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public long? SrcWhAreaId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(SrcWhAreaId))]
    public BdWhArea SrcWhArea { get; set; }
    public string SrcWhAreaNumber => SrcWhArea?.Number;
    public string SrcWhAreaName => SrcWhArea?.Name;
    [SugarColumn(IsNullable = true)]
    public long? SrcWhLocId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(SrcWhLocId))]
    public BdWhLoc SrcWhLoc { get; set; }
    public string SrcWhLocNumber => SrcWhLoc?.Number;
    public string SrcWhLocName => SrcWhLoc?.Name;
    public long DestWhAreaId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DestWhAreaId))]
    public BdWhArea DestWhArea { get; set; }
    public string DestWhAreaNumber => DestWhArea?.Number;
    public string DestWhAreaName => DestWhArea?.Name;
    public long DestWhLocId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DestWhLocId))]
    public BdWhLoc DestWhLoc { get; set; }
    public string DestWhLocNumber => DestWhLoc?.Number;
    public string DestWhLocName => DestWhLoc?.Name;
    /// <summary>
    /// Qty and ReturnQty are non-nullable decimals, so an unset value is stored as 0 rather than
    /// null.
    /// </summary>
    public decimal Qty { get; set; }
    public decimal ReturnQty { get; set; }
    public long UnitId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }
    public string UnitNumber => Unit?.Number;
    public string UnitName => Unit?.Name;
    [SugarColumn(IsNullable = true)]
    public long? ContainerId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(ContainerId))]
    public BdContainer Container { get; set; }
    public string ContainerNumber => Container?.Number;
    /// <summary>
    /// The owner is required, unlike the container and aux value, which sit in nullable columns.
    /// </summary>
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
    [SugarColumn(IsNullable = true)]
    public decimal? GrossWeight { get; set; }
    [SugarColumn(IsNullable = true)]
    public decimal? PackingVolume { get; set; }
    [SugarColumn(IsNullable = true)]
    public decimal? PackingQty { get; set; }
    [SugarColumn(IsNullable = true)]
    public decimal? Price { get; set; }
    [SugarColumn(IsNullable = true)]
    public decimal? TotalPrice { get; set; }
    /// <summary>
    /// SrcBillKey through SrcTaskEntryId are all nullable and have no navigation property, so they
    /// stay plain values that trace the line back to a source bill entry or task entry.
    /// </summary>
    [SugarColumn(Length = 100, IsNullable = true)]
    public string SrcBillKey { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string SrcBillNo { get; set; }
    [SugarColumn(IsNullable = true)]
    public int? SrcBillEntrySeq { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? SrcBillId { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? SrcBillEntryId { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? SrcTaskId { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? SrcTaskEntryId { get; set; }
    [SugarColumn(Length = 500, IsNullable = true)]
    public string EntryMemo { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string EsEntryId { get; set; }
    /// <summary>
    /// Loads barcode rows whose RelEntryId equals this line's EntryId, not its Id. A barcode row
    /// must therefore carry the parent line's EntryId in RelEntryId to appear in this list.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(StkInStockBarcodeEntry.RelEntryId), nameof(EntryId))]
    public List<StkInStockBarcodeEntry> BarcodeEntries { get; set; }
}
