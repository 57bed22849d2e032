/*
 * Declares the warehouse (BdStock) screen for the generic base-data pages as three lists: search
 * fields, grid columns and edit form. ServiceType points at the standard service for BdStock. The
 * class overrides no query, so paging and lookup are inherited from BaseBdModel.
 */
using System;
using System.Collections.Generic;
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace Lanvirex.Application.Bd.Model
{
    /// <summary>
    /// BdStockLocModel refers to this class through the string BdStockModel in its warehouse
    /// dropdown, so a rename must also update that key.
    /// </summary>
    public class BdStockModel : BaseBdModel, ITransient, IPrivateDependency
    {
        public override Type ServiceType { get; set; }
            = typeof(BaseBdModelStdService<BdStock>);

        /// <summary>
        /// Search by code, name, external system code, and a creation-time date range.
        /// </summary>
        public override List<BdSearchSchema> Search { get; set; } = new()
        {
            new() { Prop = "Number", Label = "编码", Type = SchemaInputType.input },
            new() { Prop = "Name", Label = "名称", Type = SchemaInputType.input },
            new() { Prop = "EsNumber", Label = "外部系统编码", Type = SchemaInputType.input },
            new() { Prop = "CreateTime", Label = "创建时间", Type = SchemaInputType.daterange },
        };

        /// <summary>
        /// Number is shown as a link, and IsForbid is shown through the yes/no formatter.
        /// </summary>
        public override List<BdColumnSchema> Columns { get; set; } = new()
        {
            new() { Field = "Number", Title = "编码", Sortable = true, IsLink = true },
            new() { Field = "Name", Title = "名称", Sortable = true },
            new() { Field = "Description", Title = "描述" },
            new() { Field = "EsNumber", Title = "外部系统编码" },
            new() { Field = "IsForbid", Title = "是否禁用", Sortable = true, Formatter = SchemaFormatter.IsOrNo },
            new() { Field = "CreateTime", Title = "创建时间", Sortable = true },
        };

        /// <summary>
        /// Only Name is marked required, so Number may be left blank here, unlike EngDeviceModel
        /// and EngOperModel where both are required.
        /// </summary>
        public override List<BdEditColumn> EditColumns { get; set; } = new()
        {
            new() { Prop = "Number", Label = "编码", Col = 2, Type = SchemaEditInputType.Input },
            new() { Prop = "Name", Label = "名称", Col = 2, Type = SchemaEditInputType.Input, IsRequired = true },
            new() { Prop = "EsId", Label = "外部系统主键Id", Col = 2, Type = SchemaEditInputType.Input },
            new() { Prop = "EsNumber", Label = "外部系统编码", Col = 2, Type = SchemaEditInputType.Input },
            new() { Prop = "Description", Label = "描述", Col = 1, Type = SchemaEditInputType.Input },
        };

        public BdStockModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
