/*
 * Abstract base for master-data tables, built on the tenant entity base. It adds a code, name and
 * description, plus three sets of audit columns: disabling, approval and cancellation each record
 * a time, a user Id and a user name. Disabling and cancellation also have a NOT NULL flag. Every
 * property is virtual, so a subclass can override any of them.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 基础资料实体基类：编码、名称、描述，禁用、审核与作废的操作人和时间
/// </summary>
public abstract class BdEntityBase : EntityTenant
{
    [SugarColumn(ColumnDescription = "编码", Length = 64, IsNullable = true)]
    public virtual string Number { get; set; }

    [SugarColumn(ColumnDescription = "名称", Length = 256, IsNullable = true)]
    public virtual string Name { get; set; }

    [SugarColumn(ColumnDescription = "描述", Length = 512, IsNullable = true)]
    public virtual string Description { get; set; }

    [SugarColumn(ColumnDescription = "禁用时间", IsNullable = true)]
    public virtual DateTime? ForbiddenTime { get; set; }

    [SugarColumn(ColumnDescription = "禁用者Id", IsNullable = true)]
    public virtual long? ForbiddenUserId { get; set; }

    [SugarColumn(ColumnDescription = "禁用者姓名", Length = 64, IsNullable = true)]
    public virtual string ForbiddenUserName { get; set; }

    [SugarColumn(ColumnDescription = "是否禁用")]
    public virtual bool IsForbid { get; set; }

    /// <summary>
    /// Approval has no boolean flag among these columns, unlike IsForbid and IsCancel.
    /// </summary>
    [SugarColumn(ColumnDescription = "审核时间", IsNullable = true)]
    public virtual DateTime? ApproveTime { get; set; }

    [SugarColumn(ColumnDescription = "审核者Id", IsNullable = true)]
    public virtual long? ApproveUserId { get; set; }

    [SugarColumn(ColumnDescription = "审核者姓名", Length = 64, IsNullable = true)]
    public virtual string ApproveUserName { get; set; }

    [SugarColumn(ColumnDescription = "作废时间", IsNullable = true)]
    public virtual DateTime? CancelTime { get; set; }

    [SugarColumn(ColumnDescription = "作废者Id", IsNullable = true)]
    public virtual long? CancelUserId { get; set; }

    [SugarColumn(ColumnDescription = "作废者姓名", Length = 64, IsNullable = true)]
    public virtual string CancelUserName { get; set; }

    [SugarColumn(ColumnDescription = "是否作废")]
    public virtual bool IsCancel { get; set; }
}
