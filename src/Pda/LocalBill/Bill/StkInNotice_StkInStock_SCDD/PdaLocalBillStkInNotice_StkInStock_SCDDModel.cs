/*
 * Specializes the inbound-notice-to-stock flow for the SCDD key. Initialization drops the supplier
 * name from the destination head and replaces the summary fields, and new scan data gets a fixed
 * default area and location. Source matching accepts a header only when it carries a source bill
 * id not already loaded. HandleSubmit splits the summarized lines by source bill id, then saves,
 * logs and optionally audits one bill per group in turn, stopping after the first failure.
 * Afterwards it either deletes every ERP bill recorded in the result's ErpBill list or clears the
 * cached data for the transaction.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.LocalBill.Bill;
using Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkInStock;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Pda.Erp;
using Lanvirex.Core.Enum;
using NewLife.Caching;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkInStock_SCDD;

public class PdaLocalBillStkInNotice_StkInStock_SCDDModel : PdaLocalBillStkInNotice_StkInStockModel
{
    /// <summary>
    /// 业务类型键
    /// </summary>
    public override string Key { get; } = "StkInNotice_StkInStock_SCDD";

    public PdaLocalBillStkInNotice_StkInStock_SCDDModel(IServiceProvider serviceProvider)
        : base(serviceProvider)
    {
    }

    public override void Initialization()
    {
        base.Initialization();
        // First throws when the base schema has no destination head field named supplierName, so
        // this depends on base.Initialization having added that field.
        Config.BillSchema.DestHead.Remove(Config.BillSchema.DestHead.First(r => r.Fieldname == "supplierName"));
        // Scans are summarized on material number and source bill id only, so one material scanned
        // against the same notice merges into one line across different source entries; the QTRKSQ
        // variant also keys on the entry id.
        Config.BillParams.SummaryOperationFields = new List<PdaLocalBillSummaryOperationField>()
        {
            new PdaLocalBillSummaryOperationField()
            {
                FieldName = "Material.Number",
                ScanFieldName = "MaterialNumber",
            },
            new PdaLocalBillSummaryOperationField()
            {
                FieldName = "SrcBillId",
                ScanFieldName = "SrcBillId",
            }
        };
        // These fields are carried onto each summarized line, and SrcBillId among them is the
        // value HandleSubmit later groups lines by.
        Config.BillParams.SummaryBillFields = new List<PdaLocalBillSummaryBillField>()
        {
            new PdaLocalBillSummaryBillField() { FieldName = "MaterialId" },
            new PdaLocalBillSummaryBillField() { FieldName = "MaterialNumber" },
            new PdaLocalBillSummaryBillField() { FieldName = "MaterialName" },
            new PdaLocalBillSummaryBillField() { FieldName = "UnitId" },
            new PdaLocalBillSummaryBillField() { FieldName = "UnitNumber" },
            new PdaLocalBillSummaryBillField() { FieldName = "UnitName" },
            new PdaLocalBillSummaryBillField() { FieldName = "BatchNo" },
            new PdaLocalBillSummaryBillField() { FieldName = "ProduceDate" },
            new PdaLocalBillSummaryBillField() { FieldName = "ExpPeriod" },
            new PdaLocalBillSummaryBillField() { FieldName = "ExpUnit" },
            new PdaLocalBillSummaryBillField() { FieldName = "ExpiryDate" },
            new PdaLocalBillSummaryBillField() { FieldName = "WhAreaId" },
            new PdaLocalBillSummaryBillField() { FieldName = "WhAreaNumber" },
            new PdaLocalBillSummaryBillField() { FieldName = "WhAreaName" },
            new PdaLocalBillSummaryBillField() { FieldName = "WhLocId" },
            new PdaLocalBillSummaryBillField() { FieldName = "WhLocNumber" },
            new PdaLocalBillSummaryBillField() { FieldName = "WhLocName" },
            new PdaLocalBillSummaryBillField() { FieldName = "SrcBillId" },
            new PdaLocalBillSummaryBillField() { FieldName = "SourceBillEntryId" },
            new PdaLocalBillSummaryBillField() { FieldName = "SrcBillKey" },
            new PdaLocalBillSummaryBillField() { FieldName = "SupplierId" }
        };
    }

    /// <summary>
    /// 关联辅助查询加载之前
    /// </summary>
    protected override void BeforeLookupBdQuery(long tranId, PdaLocalBillPageInput input)
    {
        // Only the combined area/location lookup is narrowed: its WhAreaType input is set to
        // SUN_OF_4PL before the query, and every other lookup key passes through unchanged.
        if (input.LookupKey == "BdWhAreaLocModel")
        {
            input["WhAreaType"] = BdWhAreaType.SUN_OF_4PL;
        }
    }

    /// <summary>
    /// 保存数据前的调用，可用于处理数据
    /// </summary>
    /// <param name="pdaData"></param>
    public override void BillDataInitialization(IPdaData pdaData)
    {
        // Base initialization runs first, so the area and location assigned below take precedence
        // over anything it set.
        base.BillDataInitialization(pdaData);
        var tData = GetPdaData(pdaData.TranId);
        // Finds the area numbered "2D1-100" joined to its location with the same number and takes
        // the first match as the default area and location.
        var defaultWhAreaLoc = App.GetService<SqlSugarRepository<BdWhArea>>(ServiceProvider).AsQueryable()
            .LeftJoin<BdWhLoc>((t1, t2) => t1.Id == t2.WhAreaId)
            .Where((t1, t2) => t1.Number == "2D1-100" && t2.Number == "2D1-100")
            .Select((t1, t2) => new
            {
                t1.Id,
                t1.Number,
                t1.Name,
                LocId = t2.Id,
                LocNumber = t2.Number,
                LocName = t2.Name
            }).First();

        // When no such area/location pair exists, the stock info keeps its previous values.
        if (defaultWhAreaLoc != null)
        {
            tData.StockInfo.WhAreaId = defaultWhAreaLoc.Id.ToString() ?? "";
            tData.StockInfo.WhAreaNumber = defaultWhAreaLoc.Number;
            tData.StockInfo.WhAreaName = defaultWhAreaLoc.Name;

            tData.StockInfo.WhLocId = defaultWhAreaLoc.LocId.ToString() ?? "";
            tData.StockInfo.WhLocNumber = defaultWhAreaLoc.LocNumber;
            tData.StockInfo.WhLocName = defaultWhAreaLoc.LocName;
        }

        // Refreshes the shown state so it reflects the defaults just assigned.
        RefreshShow(pdaData.TranId);
    }

    /// <summary>
    /// Each new header must carry a source bill id (else Pda1027), and none may repeat an id
    /// already among the loaded headers (else Pda1018); true is returned only when every new header
    /// passes.
    /// </summary>
    public override bool GetSourceMatching(List<PdaLocalBillSourceHead> newHeads, List<PdaLocalBillSourceHead> sourceHeads, BdBarcode barcode)
    {
        newHeads.ForEach(m =>
        {
            if (string.IsNullOrEmpty(m.SrcBillId))
            {
                throw Oops.Bah(PdaErrorCode.Pda1027);
            }

            sourceHeads.ForEach(r =>
            {
                // Example: with loaded headers "5" and "7", a new header "7" throws Pda1018, while
                // a new header "9" passes.
                if (r.SrcBillId.Equals(m.SrcBillId))
                {
                    throw Oops.Bah(PdaErrorCode.Pda1018);
                }
            });
        });

        return true;
    }

    /// <summary>
    /// 处理提交
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="linkParam"></param>
    /// <param name="submitObj"></param>
    /// <param name="summaryDetails"></param>
    /// <returns></returns>
    protected override async Task<PdaSubmitMessage> HandleSubmit(long tranId, ILocalBillLinkParam linkParam, StkInStock submitObj, Dictionary<string, PdaLocalBillSummaryInfo> summaryDetails)
    {
        // Starts as success; ErrCode is then overwritten by each group's save, so it ends as the
        // last group's code, or -1 after an exception.
        var saveResult = new PdaSubmitMessage() { ErrCode = 0 };
        // A missing submit bill type is rejected before any ERP call or log write.
        if (linkParam.SubmitBillType == null)
        {
            throw Oops.Bah(L.Text["未指定[SubmitBillType]提交单据类型"]);
        }

        K3CloudClient client;

        var paramLogRep = App.GetService<SqlSugarRepository<PdaSaveBillParamLog>>(ServiceProvider);

        // Groups summarized lines by source bill id and keeps their summary keys. For example,
        // keys A and B with SrcBillId "101" and C with "102" become {"101": {A, B}, "102": {C}},
        // which means two separate saves.
        var srcBillMapMatrial = new Dictionary<string, Dictionary<string, PdaLocalBillSummaryInfo>>();
        foreach (var item in summaryDetails)
        {
            if (!srcBillMapMatrial.ContainsKey(item.Value.Values.SrcBillId))
            {
                srcBillMapMatrial.Add(item.Value.Values.SrcBillId, new Dictionary<string, PdaLocalBillSummaryInfo>());
            }
            srcBillMapMatrial[item.Value.Values.SrcBillId].Add(item.Key, item.Value);
        }

        // Shared list of ERP bills. It is created empty here and read after the loop, which
        // deletes every bill it holds when the submit fails.
        saveResult["ErpBill"] = new List<ProjPdaErpBillInfo>();

        foreach (var (srcBillId, summaryDetail) in srcBillMapMatrial)
        {
            // After any group fails, the remaining groups are skipped, so no further bills are
            // saved.
            if (saveResult.ErrCode != 0)
            {
                break;
            }

            // Created blank so the catch block still has a log to insert when an exception is
            // thrown before the filled log below is built.
            var paramLog = new PdaSaveBillParamLog();
            try
            {
                // Each group gets its own submit object built only from its lines. The notice id
                // is parsed from the group key, so a non-numeric id throws and lands in the catch
                // block.
                var splitSubmitObj = SetSubmitObj(tranId, linkParam, summaryDetail);
                var noticeId = Convert.ToInt64(srcBillId);
                var notice = await Rep.Change<StkInNotice>().GetFirstAsync(r => r.Id == noticeId);
                // Copies the source notice's base property onto the bill before it is serialized
                // into the log and saved.
                splitSubmitObj.BaseProperty = notice.BaseProperty;

                paramLog = new PdaSaveBillParamLog()
                {
                    TranId = tranId,
                    Param = JsonConvert.SerializeObject(splitSubmitObj),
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
                    CreateUserName = UserManager.Account,
                };

                var splitSaveResult = await OnHandleSave(tranId, linkParam, splitSubmitObj, summaryDetail);

                // A save log row is written only for a successful save; failures are recorded only
                // in the parameter log.
                if (splitSaveResult.ErrCode == 0)
                {
                    var erpLog = new PdaSaveBillLog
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
                        TargetBillId = splitSaveResult.InterId,
                        TargetBillNo = splitSaveResult.BillNo ?? "",
                        Result = splitSaveResult.Message ?? "",
                        Extra1 = paramLog.Extra1,
                        Extra2 = paramLog.Extra2,
                        Extra3 = paramLog.Extra3,
                    };

                    await Rep.Change<PdaSaveBillLog>().CopyNew().InsertAsync(erpLog);
                }
                // Error code, id and number are overwritten per group, so after several groups
                // they describe the last one. Messages accumulate, each prefixed with its group's
                // source bill number.
                saveResult.ErrCode = splitSaveResult.ErrCode;
                saveResult.Message += $"\r\n[{summaryDetail.First().Value.Values.SrcBillNo}]{splitSaveResult.Message}";
                saveResult.InterId = splitSaveResult.InterId;
                saveResult.BillNo = splitSaveResult.BillNo;

                // With auto audit on, the audit receives the shared result, which now holds this
                // group's bill id, and its message plus the bill id are appended.
                if (Config.BillParams.IsAutoAudit)
                {
                    var auditResult = await HandleAudit(tranId, linkParam, saveResult);
                    saveResult.Message += $";{auditResult.Message}{L.Text["单据Id:{0}", saveResult.InterId]}";
                }
                // The parameter log is completed from the shared result after save and audit, and
                // IsSuccess mirrors the resulting error code.
                paramLog.TargetBillId = saveResult.InterId;
                paramLog.TargetBillNo = saveResult.BillNo ?? "";
                paramLog.Result = saveResult.Message ?? "";
                paramLog.IsSuccess = saveResult.ErrCode == 0;
                await paramLogRep.CopyNew().InsertAsync(paramLog);
            }
            catch (Exception ex)
            {
                // An exception marks the submit failed and replaces all accumulated messages with
                // its own message; the loop then stops at the next iteration check.
                saveResult.ErrCode = -1;
                saveResult.Message = ex.Message;
                paramLog.IsSuccess = false;
                paramLog.Result = ex.Message;
                await paramLogRep.CopyNew().InsertAsync(paramLog);
            }
        }

        //是否回滚数据
        if (saveResult.ErrCode != 0)
        {
            // The ERP client is fetched only when a rollback is needed.
            var erpService = App.GetService<K3CloudInterface>(ServiceProvider);
            client = erpService.GetK3CloudClient();
            ((List<ProjPdaErpBillInfo>)saveResult["ErpBill"]).ForEach(r =>
            {
                // Each recorded bill is deleted synchronously by form id and bill number. A failed
                // delete keeps ErrCode at -1 and adds its own message without stopping the
                // deletion of the rest.
                var delRes = client.DeleteBill(r.FormId, r.TargetBillNo, true).GetAwaiter().GetResult();
                if (!delRes.IsSuccess)
                {
                    saveResult.ErrCode = -1;
                    saveResult.Message += Environment.NewLine + L.Text["Erp回滚失败，请检查原因，回滚信息：{0}", delRes.Message];
                }
            });
        }
        else if (saveResult.ErrCode == 0)
        {
            // On full success, the transaction's cached bill data and temporary store are removed.
            var pdaDataCachService = App.GetService<Proxy.PdaDataCacheService>(ServiceProvider);
            pdaDataCachService.DelBillData(tranId);
            pdaDataCachService.DeleteTempStore(tranId);
        }

        return saveResult;
    }
}
