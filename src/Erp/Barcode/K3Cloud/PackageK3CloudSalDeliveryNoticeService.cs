/*
 * Exposes sales delivery notice entries from K3 Cloud for packing and turns the chosen entries
 * into package records. PageAsync queries the entries, applies the caller's filters and ordering,
 * and adds made counts to each row. NewBarcodeMapping copies a row into a BarBarcode, reading the
 * aliased keys that PageAsync requests. Build checks that the summed barcode quantities stay
 * within each entry's source quantity, and creates one BarPackage per item returned by
 * CheckPackageOverQty. It also numbers each package from the BarPackage code rule and records the
 * made quantities.
 */
using Yitter.IdGenerator;
using Admin.NET.Core;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud;

/// <summary>
/// 销售发货通知单装箱
/// </summary>
[ApiDescriptionSettings("Erp K3 Cloud", Name = "PackageSalDeliveryNotice", Module = "erp/k3Cloud", Order = 100)]
public class PackageK3CloudSalDeliveryNoticeService: K3CloudBaseService<K3CloudSalDeliveryNoticeInput>, IDynamicApiController
{
    public PackageK3CloudSalDeliveryNoticeService(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// 装箱：已制作数量为已装箱数量
    /// </summary>
    protected override bool IsPackageBuild => true;

    /// <summary>
    /// Builds one K3 Cloud bill query from the input, runs it as a paged query, then enriches the
    /// returned rows in place before returning the same page object.
    /// </summary>
    public override async Task<SqlSugarPagedList<Dictionary<string,object>>> PageAsync(K3CloudSalDeliveryNoticeInput input)
    {
        // The aliases chosen here are the dictionary keys that NewBarcodeMapping reads. FQty is
        // selected twice so the entry quantity also survives as SourceQty, which Build uses as the
        // ceiling for summed barcode quantities.
        var param = new QueryBillParam()
        {
            FormId = "SAL_DELIVERYNOTICE",
            FieldKeys = new List<string>()
            {
                "FID", "FEntity_FEntryID AS FEntryID","FEntity_FSeq AS FEntrySeq", "FBillNo", "FDate",
                "FMaterialID.FMasterId AS FMaterialID", "FMaterialID.FNumber AS FMaterialIDNumber", "FMaterialID.FName AS FMaterialIDName",
                "FMaterialID.FSpecification AS FMaterialIDSpecification",
                "FQty", "FQty AS SourceQty", "FUnitID", "FUnitID.FNumber AS FUnitIDNumber", "FUnitID.FName AS FUnitIDName",
                "FLot.FNumber AS FLot_Text", "FMaterialID.FIsBatchManage AS FMaterialIDIsBatchManage",
                "FMaterialID.FIsKFPeriod AS FMaterialIDIsKFPeriod", "FMaterialID.FIsSNManage AS FMaterialIDIsSNManage",
                "FMaterialID.FExpPeriod AS FMaterialIDExpPeriod", "FMaterialID.FExpUnit AS FMaterialIDExpUnit",
                "FCustomerID","FCustomerID.FNumber AS FCustomerIDNumber" ,"FCustomerID.FName AS FCustomerIDName",           
                "FPRODUCEDATE AS FProduceDate","FEXPIRYDATE AS FExpiryDate","FDeliveryOrgID","FDeliveryOrgID.FNumber AS FDeliveryOrgIDNumber","FDeliveryOrgID.FName AS FDeliveryOrgIDName",
                "FMaterialID.F_asdf_Text9 AS Version","FMaterialID.FMnemonicCode AS FHelpCode", "F_asdf_Text AS CustomerBillNo",   
                "FCustMatID AS FMapId", "FCustMatID.FNumber AS FMapNumber", "FCustMatID.FName AS FMapName",               
                "FMaterialID.FNETWEIGHT AS NetWeight","FMaterialID.FGROSSWEIGHT AS GrossWeight","FMaterialID.F_asdf_Integer1 AS MinPackQty",
                "F_UNW_BaseProperty_83g AS ZteApplicant","F_UNW_Text_qtr AS ZteBuyer", "F_UNW_BaseProperty_re5 AS CustomerProject","F_UNW_BaseProperty_apv AS ProductionStage"
            },
            PageNo = input.Page,
            PageSize = input.PageSize,
        };
        
        // These two fixed-value filters are always applied, so only entries whose document and
        // close status match these codes are listed.
        param.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C"));
        param.Filters.Add(new QueryFilter("FCLOSESTATUS", QueryType.Equals, "A"));

        // Each selected pair becomes one clause. For example, [{Id=5,EntryId=7},{Id=5,EntryId=8}]
        // gives "((FID=5 AND FEntity_FEntryID=7) OR (FID=5 AND FEntity_FEntryID=8))". An empty
        // list leaves the custom filter empty.
        param.CustomFilter = input.ComboIds.Count == 0 ? "" : "(" + string.Join(" OR ", input.ComboIds.Select(o => $"(FID={o.Id} AND FEntity_FEntryID={o.EntryId})")) + ")";
        
        // Each text filter is added only when its input is non-blank and matches with Contains, so
        // a partial bill number finds every bill containing it.
        if (!string.IsNullOrWhiteSpace(input.BillNo))
        {
            param.Filters.Add(new QueryFilter("FBillNo", QueryType.Contains, input.BillNo));
        }
        if (!string.IsNullOrWhiteSpace(input.MaterialIdNumber))
        {
            param.Filters.Add(new QueryFilter("FMaterialID.FNumber", QueryType.Contains, input.MaterialIdNumber));
        }
        if (!string.IsNullOrWhiteSpace(input.MaterialIdName))
        {
            param.Filters.Add(new QueryFilter("FMaterialID.FName", QueryType.Contains, input.MaterialIdName));
        }
        // Both date bounds are inclusive, and each is applied on its own when only one end is
        // given.
        if (input.DateBegin != null)
        {
            param.Filters.Add(new QueryFilter("FDate", QueryType.GreaterThanOrEquals, input.DateBegin));
        }
        if (input.DateEnd != null)
        {
            param.Filters.Add(new QueryFilter("FDate", QueryType.LessThanOrEquals, input.DateEnd));
        }
        if (!string.IsNullOrWhiteSpace(input.CustIdNumber))
        {
            param.Filters.Add(new QueryFilter("FCustomerID.FNumber", QueryType.Contains, input.CustIdNumber));
        }
        if (!string.IsNullOrWhiteSpace(input.CustIdName))
        {
            param.Filters.Add(new QueryFilter("FCustomerID.FName", QueryType.Contains, input.CustIdName));
        }
        if (!string.IsNullOrWhiteSpace(input.DeliveryOrgIdNumber))
        {
            param.Filters.Add(new QueryFilter("FDeliveryOrgID.FNumber", QueryType.Contains, input.DeliveryOrgIdNumber));
        }
        if (!string.IsNullOrWhiteSpace(input.DeliveryOrgIdName))
        {
            param.Filters.Add(new QueryFilter("FDeliveryOrgID.FName", QueryType.Contains, input.DeliveryOrgIdName));
        }
        if (!string.IsNullOrWhiteSpace(input.FMapNumber))
        {
            param.Filters.Add(new QueryFilter("FCustMatID.FNumber", QueryType.Contains, input.FMapNumber));
        }
        if (!string.IsNullOrWhiteSpace(input.CustomerBillNo))
        {
            param.Filters.Add(new QueryFilter("F_asdf_Text", QueryType.Contains, input.CustomerBillNo));
        }

        // Adds the base class's user-based organisation restriction on the delivery organisation
        // number field.
        AddOrgFilterByUser(param, "FDeliveryOrgID.FNumber");
        
        // When GetOrderBy yields no order, the newest bills by FID come first, which keeps paging
        // stable.
        var orderBy = GetOrderBy(input, param.FieldKeys);
        if (orderBy != null)
        {
            param.Orders.Add(orderBy);
        }
        else
        {
            param.Orders.Add(new QueryOrder("FID", QueryOrderType.Desc));
        }
        
        var query =  await PageQuery(param);
        // Made counts are matched per entry using the FID and FEntryID keys. Null values become
        // empty strings, so a row missing either key still gets a lookup key instead of throwing.
        await FillMadeCountAsync(query.Items, "SAL_DELIVERYNOTICE", u => u["FID"]?.ToString()??"" ,u => u["FEntryID"]?.ToString()??"");
        
        foreach (var item in query.Items)
        {
            // TryAdd sets MinPackRatio to 0 only where the row does not already carry that key, so
            // an existing value is kept.
            item.TryAdd("MinPackRatio", 0);
        }
        
        return query;
    }

    /// <summary>
    /// Runs the base mapping first, then overwrites the bill-specific fields, so anything set here
    /// wins over the base values.
    /// </summary>
    protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        base.NewBarcodeMapping(billRow, barcode);
        barcode.BarcodeType = BarcodeType.Out;
        
        barcode.SourceBillKey = "SAL_DELIVERYNOTICE";
        barcode.SourceBillId = (billRow["FID"])?.ToString() ?? "";
        barcode.SourceBillEntryId =  (billRow["FEntryID"])?.ToString() ?? "";
        barcode.SourceBillNo = (billRow["FBillNo"])?.ToString() ?? "";
        barcode.SourceBillEntrySeq =  (billRow["FEntrySeq"])?.ToString() ?? "";
        
        barcode.MaterialId = (billRow["FMaterialID"])?.ToString() ?? "";
        barcode.MaterialNumber = (billRow["FMaterialIDNumber"])?.ToString() ?? "";
        barcode.MaterialName =  (billRow["FMaterialIDName"])?.ToString() ?? "";
        barcode.MaterialShortNumber = "";
        barcode.MaterialSpec = (billRow["FMaterialIDSpecification"])?.ToString() ?? "";

        // Convert.ToDecimal turns a null value into 0 but throws on a non-numeric string.
        barcode.Qty = Convert.ToDecimal(billRow["FQty"]);
        barcode.SourceQty = Convert.ToDecimal(billRow["SourceQty"]);
        barcode.UnitId = (billRow["FUnitID"])?.ToString() ?? "";
        barcode.UnitNumber = (billRow["FUnitIDNumber"])?.ToString() ?? "";
        barcode.UnitName =  (billRow["FUnitIDName"])?.ToString() ?? "";

        barcode.BatchNo = (billRow["FLot_Text"])?.ToString() ?? "";

        barcode.IsBatchManage = Convert.ToBoolean(billRow["FMaterialIDIsBatchManage"]);
        barcode.IsSnManage = Convert.ToBoolean(billRow["FMaterialIDIsSNManage"]);
        barcode.IsKfPeriod = Convert.ToBoolean(billRow["FMaterialIDIsKFPeriod"]);
       
        // A null shelf-life period is passed as 0 and the unit as an empty string, and the client
        // helper converts them into the ExpPeriod value that Build later adds as days.
        barcode.ExpPeriod = K3CloudClient.CalcExpPeriod(Convert.ToInt32(billRow["FMaterialIDExpPeriod"] ?? 0),
            (billRow["FMaterialIDExpUnit"])?.ToString() ?? "");

        // If the row has no production date, shelf-life-managed materials default to today's date,
        // and all other materials get null.
        barcode.ProduceDate = billRow["FPRODUCEDATE"] != null ? Convert.ToDateTime(billRow["FPRODUCEDATE"]) :
            (barcode.IsKfPeriod ? DateTime.Now.Date : null);
        barcode.ExpiryDate = billRow["FEXPIRYDATE"] != null ? Convert.ToDateTime(billRow["FEXPIRYDATE"]) : null;
        
        barcode.CustomerId = (billRow["FCustomerID"])?.ToString() ?? "";
        barcode.CustomerNumber = (billRow["FCustomerIDNumber"])?.ToString() ?? "";
        barcode.CustomerName =  (billRow["FCustomerIDName"])?.ToString() ?? "";
        
        barcode.Version = (billRow["Version"])?.ToString() ?? "";
        barcode.FHelpCode = (billRow["FHelpCode"])?.ToString() ?? "";
        barcode.CustomerBillNo = (billRow["CustomerBillNo"])?.ToString() ?? "";
        // Unlike the other text fields, these three stay null when the row value is null, so a
        // missing customer material mapping can be told apart from an empty one.
        barcode.FMapId = billRow["FMapId"] != null ? (billRow["FMapId"])?.ToString() ?? "" : null;;
        barcode.FMapNumber = billRow["FMapNumber"] != null ? (billRow["FMapNumber"])?.ToString() ?? "" : null;;
        barcode.FMapName = billRow["FMapName"] != null ? (billRow["FMapName"])?.ToString() ?? "" : null;;
        
        barcode.SourceBillDate = billRow["FDate"] == null ? null :  Convert.ToDateTime(billRow["FDate"]);

        // Blank or null weights become 0 instead of letting Convert.ToDecimal throw on an empty
        // string.
        barcode.GrossWeight = string.IsNullOrEmpty((billRow["GrossWeight"])?.ToString()??"" ) ? 0 : Convert.ToDecimal(billRow["GrossWeight"]);
        barcode.NetWeight = string.IsNullOrEmpty((billRow["NetWeight"])?.ToString()??"" ) ? 0 : Convert.ToDecimal(billRow["NetWeight"]);
        // The dictionary indexer throws on a missing key, so these four optional fields check
        // ContainsKey first and fall back to an empty string.
        barcode.ZteApplicant = !billRow.ContainsKey("ZteApplicant") ? "" : (billRow["ZteApplicant"])?.ToString() ?? "";
        barcode.ZteBuyer = !billRow.ContainsKey("ZteBuyer") ? "" : (billRow["ZteBuyer"])?.ToString() ?? "";
        barcode.CustomerProject = !billRow.ContainsKey("CustomerProject") ? "" : (billRow["CustomerProject"])?.ToString() ?? "";
        barcode.ProductionStage = !billRow.ContainsKey("ProductionStage") ? "" : (billRow["ProductionStage"])?.ToString() ?? "";
    }

