/*
 * Declares the base-data model backed by BdNSWarehouseService. Its form has five text inputs, of
 * which only Name is required. It adds no behaviour beyond the base class, and ITransient gives a
 * new instance on each resolution.
 */
using Furion.DependencyInjection;
using Furion.Localization;
using Lanvirex.Application.Contract;
using Lanvirex.Application.Model;
using Lanvirex.Core.Enum;
using Furion;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace Lanvirex.Application.Bd.Model;

public class BdNSWarehouseModel : BaseBdModel, ITransient
{
    public override Type ServiceType { get; set; } = typeof(BdNSWarehouseService);

    /// <summary>
    /// Number, EsId, EsNumber and Description are not marked required here, so this list lets them
    /// stay empty.
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new()
    {
        new() { Prop = "Number", Label = L.Text["编码"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "Name", Label = L.Text["名称"], Col = 4, Type = SchemaEditInputType.Input, IsRequired = true },
        new() { Prop = "EsId", Label = L.Text["外部系统主键Id"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "EsNumber", Label = L.Text["外部系统编码"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "Description", Label = L.Text["描述"], Col = 4, Type = SchemaEditInputType.Input },
    };

    public BdNSWarehouseModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {

    }
}
