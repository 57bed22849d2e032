/*
 * Declares the device-to-printer mapping screen (ProjBarPrintMapping). Rows are searched and
 * listed by device code, and the grid also shows printer name and the disabled flag. Unlike the
 * other models here, ServiceType names ProjBarPrintMappingModelService instead of the standard
 * base-data service.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlSugar;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Bd.Model
{
    public class ProjBarPrintMappingModel : BaseBdModel, ITransient, IPrivateDependency
    {
        public override Type ServiceType { get; set; }
            = typeof(ProjBarPrintMappingModelService<ProjBarPrintMapping>);

        public override List<BdSearchSchema> Search { get; set; } = new()
        {
            new() { Prop = "Number", Label = "设备编码", Type = SchemaInputType.input },
        };

        public override List<BdColumnSchema> Columns { get; set; } = new()
        {
            new() { Field = "Number", Title = "设备编码", Sortable = true, IsLink = true },
            new() { Field = "PrintName", Title = "打印机名称", Sortable = true },
            new() { Field = "IsForbid", Title = "是否禁用", Sortable = true, Formatter = SchemaFormatter.IsOrNo },
        };

        /// <summary>
        /// Device code and printer name are the only form fields, and neither is marked required.
        /// IsForbid appears in the grid but not in the form.
        /// </summary>
        public override List<BdEditColumn> EditColumns { get; set; } = new()
        {
            new() { Prop = "Number", Label = "设备编码", Col = 2, Type = SchemaEditInputType.Input },
            new() { Prop = "PrintName", Label = "打印机名称", Col = 2, Type = SchemaEditInputType.Input },
        };

        public ProjBarPrintMappingModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
