/*
 * Describes warehouse-location records (BdStockLoc) for the generic base-data screens. The search
 * fields, grid columns and edit form are plain lists, and two overrides run the queries. PageAsync
 * filters and pages rows with their first-level navigation objects loaded, then copies each one's
 * Number and Name onto the row as flat fields such as StockNumber and StockName. LookupQueryAsync
 * feeds dropdowns with enabled locations, optionally limited to one warehouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace Lanvirex.Application.Bd.Model
{
    public class BdStockLocModel : BaseBdModel, ITransient, IPrivateDependency
    {
        /// <summary>
        /// Keep this the same type that PageAsync and LookupQueryAsync resolve, because both fetch
        /// BaseBdModelStdService&lt;BdStockLoc&gt; directly instead of reading this property.
        /// </summary>
        public override Type ServiceType { get; set; }
            = typeof(BaseBdModelStdService<BdStockLoc>);

        public override List<BdSearchSchema> Search { get; set; } = new()
        {
            new() { Prop = "Number", Label = "编码", Type = SchemaInputType.input },
            new() { Prop = "Name", Label = "名称", Type = SchemaInputType.input },
            new() { Prop = "StockNumber", Label = "仓库编码", Type = SchemaInputType.input },
            new() { Prop = "StockName", Label = "仓库名称", Type = SchemaInputType.input },
            new() { Prop = "EsNumber", Label = "外部系统编码", Type = SchemaInputType.input },
            new() { Prop = "CreateTime", Label = "创建时间", Type = SchemaInputType.daterange },
        };

        /// <summary>
        /// StockNumber and StockName are not fields of the entity; PageAsync adds them to each row
        /// from the loaded Stock object.
        /// </summary>
        public override List<BdColumnSchema> Columns { get; set; } = new()
        {
            new() { Field = "Number", Title = "编码", Sortable = true, IsLink = true },
            new() { Field = "Name", Title = "名称", Sortable = true },
            new() { Field = "StockNumber", Title = "仓库编码" },
            new() { Field = "StockName", Title = "仓库名称" },
            new() { Field = "Description", Title = "描述" },
            new() { Field = "EsNumber", Title = "外部系统编码" },
            new() { Field = "IsForbid", Title = "是否禁用", Sortable = true, Formatter = SchemaFormatter.IsOrNo },
            new() { Field = "CreateTime", Title = "创建时间", Sortable = true },
        };

        /// <summary>
        /// The warehouse field is a dropdown fed by the model under the key BdStockModel, and only
        /// Name is marked required.
        /// </summary>
        public override List<BdEditColumn> EditColumns { get; set; } = new()
        {
            new() { Prop = "Number", Label = "编码", Col = 2, Type = SchemaEditInputType.Input },
            new() { Prop = "Name", Label = "名称", Col = 2, Type = SchemaEditInputType.Input, IsRequired = true },
            new() { Prop = "EsId", Label = "外部系统主键Id", Col = 2, Type = SchemaEditInputType.Input },
            new() { Prop = "EsNumber", Label = "外部系统编码", Col = 2, Type = SchemaEditInputType.Input },
            new() { Prop = "Stock", Label = "仓库", Col = 1, Type = SchemaEditInputType.dropdown, LookupKey = "BdStockModel"},
            new() { Prop = "Description", Label = "描述", Col = 1, Type = SchemaEditInputType.Input },
        };

        public BdStockLocModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override async Task<dynamic> PageAsync(JObject input)
        {
            // Collects the names of properties whose type derives from BdEntityBase, such as
            // Stock. IsSubclassOf leaves out BdEntityBase itself, and the list is rebuilt by
            // reflection on every call.
            var nests = new List<string>();
            foreach (var prop in typeof(BdStockLoc).GetProperties())
            {
                if (prop.PropertyType.IsSubclassOf(typeof(BdEntityBase)))
                {
                    nests.Add(prop.Name);
                }
            }
            var service = App.GetService<BaseBdModelStdService<BdStockLoc>>(ServiceProvider);
            var BasePageInput = JsonConvert.DeserializeObject<BasePageInput>(input.ToString());
            // Case-insensitive copy of the input, so stockNumber and StockNumber reach the same
            // filter; the constructor throws if two input keys differ only in case.
            var inputArgs = new Dictionary<string, object>(input.ToObject<Dictionary<string, object>>(), StringComparer.OrdinalIgnoreCase);
            // IncludesAllFirstLayer loads the navigation objects that the loop below reads. A text
            // filter applies only when its key is present and not null, and adding "" turns the
            // value into text for a Contains match. A non-numeric id makes Convert.ToInt64 throw.
            var result = await service.Rep.AsQueryable().IncludesAllFirstLayer()
                    .WhereIF(IsExistAndNotNull(inputArgs, "number"), u => u.Number.Contains(inputArgs["number"] + ""))
                    .WhereIF(IsExistAndNotNull(inputArgs, "name"), u => u.Name.Contains(inputArgs["name"] + ""))
                    .WhereIF(IsExistAndNotNull(inputArgs, "id"), u => u.Id == Convert.ToInt64(inputArgs["id"]))
                    .WhereIF(IsExistAndNotNull(inputArgs, "stockNumber"), u => u.Stock.Number.Contains(inputArgs["stockNumber"] + ""))
                    .WhereIF(IsExistAndNotNull(inputArgs, "stockName"), u => u.Stock.Name.Contains(inputArgs["stockName"] + ""))
                    .OrderBuilder(BasePageInput).ToPagedListAsync(BasePageInput.Page, BasePageInput.PageSize);
            var items = JArray.FromObject(result.Items);
            // For a row with Stock {Number: W01, Name: Main}, the row gains StockName: Main and
            // then StockNumber: W01 in front of its other fields, and keeps the Stock object. A
            // row whose navigation is empty gets no added fields.
            foreach (JObject item in items)
            {
                foreach (var nest in nests)
                {
                    if (!item[nest].IsNullOrEmpty())
                    {
                        item.AddFirst(new JProperty(nest + "Number", item[nest]?["Number"]));
                        item.AddFirst(new JProperty(nest + "Name", item[nest]?["Name"]));
                    }
                }
            }

            // Adapt carries over the paging totals. Items is then replaced with the flattened
            // rows, read back as dictionaries, so the response includes the added fields.
            var data = result.Adapt<SqlSugarPagedList<Dictionary<string, dynamic>>>();
            data.Items = JsonConvert.DeserializeObject<List<Dictionary<string, dynamic>>>(items.ToString());
            return data;
        }

        /// <summary>
        /// Returns a page of dropdown entries, always limited to rows whose IsForbid is false.
        /// Keyword matches code or name, while Number and Name filter separately. StockId is read
        /// case-insensitively and must be numeric.
        /// </summary>
        public async override Task<dynamic> LookupQueryAsync(JObject input)
        {
            var inputArgs = new Dictionary<string, object>(input.ToObject<Dictionary<string, object>>(), StringComparer.OrdinalIgnoreCase);
            var service = App.GetService<BaseBdModelStdService<BdStockLoc>>(ServiceProvider);
            var inputObj = JsonConvert.DeserializeObject<LookupInput>(input.ToString());
            return await service.Rep.AsQueryable().Where(u => u.IsForbid == false)
                    .WhereIF(!string.IsNullOrEmpty(inputObj.Keyword), u => u.Number.Contains(inputObj.Keyword) || u.Name.Contains(inputObj.Keyword))
                    .WhereIF(!string.IsNullOrEmpty(inputObj.Number), u => u.Number.Contains(inputObj.Number))
                    .WhereIF(!string.IsNullOrEmpty(inputObj.Name), u => u.Name.Contains(inputObj.Name))
                    .WhereIF(IsExistAndNotNull(inputArgs, "StockId"), u => u.StockId == Convert.ToInt64(inputArgs["StockId"]))
                    .Select(u => new LookupOutput())
                    .OrderBuilder(inputObj).ToPagedListAsync(inputObj.Page, inputObj.PageSize);
        }
    }
}
