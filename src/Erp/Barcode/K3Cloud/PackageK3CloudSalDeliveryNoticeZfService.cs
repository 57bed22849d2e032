/*
 * Reads approved, unclosed sales delivery notice entries from K3 Cloud, maps them onto barcodes,
 * and runs a packing workflow on top of them. The two packing endpoints both re-query one notice
 * entry through PageAsync and refuse to run if a ZfPackage already exists for that FID and entry
 * ID. ZfGetPackingData only reports the entry quantity and the material's per-box and per-pallet
 * counts. ZfPacking creates barcodes, assigns code rules from ERP material fields, and groups the
 * barcodes into pallets with PackBarcodesIntoTrays. It then builds one BarPackage per pallet and
 * saves ZfPackDetails and ZfPackage rows in one unit of work. Other endpoints list, load, delete
 * and print those packing records, and the report interface supplies the data and column aliases
 * the print template uses.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.CodeAnalysis;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.Dto;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Application.ErrorCodes.Erp;
using Lanvirex.Application.Proj;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud;

/// <summary>
/// K3CloudSalDeliveryNotice自定义服务
/// </summary>
[ApiDescriptionSettings(
    new string[] { "Erp K3 Cloud" },
    Name = "PackageSalDeliveryNoticeZf",
    Module = "erp/k3Cloud",
    Order = 100
)]
public class PackageK3CloudSalDeliveryNoticeZfService(IServiceProvider serviceProvider) :
    K3CloudBaseService<K3CloudSalDeliveryNoticeInput>(serviceProvider), IDynamicApiController, ITransient, IReportData
{
    // Resolved from the same service provider as the base service; only GetReportDataColAlias uses
    // it, to keep the alias dictionary between calls.
    protected IMemoryCache MemoryCache { get; } = App.GetRequiredService<IMemoryCache>(serviceProvider);

    /// <summary>
    /// Erp分页
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public override async Task<SqlSugarPagedList<Dictionary<string, dynamic?>?>> PageAsync(K3CloudSalDeliveryNoticeInput input)
    {
        // Builds the SAL_DELIVERYNOTICE query. Every field is aliased, so later code reads fixed
        // keys such as row["FEntryID"] or row["SourceQty"]. FQty is requested twice so the row
        // carries both FQty and SourceQty. ComboIds become a custom filter ORed per pair: ids
        // (1,10) and (2,20) give ((FID=1 AND FEntity_FEntryID=10) OR (FID=2 AND
        // FEntity_FEntryID=20)).
        var param = new QueryBillParam()
        {
            FormId = "SAL_DELIVERYNOTICE",
            FieldKeys = ["FID", "FEntity_FEntryID AS FEntryID", "FEntity_FSeq AS FEntrySeq", "FBillNo", "FDate"
                , "FMaterialID.FMasterId AS FMaterialID", "FMaterialID.FNumber AS FMaterialIDNumber", "FMaterialID.FName AS FMaterialIDName"
                , "FMaterialID.FSpecification AS FMaterialIDSpecification"
                , "FQty", "FQty AS SourceQty"
                , "FUnitID", "FUnitID.FNumber AS FUnitIDNumber", "FUnitID.FName AS FUnitIDName"
                , "FLot.FNumber AS FLot_Text"
                , "FMaterialID.FIsBatchManage AS FMaterialIDIsBatchManage"
                , "FMaterialID.FIsKFPeriod AS FMaterialIDIsKFPeriod"
                , "FMaterialID.FIsSNManage AS FMaterialIDIsSNManage"
                , "FMaterialID.FExpPeriod AS FMaterialIDExpPeriod"
                , "FMaterialID.FExpUnit AS FMaterialIDExpUnit"
                , "FCustomerID", "FCustomerID.FNumber AS FCustomerIDNumber", "FCustomerID.FName AS FCustomerIDName"
                , "FPRODUCEDATE AS FProduceDate", "FEXPIRYDATE AS FExpiryDate"
                , "FDeliveryOrgID", "FDeliveryOrgID.FNumber AS FDeliveryOrgIDNumber", "FDeliveryOrgID.FName AS FDeliveryOrgIDName"
                , "FMaterialID.F_asdf_Text9 AS Version"
                , "FMaterialID.FMnemonicCode AS FHelpCode"
                , "F_asdf_Text AS CustomerBillNo"
                , "FCustMatID AS FMapId", "FCustMatID.FNumber AS FMapNumber", "FCustMatID.FName AS FMapName"
                , "FMaterialID.FNETWEIGHT AS NetWeight", "FMaterialID.FGROSSWEIGHT AS GrossWeight"
                , "FMaterialID.F_asdf_Integer1 AS MinPackQty"
            ],
            PageNo = input.Page,
            PageSize = input.PageSize,
        };
        // 账套编号不是001时不取版本和客户单号自定义字段
        if (K3CloudInterface.GetK3CloudClient().AccountNumber != "001")
        {
            // Same list with the Version and CustomerBillNo columns replaced by empty string
            // literals under the same aliases, so every row still has those keys and
            // NewBarcodeMapping can index them without a missing-key error.
            param.FieldKeys = [ "FID", "FEntity_FEntryID AS FEntryID", "FEntity_FSeq AS FEntrySeq", "FBillNo", "FDate"
                , "FMaterialID.FMasterId AS FMaterialID", "FMaterialID.FNumber AS FMaterialIDNumber", "FMaterialID.FName AS FMaterialIDName"
                , "FMaterialID.FSpecification AS FMaterialIDSpecification"
                , "FQty", "FQty AS SourceQty"
                , "FUnitID", "FUnitID.FNumber AS FUnitIDNumber", "FUnitID.FName AS FUnitIDName"
                , "FLot.FNumber AS FLot_Text"
                , "FMaterialID.FIsBatchManage AS FMaterialIDIsBatchManage"
                , "FMaterialID.FIsKFPeriod AS FMaterialIDIsKFPeriod"
                , "FMaterialID.FIsSNManage AS FMaterialIDIsSNManage"
                , "FMaterialID.FExpPeriod AS FMaterialIDExpPeriod"
                , "FMaterialID.FExpUnit AS FMaterialIDExpUnit"
                , "FCustomerID", "FCustomerID.FNumber AS FCustomerIDNumber", "FCustomerID.FName AS FCustomerIDName"
                , "FPRODUCEDATE AS FProduceDate", "FEXPIRYDATE AS FExpiryDate"
                , "FDeliveryOrgID", "FDeliveryOrgID.FNumber AS FDeliveryOrgIDNumber", "FDeliveryOrgID.FName AS FDeliveryOrgIDName"
                , "'' AS Version"
                , "FMaterialID.FMnemonicCode AS FHelpCode"
                , "'' AS CustomerBillNo"
                , "FCustMatID AS FMapId", "FCustMatID.FNumber AS FMapNumber", "FCustMatID.FName AS FMapName"
                , "FMaterialID.FNETWEIGHT AS NetWeight", "FMaterialID.FGROSSWEIGHT AS GrossWeight"
                , "FMaterialID.F_asdf_Integer1 AS MinPackQty"
            ];
        }

        // 公共查询过滤
        // 单据状态=已审核
        param.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C"));
        // 单据状态=未关闭
        param.Filters.Add(new QueryFilter("FCLOSESTATUS", QueryType.Equals, "A"));
        // 其他复杂条件过滤
        param.CustomFilter = input.ComboIds.Count == 0 ? "" :
            $"({string.Join(" OR ", input.ComboIds.Select(o => $"(FID={o.Id} AND FEntity_FEntryID={o.EntryId})"))})";
        // 查询条件组装
        if (!string.IsNullOrWhiteSpace(input.BillNo))
        {
            // Each optional text filter is added only when the input is non-blank and uses
            // Contains; all filters combine with the fixed status filters and the ComboIds custom
            // filter.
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
        if (input.DateBegin.HasValue)
        {
            // DateBegin and DateEnd are both inclusive bounds on the bill date.
            param.Filters.Add(new QueryFilter("FDate", QueryType.GreaterThanOrEquals, input.DateBegin));
        }
        if (input.DateEnd.HasValue)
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
        // 添加组织过滤
        AddOrgFilterByUser(param, "FDeliveryOrgID.FNumber");

        // 排序处理
        var order = GetOrderBy(input, param.FieldKeys);
        // When GetOrderBy returns null, the page falls back to FID descending, so the newest
        // notices come first.
        param.Orders.Add(order ?? new QueryOrder("FID", QueryOrderType.Desc));
        // PageQuery sends the assembled parameters; the made-label count is then filled per
        // FID/FEntryID pair under the SAL_DELIVERYNOTICE key.
        var sqlSugarPagedList = await PageQuery(param);
        // 标签数量
        await FillMadeCountAsync(sqlSugarPagedList.Items, "SAL_DELIVERYNOTICE", (u => u["FID"]?.ToString() ?? ""), (u => u["FEntryID"]?.ToString() ?? ""));
        // 装箱数量
        foreach (var row in sqlSugarPagedList.Items)
        {
            // TryAdd only adds MinPackRatio when the row lacks it, so an existing value is kept
            // and missing ones become 0.
            row.TryAdd("MinPackRatio", 0);
        }

        return sqlSugarPagedList;
    }

    // Runs the base mapping first, then overwrites the barcode from the row. Every key read here
    // must match an alias produced by PageAsync's FieldKeys, or the dictionary indexer throws.
    protected override void NewBarcodeMapping(Dictionary<string, dynamic?> billRow, BarBarcode barcode)
    {
        base.NewBarcodeMapping(billRow, barcode);
        // 关联单据信息
        barcode.BarcodeType = BarcodeType.Fg;
        // The source bill key, FID and FEntryID together identify which notice entry a barcode
        // came from; the packing duplicate check uses the same FID/FEntryID pair.
        barcode.SourceBillKey = "SAL_DELIVERYNOTICE";
        barcode.SourceBillId = billRow["FID"]?.ToString() ?? "";
        barcode.SourceBillEntryId = billRow["FEntryID"]?.ToString() ?? "";
        barcode.SourceBillNo = billRow["FBillNo"]?.ToString() ?? "";
        barcode.SourceBillEntrySeq = billRow["FEntrySeq"]?.ToString() ?? "";
        // 物料信息
        barcode.MaterialId = billRow["FMaterialID"]?.ToString() ?? "";
        barcode.MaterialNumber = billRow["FMaterialIDNumber"]?.ToString() ?? "";
        barcode.MaterialName = billRow["FMaterialIDName"]?.ToString() ?? "";
        barcode.MaterialShortNumber = "";
        barcode.MaterialSpec = billRow["FMaterialIDSpecification"]?.ToString() ?? "";
        // 数量信息
        barcode.Qty = Convert.ToDecimal(billRow["FQty"]);
        barcode.SourceQty = Convert.ToDecimal(billRow["SourceQty"]);
        // 单位
        // K3Cloud Erp 的编码名称和屏蔽,K3Cloud Erp的NUMBER对应,K3Cloud Erp的NAME对应编码
        barcode.UnitId = billRow["FUnitID"]?.ToString() ?? "";
        barcode.UnitNumber = billRow["FUnitIDName"]?.ToString() ?? "";
        barcode.UnitName = billRow["FUnitIDNumber"]?.ToString() ?? "";
        // 生产批次
        barcode.BatchNo = billRow["FLot_Text"]?.ToString() ?? "";
        // The three material flags come back as values Convert.ToBoolean accepts, and they decide
        // the produce-date fallback below.
        barcode.IsBatchManage = Convert.ToBoolean(billRow["FMaterialIDIsBatchManage"]);
        barcode.IsSnManage = Convert.ToBoolean(billRow["FMaterialIDIsSNManage"]);
        barcode.IsKfPeriod = Convert.ToBoolean(billRow["FMaterialIDIsKFPeriod"]);
        // A null expiry period is passed as 0, and K3CloudClient.CalcExpPeriod combines it with
        // the unit text, with an empty string when the unit is null.
        barcode.ExpPeriod = K3CloudClient.CalcExpPeriod(
            Convert.ToInt32(billRow["FMaterialIDExpPeriod"] ?? 0),
            billRow["FMaterialIDExpUnit"]?.ToString() ?? ""
        );
        // 生产日期,如果没有生产日期且启用保质期管理就取当天
        barcode.ProduceDate = billRow["FPRODUCEDATE"] == null ?
            barcode.IsKfPeriod ? DateTime.Now.Date : null
            : Convert.ToDateTime(billRow["FPRODUCEDATE"]);
        // 有效期至
        barcode.ExpiryDate = billRow["FEXPIRYDATE"] == null ? null
            : Convert.ToDateTime(billRow["FEXPIRYDATE"]);
        // 客户信息
        barcode.CustomerId = billRow["FCustomerID"]?.ToString() ?? "";
        // Customer fields default to empty strings when the ERP value is null.
        barcode.CustomerNumber = billRow["FCustomerIDNumber"]?.ToString() ?? "";
        barcode.CustomerName = billRow["FCustomerIDName"]?.ToString() ?? "";
        // 自定义信息
        barcode.Version = billRow["Version"]?.ToString() ?? "";
        barcode.FHelpCode = billRow["FHelpCode"]?.ToString() ?? "";
        barcode.CustomerBillNo = billRow["CustomerBillNo"]?.ToString() ?? "";
        // Unlike the other string fields, the three customer-material mapping fields stay null
        // when the row value is null and only become text when a value exists.
        barcode.FMapId = billRow["FMapId"] != null ? billRow["FMapId"]?.ToString() ?? "" : null;
        barcode.FMapNumber = billRow["FMapNumber"] != null ? billRow["FMapNumber"]?.ToString() ?? "" : null;
        barcode.FMapName = billRow["FMapName"] != null ? billRow["FMapName"]?.ToString() ?? "" : null;
        // 来源日期
        barcode.SourceBillDate = billRow["FDate"] == null ? null : Convert.ToDateTime(billRow["FDate"]);
        // 毛重
        barcode.GrossWeight = string.IsNullOrEmpty(billRow["GrossWeight"]?.ToString() ?? "") ? 0 : Convert.ToDecimal(billRow["GrossWeight"]);
        // 净重
        barcode.NetWeight = string.IsNullOrEmpty(billRow["NetWeight"]?.ToString() ?? "") ? 0 : Convert.ToDecimal(billRow["NetWeight"]);
    }

    // Looks up customer-material mappings for many rows with one request. Each row contributes one
    // (material AND customer) condition, the conditions are ORed into a single SAL_CustMatMapping
    // query, and the result is matched back to the rows in memory.
    private async Task FillCustMatMapping(IEnumerable<Dictionary<string, dynamic?>> resultItems)
    {
        var client = K3CloudInterface.GetK3CloudClient();
        // 查询到该物料的客户对照项目
        var conditions = new List<string>();
        foreach (var u in resultItems)
        {
            // Single quotes are doubled so a quote inside an id stays inside the SQL string
            // literal of the custom filter.
            string customerId = (u["FCustomerId"]?.ToString() ?? "").Replace("'", "''");
            string materialId = (u["FMaterialId"]?.ToString() ?? "").Replace("'", "''");
            conditions.Add($"(FMaterialId.FMasterId = '{materialId}' AND FCustomerId = '{customerId}')");
        }
        // 请求参数
        var filterParam = new QueryBillParam
        {
            FormId = "SAL_CustMatMapping",
            FieldKeys = ["FCustMatNo", "FCustMatName", "FID AS FID", "FEntity_FEntryID AS FEntryID", "FMaterialId.FMasterId AS FMaterialId", "FCustomerId"],
            Filters = [],
            CustomFilter = string.Join(" OR ", conditions),
            Orders = [],
            PageNo = 0,
            PageSize = 0
        };
        // 请求数据
        var mapList = await client.QueryBillData(filterParam);
        // Matching compares customer and material as strings. FirstOrDefault takes the first
        // mapping when several exist, and rows with no match keep whatever map values they had.
        foreach (var u in resultItems)
        {
            var customerId = u["FCustomerId"]?.ToString() ?? "";
            var materialId = u["FMaterialId"]?.ToString() ?? "";
            var map = mapList.FirstOrDefault(r => customerId == (r["FCustomerId"]?.ToString() ?? "")
                && materialId == (r["FMaterialId"]?.ToString() ?? ""));
            if (map != null)
            {
                // The map id joins the mapping's FID and entry ID with an underscore, e.g. FID 100
                // and entry 5 give "100_5".
                u["FMapId"] = $"{map["FID"]}_{map["FEntryID"]}";
                u["FMapNumber"] = map["FCustMatNo"];
                u["FMapName"] = map["FCustMatName"];
            }
        }
    }


    #region 专用装箱生成
    /// <summary>
    /// 按Erp物料的每箱、每托数量生成条码，装托并生成包装箱
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("zfPacking")]
    [UnitOfWork]
    public async Task<ZfPackage> ZfPacking(ErpNewBarcodeInput input)
    {
        // Packing works on exactly one selected entry; an empty list and a list of two or more are
        // both rejected.
        if (input.ComboIds.Count == 0)
        {
            throw Oops.Bah(ErpErrorCode.ERP_1000, nameof(input.ComboIds));
        }
        if (input.ComboIds.Count > 1)
        {
            throw Oops.Bah("只能选择一行记录");
        }

        // 所有条码规则
        var ruleService = ServiceProvider.GetService<BarBarcodeCodeRuleService>()!;
        // Loads up to 10000 barcode code rules registered under this service's type name; these
        // feed FillBarcodeCodeRuleDefaultValue below.
        var barcodeCodeRules = (await ruleService.PageAsync(new BarBarcodeCodeRuleInput() { FuncKey = GetType().Name, PageSize = 10000 }))
            .Items.ToList();

        // 查询Erp单据
        var res = await PageAsync(new K3CloudSalDeliveryNoticeInput()
        {
            ComboIds = input.ComboIds,
            PageSize = 2000,
        }
        );
        // PageAsync filters on approved and unclosed status, so an entry that is closed or
        // unapproved ends here with "no record found".
        if (res.Items.Count() > 1)
        {
            throw Oops.Bah("找到的记录行数大于1行");
        }
        if (!res.Items.Any())
        {
            throw Oops.Bah("没有找到对应的记录");
        }
        var row = res.Items.First();
        var entryId = row["FEntryID"]?.ToString() ?? "";
        var id = row["FID"]?.ToString() ?? "";
        // 判断是否已经生成过装箱
        var any = await Rep.Change<ZfPackage>().IsAnyAsync(r => r.ErpId == id && r.ErpEntryId == entryId);
        if (any)
        {
            throw Oops.Bah("已经生成装箱,重新生成请先删除旧的装箱 ");
        }

        // 计算出每箱pcs
        var materialNumber = row["FMaterialIDNumber"]?.ToString() ?? "";
        // A separate client is resolved here to read the material master, which holds the packing
        // counts and rule names.
        var k3cloudInterface = App.GetService<K3CloudInterface>(ServiceProvider);
        var client = k3cloudInterface.GetK3CloudClient();
        var fieldKeys = new List<string>()
        {
            "F_asdf_Text_apv"   // 零件耗蓝代码物料条码规则
            ,"F_asdf_Text_ca9"  // 小辅料物料托条码规则
            ,"F_asdf_Text_uky"  // 零件耗蓝代码物料箱条码规则
            ,"F_asdf_Text_tzk"  // 小辅料物料箱条码规则
            ,"F_asdf_Text_dvn"  // 零件耗蓝代码物料流水码规则
            ,"F_asdf_Text_w5c"  // 小辅料物料流水码规则
            ,"F_asdf_Integer1"  // 每箱零件数量pcs
            ,"F_asdf_Integer_qtr"  // 每托零件数量pcs
        };
        // Fetches the approved material with the entry's material number, asking only for the
        // rule-name and count fields listed above.
        var data = await client.QueryBillData(new QueryBillParam
        {
            FormId = "BD_MATERIAL",
            FieldKeys = fieldKeys,
            Filters =
            [
                new("FDocumentStatus", QueryType.Equals,"C",""),
                new("FMATERIALID", QueryType.Equals,"#FMasterId",""),
                new("FNumber", QueryType.Equals,materialNumber,"")
            ],
            CustomFilter = null,
            Orders = [],
            PageNo = 0,
            PageSize = 0
        });
        // Without the material record there are no box or pallet counts, so the request stops.
        if (data.Count == 0)
        {
            throw Oops.Bah("Erp没找到物料[" + materialNumber + "]");
        }

        // The entry's source quantity and the material's per-box and per-pallet counts drive both
        // barcode creation and pallet grouping.
        decimal qtyPerPackage = Convert.ToDecimal(row["SourceQty"]);
        decimal boxQty = Convert.ToDecimal(data[0]["F_asdf_Integer1"]);
        decimal palletQty = Convert.ToDecimal(data[0]["F_asdf_Integer_qtr"]);
        // 构造条码数据（qtyPerPackage条）
        var createList = CreateNewBarcodes(row, boxQty, qtyPerPackage);
        // A per-box or per-pallet count of zero or less ends the request with a message asking for
        // the setting in the ERP.
        if (boxQty <= 0)
        {
            throw Oops.Bah("请在Erp设置物料[" + materialNumber + "]的每箱零件数量pcs");
        }
        if (palletQty <= 0)
        {
            throw Oops.Bah("请在Erp设置物料[" + materialNumber + "]每托零件数量pcs");
        }

        // 填充条码规则默认值
        foreach (var barcode in createList)
        {
            // Each new barcode first gets the default rules from the list loaded at the start; the
            // loop below may override or clear them.
            FillBarcodeCodeRuleDefaultValue(barcodeCodeRules, barcode);
        }
        foreach (var barcode in createList)
        {
            // ProjArgs.FuncMatches maps a barcode's FuncKey to -1, -2 or -3. These choose which
            // ERP material field names the rule and whether it drives Barcode (-1) or SerialNumber
            // (-2, -3). Any other value leaves ruleNumber empty and matches neither clearing
            // branch, so the defaults stay.
            var ruleNumber = "";
            var propertyName = nameof(barcode.Barcode);
            if (!string.IsNullOrEmpty(barcode.FuncKey) && ProjArgs.FuncMatches.TryGetValue(barcode.FuncKey, out var matchResult))
            {
                switch (matchResult)
                {
                    case -1:
                        //条码对应Erp的零件耗蓝代码物料条码规则
                        ruleNumber = data[0]["F_asdf_Text_apv"]?.ToString() ?? "";
                        propertyName = nameof(barcode.Barcode);
                        break;
                    case -2:
                        ruleNumber = data[0]["F_asdf_Text_uky"]?.ToString() ?? "";
                        //箱号
                        propertyName = nameof(barcode.SerialNumber);
                        break;
                    case -3:
                        ruleNumber = data[0]["F_asdf_Text_dvn"]?.ToString() ?? "";
                        //流水码
                        propertyName = nameof(barcode.SerialNumber);
                        break;
                }
                // 数据源是Erp的规则
                if (string.IsNullOrEmpty(ruleNumber))
                {
                    // Erp没有设置规则就清空系统设置的规则
                    if (matchResult == -1)
                    {
                        // When the ERP field for this case is blank, the property is emptied, so
                        // the default rule filled earlier is not used for it.
                        barcode.Barcode = "";
                    }
                    else if (matchResult is -2 or -3)
                    {
                        barcode.SerialNumber = "";
                    }
                }
                else
                {
                    //优先取K3的编码规则
                    var codeRule = await Rep.Change<BarBarcodeCodeRule>().AsQueryable()
                        .LeftJoin<SysCodeRule>((t1, t2) => t1.CodeRuleId == t2.Id)
                        .Where((t1, t2) => t1.FuncKey == barcode.FuncKey && t1.PropertyName == propertyName && t2.Name == ruleNumber)
                        .Select((t1, t2) => t2)
                        .FirstAsync();
                    // The rule is found by joining BarBarcodeCodeRule to SysCodeRule on the
                    // FuncKey, the property name and the ERP rule name. On a match the property
                    // becomes a rule reference, e.g. id 42 gives "codeRuleId_42". With no match
                    // the default value is kept.
                    if (codeRule is not null)
                    {
                        // Erp对应的wms规则
                        if (matchResult == -1)
                        {
                            barcode.Barcode = $"codeRuleId_{codeRule.Id}";
                        }
                        else
                        {
                            barcode.SerialNumber = $"codeRuleId_{codeRule.Id}";
                        }
                    }
                }
            }
        }

        // 设置主键
        createList.ForEach(r => r.Id = YitIdHelper.NextId());
        // 写入批次号补位长度
        createList.ForEach(r => r.BatchNoPadding = input.BatchNoPadding);
        // 装托
        var barcodes = createList.OrderBy(r => r.Barcode).ToList();
        // 装箱
        var zfPallets = PackBarcodesIntoTrays(barcodes, palletQty);

        // 生成包装箱
        var packageService = App.GetService<BarPackageService>(ServiceProvider);
        // Barcodes have already received IDs and the batch padding, been sorted by Barcode, and
        // been grouped into pallets; what follows turns each pallet into a package.
        var codeRuleService = App.GetService<SysCodeRuleService>(ServiceProvider);
        // Finds the BarPackage code rule numbered ZfBarPackageNumber; the first match supplies
        // CodeRuleId for every package built below.
        var rules = await codeRuleService.PageAsync(new SysCodeRuleInput
        {
            Page = 0,
            PageSize = 100,
            Field = null,
            Order = null,
            DescStr = null,
            EntityName = "BarPackage",
            Number = "ZfBarPackageNumber",
            Name = null,
            IsBarcodeCodeRule = false
        });
        // A plain Exception is thrown here rather than an Oops one; under UnitOfWork it still
        // aborts the request.
        if (!rules.Items.Any())
        {
            throw new Exception("请先配置箱生成编码[ZfBarPackageNumber]");
        }
        // 先生成ZfPackage主键
        var zfPackageId = YitIdHelper.NextId();
        var zfPackDetails = new List<ZfPackDetails>();
        // One package per pallet, and each pallet's barcode count becomes that package's
        // QtyPerPackage.
        foreach (var zfPallet in zfPallets)
        {
            // ZfBuildAsync returns the new package's barcode text, and that text is the only
            // handle used to load the package row next.
            var packageBarcode = await packageService.ZfBuildAsync(new ZfBarPackageBuildInput()
            {
                // 编码规则
                CodeRuleId = rules.Items.First().Id,
                Barcodes = zfPallet.Barcodes,
                Package = null,
                QtyPerPackage = zfPallet.Barcodes.Count
            });
            // The package is reloaded by its barcode to get its Id and an entity that can be
            // updated with totals.
            var package = await Rep.Change<BarPackage>().GetFirstAsync(r => r.PackageBarcode == packageBarcode);
            // 构造托和托上的条码
            var detailId = YitIdHelper.NextId();
            // The detail ID is set on the in-memory barcodes and written to their database rows,
            // so the returned object and the stored data agree. The detail row itself is inserted
            // only at the end, in the same unit of work.
            zfPallet.Barcodes.ForEach(r => r.ZfPackDetailsId = detailId);
            var barIds = zfPallet.Barcodes.Select(r => r.Id).ToList();
            await Rep.Change<BarBarcode>().AsUpdateable()
                .SetColumns(r => r.ZfPackDetailsId == detailId)
                .Where(r => barIds.Contains(r.Id))
                .ExecuteCommandAsync();
            // Each detail links one package, its barcodes and the ZfPackage ID generated before
            // the loop, so details can be saved before the header.
            zfPackDetails.Add(new()
            {
                Id = detailId,
                PackageId = package.Id,
                Package = package,
                Barcodes = zfPallet.Barcodes,
                ZfPackageId = zfPackageId
            });
            // Package totals come from its barcodes, e.g. three barcodes of 100 give Qty 300.
            // Material and source bill are taken from the first barcode, and a pallet with no
            // barcodes skips the update.
            if (zfPallet.Barcodes.Count > 0)
            {
                package.Qty = zfPallet.Barcodes.Sum(r => r.Qty);
                package.MaterialNumber = zfPallet.Barcodes[0].MaterialNumber;
                package.MaterialName = zfPallet.Barcodes[0].MaterialName;
                package.MaterialId = zfPallet.Barcodes[0].MaterialId;
                package.SourceBillNo = zfPallet.Barcodes[0].SourceBillNo;
                await Rep.Change<BarPackage>().UpdateAsync(package);
            }
        }
        // The header records the ERP entry and the counts used. TailQty is the bill quantity
        // modulo the box count, e.g. FQty 1050 with 100 per box gives 50.
        var zfPackage = new ZfPackage
        {
            Id = zfPackageId,
            ErpBillNo = row["FBillNo"]?.ToString() ?? "",
            ErpId = id,
            ErpEntryId = entryId,
            BillQty = Convert.ToDecimal(row["FQty"]),
            MaterialNumber = row["FMaterialIDNumber"]?.ToString() ?? "",
            MaterialName = row["FMaterialIDName"]?.ToString() ?? "",
            BoxQty = boxQty,
            PalletQty = palletQty,
            // 不足一整箱的数量,单箱的零头数量
            TailQty = Convert.ToDecimal(row["FQty"]) % boxQty,
            PackDetails = zfPackDetails,
            BatchNo = row["FLot_Text"]?.ToString() ?? "",
            MaterialSpec = row["FMaterialIDSpecification"]?.ToString() ?? "",
            FMapNumber = row["FMapNumber"] != null ? row["FMapNumber"]?.ToString() ?? "" : null,
            FMapName = row["FMapName"] != null ? row["FMapName"]?.ToString() ?? "" : null,
            CreateTime = DateTime.Now
        };
        // 装箱单编码
        zfPackage.BillNo = await codeRuleService.GenerateNoAsync("ZfPackageNumber", zfPackage);
        // Details and header are inserted last. Everything before, including package building,
        // belongs to the same unit of work, so an exception anywhere discards it all.
        await Rep.Change<ZfPackDetails>().InsertRangeAsync(zfPackDetails);
        await Rep.Change<ZfPackage>().InsertAsync(zfPackage);
        // The returned object carries the details and barcodes built in memory, so callers need no
        // reload.
        return zfPackage;
    }
    /// <summary>
    /// 获取装箱装托数量
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("zfGetPackingData")]
    public async Task<ZfPackingDataInfo> ZfGetPackingData(ErpNewBarcodeInput input)
    {
        // Performs the same validation, lookup and duplicate check as ZfPacking but writes
        // nothing. It also does not check that the counts are positive, so a zero from the ERP is
        // returned as is.
        if (input.ComboIds.Count == 0)
        {
            throw Oops.Bah(ErpErrorCode.ERP_1000, nameof(input.ComboIds));
        }
        if (input.ComboIds.Count > 1)
        {
            throw Oops.Bah("只能选择一行记录");
        }

        // 查询Erp单据
        var res = await PageAsync(new()
        {
            ComboIds = input.ComboIds,
            PageSize = 2000,
        }
        );
        if (res.Items.Count() > 1)
        {
            throw Oops.Bah("找到的记录行数大于1行");
        }
        if (!res.Items.Any())
        {
            throw Oops.Bah("没有找到对应的记录");
        }
        var row = res.Items.First();
        var entryId = row["FEntryID"]?.ToString() ?? "";
        var id = row["FID"]?.ToString() ?? "";
        // 判断是否已经生成过装箱
        var any = await Rep.Change<ZfPackage>().IsAnyAsync(r => r.ErpId == id && r.ErpEntryId == entryId);
        if (any)
        {
            throw Oops.Bah("已经生成装箱,重新生成请先删除旧的装箱 ");
        }

        // 从Erp查询批次对应的物料的每箱数量pcs
        var materialNumber = row["FMaterialIDNumber"]?.ToString() ?? "";
        var k3cloudInterface = App.GetService<K3CloudInterface>(ServiceProvider);
        var client = k3cloudInterface.GetK3CloudClient();
        var fieldKeys = new List<string>()
        {
            "F_asdf_Text_apv"   // 零件耗蓝代码物料条码规则
            ,"F_asdf_Text_ca9"  // 小辅料物料托条码规则
            ,"F_asdf_Text_uky"  // 零件耗蓝代码物料箱条码规则
            ,"F_asdf_Text_tzk"  // 小辅料物料箱条码规则
            ,"F_asdf_Text_dvn"  // 零件耗蓝代码物料流水码规则
            ,"F_asdf_Text_w5c"  // 小辅料物料流水码规则
            ,"F_asdf_Integer1"  // 每箱零件数量pcs
            ,"F_asdf_Integer_qtr"  // 每托零件数量pcs
        };
        var data = await client.QueryBillData(new()
        {
            FormId = "BD_MATERIAL",
            FieldKeys = fieldKeys,
            Filters =
            [
                new("FDocumentStatus", QueryType.Equals,"C",""),
                new("FMATERIALID", QueryType.Equals,"#FMasterId",""),
                new("FNumber", QueryType.Equals,materialNumber,"")
            ],
            CustomFilter = null,
            Orders = [],
            PageNo = 0,
            PageSize = 0
        });
        if (data.Count == 0)
        {
            throw Oops.Bah("Erp没找到物料[" + materialNumber + "]");
        }

        decimal qtyPerPackage = Convert.ToDecimal(row["SourceQty"]);
        // Counts are converted to int here, while ZfPacking works with decimals.
        int boxQty = Convert.ToInt32(data[0]["F_asdf_Integer1"]);
        int palletQty = Convert.ToInt32(data[0]["F_asdf_Integer_qtr"]);
        return new()
        {
            BillNo = row["FBillNo"]?.ToString() ?? "",
            MaterialNumber = materialNumber,
            MaterialName = row["FMaterialIDName"]?.ToString() ?? "",
            SourceQty = qtyPerPackage,
            BoxQty = boxQty,
            PalletQty = palletQty
        };
    }
    // Fills pallets greedily in list order. An item joins the current pallet while the running
    // total stays within palletQty, otherwise it opens a new one. With palletQty 500 and items
    // 200, 200, 200, this gives [200, 200] and [200].
    [NonAction]
    public static List<ZfPallet> PackBarcodesIntoTrays(List<BarBarcode> items, decimal palletQty)
    {
        List<ZfPallet> zfPallets = [];
        var zfPallet = new ZfPallet()
        {
            Barcodes = [],
            TotalQty = 0
        };
        foreach (var item in items)
        {
            decimal itemQty = item.Qty;
            // The limit is inclusive, so a pallet can hold exactly palletQty.
            if (zfPallet.TotalQty + itemQty <= palletQty)
            {
                zfPallet.Barcodes.Add(item);
                zfPallet.TotalQty += itemQty;
            }
            else
            {
                // The current pallet is closed as is, and an item larger than palletQty still
                // starts and fills a pallet of its own.
                zfPallets.Add(zfPallet);
                zfPallet = new()
                {
                    Barcodes = [item],
                    TotalQty = itemQty
                };
            }
        }
        // The last open pallet is added only when it holds a positive total.
        if (zfPallet.TotalQty > 0)
        {
            zfPallets.Add(zfPallet);
        }
        return zfPallets;
    }
    // A pallet group: the barcodes placed on it and the running quantity total
    // PackBarcodesIntoTrays compares against the pallet limit.
    public class ZfPallet
    {
        /// <summary>
        /// 条码
        /// </summary>
        public List<BarBarcode> Barcodes { get; set; }
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }
    }

    #endregion


    // Each filter applies only when its input is given, and text filters use Contains. The query
    // projects a fixed column set, sorts through OrderBuilder, pages, and then rebuilds the items
    // as dictionaries so the result type matches PageAsync.
    [HttpPost("zfPage")]
    public async Task<SqlSugarPagedList<Dictionary<string, dynamic?>?>> ZfPageAsync(ZfPageInput input)
    {
        var queryable = Rep.Change<ZfPackage>().AsQueryable()
            .WhereIF(!string.IsNullOrEmpty(input.BillNo), t1 => t1.BillNo.Contains(input.BillNo))
            .WhereIF(!string.IsNullOrEmpty(input.ErpBillNo), t1 => t1.ErpBillNo.Contains(input.ErpBillNo))
            .WhereIF(input.CreateTimeBegin.HasValue, t1 => t1.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd.HasValue, t1 => t1.CreateTime <= input.CreateTimeEnd)
            .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), t1 => t1.MaterialNumber.Contains(input.MaterialNumber))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialName), t1 => t1.MaterialName.Contains(input.MaterialName))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialSpec), t1 => t1.MaterialSpec.Contains(input.MaterialSpec))
            .WhereIF(!string.IsNullOrEmpty(input.BatchNo), t1 => t1.BatchNo.Contains(input.BatchNo))
            .WhereIF(!string.IsNullOrEmpty(input.FMapNumber), t1 => t1.FMapNumber.Contains(input.FMapNumber))
            .WhereIF(!string.IsNullOrEmpty(input.FMapName), t1 => t1.FMapName.Contains(input.FMapName))
        ;
        var pagedList = await Rep.Context.Queryable(queryable.Select(t1 => new
        {
            t1.Id,
            t1.BillNo,
            t1.ErpBillNo,
            t1.BillQty,
            t1.CreateTime,
            t1.CreateUserName,
            t1.MaterialNumber,
            t1.MaterialName,
            t1.MaterialSpec,
            t1.BatchNo,
            t1.FMapNumber,
            t1.FMapName,
        })).OrderBuilder(input, "", "", true).ToPagedListAsync(input.Page, input.PageSize);

        // 转换 SqlSugarPagedList<Dictionary<string, dynamic?>?>
        var newPagedList = new List<Dictionary<string, dynamic?>>();
        // Dictionary keys come from nameof on the projected properties, so the keys are the
        // property names, e.g. "BillNo".
        foreach (var item in pagedList.Items)
        {
            newPagedList.Add(new()
            {
                [nameof(item.Id)] = item.Id,
                [nameof(item.BillNo)] = item.BillNo,
                [nameof(item.ErpBillNo)] = item.ErpBillNo,
                [nameof(item.BillQty)] = item.BillQty,
                [nameof(item.CreateTime)] = item.CreateTime,
                [nameof(item.CreateUserName)] = item.CreateUserName,
                [nameof(item.MaterialNumber)] = item.MaterialNumber,
                [nameof(item.MaterialName)] = item.MaterialName,
                [nameof(item.MaterialSpec)] = item.MaterialSpec,
                [nameof(item.BatchNo)] = item.BatchNo,
                [nameof(item.FMapNumber)] = item.FMapNumber,
                [nameof(item.FMapName)] = item.FMapName,
            });
        }

        // Adapt copies the paging values (total, page, size) from the typed page, then the items
        // are replaced with the dictionaries.
        var newPagedList2 = pagedList.Adapt<SqlSugarPagedList<Dictionary<string, dynamic?>?>>();
        newPagedList2.Items = newPagedList;
        return newPagedList2;
    }

    // IncludeNavCol loads the navigation members with the header, which is how PackDetails and
    // their barcodes arrive in one call.
    [HttpPost("zfGet")]
    public async Task<ZfPackage> ZfGet(IdInput input)
    {
        return await Rep.Change<ZfPackage>().AsQueryable()
            .IncludeNavCol()
            .FirstAsync(r => r.Id == input.Id);
    }


    // Loads the packing record with its details, sets every linked package and barcode back to
    // WhState.Binded, then deletes the detail rows and the header. All of this runs in one unit of
    // work. After deletion, the duplicate guard in ZfPacking no longer blocks that ERP entry.
    [HttpPost("ZfDelete")]
    [UnitOfWork]
    public async Task ZfDeleteAsync(IdInput input)
    {
        var zfPackage = await Rep.Change<ZfPackage>().AsQueryable()
            .IncludeNavCol()
            .FirstAsync(r => r.Id == input.Id);
        foreach (var detail in zfPackage.PackDetails)
        {
            // 解绑箱
            await Rep.Change<BarPackage>().AsUpdateable()
                .SetColumns(r => r.Status == WhState.Binded)
                .Where(r => r.Id == detail.PackageId)
                .ExecuteCommandAsync();
            // 解绑条码
            var ids = detail.Barcodes.Select(r => r.Id).ToList();
            await Rep.Change<BarBarcode>().AsUpdateable()
                .SetColumns(r => r.Status == WhState.Binded)
                .Where(r => ids.Contains(r.Id))
                .ExecuteCommandAsync();
        }
        // Details are deleted before the header, and both use IDs collected from the loaded
        // record.
        var detailIds = zfPackage.PackDetails.Select(r => r.Id).ToList();
        await Rep.Change<ZfPackDetails>().AsDeleteable().Where(r => detailIds.Contains(r.Id)).ExecuteCommandAsync();
        await Rep.Change<ZfPackage>().AsDeleteable().Where(r => r.Id == zfPackage.Id).ExecuteCommandAsync();
    }

    /// <summary>
    /// 获取报表模板
    /// </summary>
    /// <returns></returns>
    [HttpPost("zfGetReportTemplate")]
    [UnitOfWork]
    public async Task<List<SysReportTemplateOutput>> ZfGetReportTemplate()
    {
        // Returns every report template under this packing model's FuncKey, ordered by Number; the
        // large page size keeps it to one page in practice.
        var service = App.GetService<SysReportTemplateService>(ServiceProvider);
        var rows = await service.PageAsync(new SysReportTemplateInput
        {
            Page = 0,
            PageSize = 99999,
            Field = null,
            Order = "Number",
            DescStr = null,
            FuncKey = "PackageK3CloudSalDeliveryNoticeZfModel",
            Number = null,
            Name = null
        });
        return rows.Items.ToList();
    }


    /// <summary>
    /// 凭证打印
    /// </summary>
    /// <param name="id"></param>
    /// <param name="templateId"></param>
    /// <returns></returns>
    [HttpPost("zfPrint")]
    [UnitOfWork]
    public async Task<object> ZfPrint(string id, long templateId)
    {
        // Builds the report for one packing id with this type's full name, renders it, and exports
        // it as PDF into memory.
        var service = App.GetService<SysReportTemplateService>(ServiceProvider);
        var report = await service.GetReport(templateId, GetType().FullName, new List<string>() { id });
        await report.RenderAsync();
        var ms = new MemoryStream();
        await report.ExportDocumentAsync(Stimulsoft.Report.StiExportFormat.Pdf, ms);
        // The stream is rewound after export; without this the FileStreamResult would start at the
        // end and send an empty file.
        ms.Seek(0, SeekOrigin.Begin);
        // The download name adds a timestamp to the report file name, e.g. a render at 14:05:09
        // gives "..._yyyyMMdd140509.pdf".
        return new FileStreamResult(ms, "application/octet-stream")
        {
            FileDownloadName = $"{report.ReportFile}_{DateTime.Now:yyyyMMddHHmmss}.pdf"
        };
    }

    #region 实现报表接口
    // Report data source: ids arrive as strings and are parsed with Convert.ToInt64, so a
    // non-numeric id throws before any query. Records are loaded with their navigation members.
    [NonAction]
    public List<object> GetReportData(StringIdsInput input)
    {
        var ids = input.Ids.Select(r => Convert.ToInt64(r)).ToList();
        var rows = Rep.Change<ZfPackage>().AsQueryable().IncludeNavCol().Where(r => ids.Contains(r.Id)).ToList();
        return rows.Cast<object>().ToList();
    }

    [NonAction]
    public IDictionary<string, dynamic> GetReportDataColAlias()
    {
        // The key combines the type name, so each service type computes its alias tree once.
        // NeverRemove keeps the entry from being evicted under memory pressure.
        return MemoryCache.GetOrCreate($"{GetType().Name}_GetReportDataColAlias", cacheEntry =>
        {
            cacheEntry.Priority = CacheItemPriority.NeverRemove;
            return GetReportDataColAlias(Rep.Context.EntityMaintenance, typeof(ZfPackage), 0);
        })!;
    }

    // Builds a nested alias tree. Plain columns map to their alias, and each navigation property
    // maps to the alias tree of its type. For a generic type such as List<T> the first type
    // argument is used, so a collection expands as its element type.
    protected virtual IDictionary<string, dynamic> GetReportDataColAlias(EntityMaintenance entityMaintenance, Type entityType, int nestedLevel)
    {
        var entity = entityMaintenance.GetEntityInfo(entityType) ?? throw Oops.Bah($"类型：{entityType.Name} 实体信息不存在", typeof(ArgumentException));

        var colAlias = GetEntityColDescription(entityMaintenance, entityType);
        // Recursion stops at depth 4, where only plain columns are returned; this caps cycles
        // between entities that reference each other.
        if (nestedLevel > 3)
            return colAlias;

        var navColumns = entity.Columns.Where(u => u.Navigat != null);
        foreach (var column in navColumns)
        {
            var type = column.PropertyInfo.PropertyType.GenericTypeArguments.Length > 0
            ? column.PropertyInfo.PropertyType.GenericTypeArguments[0] : column.PropertyInfo.PropertyType;
            // A navigation alias is stored under its property name, replacing any plain entry with
            // that name.
            colAlias[column.PropertyName ?? ""] = GetReportDataColAlias(entityMaintenance, type, nestedLevel + 1);
        }
        return colAlias;
    }

    // Covers only non-navigation columns; navigation columns are added by the recursive caller. An
    // unknown entity type throws an ArgumentException-typed error.
    protected IDictionary<string, dynamic> GetEntityColDescription(EntityMaintenance entityMaintenance, Type entityType)
    {
        var entity = entityMaintenance.GetEntityInfo(entityType) ?? throw Oops.Bah($"类型：{entityType.Name} 实体信息不存在", typeof(ArgumentException));
        var colAlias = new Dictionary<string, dynamic>();
        var navColumns = entity.Columns.Where(u => u.Navigat == null);
        foreach (var column in navColumns)
        {
            // 取别名优先级: 列注解描述 > 属性名
            colAlias[column.PropertyName] = string.IsNullOrEmpty(column.ColumnDescription) ?
                column.PropertyName : column.ColumnDescription;
        }
        return colAlias;
    }
    #endregion

}
