/*
 * Gives bill entities a common header on top of EntityTenant: number, date, status, memo, and who
 * approved or voided the bill and when. All properties are virtual, so derived bills can override
 * them.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 单据实体基类：单据编号、日期、单据状态，审核与作废的操作人和时间
/// </summary>
public abstract class BillEntityBase : EntityTenant
{
    [SugarColumn(ColumnDescription = "单据编号", Length = 64, IsNullable = true)]
    public virtual string BillNo { get; set; }

    [SugarColumn(ColumnDescription = "单据日期", IsNullable = true)]
    public virtual DateTime? Date { get; set; }

    /// <summary>
    /// Stored as the DocumentStatus enum and not nullable, so a new bill starts at that enum's zero
    /// value.
    /// </summary>
    [SugarColumn(ColumnDescription = "单据状态")]
    public virtual DocumentStatus DocumentStatus { get; set; }

    [SugarColumn(ColumnDescription = "备注", Length = 512, IsNullable = true)]
    public virtual string Memo { get; set; }

    /// <summary>
    /// Approval time, user id and user name are separate nullable columns, and nothing here ties
    /// them to DocumentStatus.
    /// </summary>
    [SugarColumn(ColumnDescription = "审核时间", IsNullable = true)]
    public virtual DateTime? ApproveTime { get; set; }

    [SugarColumn(ColumnDescription = "审核者Id", IsNullable = true)]
    public virtual long? ApproveUserId { get; set; }

    [SugarColumn(ColumnDescription = "审核者姓名", Length = 64, IsNullable = true)]
    public virtual string ApproveUserName { get; set; }

    /// <summary>
    /// IsCancel is a flag kept apart from DocumentStatus, so voiding does not change the status
    /// column; the cancel fields record who voided the bill and when.
    /// </summary>
    [SugarColumn(ColumnDescription = "是否作废")]
    public virtual bool IsCancel { get; set; }

    [SugarColumn(ColumnDescription = "作废时间", IsNullable = true)]
    public virtual DateTime? CancelTime { get; set; }

    [SugarColumn(ColumnDescription = "作废者Id", IsNullable = true)]
    public virtual long? CancelUserId { get; set; }

    [SugarColumn(ColumnDescription = "作废者姓名", Length = 64, IsNullable = true)]
    public virtual string CancelUserName { get; set; }
}
