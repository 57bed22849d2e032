/*
 * Connects cutter and mould records to the generic base-data model layer. It names the standard
 * service for EngCutter, lists the edit-form columns and answers lookup searches. LookupQueryAsync
 * reads the same JSON object twice. It reads it once as a case-insensitive key map for the filters
 * and once as BasePageInput for sorting and paging, so one request carries both.
 */
using Lanvirex.Application.Bd.Model;
using Lanvirex.Core.Extension;
using Furion;
using Furion.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Admin.NET.Core;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;
using System;

namespace Lanvirex.Application.Eng.Model
{
    /// <summary>
    /// Registered as transient through ITransient, so each resolution gets a new instance built on
    /// the given service provider.
    /// </summary>
    public class EngCutterModel(IServiceProvider serviceProvider) : BaseBdModel(serviceProvider), ITransient
    {
        public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<EngCutter>);
        /// <summary>
        /// All sixteen columns use Col 4 and only Name is required. The last five (area, location,
        /// order number, operation, outbound date) are read-only. Each Lookup column names, through
        /// LookupKey, the model class that supplies its choices.
        /// </summary>
        public override List<BdEditColumn> EditColumns { get; set; } = new()
        {
            new() { Prop = nameof(EngCutter.Number), Label = "编码", Col = 4 },
            new() { Prop = nameof(EngCutter.Name), Label = "名称", Col = 4, IsRequired = true },
            new() { Prop = nameof(EngCutter.Description), Label = "描述", Col = 4 },
            new() { Prop = nameof(EngCutter.Specification), Label = "规格型号", Col = 4 },
            new() { Prop = nameof(EngCutter.CutterStatus), Label = "模具/刀具状态", Col = 4, Type = SchemaEditInputType.Select },
            new() { Prop = nameof(EngCutter.Department), Label = "所属部门", Col = 4, Type = SchemaEditInputType.Lookup, LookupKey = nameof(BdDepartmentModel) },
            new() { Prop = nameof(EngCutter.Lifespan), Label = "模具/刀具寿命", Col = 4, Type = SchemaEditInputType.Number },
            new() { Prop = nameof(EngCutter.LifespanUnit), Label = "寿命单位", Col = 4, Type = SchemaEditInputType.Select },
            new() { Prop = nameof(EngCutter.LifespanUse), Label = "已使用寿命", Col = 4, Type = SchemaEditInputType.Number },
            new() { Prop = nameof(EngCutter.PurchaseValue), Label = "价值", Col = 4, Type = SchemaEditInputType.Number },
            new() { Prop = nameof(EngCutter.PurchaseDate), Label = "购买日期", Col = 4, Type = SchemaEditInputType.Date },
            new() { Prop = nameof(EngCutter.WhArea), Label = "所在库区", Col = 4, Type = SchemaEditInputType.Lookup, LookupKey = nameof(BdWhAreaModel), IsReadOnly = true },
            new() { Prop = nameof(EngCutter.WhLoc),  Label = "所在库位", Col = 4, Type = SchemaEditInputType.Lookup, LookupKey = nameof(BdWhLocModel),  IsReadOnly = true },
            new() { Prop = nameof(EngCutter.OrderBillNo), Label = "订单编号", Col = 4, IsReadOnly = true },
            new() { Prop = nameof(EngCutter.Oper),  Label = "工序", Col = 4, Type = SchemaEditInputType.Lookup, LookupKey = nameof(EngOperModel),  IsReadOnly = true },
            new() { Prop = nameof(EngCutter.OutboundDate), Label = "出库日期", Col = 4, Type = SchemaEditInputType.Date, IsReadOnly = true }
        };

        public override async Task<object> LookupQueryAsync(JObject input)
        {
            // Copying into a dictionary with OrdinalIgnoreCase lets keys such as keyword or
            // KEYWORD match the filter names below.
            var inputArg = new Dictionary<string, object>(input.ToObject<Dictionary<string, object>>(), StringComparer.OrdinalIgnoreCase);
            var repository = Furion.App.GetService<SqlSugarRepository<EngCutter>>(ServiceProvider)!;
            var input2 = JsonConvert.DeserializeObject<BasePageInput>(input.ToString());

            // IncludesAllFirstLayer loads the entity's direct navigation properties. Each WhereIF
            // adds its Contains test only when IsExistAndNotNull is true for that key. Keyword
            // matches either Number or Name, so Keyword "07" finds both number "C07" and name "Die
            // 07".
            var query = repository.AsQueryable().IncludesAllFirstLayer()
                .WhereIF(IsExistAndNotNull(inputArg, "Keyword"), u => u.Number.Contains(inputArg["Keyword"].ToString()) || u.Name.Contains(inputArg["Keyword"].ToString()))
                .WhereIF(IsExistAndNotNull(inputArg, nameof(EngCutter.Number)), u => u.Number.Contains(inputArg[nameof(EngCutter.Number)].ToString()))
                .WhereIF(IsExistAndNotNull(inputArg, nameof(EngCutter.Name)), u => u.Name.Contains(inputArg[nameof(EngCutter.Name)].ToString()));

            if (IsExistAndNotNull(inputArg, nameof(EngCutter.CutterStatus)))
            {
                // The value is turned into text and parsed as an integer before the enum cast, so
                // both "2" and 2 work, while a non-numeric value makes Convert.ToInt32 throw
                // FormatException.
                var engCutterStatus = (EngCutterStatus)Convert.ToInt32(inputArg[nameof(EngCutter.CutterStatus)].ToString());
                query.Where(u => u.CutterStatus == engCutterStatus);
            }

            return await query.OrderBuilder(input2).ToPagedListAsync(input2.Page, input2.PageSize);
        }
    }
}
