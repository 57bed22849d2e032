using Admin.NET.Core;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application;

/// <summary>
/// SysUserModel exposes Account as "Number" and RealName as "Name" in lookup rows.
/// </summary>
public class SysUserLookupOutput
{
    /// <summary>
    /// 主键
    /// </summary>
    public long Id { get;  set; }

    /// <summary>
    /// 账号
    /// </summary>
    public string Account { get; set; }

    /// <summary>
    /// 姓名
    /// </summary>
    public string RealName { get; set; }
}
