/*
 * Declares the process (EngOper) screen. It can be searched by code, name and creation-time range,
 * and its grid shows code, name, description, disabled flag and creation time. The form holds
 * code, name and description. ServiceType points at the standard service for EngOper, and no query
 * is overridden.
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
    /// <summary>
    /// EngDeviceModel's process dropdown refers to this class through the string EngOperModel, so a
    /// rename must also update that key.
    /// </summary>
    public class EngOperModel : BaseBdModel, ITransient, IPrivateDependency
    {
        public override Type ServiceType { get; set; }
            = typeof(BaseBdModelStdService<EngOper>);

        public override List<BdSearchSchema> Search { get; set; } = new()
        {
            new() { Prop = "Number", Label = "编码", Type = SchemaInputType.input },
            new() { Prop = "Name", Label = "名称", Type = SchemaInputType.input },
            new() { Prop = "CreateTime", Label = "创建时间", Type = SchemaInputType.daterange },
        };

        public override List<BdColumnSchema> Columns { get; set; } = new()
        {
            new() { Field = "Number", Title = "编码", Sortable = true, IsLink = true },
            new() { Field = "Name", Title = "名称", Sortable = true },
            new() { Field = "Description", Title = "描述" },
            new() { Field = "IsForbid", Title = "是否禁用", Sortable = true, Formatter = SchemaFormatter.IsOrNo },
            new() { Field = "CreateTime", Title = "创建时间", Sortable = true },
        };

        /// <summary>
        /// Both code and name are marked required, unlike BdStockModel where only the name is.
        /// </summary>
        public override List<BdEditColumn> EditColumns { get; set; } = new()
        {
            new() { Prop = "Number", Label = "编码", Col = 2, Type = SchemaEditInputType.Input, IsRequired = true },
            new() { Prop = "Name", Label = "名称", Col = 2, Type = SchemaEditInputType.Input, IsRequired = true },
            new() { Prop = "Description", Label = "描述", Col = 1, Type = SchemaEditInputType.Input },
           
        };

        public EngOperModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
