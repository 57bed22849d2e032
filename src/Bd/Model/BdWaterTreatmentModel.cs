/*
 * Declares the water treatment equipment edit form: a transient model served by the generic
 * standard service for its entity, with seven columns. Only Name is required, and WhLoc is the one
 * lookup, keyed to the warehouse location model.
 */
using Admin.NET.Core.Service;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.Localization;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application.Bd.Model;

/// <summary>
/// 水处理设备model
/// </summary>
public class BdWaterTreatmentModel : BaseBdModel, ITransient
{
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdWaterTreatment>);

    /// <summary>
    /// The WhLoc column reuses the same lookup key as the tank and stock type forms but carries its
    /// own label text; Specification and EsCode also set no input Type and fall back to the column
    /// default.
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new()
    {
        new BdEditColumn
        {
            Prop = "Number",
            Label = L.Text["编码"],
            Col = 4
        },
        new BdEditColumn
        {
            Prop= "Name",
            Label = L.Text["名称"],
            Col = 4,
            IsRequired = true
        },
        new BdEditColumn
        {
            Prop = "WaterTreatmentType",
            Label = L.Text["水处理类型"],
            Col = 4
        },
        new BdEditColumn
        {
            Prop = "Specification",
            Label = L.Text["规格型号"],
            Col = 4
        },
        new BdEditColumn
        {
            Prop = "EsCode",
            Label = L.Text["外部编码"],
            Col = 4
        },
        new BdEditColumn
        {
            Prop = "WhLoc",
            Label = L.Text["关联库区"],
            Col = 4,
            Type = Core.Enum.SchemaEditInputType.Lookup,
            LookupKey = "BdWhLocModel"
        },
        new BdEditColumn
        {
            Prop = "Description",
            Label = L.Text["描述"],
            Col = 4
        },
    };

    /// <summary>
    /// The constructor only passes the provider on to the base model.
    /// </summary>
    public BdWaterTreatmentModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        
    }

}
