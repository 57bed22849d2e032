/*
 * Maps one external field to one local field under a pull setting.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>拉取设置明细：外部字段到本地属性的映射（IsEntry 为明细对象的属性）</summary>
[SugarTable(null, "外部系统拉取设置明细")]
public class EsSyncPullSettingEntry : EntryEntityBase
{
    [SugarColumn(ColumnDescription = "是否明细字段")]
    public bool IsEntry { get; set; }

    [SugarColumn(ColumnDescription = "本地字段", Length = 128)]
    public string LocalFieldName { get; set; }

    [SugarColumn(ColumnDescription = "外部字段", Length = 256)]
    public string EsFieldName { get; set; }

    /// <summary>
    /// A nullable reference to another pull setting, stored as text of up to 128 characters rather
    /// than as a key.
    /// </summary>
    [SugarColumn(ColumnDescription = "引用拉取设置", Length = 128, IsNullable = true)]
    public string? RefPullSettingNumber { get; set; }
}
