/*
 * Builds, at runtime, a class that drives Excel export of a SqlSugar entity. The entity's column
 * metadata from EntityMaintenance is turned into ExportField descriptors: plain columns,
 * Number/Name pairs for one-to-one navigations, and, recursively, the columns of one-to-many
 * collections. The descriptors pass through the BeforeBuildType hook and are then emitted as
 * public properties of a new type carrying Magicodes exporter attributes. Each descriptor fixes a
 * property name, a MapPath locating the value in the source entity, a property type, and header
 * text, width and format. The protected virtual methods are the points a subclass overrides to
 * change fields, headers, widths or formats.
 */
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using Lanvirex.Core.Extension;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;

namespace Lanvirex.Application
{
    /// <summary>
    /// 默认导出实现
    /// </summary>
    public class DefaultExportModel : IExportModel
    {
        /// <summary>
        /// Returns the descriptors together with the emitted type. Each call defines a fresh
        /// dynamic assembly, so the same entity yields a distinct Type every time.
        /// </summary>
        public (List<ExportField> exportFields, Type exportModelType) GetExportModelType(EntityMaintenance entityMaintenance, Type entityType)
        {
            var entityInfo = entityMaintenance.GetEntityInfo(entityType);
            //获取字段列表
            var exportFields = GetEntityExportFields(entityMaintenance, entityType, "", "", 0);
            // The hook runs before emitting, so any change it makes to names, types or headers is
            // reflected in the generated properties.
            BeforeBuildType(entityInfo, exportFields);
            //动态生成类型
            var dynamicAssemblyName = new AssemblyName("DynamicNamespace");
            // Run access keeps the assembly in memory only; it cannot be saved to disk.
            var dynamicAssembly = AssemblyBuilder.DefineDynamicAssembly(dynamicAssemblyName, AssemblyBuilderAccess.Run);
            var dynamicModule = dynamicAssembly.DefineDynamicModule(dynamicAssemblyName.Name);
            var typeBuilderName = entityType.Name + "Export";
            var typeBuilder = dynamicModule.DefineType(typeBuilderName, TypeAttributes.Public);
            //添加默认属性
            var excelExporterAttribute = CreateExcelExporterAttribute();
            typeBuilder.SetCustomAttribute(Type.EmptyTypes, System.Array.Empty<object>(), excelExporterAttribute);
            // Properties are added in list order, not ColumnIndex order, one per descriptor, each
            // carrying its header attribute.
            foreach (var field in exportFields)
            {
                var propBuilder = typeBuilder.AddProperty(field.FieldName, field.DataType);
                SetPropCustomAttribute(propBuilder, field.ExporterHeader);
            }
            var exportModelType = typeBuilder.CreateType();
            exportModelType.GetRuntimeProperties();
            return (exportFields, exportModelType);
        }

        /// <summary>
        /// Class-level exporter settings for the whole sheet; the default only turns on auto-fit
        /// for all columns.
        /// </summary>
        protected virtual ExcelExporterAttribute CreateExcelExporterAttribute()
        {
            var excelExporterAttribute = new ExcelExporterAttribute();
            excelExporterAttribute.AutoFitAllColumn = true;
            return excelExporterAttribute;
        }

        /// <summary>
        /// 类型构建之前调用此方法，可以用来修改字段定义
        /// </summary>
        protected virtual void BeforeBuildType(EntityInfo entityInfo, List<ExportField> exportFields)
        {
            // Names are matched exactly and case-sensitively against FieldName. Nested fields
            // carry a prefix (e.g. Lines_TenantId), so only top-level columns match. Matches are
            // flagged rather than removed, so the list keeps its order.
            var ignoreFieldNames = new List<string> { "TenantId", "IsDelete", "CreateUserId", "UpdateUserId", "ForbiddenUserId", "ApproveUserId", "CancelUserId" };//默认无需添加到导出的属性
            foreach (var exportField in exportFields)
            {
                if (ignoreFieldNames.Any(u => exportField.FieldName == u))
                {
                    exportField.SetIsIgnore(true);
                }
            }
        }

