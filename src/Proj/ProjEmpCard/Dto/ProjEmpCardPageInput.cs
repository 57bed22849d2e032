namespace Lanvirex.Application.Proj.ProjEmpCard.Dto;

/// <summary>
/// Paged search filters for permits; a null or empty field is meant to add no condition.
/// </summary>
public class ProjEmpCardPageInput : BasePageInput
{
    /// <summary>
    /// 员工工号
    /// </summary>
    public string EmployeeNo { get; set; }

    /// <summary>
    /// 姓名
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 部门
    /// </summary>
    public string Department { get; set; }

    /// <summary>
    /// 从业岗位
    /// </summary>
    public string Position { get; set; }

    /// <summary>
    /// 发证单位
    /// </summary>
    public string IssuedBy { get; set; }

    /// <summary>
    /// 有效期限开始
    /// </summary>
    public DateTime? ExpiryDateBegin { get; set; }

    /// <summary>
    /// 有效期限结束
    /// </summary>
    public DateTime? ExpiryDateEnd { get; set; }

    /// <summary>
    /// Filter on the shown part number, not on the material codes.
    /// </summary>
    public string DisplayPartNumber { get; set; }

    /// <summary>
    /// Optional creation-time range; either end may be left null.
    /// </summary>
    public DateTime? CreateTimeBegin { get; set; }
    public DateTime? CreateTimeEnd { get; set; }
    public string CreateUserName { get; set; }

}
