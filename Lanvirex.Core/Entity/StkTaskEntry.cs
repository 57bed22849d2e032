/*
 * Maps one line of a task: a material and batch moving from an optional source area, location and
 * container to an optional destination, with planned, executed, remaining and released quantities,
 * owner, packing and price figures, and links to a source bill line and to two related ids. It
 * also stores whether location or batch may be replaced, who closed the line by hand and when, and
 * which allocation rule was used. Number and Name helpers are null unless their navigations were
 * loaded.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>任务单分录</summary>
[SugarTable(null, "任务单分录")]
public class StkTaskEntry : EntryEntityBase
{
    public StkTaskEntryStatus EntryStatus { get; set; }
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public string MaterialNumber => Material?.Number;
    public string MaterialName => Material?.Name;
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BatchNo { get; set; }
    /// <summary>
    /// Joined on the batch number string, so a null BatchNo leaves BatchFile null.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(BatchNo), nameof(BdBatchFile.BatchNo))]
    public BdBatchFile BatchFile { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? ProduceDate { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? ExpiryDate { get; set; }
    /// <summary>
    /// All source and destination area, location and container ids are nullable, so a line may name
    /// only a source, only a destination, or neither.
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
    [SugarColumn(IsNullable = true)]
    public long? DestWhAreaId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DestWhAreaId))]
    public BdWhArea DestWhArea { get; set; }
    public string DestWhAreaNumber => DestWhArea?.Number;
    public string DestWhAreaName => DestWhArea?.Name;
    [SugarColumn(IsNullable = true)]
    public long? DestWhLocId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DestWhLocId))]
    public BdWhLoc DestWhLoc { get; set; }
    public string DestWhLocNumber => DestWhLoc?.Number;
    public string DestWhLocName => DestWhLoc?.Name;
    [SugarColumn(IsNullable = true)]
    public long? SrcContainerId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(SrcContainerId))]
    public BdContainer SrcContainer { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? DestContainerId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DestContainerId))]
    public BdContainer DestContainer { get; set; }
    /// <summary>
    /// Qty, ExecQty and RemainExecQty are separate stored columns; this class does not derive one
    /// from the others, e.g. with Qty 10 and ExecQty 4 RemainExecQty holds whatever was last
    /// written, not 6, unless the writing code sets it.
    /// </summary>
    public decimal Qty { get; set; }
    public decimal ExecQty { get; set; }
    public decimal RemainExecQty { get; set; }
    /// <summary>被释放锁定数量</summary>
    public decimal ReleaseLockQty { get; set; }
    /// <summary>源单明细数量</summary>
    [SugarColumn(IsNullable = true)]
    public decimal? SrcBillEntryQty { get; set; }
    /// <summary>
    /// Unit for the quantity columns above.
    /// </summary>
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
    /// <summary>
    /// Packing and price figures are nullable and not computed here.
    /// </summary>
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
    /// Source line sequence and id are nullable, so a task line need not come from a source bill
    /// line.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public int? SrcBillEntrySeq { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? SrcBillEntryId { get; set; }
    /// <summary>
    /// RelLockInvId and RelPreInInvId are bare nullable ids with no navigation.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public long? RelLockInvId { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? RelPreInInvId { get; set; }
    /// <summary>
    /// Both flags are non-nullable bools and are false unless set.
    /// </summary>
    public bool IsAllowLocReplace { get; set; }
    public bool IsAllowBatchNoReplace { get; set; }
    /// <summary>
    /// Close time, user id and user name are each nullable, and nothing in this class sets them
    /// together.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public DateTime? ManualCloseTime { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? ManualCloseUserId { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string ManualCloseUserName { get; set; }
    [SugarColumn(Length = 500, IsNullable = true)]
    public string EntryMemo { get; set; }
    /// <summary>使用的分配规则编码</summary>
    [SugarColumn(Length = 100, IsNullable = true)]
    public string UsedRuleNumber { get; set; }
    /// <summary>使用的分配规则名称</summary>
    [SugarColumn(Length = 100, IsNullable = true)]
    public string UsedRuleName { get; set; }
}
