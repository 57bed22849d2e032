/*
 * Manages barcode code-rule bindings, where each row links a function key and property name to a
 * code rule and may be flagged as the default. PageAsync and ListAsync read bindings filtered by
 * function key. Adds and updates go through OnBeforeAdd and OnBeforeUpdate into BeforeSaveHandle.
 * That method rejects a duplicate binding and, when the saved row is the default, first clears the
 * default flag on its sibling rows.
 */
using Yitter.IdGenerator;

namespace Lanvirex.Application;

/// <summary>
/// 条码方案服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "BarBarcodeCodeRule", Order = 100)]
public class BarBarcodeCodeRuleService : LanvirexBaseService<BarBarcodeCodeRule, BarBarcodeCodeRuleInput, BarBarcodeCodeRule>, IDynamicApiController, ITransient, IPrivateDependency
{
    public BarBarcodeCodeRuleService(IServiceProvider serviceProvider, SqlSugarRepository<BarBarcodeCodeRule> rep
        ) : base(serviceProvider, rep)
	{
    }

    /// <summary>
    /// 编码规则绑定分页：按功能点筛选，带出编码规则
    /// </summary>
    public override async Task<SqlSugarPagedList<BarBarcodeCodeRule>> PageAsync(BarBarcodeCodeRuleInput input)
    {
        // Includes loads the CodeRule navigation so each paged row carries its rule; a null or
        // empty FuncKey skips the filter and pages every binding.
        return await Rep.AsQueryable()
            .Includes(u => u.CodeRule)
            .WhereIF(!string.IsNullOrEmpty(input.FuncKey), u => u.FuncKey == input.FuncKey)
            .OrderBuilder(input)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 获取常用条码规则绑定列表
    /// </summary>
    /// <param name="funcKey"></param>
    /// <returns></returns>
    [HttpGet("bindingList")]
    public async Task<List<BarBarcodeCodeRuleBindingListOutput>> ListAsync([FromQuery] string funcKey)
    {
        // The projection reads number and name through the CodeRule navigation and prefixes the
        // id, so CodeRuleId 123 comes out as "codeRuleId_123"; an empty funcKey lists all
        // bindings.
        return await Rep.AsQueryable()
            .WhereIF(!string.IsNullOrEmpty(funcKey), u => u.FuncKey == funcKey)
            .Select(u => new BarBarcodeCodeRuleBindingListOutput()
            {
                PropertyName = u.PropertyName,
                CodeRuleId = $"codeRuleId_{u.CodeRuleId}",
                CodeRuleNumber = u.CodeRule.Number,
                CodeRuleName = u.CodeRule.Name,
                IsDefault = u.IsDefault
            }).ToListAsync();
    }

    protected override void OnBeforeAdd(BarBarcodeCodeRule entity)
    {
        base.OnBeforeAdd(entity);
        // The base hook runs before the uniqueness and default checks.
        BeforeSaveHandle(entity);
    }

    protected override void OnBeforeUpdate(BarBarcodeCodeRule entity)
    {
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// 保存数据之前处理
    /// </summary>
    /// <param name="entity"></param>
    private void BeforeSaveHandle(BarBarcodeCodeRule entity)
    {
        //  判断是否违背唯一性规则
        if (Rep.GetFirst(u => u.FuncKey == entity.FuncKey && u.PropertyName == entity.PropertyName  && u.CodeRuleId == entity.CodeRuleId && u.Id != entity.Id) != null)
        {
            // The check skips the row's own Id, so updating a row without changing its key fields
            // does not match itself.
            throw Oops.Bah(ErrorCodes.BarErrorCode.BarBarcode1003, entity.PropertyName);
        }
        //  将改功能的属性名称(单据编码号/内码id)相同的设为非默认
        if (entity.IsDefault)
        {
            // This update executes at once, before the entity itself is saved, and skips the
            // entity's Id so its own flag is left alone; at most one default per function key and
            // property name follows.
            Rep.AsUpdateable()
                .SetColumns(u=>u.IsDefault == false)
                .Where(u=>u.FuncKey == entity.FuncKey && u.PropertyName == entity.PropertyName && u.Id != entity.Id )
                .ExecuteCommand();
        }
    }

}
