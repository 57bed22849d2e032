/*
 * Sets up a PDA local-bill flow that builds an outbound stock bill (StkOutStock) from an approved
 * task bill (StkTask), on top of the generic PdaLocalBillModel base. Initialization fills the
 * floor select column with entries from the "Floor" dictionary, and BillDataInitialization stamps
 * today's date on the scan head. Source bills are looked up by the task's own numbers or by
 * numbers on the joined outbound notice; a hit is passed to the base GetBill. The destination bill
 * type comes from the bill-type next-entry configuration. The total view drops details on other
 * floors whenever a head floor is chosen.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Mapster;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.ExceptionType;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using SqlSugar;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkOutStock_WWLLD;

/// <summary>
/// Ties the task-bill and outbound-bill entity types to the base model, which supplies GetPdaData,
/// GetLinkParam, GetBill and the repositories used here.
/// </summary>
public class PdaLocalBillStkTask_StkOutStock_WWLLDModel :
    PdaLocalBillModel<StkTask,     // 源单类型"任务单"
        StkOutStock,               // 目标单类型"出库单"
        StkTaskEntry,              // 源单明细类型"任务单"
        StkOutStockEntry>          // 目标单明细类型"出库单"
{
    public override string Key { get; } = "StkTask_StkOutStock_WWLLD";

    /// <summary>
    /// Summary operation fields pair a detail field with the scanned field of the same meaning:
    /// material number, batch number and warehouse location.
    /// </summary>
    public override PdaLocalBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new PdaSchema(),
        BillParams = new PdaLocalBillModelParams
        {
            IsMultiSource = false,
            SummaryOperationFields =
            [
                new PdaLocalBillSummaryOperationField
                {
                    FieldName = "Material.Number",
                    ScanFieldName = "MaterialNumber"
                },
                new PdaLocalBillSummaryOperationField
                {
                    FieldName = "BatchNo",
                    ScanFieldName = "BatchNo"
                },
                new PdaLocalBillSummaryOperationField
                {
                    FieldName = "WhLocId",
                    ScanFieldName = "WhLocId"
                },
            ]
        }
    };

    public PdaLocalBillStkTask_StkOutStock_WWLLDModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override void Initialization()
    {
        base.Initialization();
        
        // Selects the data entries of the dictionary type whose code is "Floor". These become the
        // choices of the head's floor column.
        var query1 = Rep.Change<SysDictType>()
            .AsQueryable()
            .LeftJoin<SysDictData>((t1, t2) => t1.Id == t2.DictTypeId)
            .Where((t1, t2) => t1.Code == "Floor");
        
        var options = query1.Select((t1,t2)=>new { t2.Label, t2.Value }).ToList();
        
        // The default PdaSchema declares a "floor" head column, so First finds it. A replacement
        // schema without that column would make First throw.
        var item = Config.BillSchema.DestHead.First(r => r.Fieldname == "floor");
            
        // 遍历结果并将它们添加到Options属性中
        item.Options = new();
        // The leading empty option lets the user choose no floor, and GetTotalShowDetails then
        // applies no floor filter.
        item.Options.Add(new PdaColumnOption("",""));
        foreach (var option in options)
        {
            // The constructor takes the value first and the label second.
            item.Options.Add(new PdaColumnOption(option.Value,option.Label));
        }
    }

    public override void BillDataInitialization(IPdaData pdaData)
    {
        base.BillDataInitialization(pdaData);
        
        var d = GetPdaData(pdaData.TranId);
        // Stores only the local date, with the time of day stripped.
        SetScanHeadValue(d.TranId, "date", DateTime.Now.Date);
        
        // Refreshes the display so it shows the date that was just set.
        RefreshShow(pdaData.TranId);
    }

    public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
    {
        // Keeps approved tasks whose source bill type is allowed by the link parameters. The
        // keyword is then matched as a substring of the task number, the task's source number, or
        // the notice's EsBillNo or OrderBillNo.
        var data = await SourceRep.AsQueryable().LeftJoin<StkOutNotice>((t1, t2) => t1.SrcBillId == t2.Id)
            .Where((t1, t2) => GetLinkParam(input.TranId).SourceBillTypes.Contains(t1.SrcBillType) && t1.DocumentStatus == DocumentStatus.Approved)
            .Where((t1, t2) => t1.BillNo.Contains(input.Keyword) ||
                               t1.SrcBillNo.Contains(input.Keyword) || t2.EsBillNo.Contains(input.Keyword) ||
                               t2.OrderBillNo.Contains(input.Keyword))
            .Select(t1 => new PdaLookupOutput
            {
                Key = t1.Id.ToString() ?? "",
                Title = t1.BillNo + "[" + t1.SrcBillNo + "]",
                SubTitle = t1.Date == null ? null : t1.Date.Value.ToString("yyyy-MM-dd")
            })
            .ToPagedListAsync(input.Page, input.PageSize);

        return data;
    }

    public override void RefreshShow(long tranId)
    {
        base.RefreshShow(tranId);
        
        var d = GetPdaData(tranId);
        // Shows each source head as "SrcBillNo - EsSrcBillNo", with the second part read from the
        // head's property bag.
        GetPdaShow(tranId).SourceBill = d.SourceHeads.Select(r => $"{r.SrcBillNo} - {r["EsSrcBillNo"]}").ToList();
    }

    public override async Task<object?> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
    {
        var linkParam = GetLinkParam(input.TranId);

        // Uses the same filters as QueryBillList but requires an exact number match instead of a
        // substring, and loads navigation collections for the first hit.
        var bill = await SourceRep.AsQueryable().LeftJoin<StkOutNotice>((t1, t2) => t1.SrcBillId == t2.Id)
            .Where((t1, t2) => linkParam.SourceBillTypes.Contains(t1.SrcBillType) && t1.DocumentStatus == DocumentStatus.Approved)
            .Where((t1, t2) => t1.BillNo == input.BillNo || t1.SrcBillNo == input.BillNo ||
                               t2.EsBillNo == input.BillNo || t2.OrderBillNo == input.BillNo)
            .Select((t1, t2) => t1)
            .IncludeNavCol()
            .FirstAsync();

        // No matching approved task means no bill is returned, rather than an error.
        if (bill == null) return null;

        // Hands the found task id to the base GetBill as a non-local bill with no lookup keys or
        // detail index.
        return await GetBill(new PdaLocalBillLookSelectInput()
        {
            Key = input.Key,
            TranId = input.TranId,
            LookupDataKey = null,
            LookupKey = null,
            Id = bill.Id.ToString() ?? "",
            DetailIndex = null,
            IsLocalBill = false
        });
    }

    /// <summary>
    /// 寻找下一个单据类型
    /// </summary>
    protected override async Task<string> GetBillType(long tranId)
    {
        // Requires at least one scan detail, because the query reads ScanDetails[0].
        var billData = GetPdaData(tranId);

        // Finds the next bill-type number configured for the first detail's bill type and source
        // entity when the next entity is StkOutStock.
        var destBillTypeNumber = await Rep.Change<StkBillType>().AsQueryable()
            .LeftJoin<StkBillTypeNextEntry>((t1, t2) => t1.Id == t2.Id)
            .Where((t1, t2) => t1.Number == billData.ScanDetails[0].DestBillType && t1.EntityName == billData.ScanDetails[0].SrcBillKey && t2.NextEntityName == "StkOutStock")
            .Select((t1,t2) => t2.NextBillTypeNumber)
            .FirstAsync();

        // An empty or missing configuration stops the save with a localized error naming the types
        // involved.
        if (string.IsNullOrEmpty(destBillTypeNumber))
            throw Oops.Bah(L.Text["没有找到单据类型配置: 源单类型[{0}], 目标单类型[{1}], 源单单据类型[{2}]",
                    billData.ScanHead.DestBillType, "StkOutStock", billData.ScanDetails[0].SrcBillKey]);

        return destBillTypeNumber;
    }

    public override List<PdaLocalBillScanDetail> GetTotalShowDetails(long tranId, List<PdaLocalBillScanDetail> scanDetails)
    {
        var pdaData = GetPdaData(tranId);
        
        // Filters only when the head has a floor property and its value is non-empty; otherwise
        // every detail is kept.
        if (pdaData.ScanHead.Properties.ContainsKey("floor"))
        {
            if (!string.IsNullOrEmpty(pdaData.ScanHead.Properties["floor"]?.ToString()??""))
            {
                // Removes, in place, each detail whose floor differs from the head floor, with a
                // null floor counted as "". The ToList copy keeps removal from changing the
                // sequence being enumerated. For example, with head floor "3" and details on "3",
                // "2" and null, only the "3" detail stays.
                scanDetails
                    .Where(detail=>(detail.Properties["floor"]?.ToString()??"")!=(pdaData.ScanHead.Properties["floor"]?.ToString()??""))
                    .ToList()
                    .ForEach(r=>{scanDetails.Remove(r);});
            }
        }

        // Returns the same list instance it received, which may now be shorter.
        return scanDetails;
    }
    
    /// <summary>
    /// Declares the columns the PDA shows for this flow and the link between the source and
    /// destination bill types.
    /// </summary>
    public class PdaSchema : IPdaLocalBillSchema
    {
        /// <summary>
        /// 目标单明细栏位
        /// </summary>
        public List<PdaLocalBillColumn> BillDetail { get; set; }

        /// <summary>
        /// 目标单头
        /// </summary>
        public List<PdaLocalBillColumn> DestHead { get; set; } = new()
        {
            new()
            {
                // FieldDataKey binds this column to ScanHead.Date, the value that
                // BillDataInitialization sets.
                Fieldname = "date",
                Caption = (string)L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            },
            new()
            {
                Fieldname = "floor", 
                Caption = (string)L.Text["楼层"],
                Type = "select",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.floor"
            }
        };

        /// <summary>
        /// 条码相关
        /// </summary>
        public List<PdaLocalBillColumn> Barcode { get; set; } = new()
        {
            new()
            {
                // Among the barcode columns, only scanQty can be edited and carries a
                // FieldDataKey, binding it to ScanQty. The barcode quantity stays read-only.
                Fieldname = "id",
                Caption = (string)L.Text["条形码内码"],
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new()
            {
                Fieldname = "barcode",
                Caption = (string)L.Text["条形码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "material.Number",
                Caption = (string)L.Text["物料代码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "material.Name",
                Caption = (string)L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "whAreaName",
                Caption = (string)L.Text["库区名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "whLocName",
                Caption = (string)L.Text["仓位名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "scanQty",
                Caption = (string)L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanQty"
            },
            new()
            {
                Fieldname = "qty",
                Caption = (string)L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            }
        };

        /// <summary>
        /// Links source key StkTask to destination key StkOutStock, matching the entity types given
        /// to the base class.
        /// </summary>
        public PdaBillLink BillLink { get; set; } = new PdaBillLink
        {
            SourceKey = "StkTask",
            SourceTitle = (string)L.Text["任务单"],
            DestKey = "StkOutStock",
            DestTitle = (string)L.Text["出库单"],
            Rob = 1
        };
    }
}
