/*
 * Configures the bill-type base-data model: StkBillType records use the generic standard service,
 * the edit form requires both Number and Name, and a lookup query lists enabled bill types as
 * paged Id/Number/Name rows, optionally narrowed to a single entity name.
 */
using System.Linq.Expressions;
using Furion.DependencyInjection;
using Newtonsoft.Json.Linq;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Bd.Model;

/// <summary>
/// 单据类型
/// </summary>
public class BdBillTypeModel : BaseBdModel, ITransient
{
    /// <summary>
    /// LookupQueryAsync resolves BaseBdModelStdService&lt;StkBillType&gt; directly rather than
    /// through this property, so the two must be changed together.
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<StkBillType>);
    
    public BdBillTypeModel(IServiceProvider serviceProvider) : base(serviceProvider) { }

    /// <summary>
    /// 自定义编辑项
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new()
    {
        new BdEditColumn { Prop = nameof(StkBillType.Number), Label = L.Text["编码"], Col = 4, IsRequired = true },
        new BdEditColumn { Prop = nameof(StkBillType.Name), Label = L.Text["名称"], Col = 4, IsRequired = true },
    };
    
     public override async Task<object> LookupQueryAsync(JObject inputObject)
        {
            var service = App.GetService<BaseBdModelStdService<StkBillType>>(this.ServiceProvider);
            var input = inputObject.Adapt<LookupInput>();

            // The request is copied into a case-insensitive dictionary so that the EntityName key
            // matches whatever casing the client sends.
            var dic = new Dictionary<string, object>(inputObject.ToObject<Dictionary<string, object>>(),
                StringComparer.OrdinalIgnoreCase);
            // When EntityName is missing or null this falls back to an empty string; the WhereIF
            // below then decides whether the filter is applied at all.
            string entityName = dic.GetValueOrDefault("EntityName")?.ToString()??"";
            // Id, Number and Name become strings in the projection, and sorting runs after it, so
            // sort fields refer to these projected names.
            return await service.Rep.AsQueryable()
                .Where(u => u.IsForbid == false)
                .WhereIF(IsExistAndNotNull(dic, "EntityName"), t1 => t1.EntityName == entityName)
                .Select(u => new { Id = $"{u.Id}",Number = $"{u.Number}", Name = $"{u.Name}" })
                .OrderBuilder(input, "", "Id")
                .ToPagedListAsync(input.Page,input.PageSize);
        }
}
