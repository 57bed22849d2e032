/*
 * Declares the schema for the inspection material category screen and leaves all data access to
 * the base model. The base model is given the generic standard service closed over
 * BdInspectMaterialCategory. Searches cover Number, Name, the external system number and a
 * creation-time range. The list adds a description and the forbid switch. The edit form adds the
 * external system id and number plus a description, with Name required. PageAsync and
 * LookupQueryAsync only delegate to the base implementation.
 */
using Newtonsoft.Json.Linq;
using Furion.Localization;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model;

public class BdInspectMaterialCategoryModel(IServiceProvider serviceProvider) : BaseBdModel(serviceProvider), ITransient
{
    /// <summary>
    /// Points the base model at the generic standard service closed over BdInspectMaterialCategory
    /// instead of a dedicated service class.
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdInspectMaterialCategory>);

    public override List<BdSearch> SearchColumns { get; set; } = new List<BdSearch>
    {
        new() { Prop = "Number", Label = L.Text["编码"], Type = SchemaInputType.Input },
        new() { Prop = "Name", Label = L.Text["名称"], Type = SchemaInputType.Input },
        new() { Prop = "EsNumber", Label = L.Text["外部系统编码"], Type = SchemaInputType.Input },
        new() { Prop = "CreateTime", Label = L.Text["创建时间"], Type = SchemaInputType.Datetimerange },
    };

    public override List<BdColumn> ListColumns { get; set; } = new List<BdColumn>
    {
        new() { Field = "Number", Title = L.Text["编码"], Sortable = true, IsLink = true },
        new() { Field = "Name", Title = L.Text["名称"], Sortable = true },
        new() { Field = "Description", Title = L.Text["描述"] },
        new() { Field = "EsNumber", Title = L.Text["外部系统编码"] },
        new() { Field = "IsForbid", Title = L.Text["是否禁用"], Sortable = true, Formatter = SchemaFormatter.Switch },
        new() { Field = "CreateTime", Title = L.Text["创建时间"], Sortable = true },
    };

    public override List<BdEditColumn> EditColumns { get; set; } = new List<BdEditColumn>
    {
        new() { Prop = "Number", Label = L.Text["编码"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "Name", Label = L.Text["名称"], Col = 4, Type = SchemaEditInputType.Input, IsRequired = true },
        new() { Prop = "EsId", Label = L.Text["外部系统主键Id"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "EsNumber", Label = L.Text["外部系统编码"], Col = 4, Type = SchemaEditInputType.Input },
        new() { Prop = "Description", Label = L.Text["描述"], Col = 4, Type = SchemaEditInputType.Input },
    };

    /// <summary>
    /// 分页查询
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public override Task<object> PageAsync(JObject input)
    {
        // Returns the base paging result unchanged.
        return base.PageAsync(input);
    }

    /// <summary>
    /// 下拉查询
    /// </summary>
    /// <returns></returns>
    public override Task<object> LookupQueryAsync(JObject input)
    {
        // Returns the base lookup result unchanged.
        return base.LookupQueryAsync(input);
    }

}
