using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Core.Extension;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application;

/// <summary>
/// 根据字段生成的动态模型
/// </summary>
public class ImportField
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
    /// 分组字段级数(用于标记分组键 -> Level 一致, 则是关联字段一组导入)
    /// </summary>
    public ushort GroupFieldLevel { get; set; }

    /// <summary>
    /// 依赖对象的类型
    /// </summary>
    public Type DependentType { get; set; }

    /// <summary>
    /// 是否依赖键字段
    /// </summary>
    public bool IsDependentKeyField { get; set; }

    /// <summary>
    /// 依赖对象另一个类型属性名(一般是其主键, 用于标记被依赖对象的导入主键)
    /// </summary>
    public string DependentTypeIdFieldName { get; set; }

    /// <summary>
    /// 依赖对象另一个类型给定的键字段(用于被依赖对象搜寻 对应的 导入主键)
    /// </summary>
    public string DependentTypeKeyFieldName { get; set; }

    /// <summary>
    /// 依赖对象另一个类型搜寻关联对象的键映射路径属性(用于被依赖对象搜寻 对应的 导入主键)
    /// </summary>
    public string DependentTypeIdMapPath { get; set; }

    /// <summary>
    /// 原始字段特性集合
    /// </summary>
    public List<Attribute> FieldAttributes { get; set; } = [];

    /// <summary>
    /// 导人特性
    /// </summary>
    public ImporterHeaderAttribute ImporterHeader { get; set; } = new ImporterHeaderAttribute();

    /// <summary>
    /// 字段数据类型
    /// </summary>
    public Type DataType { get; set; }

    public override string ToString()
    {
        // Used for debugging output; FieldAttributes may be null if it was replaced after
        // construction.
        return $"{FieldName}, {ImporterHeader.Name}, MapPath: {MapPath}, FieldOrigAttributes: {FieldAttributes?.Count ?? 0}";
    }

    /// <summary>
    /// 是否必须
    /// </summary>
    /// <returns></returns>
    public bool GetRequired()
    {
        // A field counts as required only when a RequiredAttribute is present in FieldAttributes.
        return FieldAttributes.OfType<RequiredAttribute>().Any();
    }

    /// <summary>
    /// 设置是否必须
    /// </summary>
    /// <param name="isRequired"></param>
    /// <returns></returns>
    public ImportField SetRequired(bool isRequired)
    {
        // Only the first RequiredAttribute is removed, so duplicates would keep the field
        // required.
        var requiredAttribute = FieldAttributes.OfType<RequiredAttribute>().FirstOrDefault();
        if (isRequired)
        {
            if (requiredAttribute == null)
            {
                FieldAttributes.Add(new RequiredAttribute());
            }
        }
        else
        {
            if (requiredAttribute != null)
            {
                FieldAttributes.Remove(requiredAttribute);
            }

            // Primitives, DateTime and Decimal are made nullable so an empty optional cell binds
            // as null. DateTimeOffset and enums are not in this check.
            if (DataType.IsPrimitive || DataType.Name == "DateTime" || DataType.Name == "Decimal")
            {
                DataType = DataType.IsNullable() ? DataType : (typeof(Nullable<>).MakeGenericType(DataType));
            }
        }
        return this;
    }

    /// <summary>
    /// 获取列索引
    /// </summary>
    /// <returns></returns>
    public int GetColumnIndex()
    {
        return ImporterHeader.ColumnIndex;
    }

    /// <summary>
    /// 设置列索引
    /// </summary>
    /// <param name="columnIndex"></param>
    /// <returns></returns>
    public ImportField SetColumnIndex(int columnIndex)
    {
        ImporterHeader.ColumnIndex = columnIndex;
        return this;
    }

    /// <summary>
    /// 获取是否忽略
    /// </summary>
    /// <returns></returns>
    public bool GetIsIgnore()
    {
        return ImporterHeader.IsIgnore;
    }

    /// <summary>
    /// 设置是否忽略
    /// </summary>
    /// <param name="isIgnore"></param>
    /// <returns></returns>
    public ImportField SetIsIgnore(bool isIgnore)
    {
        ImporterHeader.IsIgnore = isIgnore;
        return this;
    }
}
