/*
 * Employee base data with an optional department navigation and an optional bound system user.
 * BindUserName is a plain column next to BindUserId, not a navigation, so it is never loaded from
 * the user record.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 员工，可绑定一个系统用户
/// </summary>
[SugarTable("Bd_Employee", "员工")]
public class BdEmployee : EsBdEntityBase
{
    [SugarColumn(ColumnDescription = "部门Id", IsNullable = true)]
    public long? DepartmentId { get; set; }

    [SugarColumn(ColumnDescription = "部门")]
    [Navigate(NavigateType.OneToOne, nameof(DepartmentId))]
    public BdDepartment Department { get; set; }

    [SugarColumn(ColumnDescription = "绑定用户Id", IsNullable = true)]
    public long? BindUserId { get; set; }

    [SugarColumn(ColumnDescription = "绑定用户姓名", Length = 64, IsNullable = true)]
    public string BindUserName { get; set; }

    [SugarColumn(ColumnDescription = "员工任岗编码", Length = 64, IsNullable = true)]
    public string? JobNumber { get; set; }
}
