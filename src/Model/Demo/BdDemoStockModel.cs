/*
 * Declares a base-data model over BdWhArea, served by BaseBdModelStdService<BdWhArea>, that sets
 * no edit columns, so GetModelSchema skips both of its column passes.
 */
using Lanvirex.Core.Entity;
using Furion.DependencyInjection;
using Furion.Localization;

namespace Lanvirex.Application.Model.Demo;

public class BdDemoStockModel: BaseBdModel, ITransient
{
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdWhArea>);

    public BdDemoStockModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
    public override List<BdEditColumn> EditColumns { get; set; }
}
