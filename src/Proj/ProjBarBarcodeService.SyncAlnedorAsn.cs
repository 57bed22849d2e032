/*
 * Pulls shipment notices (ASNs) from the Alnedor API and turns each one into a delivery notice in
 * the K3 Cloud ERP, pushed down from matching open sale order lines. SyncAlnedorAsn blocks
 * overlapping runs, sets the request context to a tenant's super admin and picks the query window.
 * It then hands each shipment to InsertDeliveryNotice and gathers the results and errors.
 * InsertDeliveryNotice rejects shipments already present, finds sale order lines by customer PO
 * and mapped material code, totals the shipped quantity per PO and material, and spreads it across
 * those lines by their remaining deliverable quantity. Each shipment that passes the duplicate and
 * sale-order checks writes one log row, whether it succeeds or fails.
 */
using Admin.NET.Core.Service;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Proj.Dto;
using Lanvirex.Application.Service.Proj;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Pda.Erp;

namespace Lanvirex.Application.Proj;

public partial class ProjBarBarcodeService : IDynamicApiController, ITransient
{
    /// <summary>
    /// Together with the fixed number "GetAsnDetail", this picks the one settings row that holds
    /// the last pull time.
    /// </summary>
    private const string AlnedorSyncKey = "Alnedor";
    /// <summary>
    /// Static, so the guard covers every request in the process and not just one service instance.
    /// </summary>
    private static object _lockObj = new object();
    /// <summary>
    /// True while a sync runs. It is set under the lock and cleared in the finally block.
    /// </summary>
    private static bool _isRun = false;

    /// <summary>
    /// 同步华勤ASN到云星空
    /// </summary>
    /// <param name="input"></param>
    [HttpPost("syncAlnedorAsn")]
    [Authorize]
    public async Task<object> SyncAlnedorAsn(ProjBarPackageSyncAlnedorAsnInput input)
    {
        // A call that arrives while another sync runs returns null at once, without waiting or
        // queuing.
        lock (_lockObj)
        {
            if (_isRun) return null;
            _isRun = true;
        }
        try
        {
            // With an empty name, the rest of the sync runs as the super admin of the tenant with
            // the lowest Id.
            SetContext("");
            ProjBridaNoretAsnDetailInput apiInput = new ProjBridaNoretAsnDetailInput();
            // A shipment number takes priority over dates. Dates given in the input are passed as
            // they are, even if only one is set. Otherwise the window runs from the stored last
            // pull time up to today.
            if (!string.IsNullOrEmpty(input.ShipmentNum))
            {
                apiInput.ShipmentNum = input.ShipmentNum;
            }
            else if (input.DateBegin.HasValue || input.DateEnd.HasValue)
            {
                apiInput.DateBegin = input.DateBegin;
                apiInput.DateEnd = input.DateEnd;
            }
            else
            {
                DateTime last = await GetSyncLastTime();
                DateTime now = DateTime.Now;
                // Catch-up is capped at five days. If the last pull was 9 days ago, the window
                // starts at midnight five days back. If it was 3 days ago, the window starts at
                // the stored time itself.
                if ((now.Date - last.Date).TotalDays > 5)
                {
                    now = DateTime.Now;
                    now = now.Date;
                    last = now.AddDays(-5);
                }
                apiInput.DateBegin = last;
                // The end is today's midnight, and it is stored as the next run's start. A
                // shipment fetched again because of this is rejected by the duplicate check in
                // InsertDeliveryNotice.
                apiInput.DateEnd = DateTime.Now.Date;
            }
            // The fields are passed by name. In the shipment-number branch the dates stay null,
            // and in the date branches the number stays null.
            var shipmentListDto = await Furion.App.GetService<ProjAlnedorApiService>(ServiceProvider).RequestUrl<ProjAlnedorShipmentListDto>("getAsnDetail", new { apiInput.ShipmentNum, apiInput.DateBegin, apiInput.DateEnd });
            List<SaveBillResult> saveBillResults = [];
            var k3CloudInterface = Furion.App.GetService<K3CloudInterface>(ServiceProvider);
            var client = k3CloudInterface.GetK3CloudClient();
            var errors = new List<string>();
            // A failing shipment only adds its message to the errors, so the other shipments are
            // still saved.
            foreach (ProjAlnedorShipmentList alnedorShipmentList in shipmentListDto.SHIPMENT_LIST)
            {
                try
                {
                    var saveBillResult = await InsertDeliveryNotice(client, alnedorShipmentList);
                    saveBillResults.Add(saveBillResult);
                }
                catch (Exception e)
                {
                    errors.Add(e.Message);
                }
            }
            // 更新最后拉取时间
            if (apiInput.DateEnd.HasValue)
                await SetSyncLastTime(apiInput.DateEnd.Value);
            // The last pull time is already saved at this point. Successes plus errors return one
            // text with both. Only successes return their messages. Only errors throw them. No
            // shipments at all throws a "no data" message.
            if (errors.Count > 0 && saveBillResults.Count > 0)
            {
                return string.Join(",", saveBillResults.Select(r=>r.Message).ToList()) + "\r\n错误信息: " + string.Join(",", errors);
            }

            if (saveBillResults.Count > 0 && errors.Count <= 0)
            {
                return string.Join(",", saveBillResults.Select(r=>r.Message).ToList()) ?? "";
            }

            if (saveBillResults.Count <= 0 && errors.Count > 0)
            {
                throw Furion.FriendlyException.Oops.Bah(string.Join(",", errors));
            }

            throw Furion.FriendlyException.Oops.Bah("没有拉取的数据");
        }
        catch (Exception)
        {
            throw;
        }
        finally
        {
            // Cleared both on success and on any exception, so a failed run never blocks the next
            // one.
            _isRun = false;
        }
    }
    