    private async Task FillCustMatMapping(IEnumerable<Dictionary<string, object>> resultItems)
    {
        var k3cloud =K3CloudInterface.GetK3CloudClient();
        
        List<string> filters = new List<string>();

        foreach (var item in resultItems)
        {
            var customerId = ((item["FCustomerId"])?.ToString() ?? "").Replace("'", "''");
            var materialId = ((item["FMaterialId"])?.ToString() ?? "").Replace("'", "''");
            filters.Add($"(FMaterialId.FMasterId = '{materialId}' AND FCustomerId = '{customerId}')");
        }
        
        var query = new QueryBillParam()
        {
            FormId = "SAL_CustMatMapping",
            FieldKeys = new List<string>()
            {
                "FCustMatNo", "FCustMatName","FID AS FID", "FEntity_FEntryID AS FEntryID","FMaterialId.FMasterId AS FMaterialId","FCustomerId"
            },
            Filters = new List<QueryFilter>(),
            CustomFilter = string.Join(" OR ", filters),
            Orders = new List<QueryOrder>(),
            PageNo = 0,
            PageSize = 0,
        };

        var list = await k3cloud.QueryBillData(query);

        foreach (var item in resultItems)
        {
            var customerId = (item["FCustomerId"])?.ToString() ?? "";
            var materialId = (item["FMaterialId"])?.ToString() ?? "";

            var target = list.FirstOrDefault(r => customerId == ((r["FCustomerId"])?.ToString() ?? "") &&
                                                  materialId == ((r["FMaterialId"])?.ToString() ?? ""));

            if (target != null)
            {
                item["FMapId"] = $"{target["FID"]}_{target["FEntryID"]}";
                item["FMapNumber"] = target["FCustMatNo"];
                item["FMapName"] = target["FCustMatName"];
            }
        }
    }

