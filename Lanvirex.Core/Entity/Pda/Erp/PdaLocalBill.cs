/*
 * Records each handheld local bill submission by transaction, with a flag for repeat submissions.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity.Pda.Erp;

/// <summary>
/// 手持端本地单据的提交记录(按事务)
/// </summary>
[SugarTable(null, "Pda本地单据")]
public class PdaLocalBill : EntityBase
{
    /// <summary>
    /// Not unique here, so one transaction can appear in more than one row.
    /// </summary>
    public long TranId { get; set; }

    /// <summary>是否重复提交</summary>
    public bool IsRepeatCommit { get; set; }
}
