/*
 * Narrows the container import template to one required column, the container number. It takes the
 * base field list, marks the number field as group level 1, then requires and positions each
 * must-input field and sets every other field to ignored.
 */
using Lanvirex.Core.Entity;
using Admin.NET.Core;
using Lanvirex.Core.Extension;
using Furion.FriendlyException;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Enum;
using SqlSugar;
using Microsoft.AspNetCore.Mvc;
using Mapster;

namespace Lanvirex.Application;

/// <summary>
/// 包装导入模板模型
/// </summary>
public class BdContainerImportModel : DefaultImportModel
{
    private static readonly List<string> MustInputFields = new List<string> { nameof(BdContainer.Number) }; // 必填字段

    protected override List<ImportField> GetEntityImportFields(EntityMaintenance entityMaintenance, Type entityType, string parentPropName, string parentPropDescription, ushort level)
    {
        var fields = base.GetEntityImportFields(entityMaintenance, entityType, parentPropName, parentPropDescription, level);

        // 设置编码字段所在Excel列分组归属，形成独特的列组合
        fields.First(u => u.FieldName == nameof(BdContainer.Number)).GroupFieldLevel = 1;

        foreach (var f in fields) {
            if (MustInputFields.Contains(f.FieldName)) {
                // The column index is the field's position in MustInputFields plus one, so Number
                // goes to column 1.
                f.SetRequired(true).SetColumnIndex(MustInputFields.IndexOf(f.FieldName) + 1);
            }
            else {
                f.SetRequired(false).SetIsIgnore(true);
            }
        }
        return fields;
    }
}
