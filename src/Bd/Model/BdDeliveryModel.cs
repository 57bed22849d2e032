/*
 * Serves the delivery list and the delivery picker for the base-data screen framework. The search,
 * list and edit column sets describe the screen, while PageAsync and LookupQueryAsync query
 * ProjDeliveryService's repository directly. Both query methods first register warehouse and
 * warehouse-area filters for BdWhLoc on the repository's context. They then read the loosely typed
 * JObject input two ways: as a typed paging object and as a case-insensitive dictionary. PageAsync
 * lifts the Number and Name of each nested base-data object into top-level fields before it
 * returns the page as dictionaries.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Admin.NET.Core;
using Furion;
using Furion.Localization;
using Magicodes.ExporterAndImporter.Core.Models;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model;

public class BdDeliveryModel : BaseBdModel, ITransient
{
    /// <summary>
    /// The base model is pointed at ProjDeliveryService; PageAsync and LookupQueryAsync resolve
    /// that same service themselves to reach its repository.
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(ProjDeliveryService);
    public override List<BdSearch> SearchColumns { get; set; } = new List<BdSearch>()
    {
        new BdSearch { Prop = "Number", Label = L.Text["编码"], Type = SchemaInputType.Input },
        new BdSearch { Prop = "Name", Label = L.Text["名称"], Type = SchemaInputType.Input },
        new BdSearch { Prop = "CreateTime", Label = L.Text["创建时间"], Type = SchemaInputType.Datetimerange },
    };
    public override List<BdColumn> ListColumns { get; set; } = new List<BdColumn>()
    {
        new BdColumn { Field = "Number", Title = L.Text["编码"], Sortable = true, IsLink = true },
        new BdColumn { Field = "Name", Title = L.Text["名称"], Sortable = true },
        new BdColumn { Field = "CreateTime", Title = L.Text["创建时间"], Sortable = true },
    };
    public override List<BdEditColumn> EditColumns { get; set; } = new List<BdEditColumn>()
    {
        new BdEditColumn { Prop = "Number", Label = L.Text["编码"], Col = 4, Type = SchemaEditInputType.Input },
        new BdEditColumn { Prop = "Name", Label = L.Text["名称"], Col = 4, Type = SchemaEditInputType.Input, IsRequired = true },
    };
    public BdDeliveryModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
    public override async Task<object> PageAsync(JObject input)
    {
        // 因为有动态设置缩略信息的需求,只能取弱类型
        var nests = new List<string>();
        // Collects the names of ProjDelivery properties whose type derives from BdEntityBase; the
        // flattening loop below uses these names. IsSubclassOf excludes a property typed exactly
        // BdEntityBase.
        foreach (var property in typeof(ProjDelivery).GetProperties())
        {
            if (property.PropertyType.IsSubclassOf(typeof(BdEntityBase)))
            {
                nests.Add(property.Name);
            }
        }
        var service = App.GetService<ProjDeliveryService>(ServiceProvider);
        // Registers BdWhLoc filters keyed by WarehouseId and WhAreaId on the context before the
        // query is built; LookupQueryAsync repeats the same two calls.
        service.Rep.Context.AddWarehouseFilter<BdWhLoc>(ServiceProvider, i => i.WarehouseId);
        service.Rep.Context.AddWhAreaFilter<BdWhLoc>(ServiceProvider, i => i.WhAreaId);
        var t = JsonConvert.DeserializeObject<BasePageInput>(input.ToString());
        var inputDic = input.ToObject<Dictionary<string, object>>();
        // The OrdinalIgnoreCase copy lets the key "number" match a client key sent as "Number" or
        // "NUMBER".
        var dic = new Dictionary<string, object>(inputDic, StringComparer.OrdinalIgnoreCase);
        // Number searches the bill number, as the delivery lookups show it, and CreateTime takes a
        // two-date range; a delivery has no name, so Name adds no Where clause.
        var createTime = (dic.GetValueOrDefault("createTime") as JArray)?.ToObject<List<DateTime>>();
        // With two dates, the first is the inclusive start and the last is the inclusive end. A
        // list of any other length, or none at all, leaves CreateTime unfiltered, because the
        // WhereIF below requires exactly two.
        var createBegin = createTime?.FirstOrDefault();
        var createEnd = createTime?.LastOrDefault();
        var r = await service.Rep.AsQueryable().IncludesAllFirstLayer()
            .WhereIF(IsExistAndNotNull(dic, "number"), u => u.BillNo.Contains(dic["number"].ToString()))
            .WhereIF(createTime?.Count == 2, u => u.CreateTime >= createBegin && u.CreateTime <= createEnd)
            .OrderBuilder(t).ToPagedListAsync(t.Page, t.PageSize);
        var jarr = JArray.FromObject(r.Items);
        foreach (JObject jo in jarr)
        {
            foreach (var nest in nests)
            {
                if (!jo[nest].IsNullOrEmpty())
                {
                    // AddFirst inserts at the front, so after both calls Name comes before Number.
                    // For example, a nested property Foo gives FooName and then FooNumber at the
                    // head of the row.
                    jo.AddFirst(new JProperty(nest + "Number", jo[nest]?["Number"]));
                    jo.AddFirst(new JProperty(nest + "Name", jo[nest]?["Name"]));
                }
            }
        }

        // Adapt carries the paging data of r into a dictionary-typed page; Items is then replaced
        // with the flattened rows read back from JSON.
        var result = r.Adapt<SqlSugarPagedList<Dictionary<string, object>>>();
        result.Items = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(jarr.ToString());
        
        return result;
    }
    
    public override async Task<object> LookupQueryAsync(JObject input)
    {
        var inputDic = input.ToObject<Dictionary<string, object>>();
        var dic = new Dictionary<string, object>(inputDic, StringComparer.OrdinalIgnoreCase);
        var service = App.GetService<ProjDeliveryService>(ServiceProvider);
        service.Rep.Context.AddWarehouseFilter<BdWhLoc>(ServiceProvider, i => i.WarehouseId);
        service.Rep.Context.AddWhAreaFilter<BdWhLoc>(ServiceProvider, i => i.WhAreaId);
        var inputObj = JsonConvert.DeserializeObject<LookupInput>(input.ToString());
        // Offers only Normal, unconfirmed deliveries, matched on bill number by the keyword. In
        // the picker, Number is the bill number and Name is the approval time as text.
        return await service.Rep.AsQueryable().Where(f => f.DocumentStatus == DocumentStatus.Normal)
            .Where(f => f.IsConfirmed == false)
            .WhereIF(!string.IsNullOrEmpty(inputObj.Keyword), f => f.BillNo.Contains(inputObj.Keyword))
            .OrderBuilder(inputObj).Select(u => new LookupOutput { Id = u.Id, Number = u.BillNo, Name = u.ApproveTime.ToString() }).ToPagedListAsync(inputObj.Page, inputObj.PageSize);
    }

    public override Task<object> GetAsync(IdInput input)
    {
        return base.GetAsync(input);
    }
}
