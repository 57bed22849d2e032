/*
 * Stores an employee's work permit: employee number, department, position, issuer, a validity
 * window, part numbers for display and for failed parts, and the permitted materials. The
 * materials are kept as code and name lists plus a JSON copy of the bindings. The material lists
 * and the JSON use text columns, while most other strings are capped by a Length.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 员工上岗证: 员工工号、岗位、有效期与可操作的料号
/// </summary>
[SugarTable("Proj_EmpCard", "员工上岗证")]
public class ProjEmpCard : BdEntityBase
{
    [SugarColumn(ColumnDescription = "员工工号", Length = 64, IsNullable = true)]
    public string EmployeeNo { get; set; }

    [SugarColumn(ColumnDescription = "部门", Length = 128, IsNullable = true)]
    public string Department { get; set; }

    [SugarColumn(ColumnDescription = "从业岗位", Length = 128, IsNullable = true)]
    public string Position { get; set; }

    [SugarColumn(ColumnDescription = "发证单位", Length = 128, IsNullable = true)]
    public string IssuedBy { get; set; }

    /// <summary>
    /// Both ends are nullable, so either end of the validity window may be left unset.
    /// </summary>
    [SugarColumn(ColumnDescription = "有效期限开始", IsNullable = true)]
    public DateTime? ExpiryDateBegin { get; set; }

    [SugarColumn(ColumnDescription = "有效期限结束", IsNullable = true)]
    public DateTime? ExpiryDateEnd { get; set; }

    [SugarColumn(ColumnDescription = "显示料号", Length = 512, IsNullable = true)]
    public string DisplayPartNumber { get; set; }

    [SugarColumn(ColumnDescription = "不合格料号", Length = 512, IsNullable = true)]
    public string NoPassPartNumber { get; set; }

    [SugarColumn(ColumnDescription = "物料编码", ColumnDataType = "text", IsNullable = true)]
    public string MaterialNumbers { get; set; }

    [SugarColumn(ColumnDescription = "物料名称", ColumnDataType = "text", IsNullable = true)]
    public string MaterialNames { get; set; }

    /// <summary>
    /// A text column holding JSON; this class does not fix its shape.
    /// </summary>
    [SugarColumn(ColumnDescription = "绑定物料(JSON)", ColumnDataType = "text", IsNullable = true)]
    public string BindJson { get; set; }

    [SugarColumn(ColumnDescription = "上岗证Id", IsNullable = true)]
    public long? EmpCardId { get; set; }

    [SugarColumn(ColumnDescription = "物料Id", IsNullable = true)]
    public long? MaterialId { get; set; }
}