    /// <summary>
    /// 同步华勤ASN详情
    /// </summary>
    /// <param name="client"></param>
    /// <param name="alnedorShipmentList"></param>
    private async Task<SaveBillResult> InsertDeliveryNotice(K3CloudClient client, ProjAlnedorShipmentList alnedorShipmentList)
    {
        var formId = "SAL_DELIVERYNOTICE";
        // 查询是否已存在
        var exists = await client.QueryBillData(
            new QueryBillParam()
            {
                FormId = formId,
                FieldKeys = new List<string>
                {
                    "F_asdf_Text_qtr", "FDocumentStatus"
                },
                Filters = new() 
                {
                    new ("F_asdf_Text_qtr", QueryType.Equals, alnedorShipmentList.SHIPMENT_HEADER.SHIPMENT_NUM),
                    new ("FCLOSESTATUS_MX", QueryType.Equals, "A"),
                    new ("FCLOSESTATUS", QueryType.Equals, "A"),
                }
            });
        // A shipment is a duplicate when an open delivery notice (close status "A" on header and
        // entry) already carries its shipment number. Closed notices do not block a re-import.
        if (exists.Count >= 1)
            throw new Exception("华勤->云星空发货通知单: [" + alnedorShipmentList.SHIPMENT_HEADER.SHIPMENT_NUM + "]华勤ASN已存在");

        var k3User = await Rep.Change<SysUser>().GetFirstAsync(r => r.Account == "admin");
        var exp = new List<string>();
        foreach (ProjAlnedorShipmentLine line in alnedorShipmentList.SHIPMENT_LINE)
        {
            // One clause per shipment line. The sale order's customer PO field must start with the
            // line's PO number, the mapped material code must match, and the entry must be open.
            exp.Add($"( F_asdf_Text3 LIKE '{EscapeFilterValue(line.PO_NUMBER)}%' AND FMapId.FNumber = '{EscapeFilterValue(line.MATERIAL_CODE)}' AND FCloseStatus = 'A' )");
        }
        // Only audited ("C") sale orders that are not MRP-closed count. The aliases let rows be
        // read as FEntryID, FMaterialIdNumber and FMapIdNumber.
        var queryOrderParam = new QueryBillParam()
        {
            FormId = "SAL_SaleOrder",
            FieldKeys = new List<string>
            {
                "F_asdf_Text3", "FDocumentStatus", "FID", "FSaleOrderEntry_FEntryID AS FEntryID", "FSaleOrderEntry_FSeq AS FEntrySeq", "FMaterialId", "FMaterialId.FNumber AS FMaterialIdNumber", "FMapId.FNumber AS FMapIdNumber", "FDeliRemainQty"
            },
            Filters = new(),
            CustomFilter = "FDocumentStatus = 'C' AND FMrpCloseStatus = 'A' AND (" + string.Join(" OR ", exp) + ")",
        };
        var saleOrderData = await client.QueryBillData(queryOrderParam);
        // Like the duplicate check, this throw comes before the try block, so such a shipment
        // leaves no log row.
        if (saleOrderData.Count <= 0)
        {
            throw new Exception("华勤->云星空发货通知单: [" + alnedorShipmentList.SHIPMENT_HEADER.SHIPMENT_NUM + "]在K3没有找到对应的销售订单");
        }
        else
        {
            // 实体生成计算销售剩余字段
            saleOrderData.ForEach(r => r.Add("CalcQty", Convert.ToDecimal(r["FDeliRemainQty"])));
        }

        // CalcQty, added just above, holds each row's quantity still free to allocate. The PO
        // field is then cut at the first underscore, so "PO88_2" becomes "PO88" and is compared
        // exactly below.
        foreach (var dic in saleOrderData)
        {
            string value = (dic["F_asdf_Text3"]?.ToString() ?? "");
            string[] arr = value.Split("_");
            dic["F_asdf_Text3"] = arr[0];
        }

        // The log starts as a failure. The catch block adds the error, and the finally block
        // inserts the log whatever the outcome.
        var log = new PdaSaveBillParamLog
        {
            Param = alnedorShipmentList.SHIPMENT_HEADER.SHIPMENT_NUM,
            IsSuccess = false,
            Result = "",
            SourceKey = "AlnedorSyncAlnedorAsn",
            TargetKey = formId,
            TargetBillId = "",
            TargetBillNo = "",
            CreateTime = DateTime.Now,
            CreateUserId = 0,
            CreateUserName = "system"
        };
        // Placeholder only. On every path that returns, it has been replaced by the save call's
        // result.
        var commitResult = SaveBillResult.Fail("", null);

        try
        {
            // 实体生成所需数据
            var enti = new List<Dictionary<string, object>>();
            // 汇总
            var huiZongDic = new Dictionary<string, decimal>();
            // Lines with the same PO and material are merged. Lines of 30 and 20 for "PO1" and
            // "M1" give one key "PO1||M1" with 50. Keys are case-sensitive here, but matching
            // against sale orders below ignores case.
            foreach (var line in alnedorShipmentList.SHIPMENT_LINE)
            {
                var key = line.PO_NUMBER + "||" + line.MATERIAL_CODE;
                if (!huiZongDic.ContainsKey(key))
                {
                    huiZongDic.Add(key, decimal.Zero);
                }

                huiZongDic[key] += Convert.ToDecimal(line.SHIPMENT_QTY);
            }

            var ar = new List<string>();
            foreach (var kv in huiZongDic)
            {
                var arr = kv.Key.Split("||");
                var poNumber = arr[0];
                var materialCode = arr[1];

                // The shortfall check uses the full remaining quantity (FDeliRemainQty, not
                // CalcQty) of all matching rows. A shortfall is collected here and not thrown yet.
                var calcSum = saleOrderData.Where(r =>
                    poNumber.Equals(r["F_asdf_Text3"]?.ToString() ?? "", StringComparison.OrdinalIgnoreCase)
                    && materialCode.Equals(r["FMapIdNumber"]?.ToString() ?? "", StringComparison.OrdinalIgnoreCase)).Sum(r=>Convert.ToDecimal(r["FDeliRemainQty"]));
                if (calcSum < kv.Value)
                    ar.Add(
                        $"客户订单号[{poNumber}],客户物料号[{materialCode}],数量[{kv.Value}],K3单据数量为[{calcSum}]");
            }

            // 实体生成
            foreach (var kv in huiZongDic)
            {
                decimal qty = kv.Value;
                var arr = kv.Key.Split("||");
                var poNumber = arr[0];
                var materialCode = arr[1];
                // 查询满足的单据列表
                var saleOrderDatasByCal = saleOrderData.Where(r =>
                    poNumber.Equals(r["F_asdf_Text3"]?.ToString() ?? "", StringComparison.OrdinalIgnoreCase)
                    && materialCode.Equals(r["FMapIdNumber"]?.ToString() ?? "", StringComparison.OrdinalIgnoreCase)
                    && Convert.ToDecimal(r["CalcQty"]) > 0).ToList();

                // A key with no matching row that still holds quantity adds an error. The loop
                // below then does nothing for that key.
                if (saleOrderDatasByCal.Count <= 0)
                    ar.Add(
                        $"K3没有找到客户订单号[{poNumber}],客户物料号[{materialCode}]");

                // Allocation is greedy and follows query order. If 50 is needed and the rows have
                // 30 and 40 left, it takes 30 and then 20, leaving the second row at 20. CalcQty
                // is written back, so a later key matching the same rows cannot use that quantity
                // again.
                foreach (var dic in saleOrderDatasByCal)
                {
                    if (Convert.ToDecimal(dic["CalcQty"]) <= decimal.Zero)
                        continue;
                    if (qty <= decimal.Zero)
                        break;

                    decimal calcQty = Convert.ToDecimal(dic["CalcQty"]) > qty ? qty : Convert.ToDecimal(dic["CalcQty"]);
                    qty -= calcQty;
                    dic["CalcQty"] = Convert.ToDecimal(dic["CalcQty"]) - calcQty;

                    // Each allocation becomes one delivery notice entry linked to its source sale
                    // order and entry, and every entry carries the shipment number.
                    enti.Add(new()
                    {
                        { "FDate", DBNull.Value },
                        { "[FENTITY].FMaterialId.FNumber", dic["FMaterialIdNumber"] },
                        { "[FENTITY]._SourceBillId_", dic["FID"] },
                        { "[FENTITY]._SourceBillEntryId_", dic["FEntryID"] },
                        { "[FENTITY].FQty", calcQty },
                        { "[FENTITY].F_asdf_Text_qtr", alnedorShipmentList.SHIPMENT_HEADER.SHIPMENT_NUM },
                    });
                }
            }

            // All shortfalls and missing matches are reported together, and nothing is saved if
            // there are any.
            if (ar.Count > 0)
            {
                throw Furion.FriendlyException.Oops.Bah(string.Join(",", ar));
            }
            // 执行创建
            commitResult = await client.SaveBill(new SaveBillParam()
            {
                SourceFormId = "SAL_SaleOrder",
                TargetFormId = formId,
                RuleId = "SaleOrder-DeliveryNotice",
                Data = enti,
            });
            // On success, only the first commit result is read for the target bill id and number.
            if (commitResult.IsSuccess)
            {
                log.IsSuccess = true;
                log.TargetBillId = commitResult.CommitResults[0].TargetFId.ToString() ?? "";
                log.TargetBillNo = commitResult.CommitResults[0].TargetBillNo;
                commitResult.Message = $"单据[{commitResult.CommitResults[0].TargetBillNo}]保存成功";
            }
            else
            {
                // A failed save goes through the catch block like any other exception, so the
                // ERP's message reaches the log.
                throw Furion.FriendlyException.Oops.Bah(commitResult.Message ?? "");
            }

            return commitResult;
        }
        catch (Exception ex)
        {
            log.IsSuccess = false;
            log.Result = ex.Message + "\r\n" + ex.StackTrace;
            throw;
        }

        finally
        {
            // Runs after both the return and the rethrow, so a shipment that reached the try block
            // always leaves a log row.
            await Furion.App.GetService<SqlSugarRepository<PdaSaveBillParamLog>>(ServiceProvider).InsertAsync(log);
        }
    }

