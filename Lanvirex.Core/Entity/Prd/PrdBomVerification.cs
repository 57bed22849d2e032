/*
 * Header of a BOM check for one PrdMi, reached through PrdMiId. Its lines are
 * PrdBomVerificationEntry rows, and its scans are PrdBomVerificationBarcodeRecord rows.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity.Prd;

/// <summary>制令单物料核对：按 BOM 逐个扫描领到的物料条码</summary>
[SugarTable(null, "制令单物料核对")]
public class PrdBomVerification : BillEntityBase
{
    public long PrdMiId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(PrdMiId))]
    public PrdMi PrdMi { get; set; }
    public bool IsVerified { get; set; }
    public bool IsValidateBom { get; set; }
    /// <summary>
    /// SqlSugar fills this list only when a query includes it. It matches each entry's Id against
    /// this header's key.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(PrdBomVerificationEntry.Id))]
    public List<PrdBomVerificationEntry> Entries { get; set; }
}
