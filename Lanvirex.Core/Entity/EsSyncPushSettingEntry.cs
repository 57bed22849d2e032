/*
 * Defines how one external field of a pushed object gets its value: from a local property path, a
 * default value, or both.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>推送设置明细：推送对象的外部字段取本地数据的哪个属性路径（如 Entry_Material.EsNumber）</summary>
[SugarTable(null, "外部系统推送设置明细")]
public class EsSyncPushSettingEntry : EntryEntityBase
{
    [SugarColumn(ColumnDescription = "外部字段", Length = 256)]
    public string EsFieldName { get; set; }

    [SugarColumn(ColumnDescription = "本地属性路径", Length = 256, IsNullable = true)]
    public string LocalFieldName { get; set; }

    /// <summary>
    /// This is nullable text, so a field can have no fallback value.
    /// </summary>
    [SugarColumn(ColumnDescription = "默认值", Length = 256, IsNullable = true)]
    public string DefaultValue { get; set; }
}
