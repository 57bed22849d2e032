/*
 * Serves customer barcode records over HTTP: lookup, single fetch, paged search, print template
 * lookup, batch generation and resetting code rule serials. Every read first calls
 * GetUserBindSupplierNumber for the current user and, when it returns a non-blank value, keeps
 * only rows with that supplier number. Generation checks that the batch shares one material and
 * customer, fills batch, shelf-life and audit fields, and swaps placeholder strings for numbers
 * from code rules through GenericNoAsync. It then inserts each row under one shared transaction
 * id, which it returns.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DatabaseAccessor;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System.Linq.Expressions;
using System.Text.Json.Nodes;
using System.Collections.Concurrent;
using Kingdee.CDP.WebApi.SDK;
using System;
using Lanvirex.Application.ErrorCodes;

namespace Lanvirex.Application;

/// <summary>
/// 客户条码服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ProjCustomerBarbarcode", Order = 100)]
public class ProjCustomerBarbarcodeService : LanvirexBaseService<ProjCustomerBarcode, BarBarcodeInput, BarBarcodeOutput>, IDynamicApiController, ITransient
{
    private readonly UserManager _userManager;

    /// <summary>
    /// K3Cloud注入
    /// </summary>
    protected Adapter.K3Cloud.K3CloudInterface K3CloudInterface { get; }

    /// <summary>
	/// 构造函数
	/// </summary>
	/// <param name="serviceProvider"></param>
	/// <param name="rep">任意配置属性注入</param>
	public ProjCustomerBarbarcodeService(IServiceProvider serviceProvider,
        SqlSugarRepository<ProjCustomerBarcode> rep,
        UserManager userManager) : base(serviceProvider, rep)
    {
        K3CloudInterface = serviceProvider.GetService<K3CloudInterface>()!;
        _userManager = userManager;
    }


    /// <summary>
    /// 交付条码查询
    /// </summary>    
    /// <returns></returns>
    [HttpPost("lookupQuery")]
    public async Task<SqlSugarPagedList<DeliveryLookupOutput>> LookupQueryAsync(BarBarcodeInput input)
    {
        // A blank result means no supplier filter, so that user can look up every barcode.
        var bindSupplierNumber = GetUserBindSupplierNumber(CurUserId);
        var query = Rep.AsQueryable()
            .WhereIF(!string.IsNullOrWhiteSpace(bindSupplierNumber), u => u.SupplierNumber == bindSupplierNumber)
            .Select(u => new DeliveryLookupOutput() { Id = u.Id, Name = u.Barcode, Number = u.Barcode });
        // Wrapping the projection as a subquery lets OrderBuilder sort on the output columns (Id,
        // Name, Number). Name and Number both carry the barcode text.
        return await Rep.Context.Queryable<DeliveryLookupOutput>(query)
                .OrderBuilder(input)
                .ToPagedListAsync(input.Page, input.PageSize);
    }


    /// <summary>
    /// Runs the base lookup, then hides a record that belongs to another supplier by returning null
    /// instead of the entity.
    /// </summary>
    public override async Task<ProjCustomerBarcode> GetAsync([FromQuery] IdInput input)
    {
        var bindSupplierNumber = GetUserBindSupplierNumber(CurUserId);
        var entity = await base.GetAsync(input);
        if (entity != null && !string.IsNullOrWhiteSpace(bindSupplierNumber) && entity.SupplierNumber != bindSupplierNumber)
        {
            return null!;
        }
        return entity;
    }
    /// <summary>
    /// 获取当前用户对应的供应商代码
    /// </summary>
    /// <returns></returns>
    protected string GetUserBindSupplierNumber(long userId)
    {
        // Marker returned for a supplier account that has no bound number. It is non-blank, so
        // callers still apply the filter and match only rows whose SupplierNumber equals this
        // text, rather than falling back to an unfiltered view.
        var noNumber = "--NoSupplierNumber--";
        var user = Rep.Change<SysUser>().AsQueryable()
            .Where(u => u.Id == userId)
            .Select(u => new { u.AccountType, u.BindSupplierNumber })
            .First();
        // An unknown user id gives an empty string, which callers treat as no supplier
        // restriction.
        if (user == null)
        {
            return "";
        }
        if (user.AccountType == AccountTypeEnum.Supplier)
        {
            if (!string.IsNullOrWhiteSpace(user.BindSupplierNumber))
            {
                return user.BindSupplierNumber;
            }
            return noNumber;
        }
        // Non-supplier accounts are restricted only if they happen to have a bound number;
        // otherwise they get an empty string and see all rows.
        return user.BindSupplierNumber ?? "";
    }

    /// <summary>
    /// 列表查询
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public override async Task<SqlSugarPagedList<BarBarcodeOutput>> PageAsync(BarBarcodeInput input)
    {
        // Every filter is optional and combined with AND. Text fields use Contains, so "A1"
        // matches "XA12". The supplier binding is an exact match applied on top of any
        // SupplierNumber text filter.
        var bindSupplierNumber = GetUserBindSupplierNumber(CurUserId);
        var query = Rep.AsQueryable()
            .WhereIF(!string.IsNullOrEmpty(input.FuncKey), u => u.FuncKey == input.FuncKey)
            .WhereIF(input.BuildTranId != null && input.BuildTranId > 0, u => u.BuildTranId == input.BuildTranId)// 对应事务ID
            .WhereIF(!string.IsNullOrEmpty(input.Barcode), u => u.Barcode.Contains(input.Barcode))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), u => u.MaterialNumber.Contains(input.MaterialNumber))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialName), u => u.MaterialName.Contains(input.MaterialName))
            .WhereIF(!string.IsNullOrEmpty(input.BatchNo), u => u.BatchNo.Contains(input.BatchNo))
            .WhereIF(!string.IsNullOrEmpty(input.SourceBillNo), u => u.SourceBillNo.Contains(input.SourceBillNo))
            .WhereIF(!string.IsNullOrEmpty(input.SupplierNumber), u => u.SupplierNumber.Contains(input.SupplierNumber))
            .WhereIF(!string.IsNullOrEmpty(input.SupplierName), u => u.SupplierName.Contains(input.SupplierName))
            .WhereIF(!string.IsNullOrEmpty(input.WorkShopNumber), u => u.WorkShopNumber.Contains(input.WorkShopNumber))
            .WhereIF(!string.IsNullOrEmpty(input.WorkShopName), u => u.WorkShopName.Contains(input.WorkShopName))
            .WhereIF(!string.IsNullOrEmpty(input.CustomerNumber), u => u.CustomerNumber.Contains(input.CustomerNumber))
            .WhereIF(!string.IsNullOrEmpty(input.CustomerName), u => u.CustomerName.Contains(input.CustomerName))
            .WhereIF(!string.IsNullOrEmpty(input.StockNumber), u => u.StockNumber.Contains(input.StockNumber))
            .WhereIF(!string.IsNullOrEmpty(input.StockName), u => u.StockName.Contains(input.StockName))
            .WhereIF(!string.IsNullOrEmpty(input.StockLocNumber), u => u.StockLocNumber.Contains(input.StockLocNumber))
            .WhereIF(!string.IsNullOrEmpty(input.StockLocName), u => u.StockLocName.Contains(input.StockLocName))
            .WhereIF(!string.IsNullOrEmpty(input.CreateUserName), u => u.CreateUserName.Contains(input.CreateUserName))
            .WhereIF(input.CreateTimeBegin.HasValue, u => u.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd.HasValue, u => u.CreateTime <= input.CreateTimeEnd)
            .WhereIF(input.Status.HasValue, u => u.Status == input.Status)
            .WhereIF(!string.IsNullOrWhiteSpace(bindSupplierNumber), u => u.SupplierNumber == bindSupplierNumber)
            .Select<BarBarcodeOutput>();
        return await Rep.Context.Queryable<BarBarcodeOutput>(query)
            .OrderBuilder(input)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 获取模板id(校验条码物料是否一致)
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("getTemplateId")]
    public virtual async Task<long> GetgetTemplateIdAsync(IdsInput input)
    {
        // Ids that match no row are silently dropped, so only the barcodes that were found take
        // part in the check.
        var barcodes = await Rep.AsQueryable().Where(f => input.Ids.Contains(f.Id)).ToListAsync();

        // An empty result gives a distinct count of 0 and also throws. Two barcodes with the same
        // material but different customers give a count of 2.
        if (barcodes.Select(x => new { x.MaterialId, x.CustomerId }).Distinct().Count() != 1)
        {
            throw Oops.Bah("条码物料或者客户不一致");
        }
        var barcode = barcodes.FirstOrDefault();
        // The label rule's ids are converted to strings with + "" so they can be compared with the
        // barcode's string MaterialId and CustomerId. The first matching rule wins.
        var res = await Rep.Change<ProjLabelCompliance>().GetFirstAsync(f => f.MaterialId + "" == barcode.MaterialId && f.CustomerId + "" == barcode.CustomerId);
        if (res == null)
        {
            throw Oops.Bah("没有匹配的打印模板");
        }
        return res.TemplateId.Value;
    }

    /// <summary>
    /// 条码生成
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("build")]
    [UnitOfWork]
    public virtual async Task<long> BuildAsync(BarBarcodeBuildInput input)
    {
        // An empty list is rejected before a transaction id is drawn.
        if (input.Barcodes.Count == 0)
        {
            throw Oops.Bah(BarErrorCode.BarBarcode1000, nameof(input.Barcodes));
        }
        // A single id is drawn for the whole batch and stamped on every row, so the batch can be
        // found again by BuildTranId.
        var buildTranId = global::Yitter.IdGenerator.YitIdHelper.NextId();

        var barcodes = input.Barcodes;
        // Same rule as GetgetTemplateIdAsync: one material and one customer per batch, so a single
        // print template fits all rows.
        if (barcodes.Select(x => new { x.MaterialId, x.CustomerId }).Distinct().Count() != 1)
        {
            throw Oops.Bah("条码物料或者客户不一致");
        }
        var barcode = barcodes.FirstOrDefault();
        foreach (var item in barcodes)
        {
            #region 对客户条码对象属性进行初始化值

            // Caller-supplied ids are kept; only zero ids get a new generated id.
            item.Id = item.Id == 0L ? global::Yitter.IdGenerator.YitIdHelper.NextId() : item.Id;
            item.BatchNo ??= "";
            // A material without batch management always stores an empty batch number, whatever
            // was sent. A batch-managed material must carry one.
            if (!item.IsBatchManage)
            {
                item.BatchNo = "";
            }
            else
            {
                if (string.IsNullOrEmpty(item.BatchNo))
                {
                    throw Oops.Bah(BarErrorCode.BarBarcode1001, item.MaterialNumber);
                }
            }
            // For shelf-life materials at least one of the two dates is required; the missing one
            // is derived from the other using ExpPeriod in ExpUnit.
            if (item.IsKfPeriod)
            {
                if (!item.ProduceDate.HasValue && !item.ExpiryDate.HasValue)
                {
                    throw Oops.Bah(BarErrorCode.BarBarcode1002, item.MaterialNumber);
                }
                if (!item.ProduceDate.HasValue)
                {
                    switch (item.ExpUnit)
                    {
                        case Core.Enum.ExpUnit.Day:
                            // Example: an expiry date with Day unit and ExpPeriod 30 gives a
                            // produce date 30 days earlier. AddMonths clamps to the month's last
                            // day, so the 31st minus one month can land on the 30th or earlier.
                            item.ProduceDate = item.ExpiryDate.Value.AddDays(-item.ExpPeriod);
                            break;
                        case Core.Enum.ExpUnit.Month:
                            item.ProduceDate = item.ExpiryDate.Value.AddMonths(-item.ExpPeriod);
                            break;
                        case Core.Enum.ExpUnit.Year:
                            item.ProduceDate = item.ExpiryDate.Value.AddYears(-item.ExpPeriod);
                            break;
                        default:
                            throw new NotImplementedException($"{nameof(item.ExpUnit)}: {item.ExpUnit} not implemented");
                    }
                }
                // This runs after the branch above, so if both dates were sent, neither is
                // recalculated and they are not checked against each other.
                if (!item.ExpiryDate.HasValue)
                {
                    switch (item.ExpUnit)
                    {
                        case Core.Enum.ExpUnit.Day:
                            item.ExpiryDate = item.ProduceDate.Value.AddDays(item.ExpPeriod);
                            break;
                        case Core.Enum.ExpUnit.Month:
                            item.ExpiryDate = item.ProduceDate.Value.AddMonths(item.ExpPeriod);
                            break;
                        case Core.Enum.ExpUnit.Year:
                            item.ExpiryDate = item.ProduceDate.Value.AddYears(item.ExpPeriod);
                            break;
                        default:
                            throw new NotImplementedException($"{nameof(item.ExpUnit)}: {item.ExpUnit} not implemented");
                    }
                }
                // The time of day is cut off only now, so a derived date briefly keeps the
                // caller's time part until this step.
                item.ProduceDate = item.ProduceDate.Value.Date;
                item.ExpiryDate = item.ExpiryDate.Value.Date;
            }
            item.CreateTime = DateTime.Now;
            item.CreateUserId = CurUserId;
            item.CreateUserName = CurUserName;
            item.BuildTranId = buildTranId;
            #endregion

            //生成条码数据
            await GenericNoAsync(item);

            var ent = item.Adapt<ProjCustomerBarcode>();
            // Rows are inserted one by one inside the method's unit of work, so a later failure
            // does not leave earlier rows of the batch committed.
            await Rep.InsertAsync(ent);
        }
        return buildTranId;
    }
    /// <summary>
    /// Caches code rules by id for the life of this service instance, so a batch fetches each rule
    /// once even when many barcodes use it.
    /// </summary>
    private readonly ConcurrentDictionary<long, SysCodeRule> _codeRules = new ConcurrentDictionary<long, SysCodeRule>();

    /// <summary>
    /// Scans every public string property of the barcode. A value such as "codeRuleId_123" (prefix
    /// matched case-insensitively) is replaced by a number generated from rule 123, with the
    /// barcode passed in as context.
    /// </summary>
    [NonAction]
    public async Task GenericNoAsync(BarBarcode barcode)
    {
        var sysCodeRuleService = ServiceProvider.GetService<SysCodeRuleService>();

        var prefix = "codeRuleId_";
        var stringProperties = typeof(BarBarcode).GetProperties().Where(u => u.PropertyType == typeof(string));
        foreach (var property in stringProperties)
        {
            string? val = property.GetValue(barcode)?.ToString() ?? "";
            if (val.StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase))
            {
                val = val.Substring(prefix.Length);
                // A non-numeric suffix makes long.Parse throw a FormatException, which aborts the
                // whole build.
                var codeRuleId = long.Parse(val);
                //没有规则进行添加
                if (!_codeRules.ContainsKey(codeRuleId))
                {
                    _codeRules[codeRuleId] = await sysCodeRuleService.GetAsync(new IdInput { Id = codeRuleId });
                }
                var rule = _codeRules[codeRuleId]!;
                // A new number is generated for every placeholder, so two properties that use the
                // same rule get separate numbers.
                var code = await sysCodeRuleService.GenerateNoAsync(rule, barcode);
                property.SetValue(barcode, code);
            }
        }
    }

    /// <summary>
    /// 重置编码系列
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("resetCodeRuleSeries")]
    public async Task ResetCodeRuleSeries(IdsInput input)
    {
        // Deletes the stored serial rows for the given code rule ids in one statement. An empty id
        // list matches and deletes nothing.
        await Rep.Change<SysCodeRuleSerial>().AsDeleteable().Where(f => input.Ids.Contains(f.CodeRuleId)).ExecuteCommandAsync();
    }
}
