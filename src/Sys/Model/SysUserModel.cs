/*
 * Adapts the user lookup service to the base lookup model. LookupQueryAsync binds the incoming
 * JSON to SysUserLookupInput with Mapster and queries SysUserLookupService. It then repackages the
 * result page as generic dictionaries and keeps the paging fields. GetLookupDataAsync passes the
 * request through unchanged. Both methods resolve the service from the injected provider on each
 * call.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DependencyInjection;
using Mapster;
using Microsoft.Extensions.Options;
using Lanvirex.Application.Model;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application.Sys.Model;

public class SysUserModel : BaseBdModel, ITransient
{
    public SysUserModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override Type ServiceType { get; set; } = null;

    public override List<BdEditColumn>? EditColumns { get; set; } = null;

    public override async Task<object> LookupQueryAsync(JObject inputObject)
    {
        var service = App.GetService<SysUserLookupService>(ServiceProvider);
        var userLoopupInput = inputObject.Adapt<SysUserLookupInput>();
        var output = await service.LookupQueryAsync(userLoopupInput);
        return new SqlSugarPagedList<Dictionary<string, object>>
        {
            Page = output.Page,
            PageSize = output.PageSize,
            Total = output.Total,
            TotalPages = output.TotalPages,
            Items = output.Items.Select(u =>
            {
                // Each user becomes an Id/Number/Name row, with Number taken from Account and Name
                // from RealName. Select is lazy, so the rows are built only when Items is
                // enumerated.
                return new Dictionary<string, object>
                {
                    { "Id", u.Id },
                    { "Number", u.Account },
                    { "Name", u.RealName },
                };
            }),
            HasPrevPage = output.HasPrevPage,
            HasNextPage = output.HasNextPage,
        };
    }

    public override async Task<object> GetLookupDataAsync(StringIdInput input)
    {
      
        return await App.GetService<SysUserLookupService>(ServiceProvider).GetLookupDataAsync(input);
    }
}
