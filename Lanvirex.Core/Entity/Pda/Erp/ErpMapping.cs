/*
 * Links a user transaction to an ERP target bill and line, with a used flag and a count of inbound
 * processing.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity.Pda.Erp;

/// <summary>
/// 用户事务与 Erp 目标单的对应(单据头 UserTranId 指向它)
/// </summary>
[SugarTable(null, "Erp单据对应")]
public class ErpMapping : EntityBase
{
    public long UserTranId { get; set; }

    public decimal TargetBillId { get; set; }

    public decimal TargetBillEntryId { get; set; }

    [SugarColumn(IsNullable = true)]
    public string TargetBillNo { get; set; }

    public bool IsUsed { get; set; }

    /// <summary>
    /// This is a non-nullable int, so a new row starts at 0.
    /// </summary>
    public int ProcessedInCount { get; set; }
}
