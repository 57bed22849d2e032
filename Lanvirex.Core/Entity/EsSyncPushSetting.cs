/*
 * Configures one push job for a tenant: the external object to write, when it last pushed, and, in
 * Entries, which local values fill which external fields.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>外部系统推送设置：编码对应推送服务的命名 "EsType:Number"，明细为字段映射</summary>
[SugarTable(null, "外部系统推送设置")]
public class EsSyncPushSetting : EntityTenant
{
    [SugarColumn(ColumnDescription = "编码", Length = 64)]
    public string Number { get; set; }

    [SugarColumn(ColumnDescription = "名称", Length = 256, IsNullable = true)]
    public string Name { get; set; }

    [SugarColumn(ColumnDescription = "外部系统类型", Length = 64, IsNullable = true)]
    public string EsType { get; set; }

    [SugarColumn(ColumnDescription = "外部业务对象标识", Length = 256, IsNullable = true)]
    public string EsBizKey { get; set; }

    /// <summary>
    /// Unlike the pull setting's time, this is nullable, so a push setting can have no time at all.
    /// </summary>
    [SugarColumn(ColumnDescription = "最后推送时间", IsNullable = true)]
    public DateTime? LastPushTime { get; set; }

    [SugarColumn(ColumnDescription = "备注", Length = 512, IsNullable = true)]
    public string Memo { get; set; }

    /// <summary>
    /// Entries load only when the query asks for them, and they are joined where an entry's Id
    /// equals this setting's key.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(EsSyncPushSettingEntry.Id))]
    public List<EsSyncPushSettingEntry> Entries { get; set; }
}
