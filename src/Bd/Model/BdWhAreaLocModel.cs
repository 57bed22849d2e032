/*
 * Serves the lookup list for picking a storage location together with its warehouse area. It joins
 * enabled areas to their enabled locations, narrows the rows by keyword, number, name, warehouse
 * and area type, and returns one page of combined rows. The warehouse and area filters are
 * registered on the service's repository context before the query is built.
 */
using Lanvirex.Application.Bd.Service;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lanvirex.Application.Bd.Model;

/// <summary>
/// 仓库模型(库区+库位)
/// </summary>
public class BdWhAreaLocModel(IServiceProvider serviceProvider) : BaseBdModel(serviceProvider), ITransient, IPrivateDependency
{
    /// <summary>
    /// 服务类型
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdWhArea>);

    /// <summary>
    /// 编辑列
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; }


    public async override Task<object> LookupQueryAsync(JObject inputObject)
    {
        var service = App.GetService<BaseBdModelStdService<BdWhArea>>(ServiceProvider);
        service.Rep.Context.AddWarehouseFilter<BdWhArea>(ServiceProvider, u => u.WarehouseId);
        service.Rep.Context.AddWhAreaFilter<BdWhArea>(ServiceProvider, u => u.Id);

        var input = inputObject.Adapt<LookupInput>();
        // Keys are matched ignoring case, so warehouseId and WarehouseId both hit. JSON keys that
        // differ only by case make this constructor throw on the duplicate.
        var inputArgs = new Dictionary<string, object>((inputObject.ToObject<Dictionary<string, object>>()!), StringComparer.OrdinalIgnoreCase);

        List<BdWhAreaType> whAreaTypes = new();
        if (IsExistAndNotNull(inputArgs, "WhAreaType"))
        {
            var str = inputArgs["WhAreaType"]?.ToString() ?? "";
            foreach (var item in str.Split(","))
            {
                // Each comma-separated item must parse as a BdWhAreaType name or number, so "1,2"
                // yields two values. An item that does not parse, including the empty one left by
                // a trailing comma, throws.
                whAreaTypes.Add(Enum.Parse<BdWhAreaType>(item));
            }
        }

        // The inner join drops areas that have no enabled location and repeats an area once for
        // each of its locations. Each row gets a composite key: area 10 with location 25 gives Id
        // "10_25" and a Number such as "A01[L05]". Keyword, number and name filters match on
        // either side.
        var data = await service.Rep.AsQueryable()
                        .InnerJoin<BdWhLoc>((t1, t2) => t1.Id == t2.WhAreaId)
                        .Where((t1, t2) => t1.IsForbid == false && t2.IsForbid == false)
                        .WhereIF(!string.IsNullOrEmpty(input.Keyword), (t1, t2) => t1.Number.Contains(input.Keyword) || t1.Name.Contains(input.Keyword) || t2.Number.Contains(input.Keyword) || t2.Name.Contains(input.Keyword))
                        .WhereIF(!string.IsNullOrEmpty(input.Number), (t1, t2) => t1.Number.Contains(input.Number) || t2.Number.Contains(input.Number))
                        .WhereIF(!string.IsNullOrEmpty(input.Name), (t1, t2) => t1.Name.Contains(input.Name) || t2.Name.Contains(input.Name))
                        .WhereIF(IsExistAndNotNull(inputArgs, "WarehouseId"), (t1, t2) => t1.WarehouseId == Convert.ToInt64(inputArgs["WarehouseId"]))
                        .WhereIF(whAreaTypes.Count > 0, (t1, t2) => whAreaTypes.Contains(t1.WhAreaType))
                        .Select((t1, t2) => new
                        {
                            Id = $"{t1.Id}_{t2.Id}",
                            Number = $"{t1.Number}[{t2.Number}]",
                            Name = $"{t1.Name}[{t2.Name}]"
                        })
                        .OrderBuilder(input, "", "t1.Id", true)
                        .ToPagedListAsync(input.Page, input.PageSize);
        return data;
    }
}