    /// <summary>
    /// Doubles single quotes so that a quote in a PO number or material code stays inside the
    /// filter's string literal. Null becomes an empty string.
    /// </summary>
    private static string EscapeFilterValue(string value)
    {
        return (value ?? "").Replace("'", "''");
    }
    
    /// <summary>
    /// 获取华勤同步信息
    /// </summary>
    /// <returns></returns>
    private async Task<DateTime> GetSyncLastTime()
    {
        var pullSetting = await Rep.Change<EsSyncPullSetting>()
            .GetFirstAsync(r => r.EsType == AlnedorSyncKey && r.Number == "GetAsnDetail");
        // On first use the row is created with a start four days before today's midnight. That is
        // inside the five-day cap, so the first window begins four days back.
        if (pullSetting == null)
        {
            pullSetting = new EsSyncPullSetting() { Number = "GetAsnDetail", Name = "GetAsnDetail", EsType = AlnedorSyncKey };
            // 当前时间的日期的时分秒都为0
            DateTime curDate = DateTime.Now;
            curDate = curDate.Date; // 将时间部分设置为0
            pullSetting.LastPullTime = curDate.AddDays(-4);
            await Rep.Change<EsSyncPullSetting>().InsertAsync(pullSetting);
        }

        return pullSetting.LastPullTime;
    }

