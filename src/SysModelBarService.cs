/*
 * Exposes HTTP endpoints that create, delete, update, read, page, copy and seed from presets the
 * barcode model records, each holding a key, a name and JSON content. Delete and Update also keep
 * BarModelManageService in step by removing, adding or replacing the in-memory model under its
 * key. Update saves the previous key, name and content to the history table before overwriting.
 * Copy and AddByPresets both end in Add, so they share its duplicate-key and JSON checks. Delete
 * handles ids one at a time, so a failure on one id is reported in its result rather than stopping
 * the rest.
 */
using Admin.NET.Core;
using Furion.FriendlyException;
using Furion.DatabaseAccessor;
using Furion.DynamicApiController;
using Furion.DependencyInjection;
using Furion.JsonSerialization;
using Furion.Localization;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Resources;
using Yitter.IdGenerator;
using Lanvirex.Application.Model;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

/// <summary>
/// 条码模型service
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "SysModelBar", Order = 100)]
public class SysModelBarService : IDynamicApiController, ITransient
{
    private SqlSugarRepository<SysModelBar> ModelBarRep { get; }
    private SqlSugarRepository<SysModelBarHistory> ModelBarHistoryRep { get; }
    private BarModelManageService BarModelManageService { get; }
    private ILogger Logger { get; }

    /// <summary>
    /// Maps a preset key to an embedded JSON file name; the file name without its extension becomes
    /// the model name, e.g. "K3WiseBill71" gives the name "K3Wise采购订单".
    /// </summary>
    private readonly ReadOnlyDictionary<string, string> _modelBarPresets = new(new Dictionary<string, string>
    {
        ["BarBarcodeQuery"] = "条码查询.json"
        ,["K3CloudBdMaterial"] = "K3Cloud物料.json"
        ,["K3CloudBdStockStockLoc"] = "K3Cloud仓库仓位.json"
        ,["K3CloudStkInventory"] = "K3Cloud即时库存.json"
        ,["K3CloudPurPurchaseOrder"] = "K3Cloud采购订单.json"
        ,["K3CloudPurReceiveBill"] = "K3Cloud收料通知单.json"
        ,["K3CloudPrdMo"] = "K3Cloud生产订单.json"
        ,["K3CloudPrdMoRpt"] = "K3Cloud生产汇报单.json"
        ,["K3CloudPrdReturnMtrl"] = "K3Cloud生产退料单.json"
        ,["K3CloudSalSaleOrder"] = "K3Cloud销售订单.json"
        ,["K3CloudSalDeliveryNotice"] = "K3Cloud发货通知单.json"
        ,["K3CloudSalReturnNotice"] = "K3Cloud退货通知单.json"
        ,["K3CloudStkTransferOut"] = "K3Cloud分步式调出单.json"
        ,["K3CloudSubSubReqOrder"] = "K3Cloud委外订单.json"
        ,["K3WiseICItem"] = "K3Wise物料.json"
        ,["K3WiseStock"] = "K3Wise仓库仓位.json"
        ,["K3WiseInventory"] = "K3Wise即时库存.json"
        ,["K3WiseBill1"] = "K3Wise外购入库.json"
        ,["K3WiseBill551"] = "K3Wise任务单汇报_请检单.json"
        ,["K3WiseBill71"] = "K3Wise采购订单.json"
        ,["K3WiseBill72"] = "K3Wise收料通知_请检单.json"
        ,["K3WiseBill73"] = "K3Wise退料通知单.json"
        ,["K3WiseBill81"] = "K3Wise销售订单.json"
        ,["K3WiseBill82"] = "K3Wise退货通知.json"
        ,["K3WiseBill83"] = "K3Wise发货通知.json"
        ,["K3WiseBill85"] = "K3Wise生产任务单.json"
        ,["K3WiseBill1007105"] = "K3Wise委外订单.json"
    });

    /// <summary>
    /// Dependencies are pulled from the provider; GetService returns null for an unregistered
    /// service, which would only surface when that member is first used.
    /// </summary>
    public SysModelBarService(IServiceProvider serviceProvider)
    {
        ModelBarRep = serviceProvider.GetService<SqlSugarRepository<SysModelBar>>();
        ModelBarHistoryRep = serviceProvider.GetService<SqlSugarRepository<SysModelBarHistory>>();
        BarModelManageService = serviceProvider.GetService<BarModelManageService>();

        Logger = serviceProvider.GetService<ILogger<SysModelBarService>>();
    }