        /// <summary>
        /// 获取实体类型对应的导出字段列表,注意：字段列表包含导航属性的列
        /// </summary>
        protected virtual List<ExportField> GetEntityExportFields(EntityMaintenance entityMaintenance, Type entityType, string parentPropName, string parentPropDescription, ushort level)
        {
            var entityInfo = entityMaintenance.GetEntityInfo(entityType);
            var exportFields = new List<ExportField>();
            // Collects the property name each navigation is bound to. Those columns are skipped
            // below, so the raw key is not exported next to the navigation's Number/Name columns.
            var navPropNames = entityInfo.Columns.Where(u => u.Navigat != null).Select(u => u.Navigat.GetName()).ToList();
            //添加普通列,修改类型为正确的可空类型
            foreach (var prop in entityInfo.Columns)
            {
                if (navPropNames.Contains(prop.PropertyName)) continue;
                // Only OneToOne navigations are flattened here. OneToMany is handled after the
                // indexing loop, and other navigation kinds are dropped.
                if (prop.Navigat != null)
                {
                    //多对一
                    if (prop.Navigat.GetNavigateType() == NavigateType.OneToOne)
                    {
                        var navColExportFields = GetNavColExportFields(entityMaintenance, entityInfo, prop, parentPropName, parentPropDescription, level);
                        exportFields.AddRange(navColExportFields);
                    }
                }
                else
                {
                    var columnExportField = GenColExportField(entityInfo, prop, parentPropName, parentPropDescription, level);
                    exportFields.Add(columnExportField);
                }
            }
            //按当前类先后顺序重新排序
            for (var index = 0; index < exportFields.Count; index++)
            {
                // Worked example: level 0 gives 10000, 10100, 10200; a level 1 collection gives
                // 20000, 20100. Top-level columns therefore sort before collection columns, and
                // the step of 100 leaves gaps for hooks to insert columns.
                exportFields[index].SetColumnIndex((level + 1) * 10000 + index * 100);
            }
            //添加一对多列
            //取得所有一对多属性
            var oneToManyProps = entityInfo.Columns.Where(u => u.Navigat != null && u.Navigat.GetNavigateType() == NavigateType.OneToMany);
            //递归添加导航属性字段
            foreach (var prop in oneToManyProps)
            {
                // Treats the property as a generic collection whose first type argument is the
                // element entity.
                var propType = prop.PropertyInfo.PropertyType.GenericTypeArguments[0];
                // ++level changes the parameter itself, so the first collection gets level+1, the
                // second level+2, and so on. Each collection's columns land in their own 10000
                // band. The collection's property name and description become the prefixes of its
                // fields.
                var navEntityCols = GetEntityExportFields(entityMaintenance, propType, prop.PropertyName, prop.ColumnDescription, ++level);
                exportFields.AddRange(navEntityCols);
            }
            return exportFields;
        }

        protected ExportField GenColExportField(EntityInfo entityInfo, EntityColumnInfo columnInfo, string parentPropName, string parentPropDescription, ushort level)
        {
            // Example: column Price described "Unit price" inside collection Lines described
            // "Order lines" gives FieldName Lines_Price, MapPath [Lines].Price and header "Order
            // lines_Unit price". At top level all three are just the column's own values.
            var field = new ExportField
            {
                FieldName = string.IsNullOrEmpty(parentPropName) ? columnInfo.PropertyName : parentPropName + "_" + columnInfo.PropertyName,
                MapPath = string.IsNullOrEmpty(parentPropName) ? columnInfo.PropertyName : $"[{parentPropName}].{columnInfo.PropertyName}",
                DeclareType = entityInfo.Type,
                DataType = columnInfo.UnderType.IsValueType && columnInfo.IsNullable ? typeof(Nullable<>).MakeGenericType(columnInfo.UnderType) : columnInfo.UnderType,
                ExporterHeader = new ExporterHeaderAttribute
                {
                    DisplayName = string.IsNullOrEmpty(parentPropName) ? columnInfo.ColumnDescription : parentPropDescription + "_" + columnInfo.ColumnDescription
                }
            };
            // Width and format are computed from the final type, so nullable dates get the same
            // treatment as plain dates.
            field.ExporterHeader.Width = GetFieldWidth(field.DataType, field.FieldName, field.ExporterHeader.DisplayName, field.MapPath);
            field.ExporterHeader.Format = GetFieldDateTypeFormat(field.DataType, field.FieldName, field.ExporterHeader.DisplayName, field.MapPath);
            return field;
        }

        /// <summary>
        /// Yields up to two columns for a one-to-one navigation, Number then Name, skipping either
        /// one the navigated type lacks.
        /// </summary>
        protected virtual List<ExportField> GetNavColExportFields(EntityMaintenance entityMaintenance, EntityInfo entityInfo, EntityColumnInfo navCol, string parentPropName, string parentPropDescription, ushort level)
        {
            var result = new List<ExportField>();
            var idExportField = GenNavColExportField(entityMaintenance, entityInfo, navCol, "Number", parentPropName, parentPropDescription, isKeyField: true);
            if (idExportField != null)
            {
                result.Add(idExportField);
            }
            var nameExportField = GenNavColExportField(entityMaintenance, entityInfo, navCol, "Name", parentPropName, parentPropDescription, isKeyField: false);
            if (nameExportField != null)
            {
                result.Add(nameExportField);
            }
            return result;
        }

