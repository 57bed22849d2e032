/*
 * Configures the material-group base-data model so that only its lookup query works through this
 * model. Add, update, delete, get, enable and forbid all throw NotSupportedException, and the
 * first four carry messages naming BdMaterialGroupService. The lookup lists enabled groups
 * filtered by keyword, number and name substrings and returns a paged list.
 */
using System.Linq.Expressions;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model;

/// <summary>
/// 物料组别
/// </summary>
public class BdMaterialGroupModel : BaseBdModel, ITransient
{
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdMaterialGroup>);
    public BdMaterialGroupModel(IServiceProvider serviceProvider) : base(serviceProvider) { }

    /// <summary>
    /// 自定义编辑项
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new()
    {
        new BdEditColumn { Prop = nameof(BdMaterialGroup.Number), Label = L.Text["编码"], Col = 4, IsRequired = true },
        new BdEditColumn { Prop = nameof(BdMaterialGroup.Name), Label = L.Text["名称"], Col = 4, IsRequired = true },
        new BdEditColumn { Prop = nameof(BdMaterialGroup.Description), Label = L.Text["描述"], Col = 4 },
    };

    /// <summary>
    /// Any caller that reaches this model to write a material group gets an exception instead of a
    /// save.
    /// </summary>
    public override Task<object> AddAsync(JObject input)
    {
        throw new NotSupportedException("Use BdMaterialGroupService.AddAsync instead");
    }

    public override Task UpdateAsync(JObject input)
    {
        throw new NotSupportedException("Use BdMaterialGroupService.UpdateAsync instead");
    }

    public override Task<List<ExecResult>> DeleteAsync(IdsInput input)
    {
        throw new NotSupportedException("Use BdMaterialGroupService.DeleteAsync instead");
    }
    
    public override Task<object> GetAsync(IdInput input)
    {
        throw new NotSupportedException("Use BdMaterialGroupService.GetAsync instead");
    }
    
    /// <summary>
    /// Enable and forbid throw without a message, and they name no alternative.
    /// </summary>
    public override Task<List<ExecResult>> EnableAsync(IdsInput input)
    {
        throw new System.NotSupportedException();
    }

    public override Task<List<ExecResult>> ForbidAsync(IdsInput input)
    {
        throw new System.NotSupportedException();
    }

     public override async Task<object> LookupQueryAsync(JObject input)
     {
         // The cast throws InvalidCastException unless the service resolved from ServiceType is a
         // BaseBdModelStdService<BdMaterialGroup>.
         var service = (BaseBdModelStdService<BdMaterialGroup>)App.GetService(this.ServiceType, ServiceProvider);
         // The second generic argument of the base service type found by GetBaseBdServiceType is
         // taken as the input type, so the request is deserialized into that service's own lookup
         // input class.
         var inputType = GetBaseBdServiceType(service.GetType()).GetGenericArguments()[1];
         // The cast to LookupInput requires that class to be LookupInput or to derive from it.
         var inputObj = (LookupInput)JsonConvert.DeserializeObject(input.ToString(), inputType);

         return await service.Rep.AsQueryable()
             .Where(u => u.IsForbid == false)
             .WhereIF(!string.IsNullOrEmpty(inputObj.Keyword), u => u.Number.Contains(inputObj.Keyword) || u.Name.Contains(inputObj.Keyword)) // 关键字
             .WhereIF( !string.IsNullOrEmpty(inputObj.Number),  u => u.Number.Contains(inputObj.Number))
             .WhereIF(!string.IsNullOrEmpty(inputObj.Name), u => u.Name.Contains(inputObj.Name)) // 名称
             .OrderBuilder(inputObj)
             .Select(u => new LookupOutput
             {
                 Id = u.Id,
                 Number = $"{u.Number}",
                 Name = $"{u.Name}",
             }, true)
             .ToPagedListAsync(inputObj.Page, inputObj.PageSize);
     }
}
