/*
 * Declares the valve edit form: a transient model served by the generic standard service for the
 * valve entity, listing eight columns. Name alone is required, and Tank is a lookup keyed by the
 * string name of the tank model. The other columns, including RepairSwitchCount, set no input
 * Type.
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
/// 阀门model
/// </summary>
public class BdValveModel : BaseBdModel, ITransient
{
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdValve>);

    /// <summary>
    /// The external code column binds to EsCode here, whereas the tank form uses ExternalCode for
    /// the same label, so the prop name follows each entity rather than the label.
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
            Prop = "ValveType",
            Label = L.Text["阀门类型"],
            Col = 4
        },
        new BdEditColumn
        {
            Prop = "Specification",
            Label = L.Text["规格"],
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
            Prop = "Tank",
            Label = L.Text["关联酒罐"],
            Col = 4,
            Type = Core.Enum.SchemaEditInputType.Lookup,
            LookupKey = "BdTankModel"
        },
        new BdEditColumn
        {
            Prop = "Description",
            Label = L.Text["描述"],
            Col = 4
        },
        new BdEditColumn
        {
            Prop = "RepairSwitchCount",
            Label = L.Text["维修开关次数"],
            Col = 4
        }
    };

    public BdValveModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        
    }

}
