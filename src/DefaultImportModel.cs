/*
 * Builds a runtime type that an Excel importer can bind rows to, mirroring an entity's columns as
 * flat properties. GetImportModelType collects ImportField descriptors through
 * GetEntityImportFields. That method recurses into one-to-many child collections and expands
 * one-to-one navigations into Number/Name lookup fields via GetNavColImportFields and
 * GenNavColImportField. BeforeBuildType then adjusts the list. Each field becomes a property on an
 * emitted type, and SetPropCustomAttribute re-creates its header and validation attributes there.
 * The same ImportField list is returned beside the type so callers can map cells back through
 * MapPath and the dependency properties.
 */
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using Magicodes.IE.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Lanvirex.Core.Options;
using SqlSugar;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Reflection.Emit;

namespace Lanvirex.Application;

/// <summary>
/// 默认增删改导入动态模型
/// </summary>
public class DefaultImportModel : IImportModel
{
    /// <summary>
    /// 动态导入实体类型
    /// </summary>
    public (List<ImportField> ImportFields, Type ImportType) GetImportModelType(EntityMaintenance entityMaintenance, Type entityType, bool isUsedForTemplate)
    {
        var entityInfo = entityMaintenance.GetEntityInfo(entityType);
        // The root entity is level 1, so its own columns get indexes from 20000 and each child
        // collection starts a higher 10000 block.
        var importFields = GetEntityImportFields(entityMaintenance, entityType, "", "", 1);
        // Runs after the full list, children included, is built, so audit and ignore rules see
        // every field before any property is emitted.
        BeforeBuildType(entityInfo, importFields);

        var dynamicAssemblyName = "DynamicNamespace";
        //创建程序集
        var assemblyName = new AssemblyName(dynamicAssemblyName);
        // Each call defines a new run-only dynamic assembly, and the emitted class is named after
        // the entity, for example Order becomes OrderImport.
        var tb = AssemblyBuilder.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run)
                .DefineDynamicModule(assemblyName.Name)
                .DefineType(entityType.Name + "Import", TypeAttributes.Public);

        //创建特性
        var impAtt = CreateExcelImporterAttribute();

        // The importer attribute goes on the class itself; its settings come from the overridable
        // CreateExcelImporterAttribute.
        tb.SetCustomAttribute(Type.EmptyTypes, [], impAtt);

        //读写属性
        foreach (var importField in importFields)
        {
            // Property names come from FieldName, so child fields appear as Parent_Prop and
            // navigation fields as NavNumber or NavName.
            var prop = tb.AddProperty(importField.FieldName, importField.DataType);

            //需要写入 ColumnIndex = 0, 防止表头出现信息, 导出模板时不写入 ColumnIndex = -1
            var orgColumnIndex = importField.ImporterHeader.ColumnIndex;
            // For real imports the header attribute is emitted with ColumnIndex 0 instead of the
            // computed block index.
            if (!isUsedForTemplate)
            {
                importField.ImporterHeader.ColumnIndex = 0;
            }

            SetPropCustomAttribute(prop, importField.ImporterHeader);
            // The computed index is put back right after the attribute is emitted, so the returned
            // ImportField list keeps values like 20200 whatever isUsedForTemplate was.
            importField.ImporterHeader.ColumnIndex = orgColumnIndex;

            // Every original attribute is passed along, but SetPropCustomAttribute only emits the
            // kinds it recognises and drops the rest.
            foreach (var fAtt in importField.FieldAttributes)
            {
                SetPropCustomAttribute(prop, fAtt);
            }
        }

        // The type is sealed here; no properties can be added after CreateType.
        var dynamicType = tb.CreateType();

