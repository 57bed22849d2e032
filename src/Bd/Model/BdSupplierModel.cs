/*
 * Declares the supplier base-data model. Its form has five text inputs, of which only Name is
 * required.
 */
using Furion.DependencyInjection;
using Furion.Localization;
using Lanvirex.Application.Contract;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model;

public class BdSupplierModel : BaseBdModel, ITransient
{
    /// <summary>
    /// Points at the generic standard service for BdSupplier rather than a dedicated supplier
    /// service. The class overrides no operations, so all behaviour comes from the base model and
    /// that service.
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdSupplier>);

    public override List<BdEditColumn> EditColumns { get; set; } = new()
    {
        new() { Prop = "Number", Label = L.Text["编码"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "Name", Label = L.Text["名称"], Col = 4, Type = SchemaEditInputType.Input, IsRequired = true },
        new() { Prop = "EsId", Label = L.Text["外部系统主键Id"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "EsNumber", Label = L.Text["外部系统编码"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "Description", Label = L.Text["描述"], Col = 4, Type = SchemaEditInputType.Input },
    };


    public BdSupplierModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {

    }

}
