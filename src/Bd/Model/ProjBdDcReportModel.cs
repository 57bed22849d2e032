/*
 * Declares the screen for ProjDcReport records. It can be searched by production order number,
 * material code, material name, machine type and creation-time range, and its grid sets ERP values
 * beside PDA values. EditColumns is empty, so the form defines no field. ServiceType is the
 * standard service for ProjDcReport.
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
    public class ProjBdDcReportModel : BaseBdModel, ITransient, IPrivateDependency
    {
        public override Type ServiceType { get; set; }
            = typeof(BaseBdModelStdService<ProjDcReport>);

        /// <summary>
        /// The ErpDeviceType search field matches the column titled as the ERP machine type. None
        /// of the PDA fields can be searched.
        /// </summary>
        public override List<BdSearchSchema> Search { get; set; } = new()
        {
            new() { Prop = "MoBillNo", Label = "生产订单号", Type = SchemaInputType.input },
            new() { Prop = "MaterialNumber", Label = "物料编码", Type = SchemaInputType.input },
            new() { Prop = "MaterialName", Label = "物料名称", Type = SchemaInputType.input },
            new() { Prop = "ErpDeviceType", Label = "机台类别", Type = SchemaInputType.input },
            new() { Prop = "CreateTime", Label = "创建时间", Type = SchemaInputType.daterange },
        };

        /// <summary>
        /// The ERP staff, mold number and machine type columns sit beside their PDA counterparts,
        /// and PdaDevice adds the PDA device code.
        /// </summary>
        public override List<BdColumnSchema> Columns { get; set; } = new()
        {
            new() { Field = "MoBillNo", Title = "生产订单号", Sortable = true, IsLink = true },
            new() { Field = "MaterialNumber", Title = "物料编码", Sortable = true },
            new() { Field = "MaterialName", Title = "物料名称" },
            new() { Field = "MaterialSpec", Title = "规格型号" },
            new() { Field = "ErpEmp", Title = "Erp人员" },
            new() { Field = "ErpMo", Title = "Erp模号" },
            new() { Field = "ErpDeviceType", Title = "Erp机台类别" },
            new() { Field = "PdaEmp", Title = "PDA人员" },
            new() { Field = "PdaMo", Title = "PDA模号" },
            new() { Field = "PdaDevice", Title = "PDA设备编码" },
            new() { Field = "PdaDeviceType", Title = "PDA设备类别" },
            new() { Field = "CreateTime", Title = "创建时间", Sortable = true },
        };

        /// <summary>
        /// Empty list, so this model offers no editable field.
        /// </summary>
        public override List<BdEditColumn> EditColumns { get; set; } = new()
        {
        
        };

        public ProjBdDcReportModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
