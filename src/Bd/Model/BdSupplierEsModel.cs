/*
 * Provides a supplier picker that matches on internal numbers and names but returns each
 * supplier's external system number as its Number. Only the lookup is overridden, and the schema
 * properties carry no initializers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Admin.NET.Core;
using Furion.Localization;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Model;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model;

public class BdSupplierEsModel(IServiceProvider serviceProvider) : BaseBdModel(serviceProvider), ITransient
{
    public override Type ServiceType { get; set; }
    public override List<BdSearch> SearchColumns { get; set; }
    public override List<BdColumn> ListColumns { get; set; }
    public override List<BdEditColumn> EditColumns { get; set; }
    #region OverrideMethod 重写方法
    public override async Task<object> LookupQueryAsync(JObject input)
    {
        var inputObj = JsonConvert.DeserializeObject<LookupInput>(input.ToString());
        // Forbidden suppliers are left out. Keyword matches either Number or Name, and the
        // separate Number and Name inputs narrow the result further. Each of these is a substring
        // match and is skipped when its input is null or empty.
        var r = await ServiceProvider.GetService<SqlSugarRepository<BdSupplier>>().AsQueryable()
                            .Where(u=>u.IsForbid == false)
                            .WhereIF(!string.IsNullOrEmpty(inputObj.Keyword), u => u.Number.Contains(inputObj.Keyword) || u.Name.Contains(inputObj.Keyword))
                            .WhereIF(!string.IsNullOrEmpty(inputObj.Number), u => u.Number.Contains(inputObj.Number))
                            .WhereIF(!string.IsNullOrEmpty(inputObj.Name), u => u.Name.Contains(inputObj.Name))
                            .OrderBuilder(inputObj)
                            .Select(u => new LookupOutput { Id = u.Id, Number = u.EsNumber, Name = u.Name })
                            .ToPagedListAsync(inputObj.Page, inputObj.PageSize);

        return r;
    }

    #endregion
}
