/*
 * Declares the tank edit form: a transient model whose service is the generic standard service
 * closed over the tank entity, with no dedicated subclass. It lists thirteen form columns, and
 * Name is the only one marked required. StandardCapacity uses the decimal input, Unit and WhLoc
 * are lookups, and KanbanType is a select whose options come from an enum. The remaining columns
 * use the default input type.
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

public class BdTankModel : BaseBdModel, ITransient
{
    /// <summary>
    /// A subclass like the stock type service would be needed to override per-entity hooks; here
    /// the base service type is used as is.
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdTank>);

    /// <summary>
    /// OnStatus and DownStatus carry the upper and lower limit labels but set no input Type, so
    /// they take whatever default the column class assigns.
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
            Prop = "TankType",
            Label = L.Text["酒罐类型"],
            Col = 4
        },
        new BdEditColumn
        {
            Prop = "StandardCapacity",
            Label = L.Text["标准容量"],
            Col = 4,
            Type = Core.Enum.SchemaEditInputType.BigDecimal
        },
        new BdEditColumn
        {
            Prop = "Unit",
            Label = L.Text["单位"],
            Col = 4,
            Type = Core.Enum.SchemaEditInputType.Lookup,
            LookupKey = "BdUnitModel"
        },
        new BdEditColumn
        {
            Prop = "WhLoc",
            Label = L.Text["库位"],
            Col = 4,
            Type = Core.Enum.SchemaEditInputType.Lookup,
            LookupKey = "BdWhLocModel"
        },
        new BdEditColumn
        {
            Prop = "Specification",
            Label = L.Text["规格"],
            Col = 4
        },
        new BdEditColumn
        {
            Prop = "ExternalCode",
            Label = L.Text["外部编码"],
            Col = 4
        },
        new BdEditColumn
        {
            Prop = "TankStatus",
            Label = L.Text["状态"],
            Col = 4
        },
        new BdEditColumn
        {
            Prop = "Description",
            Label = L.Text["描述"],
            Col = 4
        },
        new BdEditColumn
        {
            Prop = "OnStatus",
            Label = L.Text["上限"],
            Col = 4
        },
        new BdEditColumn
        {
            Prop = "DownStatus",
            Label = L.Text["下限"],
            Col = 4
        },
        new BdEditColumn
        {
            Prop = "KanbanType",
            Label = L.Text["看板类型"],
            Col = 4,
            Type = Core.Enum.SchemaEditInputType.Select,
            OptionEnum=typeof(Core.Enum.Plc.OpcKanbanType)
        },
    };
    public BdTankModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        
    }

}