        return (importFields, dynamicType);
    }

    /// <summary>
    /// CreateExcelImporterAttribute
    /// </summary>
    /// <returns></returns>
    protected virtual ExcelImporterAttribute CreateExcelImporterAttribute()
    {
        // IsLabelingError is switched on for every generated type unless a subclass overrides this
        // method.
        ExcelImporterAttribute attr = new()
        {
            IsLabelingError = true
        };
        return attr;
    }

    /// <summary>
    /// 类型构建前处理
    /// </summary>
    /// <param name="importFields"></param>
    protected virtual void BeforeBuildType(EntityInfo entityInfo, List<ImportField> importFields)
    {
        // Matched by exact FieldName, so only root-level audit columns are caught; a child field
        // such as Entries_CreateTime keeps its settings.
        var aduitFields = new List<string>
        {
            "TenantId",
            "IsDelete",
            "CreateTime",
            "CreateUserId",
            "CreateUserName",
            "UpdateTime",
            "UpdateUserId",
            "UpdateUserName",
            "ForbiddenTime",
            "ForbiddenUserId",
            "ForbiddenUserName",
            "IsForbid",
            "ApproveTime",
            "ApproveUserId",
            "ApproveUserName",
            "CancelTime",
            "CancelUserId",
            "CancelUserName",
            "IsCancel",
        };
        foreach (var importField in importFields)
        {
            if (aduitFields.Any(u => importField.FieldName == u))
            {
                // SetRequired(false) also turns primitive, DateTime and Decimal field types into
                // their nullable form, so empty cells in these columns can still bind.
                importField.SetRequired(false).SetIsIgnore(true);
            }
            // The check compares exact types, so an attribute derived from SugarColumn is not
            // treated as one here.
            if (importField.FieldAttributes.Any(u => u.GetType() == typeof(SugarColumn)))
            {
                var att = (SugarColumn)importField.FieldAttributes.First(u => u.GetType() == typeof(SugarColumn));
                if (att.IsIgnore)
                {
                    importField.SetRequired(false).SetIsIgnore(true);
                }
            }

            // 添加表格日期时间格式要求, 注意: 呈现的日期时间给不带 fffffff
            if (importField.DataType == typeof(DateTimeOffset) || importField.DataType == typeof(DateTime))
            {
                // Applies to both DateTime and DateTimeOffset fields, child fields included, and
                // replaces any format set earlier.
                importField.ImporterHeader.Format = "yyyy/MM/dd HH:mm:ss";
            }
        }
    }

    /// <summary>
    /// 获取实体类型的导入字段集合
    /// </summary>
    /// <param name="entityMaintenance"></param>
    /// <param name="entityType"></param>
    /// <param name="parentPropName"></param>
    /// <param name="parentPropDescription"></param>
    /// <param name="parentPropColIndex"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    protected virtual List<ImportField> GetEntityImportFields(EntityMaintenance entityMaintenance, Type entityType, string parentPropName, string parentPropDescription, ushort level)
    {
        // Fields come from SqlSugar column metadata, not from raw reflection, so only mapped
        // columns are considered.
        var entityInfo = entityMaintenance.GetEntityInfo(entityType);

        var importFields = new List<ImportField>();

        // 显式外键依赖列名集合, 对应的 Navigat Column 的列不会导入
        var ignoreOwnNameCols = entityInfo.Columns.Where(u => u.Navigat != null).Select(u => u.Navigat.GetName()).ToList();

        // Columns are taken in metadata order, and that order decides each field's slot in its
        // index block.
        foreach (var col in entityInfo.Columns)
        {
            // Primary keys are never imported; the child Id removal below deals with Id columns
            // that are not marked as keys.
            if (col.IsPrimarykey)
            {
                continue;
            }

            // A column skipped here is the foreign key named by some navigation, because the
            // navigation's Number/Name fields stand in for it.
            if (ignoreOwnNameCols.Contains(col.PropertyName))
            {
                continue;
            }

            // 导航属性处理
            if (col.Navigat != null)
            {
                var navType = col.Navigat.GetNavigateType();

                // 一对一
                if (navType == NavigateType.OneToOne)
                {
                    // One-to-one navigations expand into up to two lookup fields; every other
                    // navigation kind is skipped in this loop.
                    importFields.AddRange(GetNavColImportFields(entityMaintenance, entityInfo, col, parentPropName, parentPropDescription, level));
                }
                continue;
            }
            // 当前实体类普通属性 => 当前类型属性
            var currTypeField = GenColImportField(entityInfo, col, parentPropName, parentPropDescription, level);

            // 添加到集合
            importFields.Add(currTypeField);
        }

        // Indexes are spaced 100 apart inside a block of 10000 per level, for example level 1,
        // third field (i = 2) gives 2*10000 + 2*100 = 20200.
        for (int i = 0; i < importFields.Count; i++)
        {
            // 设置的列集合分组 10000, 列序号 + 100
            importFields[i].SetColumnIndex((level + 1) * 10000 + i * 100);
        }

        // One-to-many children are added after the indexes are set, so their fields keep the
        // indexes from their own recursive call.
        foreach (var navCol in entityInfo.Columns.Where(u => u.Navigat != null && u.Navigat.GetNavigateType() == NavigateType.OneToMany))
        {
            // Assumes the navigation property is a generic collection whose first type argument is
            // the child entity.
            var navColType = navCol.PropertyInfo.PropertyType.GenericTypeArguments[0];
            // The pre-increment raises level for each collection, so a first child collection is
            // level 2 with indexes from 30000 and a second one is level 3 from 40000.
            var navColImpFields = GetEntityImportFields(entityMaintenance, navColType, navCol.PropertyName, navCol.ColumnDescription, ++level);

            // 移除依赖列
            var deleteDepenField = navColImpFields.FirstOrDefault(u => u.FieldName == navCol.PropertyName + "_" + navCol.Navigat.GetName());
            // Child fields carry the collection name as prefix, so with collection Entries and
            // foreign key OrderId the field removed here is Entries_OrderId.
            if (deleteDepenField != null)
            {
                navColImpFields.Remove(deleteDepenField);
            }
            // 移除主键列
            var deleteKeyField = navColImpFields.FirstOrDefault(u => u.FieldName == navCol.PropertyName + "_Id");
            // Removes a child field named like Entries_Id, if present.
            if (deleteKeyField != null)
            {
                navColImpFields.Remove(deleteKeyField);
            }
            importFields.AddRange(navColImpFields);
        }

        return importFields;
    }

    /// <summary>
    /// 当前实体类型普通属性 => 当前类型属性
    /// </summary>
    /// <param name="entityInfo"></param>
    /// <param name="columnInfo"></param>
    /// <param name="parentPropName"></param>
    /// <param name="parentPropDescription"></param>
    /// <returns></returns>
    protected ImportField GenColImportField(EntityInfo entityInfo, EntityColumnInfo columnInfo, string parentPropName, string parentPropDescription, ushort level)
    {
        // Starts from all attributes declared on the entity property, or an empty list when the
        // column has no PropertyInfo.
        var validateAtts = columnInfo.PropertyInfo?.GetCustomAttributes()?.ToList() ?? [];
        // Only string and enum columns get an implicit Required; a non-nullable value type is
        // already enforced by its non-nullable DataType.
        if (columnInfo.UnderType == typeof(string) ||
        columnInfo.UnderType.IsEnum)
        {
            if (!columnInfo.IsNullable)
            {
                validateAtts.Add(new RequiredAttribute());
            }
        }

        // For column Qty under parent Entries described as Details, this yields FieldName
        // Entries_Qty, MapPath [Entries].Qty and header Details_ plus the column description.
        var importField = new ImportField
        {
            FieldName = string.IsNullOrEmpty(parentPropName) ? columnInfo.PropertyName : (parentPropName + "_" + columnInfo.PropertyName),
            MapPath = string.IsNullOrEmpty(parentPropName) ? columnInfo.PropertyName : ($"[{parentPropName}].{columnInfo.PropertyName}"),
            DeclareType = entityInfo.Type,
            DataType = (columnInfo.UnderType.IsValueType && columnInfo.IsNullable) ? typeof(Nullable<>).MakeGenericType(columnInfo.UnderType) : columnInfo.UnderType,
            ImporterHeader = new ImporterHeaderAttribute
            {
                Name = string.IsNullOrEmpty(parentPropName) ? columnInfo.ColumnDescription : (parentPropDescription + "_" + columnInfo.ColumnDescription),
                AutoTrim = true
            },
            FieldAttributes = validateAtts,
        };

        // IsSubclassOf leaves out the base classes themselves, so only derived entities mark
        // Number, BillNo or a _Seq field as the grouping key for their level.
        if (entityInfo.Type.IsSubclassOf(typeof(BdEntityBase)) && importField.FieldName == "Number")
        {
            importField.GroupFieldLevel = level;
        }
        else if (entityInfo.Type.IsSubclassOf(typeof(BillEntityBase)) && importField.FieldName == "BillNo")
        {
            importField.GroupFieldLevel = level;
        }
        else if (entityInfo.Type.IsSubclassOf(typeof(EntryEntityBase)) && importField.FieldName.EndsWith("_Seq"))
        {
            importField.GroupFieldLevel = level;
        }

        return importField;
    }

    /// <summary>
    /// 获取生成导航列字段集合
    /// </summary>
    /// <param name="entityMaintenance"></param>
    /// <param name="entityInfo"></param>
    /// <param name="navCol"></param>
    /// <param name="parentPropName"></param>
    /// <param name="parentPropDescription"></param>
    /// <returns></returns>
    protected virtual List<ImportField> GetNavColImportFields(EntityMaintenance entityMaintenance, EntityInfo entityInfo, EntityColumnInfo navCol, string parentPropName, string parentPropDescription, ushort level)
    {
        var importFields = new List<ImportField>();

        // 数据类型为 Number 导入
        var navColImpFieldNumber = GenNavColImportField(entityMaintenance, entityInfo, navCol, "Number", parentPropName, parentPropDescription, true);
        // Number is built as the key field that carries the dependency lookup data; either field
        // is left out when the target type lacks that property.
        if (navColImpFieldNumber != null)
        {
            importFields.Add(navColImpFieldNumber);
        }

        // 数据类型为 Name 导入
        var navColImpFieldName = GenNavColImportField(entityMaintenance, entityInfo, navCol, "Name", parentPropName, parentPropDescription);
        if (navColImpFieldName != null)
        {
            importFields.Add(navColImpFieldName);

            // 至少输入其中之一 => 导航属性 Number | Name 为必填
            navColImpFieldName.SetRequired(false);
        }

        return importFields;
    }

    /// <summary>
    /// 解析导航列字段 生成导入字段
    /// </summary>
    /// <param name="entityMaintenance"></param>
    /// <param name="entityInfo"></param>
    /// <param name="navCol"></param>
    /// <param name="propNameForNavCol"></param>
    /// <param name="parentPropName"></param>
    /// <param name="parentPropDescription"></param>
    /// <returns></returns>
    protected ImportField GenNavColImportField(EntityMaintenance entityMaintenance, EntityInfo entityInfo, EntityColumnInfo navCol
        , string propNameForNavCol, string parentPropName, string parentPropDescription, bool isKeyField = false)
    {
        // 当前导航列属性信息(Number | Name)
        var navColProp = navCol.UnderType.GetProperty(propNameForNavCol);
        // Returns null when the navigation target has no such public property; callers add only
        // non-null results.
        if (navColProp == null)
        {
            return null;
        }

        // 先要获取 定义特性的列注释
        var currNavColDesc = navCol.ColumnDescription;
        // Also returns null when the property exists but is not a mapped column of the target
        // entity.
        var otherNavCol = entityMaintenance.GetEntityInfo(navCol.UnderType).Columns.FirstOrDefault(u => u.PropertyName == propNameForNavCol);
        if (otherNavCol == null)
        {
            return null;
        }
        var otherNavColDesc = otherNavCol.ColumnDescription;

        // Key -> NavField
        var navColName = currNavColDesc + otherNavColDesc;

        // 校验特性
        var validateAtts = navColProp.GetCustomAttributes().ToList();

        // 外键 [Required]
        var currNavColFk = entityInfo.Columns.First(u => u.PropertyName == navCol.Navigat.GetName());
        // Required depends on whether this entity's foreign key column is nullable, and is only
        // added for string or enum lookups; First throws if no column has the navigation's foreign
        // key name.
        if (otherNavCol.UnderType == typeof(string) || otherNavCol.UnderType.IsEnum)
        {
            if (!currNavColFk.IsNullable)
            {
                validateAtts.Add(new RequiredAttribute());
            }
        }

        // For navigation Customer and Number at root: FieldName CustomerNumber, MapPath
        // Customer.Number, header the two descriptions joined without a separator; under parent
        // Entries: Entries_CustomerNumber and [Entries].Customer.Number.
        var importField = new ImportField
        {
            FieldName = string.IsNullOrEmpty(parentPropName) ? (navCol.PropertyName + propNameForNavCol) : (parentPropName + "_" + navCol.PropertyName + propNameForNavCol),
            MapPath = string.IsNullOrEmpty(parentPropName) ? navCol.PropertyName + "." + propNameForNavCol : $"[{parentPropName}].{navCol.PropertyName}.{propNameForNavCol}",
            DeclareType = entityInfo.Type,
            DataType = (otherNavCol.UnderType.IsValueType && navCol.IsNullable) ? typeof(Nullable<>).MakeGenericType(otherNavCol.UnderType) : otherNavCol.UnderType,
            ImporterHeader = new ImporterHeaderAttribute
            {
                Name = string.IsNullOrEmpty(parentPropName) ? navColName : (parentPropDescription + "_" + navColName),
                AutoTrim = true
            },
            FieldAttributes = validateAtts,
            DependentType = navCol.UnderType
        };

        if (isKeyField)
        {
            // Only the key field records how to resolve the referenced row and where to write its
            // id.
            var navColFkName = navCol.Navigat.GetName();

            // 处理依赖
            importField.DependentTypeIdFieldName = navCol.UnderType.GetProperties().FirstOrDefault(u => u.GetCustomAttribute<SugarColumn>() != null && u.GetCustomAttribute<SugarColumn>().IsPrimaryKey)?.Name;
            // DependentTypeIdFieldName is the first target property whose SugarColumn marks a
            // primary key, or null if none does.
            importField.DependentTypeKeyFieldName = propNameForNavCol;
            // The id path points at this entity's foreign key, for example CustomerId at root or
            // [Entries].CustomerId in a child collection.
            importField.DependentTypeIdMapPath = string.IsNullOrEmpty(parentPropName) ? (navColFkName ?? "") : ($"[{parentPropName}].{navColFkName}");
            importField.IsDependentKeyField = true;
        }

        return importField;
    }

    /// <summary>
    /// 设置属性特性
    /// </summary>
    /// <param name="prop"></param>
    /// <param name="att"></param>
    protected virtual void SetPropCustomAttribute(PropertyBuilder prop, Attribute att)
    {
        // Each branch passes the constructor parameter types and values of one attribute kind, so
        // the emitted attribute can be rebuilt from a matching public constructor.
        if (att is ImporterHeaderAttribute)
        {
            prop.SetCustomAttribute(Type.EmptyTypes, [], att);
        }
        else if (att is RequiredIfAttribute _att1)
        {
            // PropertyName and DesiredValue are read by property name through GetPropertyValue
            // rather than through typed members.
            prop.SetCustomAttribute(new Type[] { typeof(string), typeof(string) }, [_att1.GetPropertyValue<string>("PropertyName"), _att1.GetPropertyValue<string>("DesiredValue")], att);
        }
        else if (att is CompareAttribute _att2)
        {
            prop.SetCustomAttribute(new Type[] { typeof(string) }, [_att2.OtherProperty], att);
        }
        else if (att is CustomValidationAttribute _att3)
        {
            prop.SetCustomAttribute(new Type[] { typeof(Type), typeof(string) }, [_att3.ValidatorType, _att3.Method], att);
        }
        else if (att is DataTypeAttribute _att4)
        {
            prop.SetCustomAttribute(new Type[] { typeof(DataType) }, [_att4.DataType], att);
        }
        else if (att is DataValidationAttribute _att5)
        {
            prop.SetCustomAttribute(new Type[] { typeof(ValidationPattern), typeof(object[]) }, [_att5.ValidationPattern, _att5.ValidationTypes], att);
        }
        else if (att is MaxLengthAttribute _att6)
        {
            prop.SetCustomAttribute(new Type[] { typeof(int) }, [_att6.Length], att);
        }
        else if (att is MinLengthAttribute _att7)
        {
            prop.SetCustomAttribute(new Type[] { typeof(int) }, [_att7.Length], att);
        }
        else if (att is RangeAttribute _att8)
        {
            // Minimum and Maximum go through the (Type, string, string) constructor as strings,
            // with a null bound becoming an empty string.
            prop.SetCustomAttribute(new Type[] { typeof(Type), typeof(string), typeof(string) }, [_att8.OperandType, _att8.Minimum?.ToString() ?? "", _att8.Maximum?.ToString() ?? ""], att);
        }
        else if (att is RegularExpressionAttribute _att9)
        {
            prop.SetCustomAttribute(new Type[] { typeof(string) }, [_att9.Pattern], att);
        }
        else if (att is RequiredAttribute _att10)
        {
            // A default message is written into the shared attribute instance when none is set, so
            // the source attribute is changed too.
            if (string.IsNullOrEmpty(_att10.ErrorMessage))
            {
                _att10.ErrorMessage = "The {0} field is required.";
            }
            prop.SetCustomAttribute(Type.EmptyTypes, [], att);
        }
        else if (att is StringLengthAttribute _att11)
        {
            prop.SetCustomAttribute(new Type[] { typeof(int) }, [_att11.MaximumLength], att);
        }
        else if (att is SugarColumn _att12)
        {
            // A SugarColumn becomes a MaxLength rule only for a non-zero Length with no decimal
            // digits; for example Length 50 gives MaxLength 50, while a column with precision is
            // skipped.
            if (_att12.Length != 0 && _att12.DecimalDigits == 0)
            {
                prop.SetCustomAttribute(new Type[] { typeof(int) }, [_att12.Length], new MaxLengthAttribute());
            }
        }
    }
}
