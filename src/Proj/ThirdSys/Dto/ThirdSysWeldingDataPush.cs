using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Proj.ThirdSys.Dto;

/// <summary>
/// Wrapper for one welding push call. Data is not initialised and stays null when the body omits
/// it.
/// </summary>
public class ThirdSysWeldingDataPushInput
{
    /// <summary>
    /// 数据对象
    /// </summary>
    public List<ThirdSysWeldingDataPush> Data { get; set; }
}

/// <summary>
/// One pushed welding record inheriting ProjWeldingData. These private redeclarations shadow the
/// base members only within this class. The inherited public properties stay reachable from
/// outside.
/// </summary>
public class ThirdSysWeldingDataPush : ProjWeldingData
{
    /// <summary>
    /// 主键ID
    /// </summary>
    new long Id { get; set; }

    /// <summary>
    /// 创建者Id
    /// </summary>
    new long? CreateUserId { get; set; }

    /// <summary>
    /// 创建者账号
    /// </summary>
    new string CreateUser { get; set; }

    /// <summary>
    /// 创建者姓名
    /// </summary>
    new string CreateUserName { get; set; }

    /// <summary>
    /// 修改者Id
    /// </summary>
    new long? UpdateUserId { get; set; }

    /// <summary>
    /// 修改者账号
    /// </summary>
    new string UpdateUser { get; set; }

    /// <summary>
    /// 修改者姓名
    /// </summary>
    new string UpdateUserName { get; set; }

    /// <summary>
    /// 是否删除
    /// </summary>
    new bool IsDelete { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    new DateTime? CreateTime { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    new DateTime? UpdateTime { get; set; }

    /// <summary>
    /// 租户Id
    /// </summary>
    new long? TenantId { get; set; }

    /// <summary>
    /// 编码
    /// </summary>
    new string Number { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    new string Name { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    new string Description { get; set; }

    /// <summary>
    /// 禁用
    /// </summary>
    new bool IsForbid { get; set; }

    /// <summary>
    /// 禁用时间
    /// </summary>
    new DateTime? ForbiddenTime { get; set; }

    /// <summary>
    /// 禁用人id
    /// </summary>
    new long? ForbiddenUserId { get; set; }

    /// <summary>
    /// 禁用人姓名
    /// </summary>
    new string ForbiddenUserName { get; set; }
}
