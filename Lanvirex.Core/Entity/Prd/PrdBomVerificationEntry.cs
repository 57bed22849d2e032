/*
 * One material line of a BOM check, holding the quantities to check, the check progress, the
 * status, the operator and the time.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity.Prd;

/// <summary>制令单物料核对明细</summary>
[SugarTable(null, "制令单物料核对明细")]
public class PrdBomVerificationEntry : EntryEntityBase
{
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    /// <summary>
    /// OrderQty, Qty and PerQty are non-nullable, but the checked quantity below is nullable, so
    /// null there is not the same as zero.
    /// </summary>
    public decimal OrderQty { get; set; }
    /// <summary>应核对数量</summary>
    public decimal Qty { get; set; }
    public decimal PerQty { get; set; }
    /// <summary>已核对数量</summary>
    public decimal? ValidateQty { get; set; }
    public bool IsVerified { get; set; }
    public BOMVerificationStatus Status { get; set; }
    /// <summary>
    /// Operator and time are nullable, so an entry can exist with neither set.
    /// </summary>
    public long? OpUserId { get; set; }
    public DateTime? VerificationTime { get; set; }
    public string Memo { get; set; }
}
