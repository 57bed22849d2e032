/*
 * Describes the warehouse-area record for the base-data layer: the edit form's fields and the
 * lookup query used to choose an area. The lookup registers the warehouse and area filters on the
 * service's repository context before querying, then returns one page of enabled areas.
 */
using Furion.Localization;
using Lanvirex.Application.Bd.Service;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lanvirex.Application.Bd.Model;

public class BdWhAreaModel : BaseBdModel, ITransient, IPrivateDependency
{
    public override Type ServiceType { get; set; } = typeof(BdWhAreaService);

    /// <summary>
    /// Each entry is one form field at width 4, and labels go through L.Text for localization.
    /// Name, area type and warehouse are required. Area type offers the BdWhAreaType values, and
    /// the warehouse is picked through BdWarehouseModel's lookup.
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new List<BdEditColumn>()
    {
        new BdEditColumn
        {
            Prop = "Number",
            Label = L.Text["编码"],
            Col = 4,
            Type = SchemaEditInputType.Text
        },
        new BdEditColumn
        {
            Prop = "Name",
            Label = L.Text["名称"],
            Col = 4,
            Type = SchemaEditInputType.Text,
            IsRequired = true
        },
        new BdEditColumn
        {
            Prop = "EsId",
            Label = L.Text["外部系统主键Id"],
            Col = 4,
            Type = SchemaEditInputType.Text
        },
        new BdEditColumn
        {
            Prop = "EsNumber",
            Label = L.Text["外部系统编码"],
            Col = 4,
            Type = SchemaEditInputType.Text
        },
        new BdEditColumn
        {
            Prop = "WhAreaType",
            Label = L.Text["库区类型"],
            Col = 4,
            Type = SchemaEditInputType.Options,
            OptionEnum = typeof(BdWhAreaType),
            IsRequired = true
        },
        new BdEditColumn
        {
            Prop = "Warehouse",
            Label =L.Text["仓库"],
            Col = 4,
            Type = SchemaEditInputType.Lookup,
            LookupKey = nameof(BdWarehouseModel),
            IsRequired = true
        },
        new BdEditColumn
        {
            Prop = "Description",
            Label = L.Text["描述"],
            Col = 4,
            Type = SchemaEditInputType.Text
        },
        new BdEditColumn
        {
            Prop = "Director",
            Label = L.Text["负责人"],
            Col = 4,
            Type = SchemaEditInputType.Text
        }
    };

    public BdWhAreaModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {

    }

    /// <summary>
    /// Resolves the generic BdWhArea service rather than ServiceType. The input is read both as
    /// LookupInput, for keyword, number, name and paging, and as a case-insensitive map for extra
    /// arguments such as WarehouseId.
    /// </summary>
    public override async Task<object> LookupQueryAsync(JObject inputObject)
    {
        var service = App.GetService<BaseBdModelStdService<BdWhArea>>(ServiceProvider);
        service.Rep.Context.AddWarehouseFilter<BdWhArea>(ServiceProvider, u => u.WarehouseId);
        service.Rep.Context.AddWhAreaFilter<BdWhArea>(ServiceProvider, u => u.Id);

        var input = inputObject.Adapt<LookupInput>();
        var inputArgs = new Dictionary<string, object>((inputObject.ToObject<Dictionary<string, object>>()!), StringComparer.OrdinalIgnoreCase);

        // Forbidden areas never appear. A WarehouseId argument, given as a JSON number or a
        // numeric string, narrows the result to that warehouse through Convert.ToInt64; a
        // non-numeric string throws. With Keyword "A1", an area matches when its number or its
        // name contains "A1".
        var data = await service.Rep.AsQueryable()
                            .Where(u => u.IsForbid == false)
                            .WhereIF(!string.IsNullOrEmpty(input.Keyword), u => u.Number.Contains(input.Keyword) || u.Name.Contains(input.Keyword))
                            .WhereIF(!string.IsNullOrEmpty(input.Number), u => u.Number.Contains(input.Number))
                            .WhereIF(!string.IsNullOrEmpty(input.Name), u => u.Name.Contains(input.Name))
                            .WhereIF(IsExistAndNotNull(inputArgs, "WarehouseId"), u => u.WarehouseId == Convert.ToInt64(inputArgs["WarehouseId"]))
                            .OrderBuilder(input, "", "Id", true)
                            .Select(u => new LookupOutput(), true)
                            .ToPagedListAsync(input.Page, input.PageSize);
        return data;
    }
}
