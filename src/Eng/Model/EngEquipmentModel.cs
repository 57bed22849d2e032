/*
 * Connects EngEquipment to the generic base-data model layer with no edit columns. Its lookup
 * search filters by keyword, number, name, dispatch id, type and status, then sorts and pages from
 * the same JSON request.
 */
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
    public class EngEquipmentModel(IServiceProvider serviceProvider) : BaseBdModel(serviceProvider), ITransient
    {
        public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<EngEquipment>);
        public override List<BdEditColumn> EditColumns { get; set; } = [];

        public override async Task<object> LookupQueryAsync(JObject input)
        {
            var inputArg = new Dictionary<string, object>(input.ToObject<Dictionary<string, object>>(), StringComparer.OrdinalIgnoreCase);
            var repository = Furion.App.GetService<SqlSugarRepository<EngEquipment>>(ServiceProvider)!;
            var input2 = JsonConvert.DeserializeObject<BasePageInput>(input.ToString());

            // Each WhereIF applies only when IsExistAndNotNull holds for its key, and keys match
            // regardless of case. DispatchId is compared after Convert.ToInt64. Type and Status go
            // through Enum.Parse, which accepts a member name or its numeric text, matches names
            // case-sensitively and throws ArgumentException on an unknown name.
            var query = repository.AsQueryable().IncludesAllFirstLayer()
                .WhereIF(IsExistAndNotNull(inputArg, "Keyword"), u => u.Number.Contains(inputArg["Keyword"].ToString()) || u.Name.Contains(inputArg["Keyword"].ToString()))
                .WhereIF(IsExistAndNotNull(inputArg, nameof(EngEquipment.Number)), u => u.Number.Contains(inputArg[nameof(EngEquipment.Number)].ToString()))
                .WhereIF(IsExistAndNotNull(inputArg, nameof(EngEquipment.Name)), u => u.Name.Contains(inputArg[nameof(EngEquipment.Name)].ToString()))
                .WhereIF(IsExistAndNotNull(inputArg, nameof(EngEquipment.DispatchId)), u => u.DispatchId == Convert.ToInt64(inputArg[nameof(EngEquipment.DispatchId)]))
                .WhereIF(IsExistAndNotNull(inputArg, nameof(EngEquipment.Type)), u => u.Type == Enum.Parse<EngEquipmentType>(inputArg[nameof(EngEquipment.Type)].ToString()))
                .WhereIF(IsExistAndNotNull(inputArg, nameof(EngEquipment.Status)), u => u.Status == Enum.Parse<EngEquipmentStatus>(inputArg[nameof(EngEquipment.Status)].ToString()));

            // BasePageInput supplies the sort used by OrderBuilder and the page number and size
            // passed to ToPagedListAsync.
            return await query.OrderBuilder(input2).ToPagedListAsync(input2.Page, input2.PageSize);
        }
    }
}
