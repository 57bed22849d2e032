/*
 * Extends the lookup input with a tenant flag and an optional tenant Id.
 */
using Admin.NET.Core;

namespace Lanvirex.Application;

public class SysUserLookupInput : LookupInput
{
    /// <summary>
    /// 使用给定的租户Id
    /// </summary>
    public bool UseGivenTenantId { get; set; }

    public long? TenantId { get; set; }

}
