/*
 * Adapts the generic PDA bill pipeline to the K3 Wise ERP. Initialization adds a stock scan
 * operation and a source-bill scan operation, and EmpId maps the signed-in user to an ERP employee
 * id held in a static cache. Saving, checking and inventory queries go through ErpInterface, and
 * ERP result dictionaries are rewrapped case-insensitively before they become PdaSubmitMessage.
 * HandleSaveBillParamLogExtra fills in secondary-unit and expiry columns in the submit table in
 * place, so anything that reads that table afterwards sees them. Write-back records tie each
 * scanned barcode to the saved bill and one entry sequence per summary line.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Admin.NET.Core;
using Mapster;
using Lanvirex.Application.Adapter.K3Wise;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.ErrorCodes.Erp;
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Pda.Erp;
using Lanvirex.Core.Extension;
using Furion;
using Furion.Localization;
using Furion.FriendlyException;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;

/// <summary>
/// Wise 单据接口基类
/// </summary>
public abstract class PdaWiseBillModelBase : PdaBillModelBase
{
    /// <summary>
    /// K3Wise 接口
    /// </summary>
    protected ErpInterface ErpInterface => _serviceProvider.GetService<ErpInterface>();

    protected PdaWiseBillModelBase(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override void Initialization()
    {
        // The base call runs first so that its scan operations are already in the list when the
        // stock operation is put ahead of them and the source-bill operation is put after them.
        base.Initialization();
        Config.BillParams.ScanBarcodeOperations.Insert(0, _serviceProvider.GetService<PdaWiseScanStockOperation>());
        Config.BillParams.ScanBarcodeOperations.Add(_serviceProvider.GetService<PdaWiseScanSourceBillOperation>());
    }

    /// <summary>
    /// Static and shared across every instance and request, keyed by tenant and user; entries are
    /// never removed, so a changed ERP binding stays stale until restart. Access is guarded by a
    /// lock on the dictionary itself.
    /// </summary>
    private static Dictionary<string, string> EmpIds = new();
    /// <summary>
    /// 操作员工
    /// </summary>
    [JsonIgnore]
    public string EmpId
    {
        get
        {
            // The user row is read from the database on every access, even when the employee id is
            // already cached.
            var sysUser = _serviceProvider.GetService<SqlSugarRepository<SysUser>>()
                .GetFirst(u => u.Id == _userManager.UserId);
            var tenantId = sysUser?.TenantId;
            if (!tenantId.HasValue)
            {
                // A user without a tenant gets an empty string rather than an exception.
                return "";
            }

            var sysUserId = sysUser.Id;
            // The key joins tenant and user, e.g. tenant 5 and user 123 give "5|123".
            var sysUserEmpIdKey = $"{tenantId}|{sysUserId}";
            if (!string.IsNullOrEmpty($"{tenantId.Value}"))
            {
                // The lock is held across the settings read and the ERP query, so concurrent first
                // lookups for any user wait on each other.
                lock (EmpIds)
                {
                if (!EmpIds.ContainsKey(sysUserEmpIdKey))
                {
                    var erpUser = "";
                    // 判断当前账号是否绑定有 Erp 账号，没绑定就取 Erp 设置中的默认用户
                    if (string.IsNullOrEmpty(sysUser.ErpUserName))
                    {
                        // .Result blocks the calling thread until the async settings read
                        // finishes.
                        var erpSetting =
                            (_serviceProvider.GetService<ErpSettingService>()
                                .GetAsync(tenantId.Value).Result).Adapt<ErpSetting>();
                        if (erpSetting == null)
                        {
                            throw Oops.Bah(ErpErrorCode.ErpAccount1000);
                        }

                        // Users without their own binding share the tenant's default ERP user
                        // name.
                        erpUser = erpSetting.DefUserName;
                    }
                    else
                    {
                        // A name of only whitespace passes the IsNullOrEmpty check above and is
                        // rejected here.
                        if (string.IsNullOrWhiteSpace(sysUser.ErpUserName))
                        {
                            throw Oops.Bah(L.Text["请绑定用户的 Erp 用户信息"]);
                        }

                        erpUser = sysUser.ErpUserName;
                    }

                    // Single quotes are doubled before the name goes into the SQL literal, so
                    // O'Neil is sent as O''Neil.
                    var table = _serviceProvider.GetService<ErpInterface>().QueryData(
                        $"SELECT t2.FEmpID FROM t_Emp t1 LEFT JOIN t_User t2 ON t1.FItemID = t2.FEmpID WHERE t2.FName = '{erpUser?.Replace("'", "''")}'");
                    if (table == null || table.Rows.Count <= 0)
                    {
                        // No matching t_User/t_Emp row means the ERP user has no employee bound.
                        throw Oops.Bah(L.Text["请绑定[{0}]用户的职员信息!", erpUser]);
                    }

                    // Only the first row is used, and the value is cached as a string for the life
                    // of the process.
                    var empId = $"{table.Rows[0]["FEmpID"]}";
                    EmpIds.Add(sysUserEmpIdKey, empId);
                }

                return EmpIds[sysUserEmpIdKey];
                }
            }

            throw Oops.Bah(L.Text["没有绑定ERP职员信息"]);
        }
    }

    /// <summary>
    /// 保存单据
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="sourceKey"></param>
    /// <param name="destKey"></param>
    /// <param name="rob"></param>
    /// <param name="submitTable"></param>
    /// <param name="summaryDetails"></param>
    /// <returns></returns>
    protected override PdaSubmitMessage SaveBill(long tranId, string sourceKey, string destKey, int rob,
        DataTable submitTable, Dictionary<string, PdaSummaryInfo> summaryDetails)
    {
        var submitResults = ErpInterface.SaveBill(sourceKey, destKey, rob, submitTable);
        // The ERP result is rewrapped so that the key lookups below match regardless of letter
        // case.
        submitResults = new Dictionary<string, object>(submitResults, StringComparer.OrdinalIgnoreCase);
        var pdaSubmitMessage = submitResults.Adapt<PdaSubmitMessage>();
        // The id and number are read only when ErrCode is 0, and both keys must then exist, or the
        // indexer throws KeyNotFoundException.
        if (pdaSubmitMessage.ErrCode == 0)
        {
            pdaSubmitMessage.InterId = $"{submitResults["FInterId"]}";
            pdaSubmitMessage.BillNo = $"{submitResults["FBillNo"]}";
        }

        return pdaSubmitMessage;
    }

    /// <summary>
    /// Fills in the secondary coefficient, secondary unit, secondary quantity and expiry date on
    /// submit rows, using material data from t_ICItem.
    /// </summary>
    protected virtual void HandleSecQtyAndPeriodDate(long tranId, DataTable submitTable)
    {
        // Without a material column the table is left untouched.
        if (!submitTable.Columns.Contains("FItemId__1"))
        {
            return;
        }

        // 查询条码对应商品的计量属性
        var materialIds = new List<string>();
        foreach (DataRow submitRow in submitTable.Rows)
        {
            // DBNull becomes an empty string here, and repeated materials are kept in the list.
            var materialId = $"{submitRow["FItemId__1"]}";
            materialIds.Add(materialId);
        }

        // This is reached only when the table has no rows.
        if (materialIds.Count <= 0)
        {
            return;
        }

        var materialIdTable = ErpInterface.QueryData(
            $"SELECT FItemID, FSecCoefficient, FSecUnitID FROM dbo.t_ICItem WHERE FItemID IN ({string.Join(",", materialIds.Select(id => $"'{id.Replace("'", "''")}'"))})");

        // Missing target columns are added untyped (string), so later assignments store converted
        // values.
        if (!submitTable.Columns.Contains("FSecCoefficient__1"))
        {
            submitTable.Columns.Add("FSecCoefficient__1");
        }

        if (!submitTable.Columns.Contains("FSecUnitID__1"))
        {
            submitTable.Columns.Add("FSecUnitID__1");
        }

        if (!submitTable.Columns.Contains("FSecQty__1"))
        {
            submitTable.Columns.Add("FSecQty__1");
        }

        if (!submitTable.Columns.Contains("FPeriodDate__1"))
        {
            submitTable.Columns.Add("FPeriodDate__1");
        }

        // 复制更新扫描明细 附加计量单位信息
        foreach (DataRow submitRow in submitTable.Rows)
        {
            // Each row looks up its material by id in the queried table, and rows whose material
            // was not found are left unchanged.
            var materialIdRow = materialIdTable
                .Select($"FItemID = '{submitRow["FItemId__1"]}'")
                .FirstOrDefault();
            if (materialIdRow != null)
            {
                // Only empty cells are filled, so values already on the row win over item master
                // data.
                if (submitRow["FSecCoefficient__1"] == DBNull.Value)
                {
                    submitRow["FSecCoefficient__1"] = materialIdRow["FSecCoefficient"];
                }

                if (submitRow["FSecUnitID__1"] == DBNull.Value)
                {
                    submitRow["FSecUnitID__1"] = materialIdRow["FSecUnitID"];
                }

                if (submitRow["FSecQty__1"] == DBNull.Value)
                {
                    // Each break skips only the quantity; the expiry-date step still runs.
                    do
                    {
                    if (!submitRow.Table.Columns.Contains("FAuxQty__1"))
                    {
                        break;
                    }

                    var auxQty = submitRow["FAuxQty__1"] == DBNull.Value
                        ? 0
                        : Convert.ToDecimal(submitRow["FAuxQty__1"]);
                    if (auxQty == 0)
                    {
                        break;
                    }

                    var secCoefficient = materialIdRow["FSecCoefficient"] == DBNull.Value
                        ? 0
                        : Convert.ToDecimal(materialIdRow["FSecCoefficient"]);
                    if (secCoefficient == 0)
                    {
                        break;
                    }

                    // Secondary quantity is the auxiliary quantity divided by the coefficient,
                    // e.g. 12 / 4 gives 3.
                    submitRow["FSecQty__1"] = auxQty / secCoefficient;
                    } while (false);
                }

                // A missing date or DateTime.MinValue both count as unset.
                if (submitRow["FPeriodDate__1"] == DBNull.Value ||
                    Convert.ToDateTime(submitRow["FPeriodDate__1"]) <= DateTime.MinValue)
                {
                    if (submitRow["FKFDate__1"] != DBNull.Value)
                    {
                        // Both the production date and the shelf-life period must be present and
                        // positive before the expiry date is derived.
                        if (!string.IsNullOrEmpty(submitRow["FKFDate__1"]?.ToString() ?? "") &&
                            Convert.ToDateTime(submitRow["FKFDate__1"]) > DateTime.MinValue &&
                            submitRow["FKFPeriod__1"] != DBNull.Value)
                        {
                            if (!string.IsNullOrEmpty(submitRow["FKFPeriod__1"]?.ToString() ?? "") &&
                                Convert.ToInt32(submitRow["FKFPeriod__1"]) > 0)
                            {
                                var produceDate = Convert.ToDateTime(submitRow["FKFDate__1"]);
                                var days = Convert.ToInt32(submitRow["FKFPeriod__1"]);
                                // Expiry is the production date plus the period in days, e.g.
                                // produced on day D with period 30 gives D + 30.
                                submitRow["FPeriodDate__1"] = produceDate.AddDays(days);
                            }
                        }
                    }
                }
            }
        }
    }

    public override PdaSubmitMessage CheckBill(long tranId, string destKey, string saveInterId)
    {
        // Both keys are parsed as Int32, so a non-numeric value throws FormatException.
        var checkResult = ErpInterface.CheckBill(Convert.ToInt32(destKey), Convert.ToInt32(saveInterId));
        checkResult = new Dictionary<string, object>(checkResult, StringComparer.OrdinalIgnoreCase);
        var pdaSubmitMessage = checkResult.Adapt<PdaSubmitMessage>();

        // ErrCode and Message are taken from ReturnCode and ReturnString, overwriting whatever
        // Adapt mapped.
        pdaSubmitMessage.ErrCode = Convert.ToInt32(checkResult["ReturnCode"]);
        pdaSubmitMessage.Message = $"{checkResult["ReturnString"]}";
        return pdaSubmitMessage;
    }

    protected override bool ValidateSubmitRowBeforeAdd(DataRow submitRow)
    {
        // The non-short-circuit & always evaluates the quantity, so FAuxQty__1 must be present and
        // convertible even when the base check fails, and a zero quantity rejects the row.
        return base.ValidateSubmitRowBeforeAdd(submitRow) & (Convert.ToDecimal(submitRow["FAuxQty__1"]) != 0);
    }

    protected override Dictionary<long, PdaBarcodeInfo> GetSubmitWriteBackBillInfo(long tranId,
        PdaSubmitMessage pdaSubmitMessage, Dictionary<string, PdaSummaryInfo> summaryDetails)
    {
        // Keyed by barcode id, so each barcode produces at most one write-back record.
        var writeBackBills = new Dictionary<long, PdaBarcodeInfo>();
        // seq is the 1-based position of the summary line and serves as both entry id and entry
        // sequence, e.g. the third summary gives "3".
        var seq = 0;
        foreach (var summaryDetail in summaryDetails.Values)
        {
            seq++;
            foreach (var pdaBarcode in summaryDetail.PdaBarcodes)
            {
                if (!writeBackBills.ContainsKey(pdaBarcode.Barcode.Id))
                {
                    writeBackBills.Add(pdaBarcode.Barcode.Id, new PdaBarcodeInfo()
                    {
                        PdaBarcode = pdaBarcode,
                        TargetBillKey = Config.BillSchema.BillLink.DestKey,
                        TargetBillId = pdaSubmitMessage.InterId,
                        TargetBillEntryId = seq.ToString() ?? "",
                        TargetBillNo = pdaSubmitMessage.BillNo,
                        TargetBillEntrySeq = seq.ToString() ?? ""
                    });
                }
                else
                {
                    // A barcode repeated across summaries adds its ScanQty onto the first record's
                    // barcode object, which changes that object in place.
                    writeBackBills[pdaBarcode.Barcode.Id].PdaBarcode.CalcBarcode.ScanQty +=
                        pdaBarcode.CalcBarcode.ScanQty;
                }
            }
        }

        return writeBackBills;
    }

    public override PdaFindSourceInfo GetBarcodeFindSourceInfo(long tranId, BarBarcode barcode)
    {
        // The lookup model is found by "<SourceKey>_<DestKey>" after HandleLookupKey processes it.
        string handlerKey = HandleLookupKey($"{Config.BillSchema.BillLink.SourceKey}_{Config.BillSchema.BillLink.DestKey}");
        var pdaBillLookupModel = PdaCacheService.GetPdaBasicModel(handlerKey) as IPdaBillLookupModel;
        if (pdaBillLookupModel == null)
        {
            // Raised when no model is cached under the key or the cached model is not an
            // IPdaBillLookupModel.
            throw Oops.Bah(PdaErrorCode.Pda1030);
        }
        // A barcode last processed on the source bill type points to that bill; otherwise its
        // original source bill is used.
        var sourceId = barcode.LastExecBillKey == Config.BillSchema.BillLink.SourceKey
            ? barcode.LastExecBillId
            : barcode.SourceBillId;
        DataTable head = pdaBillLookupModel.GetSourceHeadForId(tranId,sourceId);
        DataTable detail = pdaBillLookupModel.GetSourceDetailForIds(tranId,new List<string>(){sourceId});
        
        return new PdaFindSourceInfo()
        {
            DetailTable = detail,
            HeadTable = head
        };
    }

    /// <summary>
    /// 调用 HandleSecQtyAndPeriodDate 方法，设置 ok 记录日志时的额外参数
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="paramLog"></param>
    /// <param name="submitTable"></param>
    protected override void HandleSaveBillParamLogExtra(long tranId, PdaSaveBillParamLog paramLog,
        DataTable submitTable)
    {
        // The link's Rob value is logged in Extra1.
        paramLog.Extra1 = Config.BillSchema.BillLink.Rob.ToString() ?? "";

        // Enrichment runs before serialization so the logged Param includes the added columns.
        HandleSecQtyAndPeriodDate(tranId, submitTable);
        paramLog.Param = JsonConvert.SerializeObject(submitTable);
    }

    public override List<PdaFifoInvInfo> FifoCheckErp(long tranId, List<PdaFifoBarInfo> fifoInvInfos)
    {
        List<string> queryExprs = new List<string>();
        // Grouping removes duplicate combinations, but the filter uses only material and stock, so
        // batch and location do not narrow the query.
        foreach (var groupBy in fifoInvInfos.GroupBy(r => new
                 {
                     r.MaterialId, r.BatchNo, r.StockId, r.StockLocId,
                 })
                     .Select(r => new
                     {
                         r.Key.MaterialId, r.Key.BatchNo, r.Key.StockId, r.Key.StockLocId,
                     })
                     .ToList())
        {
            queryExprs.Add(
                $"(t1.FItemID = '{groupBy.MaterialId?.Replace("'", "''")}' AND t1.FStockID = '{groupBy.StockId?.Replace("'", "''")}')");
        }

        if (queryExprs.Count <= 0)
        {
            // An empty input becomes an always-false clause, so the query returns no rows instead
            // of ending in "AND ()".
            queryExprs.Add("(1=0)");
        }

        // Only stock with a positive quantity is returned, and the aliases match the
        // PdaFifoInvInfo properties that the result is adapted to.
        var fifoSql = $@"
SELECT 
    t1.FItemID AS MaterialId,
    t1.FBatchNo AS BatchNo,
    t1.FStockID AS StockId,
    t1.FStockPlaceID AS StockLocId,
    t1.FKFDate AS ProduceDate,
    t1.FQty AS Qty,
    t2.FBatchManager AS IsBatchManage,
    t2.FISKFPeriod AS IsKfPeriod
FROM ICInventory t1
LEFT JOIN t_ICItem t2 ON t1.FItemID = t2.FItemID
WHERE t1.FQty >0 AND ({string.Join(" OR ", queryExprs)})
";

        return ErpInterface
            .QueryData(fifoSql)
            .ToDictionary().Adapt<List<PdaFifoInvInfo>>();
    }
}
