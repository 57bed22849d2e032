/*
 * Maps one line of a receiving bill: material, batch and dates, an optional area and location, a
 * set of quantity columns, unit, owner, optional container and auxiliary property value, packing
 * and price figures, and a link back to a source bill line. Number and Name helpers read through
 * OneToOne navigations that SqlSugar fills only on request, so they are null otherwise.
 * BarcodeEntries gathers scanned barcodes whose RelEntryId equals this line's EntryId.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>收货单分录</summary>
[SugarTable(null, "收货单分录")]
public class StkReceiveEntry : EntryEntityBase
{
    public StkReceiveEntryStatus EntryStatus { get; set; }
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public string MaterialNumber => Material?.Number;
    public string MaterialName => Material?.Name;
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BatchNo { get; set; }
    /// <summary>
    /// Joined on the batch number string, so a null or unmatched BatchNo gives a null BatchFile.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(BatchNo), nameof(BdBatchFile.BatchNo))]
    public BdBatchFile BatchFile { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? ProduceDate { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? ExpiryDate { get; set; }
    /// <summary>
    /// Area and location are nullable here, whereas owner transfer and transfer lines require them,
    /// so a receiving line can be saved with no place set.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public long? WhAreaId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WhAreaId))]
    public BdWhArea WhArea { get; set; }
    public string WhAreaNumber => WhArea?.Number;
    public string WhAreaName => WhArea?.Name;
    [SugarColumn(IsNullable = true)]
    public long? WhLocId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WhLocId))]
    public BdWhLoc WhLoc { get; set; }
    public string WhLocNumber => WhLoc?.Number;
    public string WhLocName => WhLoc?.Name;
    /// <summary>
    /// Qty, AuxQty and the quantities from ReceiveQty through MadeQty are separate stored decimals;
    /// none is computed from the others in this class, e.g. RemainInQty is not worked out from Qty
    /// and InQty here, so code that changes one must set the related ones itself.
    /// </summary>
    public decimal Qty { get; set; }
    public decimal AuxQty { get; set; }
    public decimal ReceiveQty { get; set; }
    public decimal CheckQty { get; set; }
    public decimal RefuseQty { get; set; }
    public decimal InQty { get; set; }
    public decimal RemainInQty { get; set; }
    public decimal ReturnQty { get; set; }
    public decimal MadeQty { get; set; }
    /// <summary>
    /// Unit that the quantity columns above are expressed in.
    /// </summary>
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
    /// Owner is required on every line; OwnerNumber and OwnerName stay null until Owner is loaded.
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
    /// <summary>
    /// Packing and weight figures are nullable and not filled by this class.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public decimal? GrossWeight { get; set; }
    [SugarColumn(IsNullable = true)]
    public decimal? PackingVolume { get; set; }
    [SugarColumn(IsNullable = true)]
    public decimal? PackingQty { get; set; }
    /// <summary>
    /// Price and TotalPrice are both stored; TotalPrice is not derived from Price and Qty here.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public decimal? Price { get; set; }
    [SugarColumn(IsNullable = true)]
    public decimal? TotalPrice { get; set; }
    /// <summary>
    /// The five SrcBill columns are all nullable, so a line may have no source bill at all.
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
    [SugarColumn(Length = 500, IsNullable = true)]
    public string EntryMemo { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string EsEntryId { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string NoticeEsBillNo { get; set; }
    /// <summary>
    /// The child key RelEntryId is matched against this line's EntryId, not its Id.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(StkReceiveBarcodeEntry.RelEntryId), nameof(EntryId))]
    public List<StkReceiveBarcodeEntry> BarcodeEntries { get; set; }
}