        protected ExportField GenNavColExportField(EntityMaintenance entityMaintenance, EntityInfo entityInfo, EntityColumnInfo navCol, string propNameForNavCol, string parentPropName, string parentPropDescription, bool isKeyField = false)
        {
            //获取导航属性
            var prop = navCol.UnderType.GetProperty(propNameForNavCol);
            // Returns null when the navigated class has no such property; the caller then skips
            // the column.
            if (prop == null)
            {
                return null;
            }
            var parentDisplayName = navCol.ColumnDescription;
            var displayNameAttr = entityMaintenance.GetEntityInfo(navCol.UnderType).Columns.FirstOrDefault(u => u.PropertyName == propNameForNavCol);
            // The property must also be a SqlSugar column of the navigated entity, since its
            // description supplies the header.
            if (displayNameAttr == null)
            {
                return null;
            }
            var displayName = displayNameAttr.ColumnDescription;
            // Joined without a separator: "Customer" + "Name" gives "CustomerName". FieldName
            // becomes CustomerNumber with MapPath Customer.Number; inside collection Lines it
            // becomes Lines_CustomerNumber with MapPath [Lines].Customer.Number.
            var fullDisplayName = string.Concat(parentDisplayName, displayName);

            var field = new ExportField
            {
                FieldName = string.IsNullOrEmpty(parentPropName) ? navCol.PropertyName + propNameForNavCol : parentPropName + "_" + navCol.PropertyName + propNameForNavCol,
                MapPath = string.IsNullOrEmpty(parentPropName) ? navCol.PropertyName + "." + propNameForNavCol : $"[{parentPropName}].{navCol.PropertyName}.{propNameForNavCol}",
                DeclareType = entityInfo.Type,
                DataType = prop.PropertyType,
                ExporterHeader = new ExporterHeaderAttribute
                {
                    DisplayName = string.IsNullOrEmpty(parentPropName) ? fullDisplayName : parentPropDescription + "_" + fullDisplayName
                }
            };
            field.ExporterHeader.Format = GetFieldDateTypeFormat(field.DataType, field.FieldName, field.ExporterHeader.DisplayName, field.MapPath);
            return field;
        }

        protected virtual void SetPropCustomAttribute(PropertyBuilder prop, Attribute att)
        {
            // Only ExporterHeaderAttribute is reproduced; any other attribute is ignored. The type
            // array and the value array must stay aligned position by position.
            if (att is ExporterHeaderAttribute attExporterHeader)
            {
                prop.SetCustomAttribute<Attribute>(
                    new Type[] { typeof(string), typeof(float), typeof(string), typeof(bool), typeof(bool), typeof(bool), typeof(int), typeof(Magicodes.IE.Core.KnownColor) },
                    new object[] { attExporterHeader.DisplayName, attExporterHeader.FontSize, attExporterHeader.Format, attExporterHeader.IsBold, attExporterHeader.IsAutoFit, attExporterHeader.AutoCenterColumn, attExporterHeader.Width, (Magicodes.IE.Core.KnownColor)(-1) },
                    att);
            }
        }

        protected virtual string GetFieldDateTypeFormat(Type dateType, string fieldName, string displayName, string mapPath)
        {
            // Format is chosen by exact type match. DateTime? gets the full timestamp; long or int
            // gets "0", so ids show as whole numbers. byte, decimal, double and string fall
            // through to the empty string.
            if (dateType == typeof(DateTime) || dateType == typeof(DateTime?) || dateType == typeof(DateTimeOffset) || dateType == typeof(DateTimeOffset?))
            {
                return "yyyy-MM-dd HH:mm:ss";
            }
            else if (dateType == typeof(long) || dateType == typeof(long?) || dateType == typeof(ulong) || dateType == typeof(ulong?) || dateType == typeof(int) || dateType == typeof(int?) || dateType == typeof(uint) || dateType == typeof(uint?) || dateType == typeof(short) || dateType == typeof(short?) || dateType == typeof(ushort) || dateType == typeof(ushort?))
            {
                return "0";
            }
            return "";
        }

        protected virtual int GetFieldWidth(Type dateType, string fieldName, string displayName, string mapPath)
        {
            // Date types get width 20, enough for the 19-character timestamp format; every other
            // type gets 0.
            if (dateType == typeof(DateTime) || dateType == typeof(DateTime?) || dateType == typeof(DateTimeOffset) || dateType == typeof(DateTimeOffset?))
            {
                return 20;
            }
            return 0;
        }
    }
}
