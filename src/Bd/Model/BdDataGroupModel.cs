/*
 * Describes the data-group entity to the generic basic-data framework: which service backs it,
 * which fields its edit form shows, and how lookups for it are queried. The add, update, delete,
 * get, enable and forbid overrides all throw NotSupportedException, so only LookupQueryAsync does
 * any work. It resolves the ServiceType service from the container, builds a typed lookup input
 * from the raw JSON, and runs a filtered, ordered, paged query on that service's repository.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.Localization;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Model;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlSugar.Extensions;

namespace Lanvirex.Application.Bd.Model;

public class BdDataGroupModel:BaseBdModel, ITransient,IPrivateDependency
{
    /// <summary>
    /// LookupQueryAsync casts the resolved service to exactly this type, so setting an unrelated
    /// type here makes that cast throw.
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdDataGroup>);

    public override List<BdEditColumn> EditColumns { get; set; } =
        [
            new BdEditColumn
            {
                Prop = "Number",
                Label = L.Text["编码"],
                Col = 4,
                Type = SchemaEditInputType.输入框,
                IsRequired = true,
            },
            new BdEditColumn
            {
                Prop = "Name",
                Label = L.Text["名称"],
                Col = 4,
                Type = SchemaEditInputType.输入框,
                IsRequired = true,
            },
            new BdEditColumn
            {
                Prop = "Description",
                Label = L.Text["描述"],
                Col = 4,
                Type = SchemaEditInputType.输入框
            }
        ];

    public BdDataGroupModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override Task<object> AddAsync(JObject input)
    {
        throw new NotSupportedException("Use BdDataGroupService.AddAsync instead");
    }

    public override Task UpdateAsync(JObject input)
    {
        throw new NotSupportedException("Use BdDataGroupService.UpdateAsync instead");
    }

    public override Task<List<ExecResult>> DeleteAsync(IdsInput input)
    {
        throw new NotSupportedException("Use BdDataGroupService.DeleteAsync instead");
    }

    public override Task<object> GetAsync(IdInput input)
    {
        throw new NotSupportedException("Use BdDataGroupService.GetAsync instead");
    }

    public override  Task<List<ExecResult>> EnableAsync(IdsInput input)
    {
        throw new NotSupportedException();
    }

    public override Task<List<ExecResult>> ForbidAsync(IdsInput input)
    {
        throw new NotSupportedException();
    }

    public override async Task<object> LookupQueryAsync(JObject input)
    {
        var baseBdService = (BaseBdModelStdService<BdDataGroup>)ServiceProvider.GetService(ServiceType);
        // The second generic argument of the type returned by GetBaseBdServiceType is used as the
        // input type, and the cast below throws if that type does not derive from LookupInput.
        var inputType = GetBaseBdServiceType(baseBdService.GetType()).GetGenericArguments()[1];
        var inputObj = (LookupInput)JsonConvert.DeserializeObject(input.ToString(), inputType);

        // Forbidden rows are always dropped. Each other filter applies only when its value is
        // non-empty, and the keyword matches Number or Name as a substring.
        var query = baseBdService.Rep.AsQueryable()
            .Where(u => u.IsForbid == false)
            .WhereIF(!string.IsNullOrEmpty(inputObj.Keyword), u => u.Number.Contains(inputObj.Keyword) || u.Name.Contains(inputObj.Keyword))
            .WhereIF(!string.IsNullOrEmpty(inputObj.Number), u => u.Number.Contains(inputObj.Number))
            .WhereIF(!string.IsNullOrEmpty(inputObj.Name), u => u.Name.Contains(inputObj.Name))
            .WhereIF(!string.IsNullOrEmpty(input["lookupArgs"]?.ToString() ?? ""), u => u.GroupKey.Equals(input["lookupArgs"].ObjToString()))
            .OrderBuilder(inputObj)
            .Select<LookupOutput>();

        return await query.ToPagedListAsync(inputObj.Page, inputObj.PageSize);
    }
}
