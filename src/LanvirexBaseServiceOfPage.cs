using System.Collections;
using Admin.NET.Core;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application;

/// <summary>
/// LanvirexBaseService with a typed page query (page): TPageInputDto filters and sorts, TPageOutputDto is a row.
/// </summary>
public abstract class LanvirexBaseService<TEntity, TPageInputDto, TPageOutputDto> : LanvirexBaseService<TEntity>
    where TEntity : EntityBase, new()
    where TPageInputDto : BasePageInput
    where TPageOutputDto : class, new()
{
    protected LanvirexBaseService(IServiceProvider serviceProvider, SqlSugarRepository<TEntity> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// 分页查询
    /// </summary>
    /// <remarks>
    /// The page runs the custom query of TEntity. Each output property takes the query field of its name (root column,
    /// "{Nav}{Prop}" of a one-to-one navigation such as MaterialNumber), else the line field "{Lines}_{name}"; a dictionary
    /// row takes the default fields. Each filled input property filters the field of its name (text by Like, a list by In,
    /// other values by Equals), "{Field}Begin"/"{Field}End" bound that field; properties with no such field are left out.
    /// </remarks>
    [HttpPost("page")]
    public virtual async Task<SqlSugarPagedList<TPageOutputDto>> PageAsync(TPageInputDto input)
    {
        var columnInfos = GetQueryColumnInfos();
        string FieldOf(string name) => columnInfos.ContainsKey(name) ? name
            : columnInfos.Keys.FirstOrDefault(k => k.EndsWith("_" + name, StringComparison.OrdinalIgnoreCase));
        static object Plain(object v) => v is Enum ? Convert.ToInt32(v) : v is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss") : v;
        var isDictionary = typeof(TPageOutputDto).IsAssignableFrom(typeof(Dictionary<string, object>));
        var fields = isDictionary ? [] : typeof(TPageOutputDto).GetProperties().Select(p => (p.Name, Field: FieldOf(p.Name))).Where(u => u.Field != null).ToList();
        var pageInput = new CustomPageInput
        {
            Page = input.Page, PageSize = input.PageSize, Order = input.Order, DescStr = input.DescStr,
            Field = string.IsNullOrWhiteSpace(input.Field) ? null : FieldOf(input.Field),
            FieldNames = fields.Select(u => u.Field).ToList(),
        };
        foreach (var p in typeof(TPageInputDto).GetProperties().Where(p => typeof(BasePageInput).GetProperty(p.Name) == null))
        {
            var value = p.GetValue(input);
            if (value == null || value is string s && string.IsNullOrWhiteSpace(s) || value is ICollection { Count: 0 }
                || p.PropertyType.IsValueType && Nullable.GetUnderlyingType(p.PropertyType) == null) continue;
            var field = FieldOf(p.Name);
            var op = value is string ? DataQueryOp.Like : value is ICollection ? DataQueryOp.In : DataQueryOp.Equals;
            if (field == null && p.Name.EndsWith("Begin")) (field, op) = (FieldOf(p.Name[..^5]), DataQueryOp.GreaterThanOrEquals);
            else if (field == null && p.Name.EndsWith("End")) (field, op) = (FieldOf(p.Name[..^3]), DataQueryOp.LessThanOrEquals);
            if (field == null) continue;
            pageInput.Conditions.Add(new QueryCondition(field, op, value is ICollection c ? c.Cast<object>().Select(Plain).ToList() : Plain(value)));
        }
        var page = await CustomQueryPage(pageInput);
        return new SqlSugarPagedList<TPageOutputDto>
        {
            Page = page.Page, PageSize = page.PageSize, Total = page.Total, TotalPages = page.TotalPages,
            HasPrevPage = page.HasPrevPage, HasNextPage = page.HasNextPage,
            Items = page.Items.Select(row => isDictionary ? row as TPageOutputDto : new JObject(fields
                .Select(u => (u.Name, Value: row.FirstOrDefault(c => string.Equals(c.Key, u.Field, StringComparison.OrdinalIgnoreCase)).Value))
                .Where(u => u.Value != null).Select(u => new JProperty(u.Name, u.Value))).ToObject<TPageOutputDto>()).ToList(),
        };
    }
}
