/*
 * Submits a PDA transaction's scanned data as a target bill. It checks the transaction, stamps the
 * selected warehouse onto the scan head, builds summarized detail rows and a submit object, and
 * passes them to OnHandleSave inside a unit of work. A parameter log row holds the serialized
 * submit object and the outcome. On success it also writes a save log, copies user config from the
 * cached data and may run auto-audit. The unit of work commits, and the transaction's cached bill
 * data and temp store are removed, only when the final ErrCode is 0. The result goes to
 * UnifyContext.Fill with code P803.
 */
using Furion.FriendlyException;
using Furion.Localization;
using Furion.UnifyResult;
using Mapster;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Model;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Pda.Erp;
using Newtonsoft.Json;
using SqlSugar;
using System.Linq.Expressions;
using System.Reflection;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.LocalBill;

/// <summary>
/// 本地单据
/// </summary>
public abstract partial class PdaLocalBillModel<TS, TT, TSE, TTE> : PdaLocalBillModelBillBase<PdaLocalBillShow, PdaLocalBillData>, IPdaLocalBillModel
    where TS : BillEntityBase, new()
    where TT : BillEntityBase, new()
    where TSE : EntryEntityBase, new()
    where TTE : EntryEntityBase, new()

{
    public async Task SubmitSave(long tranId)
    {
        VerifySubmit(tranId);

        var pdaData = GetPdaData(tranId);

        // An empty scan detail list stops the submit before any warehouse lookup, summary or
        // logging.
        if (pdaData.ScanDetails.Count <= 0)
        {
            throw Oops.Bah(L.Text["没有提交的明细内容!"]);
        }


        // The destination bill type is set on the head first because GetSummaryDetails receives
        // it.
        pdaData.ScanHead.DestBillType = await GetBillType(tranId);

        var wareHouseId = GetWarehouseId(tranId);

        if (string.IsNullOrEmpty(wareHouseId))
        {
            throw Oops.Bah(L.Text["请先选择仓库（组织）"]);
        }

        // Only null or empty text is rejected above, so non-numeric text makes Convert.ToInt64
        // throw a FormatException.
        var warehouseId = Convert.ToInt64(wareHouseId);



        var warehouse = await SourceRep.Change<BdWarehouse>().GetFirstAsync(r => r.Id == warehouseId);


        if (warehouse == null)
        {
            throw Oops.Bah(L.Text["仓库（组织）不存在，请重新选择"]);
        }

        // The warehouse id, number and name are copied onto the head before the summary and submit
        // object are built.
        pdaData.ScanHead.WareHouseId = warehouse.Id;
        pdaData.ScanHead.WareHouseNumber = warehouse.Number;
        pdaData.ScanHead.WareHouseName = warehouse.Name;

        var summaryInfos = GetSummaryDetails(tranId, pdaData.ScanHead.DestBillType);

        // Each summary entry pushes its accumulated ScanQty into its Values object. On an empty
        // map this does nothing, and the check below then throws.
        foreach (var item in summaryInfos)
        {
            item.Value.Values.ScanQty = item.Value.ScanQty;
        }

        if (summaryInfos.Count <= 0)
        {
            throw Oops.Bah(L.Text["没有提交的明细!"]);
        }


        var pdaLocalBillLinkParam = GetLinkParam(tranId);
        var submitObj = SetSubmitObj(tranId, pdaLocalBillLinkParam, summaryInfos);



        // This check runs only after SetSubmitObj has already built the object from the link
        // parameters.
        if (pdaLocalBillLinkParam.SubmitBillType == null)
        {
            throw Oops.Bah(L.Text["未指定[SubmitBillType]提交单据类型"]);
        }

        // Nothing here is committed unless the finally block sees ErrCode 0. Otherwise the using
        // scope ends without a commit.
        using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

        var pdaSaveBillParamLogRepository = Furion.App.GetService<SqlSugarRepository<PdaSaveBillParamLog>>(ServiceProvider);

        // The log is built before saving so the serialized submit object is recorded whatever the
        // outcome. It stays IsSuccess false until a successful save sets it.
        PdaSaveBillParamLog pdaSaveBillParamLog = new()
        {
            Id = YitIdHelper.NextId(),
            TranId = tranId,
            Param = JsonConvert.SerializeObject(submitObj),
            IsSuccess = false,
            Result = "",
            SourceKey = Config.BillSchema.BillLink.SourceKey,
            TargetKey = Config.BillSchema.BillLink.DestKey,
            TargetBillId = "",
            TargetBillNo = "",
            Extra1 = null,
            Extra2 = null,
            Extra3 = null,
            CreateTime = DateTime.Now,
            CreateUserId = UserManager.UserId,
            CreateUserName = UserManager.Account
        };

        // This starts non-null so the finally block and the result fill always have a message
        // object, even when OnHandleSave throws.
        PdaSubmitMessage pdaSubmitMessage = new();

        try
        {
            pdaSubmitMessage = await OnHandleSave(tranId, pdaLocalBillLinkParam, submitObj, summaryInfos);

            // ErrCode 0 from OnHandleSave means the save succeeded. Any other value is logged and
            // thrown below.
            if (pdaSubmitMessage.ErrCode == 0)
            {

                var pda = GetPdaData(tranId);

                PdaBillDataUserConfig userConfig = new();

                // Reflection copies every PdaBillDataUserConfig property whose name matches a
                // property on the cached data, converting it with Convert.ChangeType. A matching
                // name with an unconvertible type throws into the catch block.
                var userConfigProperties = userConfig.GetType().GetProperties();
                var pdaProperties = pda.GetType().GetProperties();

                foreach (var property in userConfigProperties)
                {
                    var userConfigProperty = pdaProperties.FirstOrDefault((r) =>
                    {
                        return r.Name == property.Name;
                    });

                    if (userConfigProperty != null)
                    {
                        var value = userConfigProperty.GetValue(pda);
                      property.SetValue(userConfig, Convert.ChangeType(value, property.PropertyType));
                    }
                }


                // SetUserConfig is awaited by blocking, so it finishes before the save log is
                // written.
                SetUserConfig(userConfig).GetAwaiter().GetResult();


                // The save log records the target bill id, number and message, with empty text in
                // place of a null number or message.
                await Rep.Change<PdaSaveBillLog>().CopyNew().InsertAsync(new PdaSaveBillLog()
                {
                    CreateTime = DateTime.Now,
                    UpdateTime = null,
                    CreateUserId = UserManager.UserId,
                    CreateUserName = UserManager.Account,
                    UpdateUserId = null,
                    UpdateUserName = null,
                    IsDelete = false,
                    TranId = tranId,
                    SourceKey = Config.BillSchema.BillLink.SourceKey,
                    TargetKey = Config.BillSchema.BillLink.DestKey,
                    TargetBillId = pdaSubmitMessage.InterId,
                    TargetBillNo = pdaSubmitMessage.BillNo ?? "",
                    Result = pdaSubmitMessage.Message ?? "",
                    Extra1 = pdaSaveBillParamLog.Extra1,
                    Extra2 = pdaSaveBillParamLog.Extra2,
                    Extra3 = pdaSaveBillParamLog.Extra3
                });

                pdaSaveBillParamLog.TargetBillId = pdaSubmitMessage.InterId;
                pdaSaveBillParamLog.TargetBillNo = pdaSubmitMessage.BillNo ?? "";
                pdaSaveBillParamLog.Result = pdaSubmitMessage.Message ?? "";
                pdaSaveBillParamLog.IsSuccess = true;

                // On the success path the parameter log is first inserted here. The auto-audit
                // branch may later update it.
                await pdaSaveBillParamLogRepository.CopyNew().InsertAsync(pdaSaveBillParamLog);
            }
            else
            {
                pdaSaveBillParamLog.IsSuccess = false;
                pdaSaveBillParamLog.Result = pdaSubmitMessage.Message;
                await pdaSaveBillParamLogRepository.CopyNew().InsertAsync(pdaSaveBillParamLog);
                // This throw is caught below, which sets ErrCode to -1, updates the inserted log
                // with the message and rethrows.
                throw Oops.Bah(pdaSubmitMessage.Message);
            }

            // Auto-audit runs only after a successful save. For example, the message becomes the
            // save message, then ";", then the audit message, then the localized bill id text.
            if (Config.BillParams.IsAutoAudit)
            {
                var pdaSubmitMessageAutoAudit = await HandleAudit(tranId, pdaLocalBillLinkParam, pdaSubmitMessage);

                pdaSubmitMessage.Message += ";" + pdaSubmitMessageAutoAudit.Message + L.Text["单据Id:{0}", pdaSubmitMessage.InterId];


                // An audit failure fails the whole submit only when IsAutoAuditSuccess is set. The
                // finally block then skips the commit; otherwise the saved bill still commits.
                if (Config.BillParams.IsAutoAuditSuccess && pdaSubmitMessageAutoAudit.ErrCode != 0)
                {
                    pdaSubmitMessage.ErrCode = pdaSubmitMessageAutoAudit.ErrCode;
                }

                if (pdaSubmitMessageAutoAudit.ErrCode != 0)
                {
                    // IsSuccess here follows the combined ErrCode, so it stays true when the audit
                    // failure was not made fatal.
                    pdaSaveBillParamLog.IsSuccess = pdaSubmitMessage.ErrCode == 0;

                    pdaSaveBillParamLog.Result = pdaSubmitMessage.Message;

                    await pdaSaveBillParamLogRepository.CopyNew().UpdateAsync(pdaSaveBillParamLog);
                }
            }
        }
        catch (Exception ex)
        {
            // Setting ErrCode to -1 makes the finally block skip the commit and the cache cleanup.
            pdaSubmitMessage.ErrCode = -1;
            pdaSubmitMessage.Message = ex.Message;

            pdaSaveBillParamLog.IsSuccess = false;
            pdaSaveBillParamLog.Result = ex.Message;

            await pdaSaveBillParamLogRepository.CopyNew().UpdateAsync(pdaSaveBillParamLog);

            throw;
        }
        finally
        {
            // Failed transactions skip the commit, so their cached scan data and temp store stay
            // in place.
            if (pdaSubmitMessage != null && pdaSubmitMessage.ErrCode == 0)
            {
                uow.Commit();

                var pdaBillDataCacheManage = Furion.App.GetService<PdaDataCacheService>(ServiceProvider);

                pdaBillDataCacheManage.DelBillData(tranId);

                pdaBillDataCacheManage.DeleteTempStore(tranId);
            }
        }

        // This is reached only when no exception propagated. IsSuccess can still be false when a
        // fatal auto-audit failure replaced ErrCode.
        UnifyContext.Fill(new PdaExtrasRestfulResult<string>
        {
            Code = (int)PdaRestfulCode.P803,
            Message = null,
            Data = pdaSubmitMessage?.Message,
            Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            IsSuccess = pdaSubmitMessage != null && pdaSubmitMessage.ErrCode == 0
        });
    }


}


/// <summary>
/// Pairs one scan detail with the quantity taken from it during matching.
/// </summary>
public class PdaLocalBillMatchingDetailInfo
{
    public PdaLocalBillMatchingDetailInfo(PdaLocalBillScanDetail detail, decimal qty)
    {
        Detail = detail;
        Qty = qty;
    }


    public PdaLocalBillScanDetail Detail { get; set; }
    public decimal Qty { get; set; }
}

/// <summary>
/// Collects the scan details matched against one stock info, with a flag and message for allocation
/// errors.
/// </summary>
public class PdaLocalBillMatchingInfo
{
    /// <summary>匹配是否完成(分摊时出错为 false)</summary>
    public bool Usable { get; set; }

    /// <summary>匹配出错的信息</summary>
    public string Msg { get; set; }

    public PdaLocalBillStockInfo StockInfo { get; set; }
    /// <summary>
    /// Infos starts as an empty list, so callers can add to it without a null check.
    /// </summary>
    public List<PdaLocalBillMatchingDetailInfo> Infos { get; set; } = new List<PdaLocalBillMatchingDetailInfo>();
}