    /// <summary>
    /// Validates the barcodes, creates and inserts one package per item from CheckPackageOverQty
    /// under a shared build id, updates made quantities, and returns that build id.
    /// </summary>
    protected override async Task<long> Build(List<BarBarcode> barcodes)
    {
        var errorPackage = CheckPackageOverQty(barcodes);

        // An empty barcode list is rejected before any grouping or database work.
        if (barcodes.Count == 0)
        {
            throw Oops.Bah(ErrorCodes.BarBarcodeErrorCode.BARCODE_1000, nameof(barcodes));
        }

        //以源单ID和源单分录ID分组 求和barcode.Qty
        var sumDics = barcodes.GroupBy(r => new { r.SourceBillId, r.SourceBillEntryId ,r.SourceQty}).Select(r =>
            new { r.Key.SourceBillId, r.Key.SourceBillEntryId, r.Key.SourceQty, TotalQty = r.Sum(x => x.Qty) }).ToList();

        //检查是否超收
        foreach (var item in sumDics)
        {
            // Adds the quantity of every non-voided package already stored for the same entry. For
            // example, with SourceQty 100 and 60 already packed, a new total of 50 gives 110 and
            // throws, while 40 gives exactly 100 and passes.
            var oldQty = (await Rep.Change<BarPackage>().AsQueryable().Where(r =>
                r.Status != (int)BarPackageStatus.已作废 && r.SourceBillId == item.SourceBillId &&
                r.SourceBillEntryId == item.SourceBillEntryId).ToListAsync()).Sum(r => r.Qty);

            var sum = item.TotalQty + oldQty;
            if (sum > item.SourceQty)
            {
                throw Oops.Bah("制作数量大于源单数量");
            }
        }
        
        // Both services are resolved once here and reused for every package in the loop.
        var packageService = App.GetService<BarPackageService>(ServiceProvider);
        var ruleService = App.GetService<SysCodeRuleService>(ServiceProvider);;
        
        var packages = new List<BarPackage>();
        
        // One id is shared by every package made in this call and is returned, so the whole batch
        // can be found together.
        var taskTag = YitIdHelper.NextId();
        foreach (var barcode in errorPackage)
        {
            // A barcode that already has an id keeps it; only an id of 0 is replaced.
            barcode.Id = barcode.Id == 0 ? YitIdHelper.NextId() : barcode.Id;

            barcode.BatchNo = barcode.BatchNo ?? "";
            // Batch-managed materials must carry a non-empty batch number, and for all other
            // materials any batch number is cleared.
            if (!barcode.IsBatchManage)
            {
                barcode.BatchNo = "";
            }
            else
            {
                if (string.IsNullOrEmpty(barcode.BatchNo))
                {
                    throw Oops.Bah(ErrorCodes.BarBarcodeErrorCode.BARCODE_1001, barcode.MaterialNumber);
                }
            }
            
            // For materials without shelf-life management, all shelf-life fields are cleared. For
            // managed ones, a production date is required, and a missing expiry date is derived as
            // production date plus ExpPeriod days, for example D plus 30 days when ExpPeriod is
            // 30.
            if (!barcode.IsKfPeriod)
            {
                barcode.ExpPeriod = 0;
                barcode.ProduceDate = null;
                barcode.ExpiryDate = null;
            }
            else
            {
                if (barcode.ProduceDate == null)
                {
                    throw Oops.Bah(ErrorCodes.BarBarcodeErrorCode.BARCODE_1002, barcode.MaterialNumber);
                }

                if (barcode.ExpiryDate == null)
                {
                    barcode.ExpiryDate = barcode.ProduceDate!.Value.AddDays(barcode.ExpPeriod);
                }
                
                // Both dates are cut to midnight after the expiry is derived, which drops the time
                // of day that a DateTime.Now default would carry.
                barcode.ProduceDate = barcode.ProduceDate!.Value.Date;
                barcode.ExpiryDate = barcode.ExpiryDate!.Value.Date;
            }
            
            // Audit fields are set on the barcode before it is adapted, so they are copied into
            // the package as well.
            barcode.CreateTime = DateTime.Now;
            barcode.CreateUserId = CurUserId;
            barcode.CreateUserName = CurUserName;
            
           
            // This runs before Adapt, so whatever it sets on the barcode is carried into the
            // package.
            await BarcodeService.GenericNoAsync(barcode);
            // The package starts as a copy of the barcode, then gets fresh audit values and its
            // own new id, separate from the barcode id.
            var package = barcode.Adapt<BarPackage>();
            package.CreateTime = DateTime.Now;
            package.CreateUserId = CurUserId;
            package.CreateUserName = CurUserName;
            package.UpdateTime = null;
            package.UpdateUserId = null;
            package.UpdateUserName = null;
            
            package.Id = YitIdHelper.NextId();
            
            package.BuildTranId = taskTag;
            package.ParentPackageIds = packageService.CreateNewParentPackageIds(0).Result;
            
            // The code rules for BarPackage are looked up on each pass, and the first one returned
            // numbers the package. With no rule configured, the build stops with an exception.
            var page = await ruleService.PageAsync(new SysCodeRuleInput()
            {
                Page = 0,
                PageSize = 100,
                EntityName = "BarPackage"
            });
            if (!page.Items.Any())
            {
                throw new Exception("请先配置箱生成编码");
            }
            package.PackageBarcode=await ruleService.GenerateNoAsync(page.Items.First().Id, package);

            // Each package is inserted as soon as it is built, so packages inserted earlier in the
            // loop stay stored if a later iteration throws.
            await Rep.Change<BarPackage>().InsertAsync(package);
            
            packages.Add(package);
        }

        // Made quantities are updated from the full input list after all packages are inserted.
        await BarcodeService.CreateOrUpdateMadeQtyAsync(barcodes);
        
        return taskTag;
    }
}
