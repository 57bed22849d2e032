/*
 * Declares a base-data model over BdWhLoc entities, served by BaseBdModelStdService<BdWhLoc>, with
 * six edit columns whose labels come from localized text.
 */
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Furion.DependencyInjection;
using Furion.Localization;

namespace Lanvirex.Application.Model.Demo;

public class BdDemoStockLocModel: BaseBdModel, ITransient
{
    /// <summary>
    /// GetModelSchema resolves this service and reads BdWhLoc from its base types to look up the
    /// column properties.
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdWhLoc>);
   

    /// <summary>
    /// Props use nameof so that they match BdWhLoc properties, which GetModelSchema reflects on.
    /// The Stock lookup names BdDemoStockModel as its LookupKey and declares no mappings, so it may
    /// receive the default Id-to-StockId mapping.
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new()
    {
        new() { Prop = nameof(BdWhLoc.Number), Label = L.Text["编码"], Col = 2 },
        new() { Prop = nameof(BdWhLoc.Name), Label = L.Text["名称"], Col = 2 },
        new() { Prop = nameof(BdWhLoc.Stock), Label = L.Text["仓库"], Col = 2 ,Type = SchemaEditInputType.Lookup,LookupKey="BdDemoStockModel"},
        new() { Prop = nameof(BdWhLoc.Description), Label = L.Text["描述"],Col = 1},
        new()
        {
            Prop = nameof(BdWhLoc.UpdateTime), Label = L.Text["日期"], Col = 2,
            Type = SchemaEditInputType.DatePicker
        },
        new() { Prop = nameof(BdWhLoc.IsForbid), Label = L.Text["是否禁用"],Col = 2 ,Type = SchemaEditInputType.Switch},
    };
    public BdDemoStockLocModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}
