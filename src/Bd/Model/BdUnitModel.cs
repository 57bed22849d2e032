using Furion.DependencyInjection;
using Furion.Localization;
using Lanvirex.Application.Contract;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application.Bd.Model;

public class BdUnitModel : BaseBdModel, ITransient
{
    /// <summary>
    /// The generic standard service serves the lists, copies and Excel; saving and the lookup go
    /// to the unit service below.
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

    /// <summary>
    /// Saving and the lookup go through the unit service, whose hooks check the base unit and whose
    /// lookup can be limited to basic units.
    /// </summary>
    public override async Task<object> AddAsync(JObject input)
        => await App.GetService<BdUnitService>(ServiceProvider).AddAsync(input.ToObject<Core.Entity.BdUnit>());

    public override Task UpdateAsync(JObject input)
        => App.GetService<BdUnitService>(ServiceProvider).UpdateAsync(input.ToObject<Core.Entity.BdUnit>());

    public override async Task<object> LookupQueryAsync(JObject input)
        => await App.GetService<BdUnitService>(ServiceProvider).LookupQueryAsync(input.ToObject<UnitLookupInput>());
}
