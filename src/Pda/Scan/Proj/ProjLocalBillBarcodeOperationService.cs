/*
 * Looks up a scanned barcode and, when the KC7Config:IsSync setting is on and no barcode record
 * exists yet, creates one from the matching barcode-record row plus material and inventory data
 * fetched through the K3CloudInterface client. SyncBarcode first reads the two record tables
 * through a separate connection scope, then resolves the material, the warehouse area and
 * location, optional shelf-life dates and the source bill. It then builds the barcode through
 * BarModelService under a pre-generated id and reloads that row. Finally it stamps source-bill
 * fields and a status on the reloaded row and saves it.
 */
using System.Linq;
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Model;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Pda.Scan.Proj.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.Scan.Proj;

/// <summary>
/// 条码操作模块
/// </summary>
public class ProjLocalBillBarcodeOperationService : ITransient
{
    /// <summary>
    /// Container that every App.GetService call in this class resolves from, so the repositories
    /// and services come from the caller's scope.
    /// </summary>
    public IServiceProvider ServiceProvider { get; set; }

    public ProjLocalBillBarcodeOperationService(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
    }
    
    /// <summary>
    /// 查询KC7数据, 生成条码
    /// </summary>
    /// <param name="args"></param>
    /// <param name="barcode"></param>
    /// <returns></returns>
    public BdBarcode? SyncBarcode(PdaLocalBillScanBarcodeArgs args, BdBarcode? barcode)
    {
        // With syncing turned off, the incoming value is passed back unchanged, which may be null.
        var isSync = App.GetConfig<bool>("KC7Config:IsSync");
        if (!isSync)
        {
            return barcode;
        }
        // A barcode that is already found is never rebuilt; only a missing one triggers the lookup
        // below.
        if (barcode != null)
        {
            return barcode;
        }
        
        // Reads the record tables through the named connection scope rather than the default
        // database used by the repositories further down.
        var db = App.GetService<ISqlSugarClient>(ServiceProvider).AsTenant().GetConnectionScope("1300000000003");
        // Surrounding whitespace is removed so the SQL equality on BarCode and the stored Barcode
        // field use the same text.
        var barcodeString = args.BarcodeString.Trim();
        // 先查WMS数据库, 有数据表示已生成
        
        var billInfos = db.SqlQueryable<ProjSyncBillInfo>(
                                            @"
                                           SELECT 0 AS BillType,
       t4.OrderNO,                                     --采购订单单据编号
       t4.MaterialID,                                  --物料编码
       t4.BOXID,                                       -- 箱码
       t4.ReceiveQty,                                  -- 数量
       t4.PrintDate,                                   -- 打印日期
       t4.Mark,
       t4.Printer,                                     -- 打印人
       t4.PrintQty,                                    --打印数量
       t4.PrintType,                                   -- 打印类型
       t4.RowNo,                                       --行号
       t4.BarCode,                                     --条码
       t4.Forbidden,                                   --是否作废
       t4.SourBarCode,                                 --来源条码
       t4.MaclSLBillNo,                                -- 收料单单据编号
       t4.CloudSLBillNo,                               -- KC7单号
       t4.WareInID,                                    -- 库区IDA
       CONCAT(t5.FNUMBER, NULL, '-100') AS WareNumber, --库区编码
       t4.StockInID,                                   --库位ID
       CASE 
        WHEN t4.WareInID = '173405' THEN '2D1-100'
        ELSE t6.FNUMBER
         END AS stknumber,                        --库位编码
       t4.BatchNO                                      --批次号
FROM [dbo].[ACE_T_BarCodeInfoRecord] t4
    LEFT JOIN ACE_T_BD_STOCK t5
        ON t4.WareInID = t5.FID
    LEFT JOIN ACE_T_BD_STOCKLOCATION t6
        ON t6.FID = t4.StockInID
WHERE t4.BarCode = @BarcodeString
UNION ALL
SELECT 1 AS BillType,
       t1.OrderNO,                                     -- 生产订单号
       t1.MaterialID,                                  --物料编码
       t1.BOXID,                                       -- 箱号
       t1.ReceiveQty,                                  --数量
       t1.PrintDate,                                   --打印时间
       t1.Mark,
       t1.Printer,                                     -- 打印人
       t1.PrintQty,                                    --拆的标签数量
       t1.PrintType,                                   -- 打印类型
       t1.RowNo,                                       -- 行号
       t1.BarCode,                                     -- 条码
       t1.Forbidden,                                   -- 是否作废
       t1.SourBarCode,                                 -- 来源条码
       t1.MaclSLBillNo,                                -- KC8 单号
       t1.CloudSLBillNo,                               -- KC7单号
       t1.WareInID,                                    --库区ID
       CONCAT(t2.FNUMBER, NULL, '-100') AS warenumber, --库区编码
       t1.StockInID,                                   -- 库位ID
       t3.FNUMBER AS stknumber,                        --库位编码
       t1.BatchNO                                      --批号
FROM
    --[dbo].[ACE_T_CPBarCodeInfoRecord_PlanForbidden]
    ACE_T_CPBarCodeInfoRecord t1
    LEFT JOIN ACE_T_BD_STOCK t2
        ON t1.WareInID = t2.FID
    LEFT JOIN ACE_T_BD_STOCKLOCATION t3
        ON t3.FID = t1.StockInID
WHERE t1.BarCode = @BarcodeString;
", new
            {
                BarcodeString = barcodeString,
            }).ToList();
        // An unknown barcode is not an error here; null tells the caller there is nothing to scan.
        if (billInfos.Count <= 0)
        {
            return null;
        }

        // The union can return a row from each branch, so a barcode present in both record tables
        // also lands here and is rejected.
        if (billInfos.Count > 1)
        {
            throw Oops.Bah("查询KC7数据库有误, 查询到2条或以上数据" + ", 条码号[" + barcodeString + "]");
        }
        
        // BillType is 0 for a row from ACE_T_BarCodeInfoRecord and 1 for a row from
        // ACE_T_CPBarCodeInfoRecord, as set by the two SELECTs.
        var billInfo = billInfos[0];
        
        var barModelService = App.GetService<BarModelService>(ServiceProvider);
        
        // The same client serves both the material query and the optional inventory query.
        var k3CloudClient = App.GetService<K3CloudInterface>(ServiceProvider).GetK3CloudClient();

        // 物料
        var materialRes = k3CloudClient.QueryBillData(new QueryBillParam()
        {
            FormId = "Bd_Material",
            FieldKeys = [
                "FMATERIALID AS FID",
                "FNumber",
                "FName",
                "FSpecification",
                "FStoreUnitID",
                "FStoreUnitID.FNumber AS FStoreUnitIDNumber",
                "FStoreUnitID.FName AS FStoreUnitIDName",
                "FIsBatchManage",
                "FIsKFPeriod",
                "FIsSNManage",
                "FExpPeriod",
                "FExpUnit"
            ],
            Filters =
            [
                new QueryFilter("FMATERIALID", QueryType.Equals, "#FMasterId"),
                new QueryFilter("FNumber", QueryType.Equals, billInfo.MaterialID)
            ],
            CustomFilter = null,
            Orders = [],
            PageNo = 0,
            PageSize = 10
        }).Result;
        // The material must exist, because its fields fill most of the new barcode.
        if (materialRes.Count <= 0)
        {
            throw Oops.Bah("找不到物料[" + billInfo.MaterialID + "]");
        }

        // FNumber is filtered by equality, so the first row is taken as the material.
        var material = materialRes[0];
        
        // 保质期单位
        var expUnit = material["FExpUnit"]?.ToString() ?? "";
        // Any code other than D, M or Y falls back to days; for example an empty FExpUnit gives
        // ExpUnit.Day.
        var expUnitEnum = expUnit switch
        {
            "D" => ExpUnit.Day,
            "M" => ExpUnit.Month,
            "Y" => ExpUnit.Year,
            _ => ExpUnit.Day
        };
        
        // 仓位
        var bdWhAreaRepository = App.GetService<SqlSugarRepository<BdBarcode>>(ServiceProvider);
        // WareNumber is the stock FNUMBER with "-100" appended by the SQL, e.g. FNUMBER "3D1"
        // gives "3D1-100"; with no joined stock row SQL Server's CONCAT treats NULL as empty and
        // yields "-100".
        var wh = bdWhAreaRepository.Change<BdWhArea>().AsQueryable()
                                    .First(r => r.Number == billInfo.WareNumber);
        // StkNumber is the joined location FNUMBER, except that in the first table a WareInID of
        // '173405' forces "2D1-100"; a missing location leaves loc null.
        var loc = bdWhAreaRepository.Change<BdWhLoc>().AsQueryable()
                                  .IncludeNavCol()
                                  .First(r => r.Number == billInfo.StkNumber);
        // A missing warehouse is fatal only for the StkReceive_StkInStock key; other keys continue
        // with stock fields left null and status Normal.
        if (wh == null && args.Key == "StkReceive_StkInStock")
        {
            throw Oops.Bah("找不到仓库[" + billInfo.WareNumber + "]");
        }
        
        // 库存 (获取保质期范围)
        Dictionary<string, object>? invDy = null;
        // Produce and expiry dates are only needed for shelf-life-managed materials, so the
        // inventory query runs just in that case.
        if (Convert.ToBoolean(material["FIsKFPeriod"]))
        {
            // Matches inventory on material number and the trimmed batch number.
            var invRes = k3CloudClient.QueryBillData(new QueryBillParam()
            {
                FormId = "STK_Inventory",
                FieldKeys = [
                    "FProduceDate",
                    "FExpiryDate",
                    "FLot",
                    "FLot.FNumber",
                    "FLot.FName",
                ],
                Filters =
                [
                    new QueryFilter("FMaterialId.FNumber", QueryType.Equals, billInfo.MaterialID),
                    new QueryFilter("FLot.FNumber", QueryType.Equals, billInfo.BatchNO.Trim())
                ],
                CustomFilter = null,
                Orders = [],
                PageNo = 0,
                PageSize = 100
            }).Result;
            // Shelf-life dates are required for such materials, so a missing material-plus-batch
            // stock row stops the build.
            if (invRes.Count <= 0)
            {
                throw Oops.Bah($"物料[{billInfo.MaterialID}]启用保质期管理, K3找不到该物料+批号[{billInfo.BatchNO.Trim()}]的库存");
            }

            // The first matching row supplies FProduceDate and FExpiryDate.
            invDy = invRes[0];
        }
        
        // Both ids stay 0 when neither source-bill branch below applies.
        long sourBillId = 0;
        long sourBillEntryId = 0;
        // 查找源单
        if (billInfo.BillType == 0 && billInfo.WareNumber == "3D1-100")
        {
            var stkReceive = bdWhAreaRepository.Change<StkReceive>().AsQueryable()
                                               .IncludeNavCol()
                                               .First(r => r.EsBillNo == billInfo.MaclSLBillNo.Trim());
            if (stkReceive == null)
            {
                // The receive notice must exist in WMS, but a missing matching entry only leaves
                // the entry id at 0.
                throw Oops.Bah("WMS没有找到收料通知单[" + billInfo.MaclSLBillNo + "]");
            }

            sourBillId = stkReceive.Id;
            // The entry must match material and batch, and when a location was resolved it must
            // also match that location; no match leaves the entry id at 0.
            var na = stkReceive.Entries.Where(r =>
                    r.Material.Number == billInfo.MaterialID.Trim() && r.BatchNo == billInfo.BatchNO.Trim())
                .WhereIF(loc != null, r => loc != null && loc.Id == r.WhLocId)
                .FirstOrDefault();
            if (na != null)
            {
                sourBillEntryId = na.EntryId;
            }
        }
        else if (billInfo.BillType == 1 && billInfo.WareInID == null)
        {
            var stkInNotice = bdWhAreaRepository.Change<StkInNotice>().AsQueryable()
                                               .IncludeNavCol()
                                               .First(r => r.EsBillNo == billInfo.OrderNO.Trim());
            if (stkInNotice == null)
            {
                throw Oops.Bah("WMS没有找到生产订单[" + billInfo.OrderNO + "]");
            }

            sourBillId = stkInNotice.Id;
            // RowNo is compared to the entry Seq as an integer, e.g. "3" selects the entry with
            // Seq 3; a null RowNo leaves the entry id at 0.
            if (billInfo.RowNo != null)
            {
                var entry = stkInNotice.Entries.FirstOrDefault(r => r.Seq == int.Parse(billInfo.RowNo));
                if (entry != null)
                {
                    sourBillEntryId = entry.EntryId;
                }
            }
        }

        // The id is generated here so the row written by Build can be reloaded by it afterwards.
        var id = YitIdHelper.NextId();
        // Build receives a JSON list holding one barcode and blocks on its task; its return value
        // is ignored and the reload below checks that the row was saved.
        _ = barModelService.Build("K3CloudStkInventory", new BarModelBuildInput
        {
            Barcodes =
            Newtonsoft.Json.JsonConvert.SerializeObject(new List<BarBarcode>
            {
                new BarBarcode()
                {
                    // Must be the same id that the reload query filters on.
                    Id = id,
                    CreateTime = DateTime.Now,
                    Barcode = barcodeString, // 条码
                    FuncKey = "K3CloudStkInventory",
                    SourceBillKey = null,
                    SourceBillId =
                        sourBillId
                            .ToString(), // 来源单据Id
                    SourceBillEntryId = null, // 来源单据分录Id
                    SourceBillNo = billInfo.OrderNO.Trim(),
                    SourceBillEntrySeq = null,
                    SourceBillDate = null,
                    BarcodeType = BarcodeType.Stock,
                    Status = BarcodeStatus.Normal,
                    MaterialId = material["FID"]?.ToString() ?? "",
                    MaterialNumber = material["FNumber"]?.ToString() ?? "",
                    MaterialName = material["FName"]?.ToString() ?? "",
                    MaterialShortNumber = null,
                    MaterialSpec = material["FSpecification"]?.ToString() ?? "",
                    BatchNo = billInfo.BatchNO.Trim(),
                    Qty = billInfo.ReceiveQty,
                    UnitId = material["FStoreUnitID"]?.ToString() ?? "",
                    UnitNumber =
                        material["FStoreUnitIDNumber"]?.ToString() ?? "",
                    UnitName = material["FStoreUnitIDName"]?.ToString() ?? "",
                    IsBatchManage =
                        Convert.ToBoolean(material["FIsBatchManage"]),
                    IsSnManage = Convert.ToBoolean(material["FIsSNManage"]),
                    IsKfPeriod = Convert.ToBoolean(material["FIsKFPeriod"]),
                    ExpPeriod = Convert.ToInt32(material["FExpPeriod"]),
                    ExpUnit = expUnitEnum,
                    ProduceDate = invDy == null ? null : Convert.ToDateTime(invDy["FProduceDate"]),
                    ExpiryDate = invDy == null ? null : Convert.ToDateTime(invDy["FExpiryDate"]),
                    AuxPropId = null,
                    AuxPropNumber = null,
                    AuxPropName = null,
                    StockId = wh?.EsId,
                    StockNumber = wh?.EsNumber,
                    StockName = wh?.Name,
                    StockLocId = wh == null ? null : loc == null ? "0" : loc.EsId,
                    StockLocNumber = wh == null ? null : loc?.EsNumber,
                    StockLocName = wh == null ? null : loc?.Name,
                    IsOnceInStock = false,
                    IsInStock = true,
                    CustomerId = null,
                    CustomerNumber = null,
                    CustomerName = null,
                    SupplierId = null,
                    SupplierNumber = null,
                    SupplierName = null,
                    BarcodeExpiryDate = invDy == null ? null : Convert.ToDateTime(invDy["FExpiryDate"]),
                    LastPrintTime = null,
                    PrintedQty = 0,
                    LastPrintUserId = null,
                    LastPrintUserName = null,
                    BuildTranId = 0,
                    WorkShopId = null,
                    WorkShopNumber = null,
                    WorkShopName = null,
                    DisuseTime = null,
                    DisuseUserId = null,
                    DisuseUserName = null,
                    ParentPackageId = null,
                    ParentPackage = null,
                    ParentPackageIds = null,
                    OrgId = "1",
                    OrgNumber = "100",
                    OrgName = "星河电子有限公司",
                    OwnerId = "1",
                    OwnerNumber = "100",
                    OwnerName = "星河电子有限公司",
                    IsSend = false,
                    IsReceive = false,

                    ExtStr01 = billInfo.BOXID,
                    ExtStr02 = null,
                    ExtStr03 = null,
                    ExtStr04 = null,
                    ExtStr05 = null,
                    ExtStr06 = null,
                    ExtStr07 = null,
                    ExtStr08 = null,
                    ExtStr09 = null,
                    ExtStr10 = null,
                    ExtNum01 = null,
                    ExtNum02 = null,
                    ExtNum03 = null,
                    ExtNum04 = null,
                    ExtNum05 = null,
                    ExtNum06 = null,
                    ExtNum07 = null,
                    ExtNum08 = null,
                    ExtNum09 = null,
                    ExtNum10 = null,
                    ExtDat01 = null,
                    ExtDat02 = null,
                    ExtDat03 = null,
                    ExtDat04 = null,
                    ExtDat05 = null,
                    ExtDat06 = null,
                    ExtDat07 = null,
                    ExtDat08 = null,
                    ExtDat09 = null,
                    ExtDat10 = null,
                    ExtBool01 = null,
                    ExtBool02 = null,
                    ExtBool03 = null,
                    ExtBool04 = null,
                    ExtBool05 = null,
                    ExtBool06 = null,
                    ExtBool07 = null,
                    ExtBool08 = null,
                    ExtBool09 = null,
                    ExtBool10 = null,
                    ExtText = null,
                }
            })
        }).Result;
        
        // Voided rows are excluded, so a build that saved nothing or produced a voided row ends in
        // the internal-error exception.
        var barResult = bdWhAreaRepository.Change<BdBarcode>().AsQueryable()
                                          .IncludeNavCol().First(r => r.Id == id && r.Status != BdBarcodeStatus.作废);
        if (barResult == null)
        {
            throw Oops.Bah("内部错误, 保存Bd条码失败!");            
        }
        
        // The source bill is recorded both as the last executed bill and, below, as the source
        // bill, so both point at the same document.
        barResult.LastExecBillId = sourBillId;
        barResult.LastExecBillEntryId = sourBillEntryId;
        // The bill number depends on the scan key: MaclSLBillNo for StkReceive_StkInStock, OrderNO
        // for StkInNotice_StkInStock_SCDD, otherwise empty.
        barResult.LastExecBillNo = (args.Key == "StkReceive_StkInStock" ? 
            billInfo.MaclSLBillNo : (args.Key == "StkInNotice_StkInStock_SCDD" ? billInfo.OrderNO : ""));
        // Uses the same key mapping as the bill number: "StkReceive", "StkInNotice" or empty.
        barResult.LastExecBillKey = (args.Key == "StkReceive_StkInStock" ? 
            "StkReceive" : (args.Key == "StkInNotice_StkInStock_SCDD" ? "StkInNotice" : ""));
        // Area 3D1 marks the barcode Checked, any other resolved area Stock, and no area Normal;
        // the caller's location checks depend on this status.
        barResult.Status = (wh != null && wh.EsNumber == "3D1") ? 
            BdBarcodeStatus.Checked : ((wh != null) ? BdBarcodeStatus.Stock : BdBarcodeStatus.Normal); 
        barResult.SrcBillId = barResult.LastExecBillId;
        barResult.SrcBillEntryId = barResult.LastExecBillEntryId;
        barResult.SrcBillNo = barResult.LastExecBillNo;       
        barResult.SrcBillKey = barResult.LastExecBillKey;
        // Saves the stamped fields; the returned entity is the updated one, not a fresh read.
        bdWhAreaRepository.Update(barResult);
        return barResult;
    }
}