    /// <summary>
    /// 增加条码模型
    /// </summary>
    /// <param name="input"></param>
    /// <returns>雪花Id</returns>
    [HttpPost("add")]
    [UnitOfWork]
    public virtual async Task<long> Add(SysModelBar input)
    {
        // ModelKey uniqueness is enforced only by this lookup before the insert.
        var entity = await ModelBarRep.GetFirstAsync(u => u.ModelKey == input.ModelKey);
        if (entity != null)
        {
            throw Oops.Bah(SysErrorCode.SysModelBar1001, input.ModelKey);
        }

        // Content must be valid JSON because Update later deserializes it into a BarModel.
        if (!JSON.IsValid(input.ModelContent))
        {
            throw Oops.Bah(SysErrorCode.SysModelBar1002, input.ModelKey);
        }

        //使用 Mapster 适配器转换对象
        entity = input.Adapt<SysModelBar>();

        // Always assigns a fresh Id, so an input that already carries an Id (as Copy passes) is
        // inserted as a new row rather than overwriting the old one.
        entity.Id = YitIdHelper.NextId();  // 雪花Id

        await ModelBarRep.InsertAsync(entity);

        return entity.Id;
    }

    /// <summary>
    /// 删除条码模型
    /// </summary>
    /// <param name="input">条码模型集合</param>
    /// <returns>操作结果</returns>
    [HttpPost("delete")]
    public Task<List<ExecResult>> Delete(IdsInput input)
    {
        // Runs synchronously and returns a completed task; without a unit of work, each id's
        // deletion stands on its own.
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            // A missing id throws a friendly exception, which ExecActions turns into a failed
            // result for that id.
            var modelBar = ModelBarRep.GetFirst(u => u.Id == id);
            if (modelBar == null)
            {
                throw Oops.Bah(BaseErrorCode.Base1000, id);
            }

            // The model is removed from the manager first, then the database row is deleted.
            BarModelManageService.DeleteModel(modelBar.ModelKey);

            ModelBarRep.Delete(modelBar);

            // The returned text becomes the success message in that id's ExecResult.
            return L.Text["ModelKey: {0} 删除成功", modelBar.ModelKey];
        }));
    }

    /// <summary>
    /// 更新条码模型
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("update")]
    [UnitOfWork]
    public async Task Update(SysModelBar input)
    {
        var entity = await ModelBarRep.GetFirstAsync(u => u.Id == input.Id);
        if (entity == null)
        {
            throw Oops.Bah(BaseErrorCode.Base1000, input.Id);
        }

        // Only a key or content change writes history; a name-only change updates the row without
        // a history entry.
        if (entity.ModelKey != input.ModelKey || entity.ModelContent != input.ModelContent)
        {
            var hisModelBar = new SysModelBarHistory
            {
                ModelKey = entity.ModelKey,
                ModelName = entity.ModelName,
                ModelContent = entity.ModelContent
            };

            await ModelBarHistoryRep.InsertAsync(hisModelBar);
        }

        // Parsed here so the same BarModel can be handed to the manager in either branch below.
        var model = JSON.Deserialize<BarModel>(input.ModelContent);
        // When the key changes, the new key must not belong to another row, then the manager entry
        // moves from the old key to the new; otherwise the entry under the same key is replaced.
        if (entity.ModelKey != input.ModelKey)
        {
            // Excluding the row's own Id means only a different record can cause the duplicate
            // error.
            var existing = await ModelBarRep.GetFirstAsync(u => u.ModelKey == input.ModelKey && u.Id != entity.Id);
            if (existing != null)
            {
                throw Oops.Bah(SysErrorCode.SysModelBar1001, input.ModelKey);
            }

            BarModelManageService.DeleteModel(entity.ModelKey);

            BarModelManageService.AddModel(input.ModelKey, model);
        }
        else
        {
            BarModelManageService.UpdateModel(input.ModelKey, model);
        }

        entity.ModelKey = input.ModelKey;
        entity.ModelName = input.ModelName;
        entity.ModelContent = input.ModelContent;

        await ModelBarRep.UpdateAsync(entity);
    }

    /// <summary>
    /// 获取条码模型
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpGet("get")]
    public async Task<SysModelBar> Get([FromQuery] IdInput input)
    {
        return await ModelBarRep.GetFirstAsync(u => u.Id == input.Id);
    }

    /// <summary>
    /// 分页查询条码模型
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("page")]
    public async Task<SqlSugarPagedList<SysModelBarOutput>> Page(SysModelBarInput input)
    {
        // WhereIF applies each substring filter only when its input is non-empty, so empty inputs
        // return all rows.
        var query = ModelBarRep.AsQueryable()
            .WhereIF(!string.IsNullOrEmpty(input.ModelKey), u => u.ModelKey.Contains(input.ModelKey))
            .WhereIF(!string.IsNullOrEmpty(input.ModelName), u => u.ModelName.Contains(input.ModelName));
        // The projection auto-fills matching columns into SysModelBarOutput and is wrapped as a
        // subquery, so OrderBuilder and paging run on the output shape.
        return await ModelBarRep.Context.Queryable(query.Select(u => new SysModelBarOutput(), true))
            .OrderBuilder(input)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 批量执行操作
    /// </summary>
    /// <param name="ids">Id集合</param>
    /// <param name="action">对每个Id执行的操作</param>
    /// <returns>操作结果</returns>
    private List<ExecResult> ExecActions(ICollection<long> ids, Func<long, string> action)
    {
        // Produces one result per id in input order; a repeated id runs twice, and the second pass
        // normally fails as not found.
        var results = new List<ExecResult>();
        foreach (var id in ids)
        {
            try
            {
                // AppFriendlyException marks expected business errors and is recorded without
                // logging; any other exception is also logged.
                var result = action(id);
                results.Add(new ExecResult
                {
                    IsSuccess = true,
                    Id = id,
                    Message = result
                });
            }
            catch (AppFriendlyException ex)
            {
                results.Add(new ExecResult
                {
                    IsSuccess = false,
                    Id = id,
                    Message = ex.Message
                });
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, ex.Message);
                results.Add(new ExecResult
                {
                    IsSuccess = false,
                    Id = id,
                    Message = ex.Message
                });
            }
        }
        return results;
    }

    /// <summary>
    /// 复制Model Bar
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("copy")]
    [UnitOfWork]
    public async Task<long> Copy(IdInput input)
    {
        // The fetched entity itself is modified and passed to Add, which gives it a new Id.
        var entity = await ModelBarRep.GetFirstAsync(u => u.Id == input.Id);
        if (entity == null)
        {
            throw Oops.Bah(BaseErrorCode.Base1000, input.Id);
        }

        // The suffixed key still goes through Add's duplicate check: copying "A" twice fails the
        // second time because "A - 副本" already exists.
        entity.ModelKey = entity.ModelKey + " - 副本";
        entity.ModelName = entity.ModelName + " - 副本";

        // Audit fields are reset so the copy carries no creator or updater from the source.
        entity.CreateTime = DateTime.Now;
        entity.CreateUserId = null;
        entity.CreateUserName = null;
        entity.UpdateTime = null;
        entity.UpdateUserId = null;
        entity.UpdateUserName = null;

        return await Add(entity);
    }

    /// <summary>
    /// 获取预设项目列表
    /// </summary>
    /// <returns></returns>
    [HttpGet("getPresetsList")]
    public Task<List<SysModelBarPresetsOutput>> GetPresetsList()
    {
        return Task.FromResult(_modelBarPresets
            .Select(u => new SysModelBarPresetsOutput
            {
                ModelKey = u.Key,
                ModelName = Path.GetFileNameWithoutExtension(u.Value)
            })
            .ToList());
    }

    [HttpPost("addByPresets")]
    public async Task<long> AddByPresets(SysModelBarAddByPresetsInput input)
    {
        // A key not in the preset table fails with SysModelBar1003.
        if (!_modelBarPresets.TryGetValue(input.ModelKey, out var modelBarInfo))
        {
            throw Oops.Bah(SysErrorCode.SysModelBar1003, input.ModelKey);
        }

        var asm = Assembly.GetExecutingAssembly();
        // Builds a manifest name such as
        // "<assembly>.Service.Sys.SysModelBar.Presets.K3Wise物料.json"; it must match the embedded
        // resource's folder path exactly.
        var modelBarJson = ReadEmbeddedResource($"{asm.GetName().Name}.Service.Sys.SysModelBar.Presets.{modelBarInfo}", asm);
        var entity = new SysModelBar
        {
            ModelKey = input.ModelKey,
            ModelName = Path.GetFileNameWithoutExtension(modelBarInfo),
            ModelContent = modelBarJson
        };

        // Through Add, a preset can be added only once while a row with its key exists.
        return await Add(entity);
    }

    private static string ReadEmbeddedResource(string resourceName, Assembly assembly)
    {
        // GetManifestResourceStream returns null for an unknown name; that is turned into a
        // MissingManifestResourceException with a localized message.
        using var stream = assembly.GetManifestResourceStream(resourceName) ??
                           throw new MissingManifestResourceException(L.Text["资源 {0} 找不到", resourceName]);
        using var reader = new StreamReader(stream);
        return reader.ReadToEnd();
    }
}
