/*
 * Configures the customer base-data model: BdCustomer records are served by the generic standard
 * service, and the edit form shows five fields at width 4, of which only Name is required, so
 * Number may be left blank.
 */
using System.Linq.Expressions;
using Furion.DependencyInjection;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Bd.Model;

public class BdCustomerModel : BaseBdModel, ITransient
{
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdCustomer>);
    /// <summary>
    /// Only passes the provider to the base class; beyond its property values, the model adds no
    /// behaviour of its own.
    /// </summary>
    public BdCustomerModel(IServiceProvider serviceProvider) : base(serviceProvider) { }

    /// <summary>
    /// 自定义编辑项
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new()
    {
        new BdEditColumn { Prop = nameof(BdCustomer.Number), Label = L.Text["编码"], Col = 4 },
        new BdEditColumn { Prop = nameof(BdCustomer.Name), Label = L.Text["名称"], Col = 4, IsRequired = true },
        new BdEditColumn { Prop = nameof(BdCustomer.EsId), Label = L.Text["外部系统主键Id"], Col = 4 },
        new BdEditColumn { Prop = nameof(BdCustomer.EsNumber), Label = L.Text["外部系统编码"], Col = 4 },
        new BdEditColumn { Prop = nameof(BdCustomer.Description), Label = L.Text["描述"], Col = 4 },
    };
}
