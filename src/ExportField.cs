using Magicodes.ExporterAndImporter.Core;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application;

/// <summary>
/// 根据字段生成的动态导出模型
/// </summary>
public class ExportField
{
    /// <summary>
    /// 导出字段名称
    /// </summary>
    public string FieldName { get; set; }

    /// <summary>
    /// 字段映射路径
    /// </summary>
    public string MapPath { get; set; }

    /// <summary>
    /// 父类声明类型
    /// </summary>
    public Type DeclareType { get; set; }

    /// <summary>
    /// 字段数据类型
    /// </summary>
    public Type DataType { get; set; }

    /// <summary>
    /// 导出属性
    /// </summary>
    public ExporterHeaderAttribute ExporterHeader { get; set; } = new ExporterHeaderAttribute();

    /// <summary>
    /// Used for debugging output.
    /// </summary>
    public override string ToString()
    {
        return $"{FieldName}, {ExporterHeader.DisplayName}, MapPath: {MapPath}";
    }

    /// <summary>
    /// 获取列索引
    /// </summary>
    /// <returns></returns>
    public int GetColumnIndex()
    {
        return ExporterHeader.ColumnIndex;
    }

    /// <summary>
    /// 设置列索引
    /// </summary>
    /// <param name="columnIndex"></param>
    /// <returns></returns>
    public ExportField SetColumnIndex(int columnIndex)
    {
        // This value drives column order in the export.
        ExporterHeader.ColumnIndex = columnIndex;
        return this;
    }

    /// <summary>
    /// 获取是否忽略
    /// </summary>
    /// <returns></returns>
    public bool GetIsIgnore()
    {
        return ExporterHeader.IsIgnore;
    }

    /// <summary>
    /// 设置是否忽略
    /// </summary>
    /// <param name="isIgnore"></param>
    /// <returns></returns>
    public ExportField SetIsIgnore(bool isIgnore)
    {
        // Ignored fields stay on the model but are left out of the export.
        ExporterHeader.IsIgnore = isIgnore;
        return this;
    }
}
