/*
 * Describes and queries the sample location screen, where each record links a material and a
 * supplier and holds drawing and sample locations. The column sets give the screen schema, and the
 * material and supplier edit fields open pickers keyed by the named lookup models. PageAsync
 * queries the generic standard service's repository with first-layer includes. It applies optional
 * substring and id filters from a case-insensitive copy of the input. It then lifts the Number and
 * Name of each nested base-data object to the top of its row, so the list's MaterialNumber,
 * MaterialName, SupplierNumber and SupplierName columns have values to show.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Admin.NET.Core;
using Furion.Localization;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar.Extensions;

namespace Lanvirex.Application.Bd.Model;
/// <summary>
/// 样品位置
/// </summary>
public class ProjSampleLocationModel : BaseBdModel, ITransient
{
    /// <summary>
    /// PageAsync resolves this same generic service type to reach the repository.
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<ProjSampleLocation>);

    public override List<BdSearch> SearchColumns { get; set; } = new List<BdSearch>()
    {
        new BdSearch { Prop = "Number", Label = L.Text["编码"], Type = SchemaInputType.Input },
        new BdSearch { Prop = "Name", Label = L.Text["名称"], Type = SchemaInputType.Input },
        new BdSearch { Prop = "MaterialNumber", Label = L.Text["物料编码"], Type = SchemaInputType.Input },
        new BdSearch { Prop = "SupplierNumber", Label = L.Text["供应商编码"], Type = SchemaInputType.Input },
        new BdSearch { Prop = "CreateTime", Label = L.Text["创建时间"], Type = SchemaInputType.Datetimerange },
    };

    public override List<BdColumn> ListColumns { get; set; } = new List<BdColumn>()
    {
        new BdColumn { Field = "Number", Title = L.Text["编码"], Sortable = true, IsLink = true },
        new BdColumn { Field = "Name", Title = L.Text["名称"], Sortable = true },
        new BdColumn { Field = "MaterialNumber", Title = L.Text["物料编码"], Sortable = true },
        new BdColumn { Field = "MaterialName", Title = L.Text["物料名称"], Sortable = true },
        new BdColumn { Field = "SupplierNumber", Title = L.Text["供应商编码"], Sortable = true },
        new BdColumn { Field = "SupplierName", Title = L.Text["供应商名称"], Sortable = true },
        new BdColumn { Field = "DrawingUrl", Title = L.Text["图纸位置"] },
        new BdColumn { Field = "SampleUrl", Title = L.Text["样品位置"] },
        new BdColumn { Field = "IsForbid", Title = L.Text["是否禁用"], Sortable = true, Formatter = SchemaFormatter.Switch },
        new BdColumn { Field = "Description", Title = L.Text["描述"] },
        new BdColumn { Field = "CreateTime", Title = L.Text["创建时间"], Sortable = true },
    };

    public override List<BdEditColumn> EditColumns { get; set; } = new List<BdEditColumn>()
    {
        new BdEditColumn { Prop = "Number", Label = L.Text["编码"], Col = 4, Type = SchemaEditInputType.Input },
        new BdEditColumn { Prop = "Name", Label = L.Text["名称"], Col = 4, Type = SchemaEditInputType.Input, IsRequired = true },
        new BdEditColumn { Prop = "Material", Label = L.Text["物料"], Col = 4, Type = SchemaEditInputType.Lookup, LookupKey="BdMaterialModel" },
        new BdEditColumn { Prop = "Supplier", Label = L.Text["供应商"], Col = 4, Type = SchemaEditInputType.Lookup, LookupKey="BdSupplierModel" },
        new BdEditColumn { Prop = "DrawingUrl", Label = L.Text["图纸位置"], Col = 4, Type = SchemaEditInputType.Input },
        new BdEditColumn { Prop = "SampleUrl", Label = L.Text["样品位置"], Col = 4, Type = SchemaEditInputType.Input },
        new BdEditColumn { Prop = "EsId", Label = L.Text["外部系统主键Id"], Col = 4, Type = SchemaEditInputType.Input },
        new BdEditColumn { Prop = "EsNumber", Label = L.Text["外部系统编码"], Col = 4, Type = SchemaEditInputType.Input },
        new BdEditColumn { Prop = "Description", Label = L.Text["描述"], Col = 4, Type = SchemaEditInputType.Input },
    };
    #region OverrideMethod 重写方法

    public ProjSampleLocationModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// 分页查询,支持条件过滤
    /// </summary>
    /// <returns></returns>
    public override async Task<object> PageAsync(JObject input)
    {
        // 因为有动态设置缩略信息的需求,只能取弱类型
        var nests = new List<string>();
        // Gathers ProjSampleLocation properties whose type derives from BdEntityBase; their names
        // drive the flattening loop below. A property typed exactly BdEntityBase is excluded,
        // because IsSubclassOf does not count the type itself.
        foreach (var property in typeof(ProjSampleLocation).GetProperties())
        {
            if (property.PropertyType.IsSubclassOf(typeof(BdEntityBase)))
            {
                nests.Add(property.Name);
            }
        }

        var service = App.GetService<BaseBdModelStdService<ProjSampleLocation>>(ServiceProvider);
        var t = JsonConvert.DeserializeObject<BasePageInput>(input.ToString());
        var inputDic = input.ToObject<Dictionary<string, object>>();
        // With this copy, keys such as "materialNumber" match whatever casing the client sends.
        var dic = new Dictionary<string, object>(inputDic, StringComparer.OrdinalIgnoreCase);
        var r = await service.Rep.AsQueryable().IncludesAllFirstLayer()
            .WhereIF(IsExistAndNotNull(dic, "number"), u => u.Number.Contains(dic["number"].ObjToString()))
            .WhereIF(IsExistAndNotNull(dic, "name"), u => u.Name.Contains(dic["name"].ObjToString()))
            .WhereIF(IsExistAndNotNull(dic, "id"), u => u.Id == Convert.ToInt64(dic["id"]))
            .WhereIF(IsExistAndNotNull(dic, "materialNumber"), u => u.Material.Number.Contains(dic["materialNumber"].ObjToString()))
            .WhereIF(IsExistAndNotNull(dic, "materialName"), u => u.Material.Name.Contains(dic["materialName"].ObjToString()))
            .WhereIF(IsExistAndNotNull(dic, "supplierNumber"), u => u.Supplier.Number.Contains(dic["supplierNumber"].ObjToString()))
            .WhereIF(IsExistAndNotNull(dic, "supplierName"), u => u.Supplier.Name.Contains(dic["supplierName"].ObjToString()))
            .OrderBuilder(t).ToPagedListAsync(t.Page, t.PageSize);
        var jarr = JArray.FromObject(r.Items);
        foreach (JObject jo in jarr)
        {
            foreach (var nest in nests)
            {
                // A row whose nested object is absent gets no flattened fields. MaterialNumber,
                // for example, is then missing from that row's dictionary rather than present as
                // null.
                if (!jo[nest].IsNullOrEmpty())
                {
                    // Because both go in at the front, Name ends up before Number. A Material with
                    // Number M01 and Name Bolt gives MaterialName Bolt and then MaterialNumber
                    // M01, ahead of the original fields.
                    jo.AddFirst(new JProperty(nest + "Number", jo[nest]?["Number"]));
                    jo.AddFirst(new JProperty(nest + "Name", jo[nest]?["Name"]));
                }
            }
        }

        // Adapt keeps the total and page information from r; Items is then swapped for the
        // flattened rows deserialized back into dictionaries.
        var result = r.Adapt<SqlSugarPagedList<Dictionary<string, object>>>();
        result.Items = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(jarr.ToString());

        return result;
    }

    #endregion
}
