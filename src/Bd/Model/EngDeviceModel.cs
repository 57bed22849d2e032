/*
 * Declares the device (EngDevice) screen as lists of search fields, grid columns and form fields,
 * with the standard service for EngDevice as ServiceType. Each device is tied to one process
 * (EngOper), picked from a dropdown backed by EngOperModel.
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
using Lanvirex.Core.Entity.Eng;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace Lanvirex.Application.Bd.Model
{
    public class EngDeviceModel : BaseBdModel, ITransient, IPrivateDependency
    {
        public override Type ServiceType { get; set; }
            = typeof(BaseBdModelStdService<EngDevice>);

        /// <summary>
        /// Only code, name and the creation-time range are searchable; the process columns have no
        /// search field.
        /// </summary>
        public override List<BdSearchSchema> Search { get; set; } = new()
        {
            new() { Prop = "Number", Label = "编码", Type = SchemaInputType.input },
            new() { Prop = "Name", Label = "名称", Type = SchemaInputType.input },
            new() { Prop = "CreateTime", Label = "创建时间", Type = SchemaInputType.daterange },
        };

        /// <summary>
        /// EngOperNumber and EngOperName follow the same pattern as the StockNumber and StockName
        /// fields that BdStockLocModel.PageAsync builds: navigation name plus Number or Name. This
        /// class does not build them itself.
        /// </summary>
        public override List<BdColumnSchema> Columns { get; set; } = new()
        {
            new() { Field = "Number", Title = "编码", Sortable = true, IsLink = true },
            new() { Field = "Name", Title = "名称", Sortable = true },
            new() { Field = "EngOperNumber", Title = "工序编码" },
            new() { Field = "EngOperName", Title = "工序名称" },
            new() { Field = "Description", Title = "描述" },
            new() { Field = "IsForbid", Title = "是否禁用", Sortable = true, Formatter = SchemaFormatter.IsOrNo },
            new() { Field = "CreateTime", Title = "创建时间", Sortable = true },
        };

        /// <summary>
        /// Code, name and process are all marked required. The process dropdown uses the key
        /// EngOperModel, which is the class name of the process model.
        /// </summary>
        public override List<BdEditColumn> EditColumns { get; set; } = new()
        {
            new() { Prop = "Number", Label = "编码", Col = 2, Type = SchemaEditInputType.Input, IsRequired = true },
            new() { Prop = "Name", Label = "名称", Col = 2, Type = SchemaEditInputType.Input, IsRequired = true },
            new() { Prop = "EngOper", Label = "工序", Col = 2, Type = SchemaEditInputType.dropdown, LookupKey = "EngOperModel", IsRequired = true },
            new() { Prop = "Description", Label = "描述", Col = 1, Type = SchemaEditInputType.Input },
           
        };

        public EngDeviceModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
