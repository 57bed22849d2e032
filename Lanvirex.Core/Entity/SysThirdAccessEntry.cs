/*
 * Binds one third-party account name to a local user id; both columns are required.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>第三方账号绑定</summary>
[SugarTable("Sys_ThirdAccessEntry", "第三方账号绑定")]
public class SysThirdAccessEntry : EntryEntityBase
{
    [SugarColumn(ColumnDescription = "第三方账号", Length = 128)]
    public string ThirdUserAccount { get; set; }

    [SugarColumn(ColumnDescription = "绑定用户Id")]
    public long BindUserId { get; set; }
}
