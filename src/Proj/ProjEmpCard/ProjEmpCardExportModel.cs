/*
 * Adjusts the employee work-permit entity's import fields before the import type is built. The
 * hook walks the field list once and edits each field's ImporterHeader in place. A field is
 * ignored on import if its name is in a fixed list or if its SugarColumn attribute marks it
 * ignored. Date and time fields get a single parse format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Admin.NET.Core;
using Furion;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Core.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;

namespace Lanvirex.Application.Proj.ProjEmpCard
{
    public class ProjEmpCardExportModel : DefaultImportModel
    {
        protected override void BeforeBuildType(EntityInfo entityInfo, List<ImportField> importFields)
        {
            // The names are built with nameof, so removing or renaming one of these entity
            // properties breaks the build instead of silently leaving the field importable.
            var ignoreFields = new List<string>()
            {
                nameof(Lanvirex.Core.Entity.ProjEmpCard.TenantId),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.IsDelete),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.CreateTime),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.CreateUserId),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.CreateUserName),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.UpdateTime),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.UpdateUserId),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.UpdateUserName),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.ForbiddenTime),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.ForbiddenUserId),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.ForbiddenUserName),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.IsForbid),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.ApproveTime),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.ApproveUserId),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.ApproveUserName),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.CancelTime),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.CancelUserId),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.CancelUserName),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.IsCancel),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.EmpCardId),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.MaterialId),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.BindJson),
                nameof(Lanvirex.Core.Entity.ProjEmpCard.Id),
            };
            foreach (var field in importFields)
            {
                // Contains compares exactly and case-sensitively, so a field name must match the
                // entity property name letter for letter.
                if (ignoreFields.Contains(field.FieldName))
                {
                    field.ImporterHeader.IsIgnore = true;
                }
                // The attribute is found by its exact type, so a subclass of SugarColumn is not
                // matched. If the attribute list is null, att is null and this check is skipped.
                var att = field.FieldAttributes?.Where(u => u.GetType() == typeof(SugarColumn))?.FirstOrDefault();
                if(att != null)
                {
                    var sugarColumn = (SugarColumn)att;
                    // A column marked ignored for the database is ignored for import as well, even
                    // if it is not in the list above.
                    if(sugarColumn.IsIgnore == true)
                    {
                        field.ImporterHeader.IsIgnore = true;
                    }
                }

                // Only non-nullable DateTime and DateTimeOffset match here, so a DateTime? field
                // keeps its default format. The format is set even on fields ignored above.
                if (field.DataType == typeof(DateTimeOffset) || field.DataType == typeof(DateTime))
                {
                    field.ImporterHeader.Format = "yyyy/MM/dd HH:mm:ss";
                }
            }
        }
    }

    public class IdNumberNameInfo
    {
        public long Id { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
    }
}
