/*
 * Declares the warehouse base-data model backed by BdWarehouseService. Its form has five text
 * inputs, of which only Name is required. It limits its lookup by attaching a warehouse filter
 * before handing over to the base lookup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Furion;
using Furion.DependencyInjection;
using Furion.Localization;
using Lanvirex.Application.Contract;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace Lanvirex.Application.Bd.Model;

public class BdWarehouseModel : BaseBdModel, ITransient
{
    public override Type ServiceType { get; set; } = typeof(BdWarehouseService);

    public override List<BdEditColumn> EditColumns { get; set; } = new()
    {
        new() { Prop = "Number", Label = L.Text["编码"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "Name", Label = L.Text["名称"], Col = 4, Type = SchemaEditInputType.Input, IsRequired = true },
        new() { Prop = "EsId", Label = L.Text["外部系统主键Id"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "EsNumber", Label = L.Text["外部系统编码"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "Description", Label = L.Text["描述"], Col = 4, Type = SchemaEditInputType.Input },
    };

    public BdWarehouseModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {

    }
    /// <summary>
    /// Resolves the standard BdWarehouse service from this model's provider and adds
    /// AddWarehouseFilter to its repository's SqlSugar context, keyed on each warehouse's Id.
    /// Because the filter is added before base.LookupQueryAsync is called, it is already in place
    /// when that lookup builds its query.
    /// </summary>
    public override Task<object> LookupQueryAsync(JObject input)
    {
        var repo = App.GetService<BaseBdModelStdService<BdWarehouse>>(ServiceProvider);
        repo.Rep.Context.AddWarehouseFilter<BdWarehouse>(ServiceProvider, (u) => u.Id);
        return base.LookupQueryAsync(input);
    }
}
