/*
 * Declares the owner base-data model backed by BdOwnerService. Its form has five text inputs, of
 * which only Name is required. It narrows its lookup by attaching an owner filter before the base
 * lookup runs.
 */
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

public class BdOwnerModel : BaseBdModel, ITransient
{
    public override Type ServiceType { get; set; } = typeof(BdOwnerService);

    public override List<BdEditColumn> EditColumns { get; set; } = new()
    {
        new() { Prop = "Number", Label = L.Text["编码"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "Name", Label = L.Text["名称"], Col = 4, Type = SchemaEditInputType.Input, IsRequired = true },
        new() { Prop = "EsId", Label = L.Text["外部系统主键Id"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "EsNumber", Label = L.Text["外部系统编码"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "Description", Label = L.Text["描述"], Col = 4, Type = SchemaEditInputType.Input },
    };

    public BdOwnerModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {

    }

    /// <summary>
    /// Resolves the standard BdOwner service from this model's provider and calls AddOwnerFilter on
    /// its repository's SqlSugar context, with the owner Id as the key. The filter is added first,
    /// so it is already on that context when base.LookupQueryAsync runs its query.
    /// </summary>
    public override Task<object> LookupQueryAsync(JObject input)
    {
        var repo = App.GetService<BaseBdModelStdService<BdOwner>>(ServiceProvider);
        repo.Rep.Context.AddOwnerFilter<BdOwner>(ServiceProvider, (u) => u.Id);
        return base.LookupQueryAsync(input);
    }

}
