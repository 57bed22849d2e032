/*
 * Hides the base-entity bookkeeping columns and the entry id from an inspection item export by
 * flagging their headers as ignored while the export's fields are prepared.
 */
using Admin.NET.Core;
using Mapster;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application
{
    public class QmInspectItemExportModel : DefaultExportModel
    {
        protected override void BeforeBuildType(EntityInfo entityInfo, List<ExportField> exportFields)
        {
            // Names come from nameof, so renaming a base property keeps this list in step.
            var ignores = new List<string> { nameof(EntityBaseId.TenantId), nameof(EntityBaseId.IsDelete),
            nameof(EntityBaseId.CreateUserId), nameof(EntityBaseId.UpdateUserId), nameof(EntityBaseId.CreateTime),
            nameof(EntityBaseId.CreateUserName), nameof(EntityBaseId.UpdateTime), nameof(EntityBaseId.UpdateUserName),
            nameof(EntityBaseId.ForbiddenUserId), nameof(EntityBaseId.ForbiddenTime), nameof(EntityBaseId.ForbiddenUserName),
            nameof(EntityBaseId.IsForbid), nameof(EntityBaseId.ApproveUserId), nameof(EntityBaseId.CancelUserId), nameof(EntityBaseId.Id),
            nameof(QmInspectItem.EntryId),
            };

            foreach (var exportField in exportFields)
            {
                // Matching is by suffix after an underscore: QmInspectItem_TenantId ends with
                // _TenantId and is ignored, while a bare TenantId with no underscore stays.
                if (ignores.Any(u => exportField.FieldName.EndsWith("_" + u)))
                {
                    exportField.ExporterHeader.IsIgnore = true;
                }
            }
        }
    }
}
