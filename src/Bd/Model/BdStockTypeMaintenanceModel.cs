/*
 * Declares the edit form for stock type maintenance records: a transient model that points at its
 * own service type and lists five form columns. Two of them are plain text fields, two are selects
 * whose options come from enums, and one is a lookup to warehouse locations.
 */
using Furion.DependencyInjection;
using Furion.Localization;
using Lanvirex.Application.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application.Bd.Model;

public class BdStockTypeMaintenanceModel : BaseBdModel, ITransient
{
    public override Type ServiceType { get; set; } = typeof(BdStockTypeMaintenanceService);

    /// <summary>
    /// Columns are described by string Prop and LookupKey values, so renaming an entity property or
    /// a referenced model class is not caught by the compiler.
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
            Col = 4
        },
        new BdEditColumn
        {
            Prop = "BusinessType",
            Label = L.Text["业务类型"],
            Type = Core.Enum.SchemaEditInputType.Select,
            Col = 4,
            OptionEnum = typeof(Core.Enum.Plc.OpcBusinessType)
        },
        new BdEditColumn
        {
            Prop = "InOutBiz",
            Label = L.Text["出入库业务"],
            Col = 4,
            Type = Core.Enum.SchemaEditInputType.Select,
            OptionEnum = typeof(Core.Enum.Plc.OpcInOutBiz)
        },
        new BdEditColumn()
        {
            Prop = "WhLoc",
            Label = L.Text["库位"],
            Type = Core.Enum.SchemaEditInputType.Lookup,
            Col = 4,
            LookupKey = "BdWhLocModel"
        }
    };
    public BdStockTypeMaintenanceModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        
    }

}