    private async Task SetSyncLastTime(DateTime lastDateTime)
    {
        // Inserts or updates the same row that GetSyncLastTime reads.
        var pullSetting = await Rep.Change<EsSyncPullSetting>()
            .GetFirstAsync(r => r.EsType == AlnedorSyncKey && r.Number == "GetAsnDetail");
        if (pullSetting == null)
        {
            pullSetting = new EsSyncPullSetting()
            {
                Number = "GetAsnDetail", Name = "GetAsnDetail", EsType = AlnedorSyncKey,
                LastPullTime = lastDateTime
            };
            await Rep.Change<EsSyncPullSetting>().InsertAsync(pullSetting);
        }
        else
        {
            pullSetting.LastPullTime = lastDateTime;
            await Rep.Change<EsSyncPullSetting>().UpdateAsync(pullSetting);
        }
    }

    /// <summary>
    /// Builds a K3 Cloud Web API client from the ERP settings tied to the given user. The callback
    /// passed with the login info does nothing.
    /// </summary>
    private K3CloudWebApiClient GetK3CloudWebApiClient(SysUser user)
    {
        var accountService = Furion.App.GetService<K3CloudAccountService>(ServiceProvider);
        var setting = accountService.GetErpSettingWithUser(user);
        return K3CloudWebApiClientManager.GetClient(new LoginInfo()
        {
            Url = setting.ServerUrl,
            AccountNumber = setting.AccountId,
            UserName = setting.DefUserName,
            Password = setting.DefPassword,
            AppId = setting.Extra1,
            AppSecret = setting.Extra2,
        }, args =>
        {

        });
    }

    protected void SetContext(string tenantName = "")
    {
        // With an empty name the WhereIF filter is skipped and the tenant with the lowest Id is
        // taken. Otherwise it takes the tenant whose org has that name.
        SysTenant tenant = TenantRep.AsQueryable().LeftJoin<SysOrg>((u, v) => u.OrgId == v.Id)
            .WhereIF(!string.IsNullOrWhiteSpace(tenantName), (u, v) => v.Name == tenantName)
            .OrderBy(u => u.Id, OrderByType.Asc)
            .First();
        if (tenant == null)
        {
            throw Furion.FriendlyException.Oops.Bah(EsErrorCode.ES_1002, tenantName);
        }
        
        // Global query filters are turned off for this lookup of the tenant's super admin.
        SysUser? user = UserRep.AsQueryable().Filter(null, true)
            .First(o => o.AccountType == AccountTypeEnum.SuperAdmin && o.TenantId == tenant.Id);
            
        // Replaces the request's HttpContext with one built from that user, so later code that
        // reads the current user gets the super admin.
        HttpContextAccessor.HttpContext = user.ToHttpContext();
    }
}
