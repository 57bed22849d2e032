/*
 * Maps one line of an owner transfer bill: a quantity of one material and batch, held at a
 * warehouse area and location and optionally in a container, passing from a source owner to a
 * destination owner. Each id column has a OneToOne navigation that SqlSugar fills only when a
 * query includes it. The Number and Name properties read through those navigations, so they return
 * null when the navigation was not loaded. BarcodeEntries gathers the barcode rows whose
 * RelEntryId equals this line's EntryId.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>货主转换单分录</summary>
[SugarTable(null, "货主转换单分录")]
public class StkOwnerTransferEntry : EntryEntityBase
{
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    /// <summary>
    /// Read-only pass-through; null whenever Material was not included in the query, even though
    /// MaterialId is set.
    /// </summary>
    public string MaterialNumber => Material?.Number;
    public string MaterialName => Material?.Name;
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BatchNo { get; set; }
    /// <summary>
    /// Joined on the batch number text rather than on an id, so a null BatchNo or a number with no
    /// matching BdBatchFile row leaves BatchFile null.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(BatchNo), nameof(BdBatchFile.BatchNo))]
    public BdBatchFile BatchFile { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? ProduceDate { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? ExpiryDate { get; set; }
    /// <summary>
    /// Area and location are non-nullable here, so a line built in code without them stores 0
    /// rather than null.
    /// </summary>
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
    /// <summary>
    /// Nullable, so a line need not sit in a container; Container and ContainerNumber then stay
    /// null.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public long? ContainerId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(ContainerId))]
    public BdContainer Container { get; set; }
    public string ContainerNumber => Container?.Number;
    /// <summary>
    /// Quantity in the unit named by UnitId; no conversion happens in this class.
    /// </summary>
    public decimal Qty { get; set; }
    public long UnitId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }
    public string UnitNumber => Unit?.Number;
    public string UnitName => Unit?.Name;
    /// <summary>
    /// Owner the quantity leaves; DestOwnerId below is the owner it goes to, and both resolve
    /// through BdOwner.
    /// </summary>
    public long SrcOwnerId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(SrcOwnerId))]
    public BdOwner SrcOwner { get; set; }
    public string SrcOwnerNumber => SrcOwner?.Number;
    public string SrcOwnerName => SrcOwner?.Name;
    public long DestOwnerId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DestOwnerId))]
    public BdOwner DestOwner { get; set; }
    public string DestOwnerNumber => DestOwner?.Number;
    public string DestOwnerName => DestOwner?.Name;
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
    /// The child key RelEntryId is matched against this line's EntryId, not its Id, so barcodes
    /// attach to this one line rather than to the whole bill.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(StkOwnerTransferBarcodeEntry.RelEntryId), nameof(EntryId))]
    public List<StkOwnerTransferBarcodeEntry> BarcodeEntries { get; set; }
}
