using Furion.DependencyInjection;
using Furion.Localization;
using Lanvirex.Application.Contract;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model;

public class BdUnitModel : BaseBdModel, ITransient
{
    /// <summary>
    /// Units use the generic standard service, so saving and lookups need no unit-specific code.
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<Core.Entity.BdUnit>);

    public override List<BdEditColumn> EditColumns { get; set; } = new()
    {
        new() { Prop = "Number", Label = L.Text["编码"], Col = 4, Type = SchemaEditInputType.Input, IsRequired = true },
        new() { Prop = "Name", Label = L.Text["名称"], Col = 4, Type = SchemaEditInputType.Input, IsRequired = true },
        new() { Prop = "EsId", Label = L.Text["外部系统主键Id"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "EsNumber", Label = L.Text["外部系统编码"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "Description", Label = L.Text["描述"], Col = 4, Type = SchemaEditInputType.Input },
    };


    public BdUnitModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {

    }
}
