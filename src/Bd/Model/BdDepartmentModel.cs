/*
 * Configures the department base-data model, backed by the generic service for BdDepartment, with
 * seven edit fields of which only Name is required. The Parent field is a lookup whose key is this
 * same model, so a department's parent is picked from the department list itself, which lets
 * departments form a tree.
 */
using System.Linq.Expressions;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Newtonsoft.Json.Linq;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model;

public class BdDepartmentModel : BaseBdModel, ITransient
{
    /// <summary>
    /// The Department field in BdEmployeeModel also uses this model as its lookup source.
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdDepartment>);
    public BdDepartmentModel(IServiceProvider serviceProvider) : base(serviceProvider) { }

    /// <summary>
    /// 自定义编辑项
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new()
    {
        new BdEditColumn { Prop = nameof(BdDepartment.Number), Label = L.Text["编码"], Col = 4 },
        new BdEditColumn { Prop = nameof(BdDepartment.Name), Label = L.Text["名称"], Col = 4, IsRequired = true },
        new BdEditColumn { Prop = nameof(BdDepartment.FullName), Label = L.Text["部门全称"], Col = 4 },
        new BdEditColumn { Prop = nameof(BdDepartment.Parent), Label = L.Text["上级部门"], Col = 4, Type = SchemaEditInputType.Lookup, LookupKey = nameof(BdDepartmentModel), },
        new BdEditColumn { Prop = nameof(BdDepartment.EsId), Label = L.Text["外部系统主键Id"], Col = 4 },
        new BdEditColumn { Prop = nameof(BdDepartment.EsNumber), Label = L.Text["外部系统编码"], Col = 4 },
        new BdEditColumn { Prop = nameof(BdDepartment.Description), Label = L.Text["描述"], Col = 4 },
    };
}
