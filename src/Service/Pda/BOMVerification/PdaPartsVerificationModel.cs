/*
 * Runs a PDA parts-verification flow. The operator either scans a product barcode or picks a rule
 * number, and the matching PrdPartsVerificationRule is loaded. Its entries become scan details,
 * each expecting a quantity of 1. Bill state is kept in the PdaCacheService entry for the
 * transaction id, and ExtendArgs carries the rule id and product barcode from the lookup step to
 * Submit. Submit only succeeds once every detail's scanned quantity equals its expected quantity,
 * and it saves a PrdPartsVerificationRecord instead of writing back to the ERP. The write-back,
 * check, source-lookup and save-log overrides throw NotSupportedException.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Pda.Scan;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Pda.Erp;
using Lanvirex.Core.Entity.Prd;
using Lanvirex.Core.Enum;
using Magicodes.ExporterAndImporter.Core.Extension;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Yitter.IdGenerator;
using static Lanvirex.Application.Pda.Bill.Interface.Basic.PdaBillModelBase;

namespace Lanvirex.Application.Service.Pda.BOMVerification;

/// <summary>
/// PDA配件核对
/// </summary>
public class PdaPartsVerificationModel : PdaCloudBillModelBase
{
    /// <summary>
    /// Stock is not tracked and summaries group by MaterialNumber. Because an object initializer
    /// runs after the constructor, OpType ends as Input and IsOverSourceQty ends as false here,
    /// replacing the defaults that BillParams sets.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams
        {
            FirstStockType = FirstStockType.NoStock,
            SummaryOperationFields =
                new List<PdaSummaryOperationField>() { new() { FieldName = "MaterialNumber" } },
            IsDeductShowModifyQty = false,
            OpType = BarOpType.Input,
            IsOverSourceQty = false,
        }
    };

    /// <summary>
    /// Parameter type used only by Config above; its constructor defaults are overwritten by the
    /// initializer values there.
    /// </summary>
    private class BillParams : PdaBillModelParams
    {
        public BillParams()
        {
            OpType = BarOpType.Output;
            IsOverSourceQty = true;
        }
    }

    public PdaPartsVerificationModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(
        serviceProvider, k3CloudInterface)
    {
    }

    /// <summary>
    /// Model key; the schema's BillLink points to the matching rule key, PrdPartsVerificationRule.
    /// </summary>
    public override string Key => "PrdPartsVerification";


    /// <summary>
    /// A bill holds at most one rule. If the bill already has a source head and more heads arrive,
    /// a business error is thrown before the base logic runs.
    /// </summary>
    public override void BeforeSetSourceInfo(PdaBillData billData, List<PdaSourceHead> headDics,
        List<PdaSourceDetail> detailDics)
    {
        if (billData.SourceHeads.Count > 0 && headDics.Count > 0)
        {
            throw Oops.Bah("只能选择一张单据");
        }

        base.BeforeSetSourceInfo(billData, headDics, detailDics);
    }

    /// <summary>
    /// Left empty because Submit in this class builds no submit table; it saves a record through
    /// PrdPartsVerificationRecordService instead.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead,
        PdaSummaryInfo summaryInfo)
    {
    }

    public override DataTable CreateSubmitTable()
    {
        return new DataTable();
    }

    public override void BillDataInitialization(PdaBillData billData)
    {
        // Registers the stock cell attribute before the inherited initialization runs.
        billData.DataShow.CellAttributes.Add(new PdaCellAttributes("stock", true, false));
        base.BillDataInitialization(billData);
    }

    protected override string HandleLookupKey(string lookupKey)
    {
        // Every lookup key is mapped to the rule lookup, so the header's BillNo lookup queries
        // verification rules.
        return "PrdPartsVerificationRule";
    }

    public override void SetFieldModifyAction(long tranId, string fieldDataKey, string value)
    {
        base.SetFieldModifyAction(tranId, fieldDataKey, value);
    }

    public override bool SelectLookupData(long tranId, string lookupKey, string key, string lookupDataKey,
        QueryType queryType = QueryType.Id)
    {
        // SourceInfo is the product-barcode scan path and ScanHead.BillNo is the manual
        // rule-choice path. Any other key returns true and changes nothing.
        switch (lookupDataKey)
        {
            case "SourceInfo":
                return HandleSelectSourceBill(tranId, lookupKey, key, lookupDataKey);

            case "ScanHead.BillNo":
                return HandleSelectBillNo(tranId, lookupKey, key, lookupDataKey);
            default:
                return true;
        }
    }

    /// <summary>
    /// 处理扫描产品条码
    /// </summary>
    private bool HandleSelectSourceBill(long tranId, string lookupKey, string key, string lookupDataKey)
    {
        // Returns false with no change once a rule is already loaded, so a second product scan
        // cannot replace it; the rule-number lookup must be used for that.
        var pdaBillData = App.GetService<PdaCacheService>(_serviceProvider).GetBillData(tranId);
        if (pdaBillData.SourceHeads.Count > 0)
        {
            return false;
        }

        var lookupService = App.GetRequiredService<SqlSugarRepository<BdBarcode>>();
        // Blocks on the async query because this method is synchronous; a barcode text with no row
        // gives null and a business error.
        var barcode = lookupService.GetFirstAsync(f => f.Barcode == key).GetAwaiter()
            .GetResult();
        if (barcode == null)
        {
            throw Oops.Bah("条码不存在");
        }
        pdaBillData.BarcodeList.Any(f => f.Barcode.Id == barcode.Id);

        // A product barcode can be verified only once; any existing record with its id stops the
        // scan.
        var barcodeVerified =  App.GetRequiredService<SqlSugarRepository<PrdPartsVerificationRecord>>().IsAny(f=>f.BarcodeId ==barcode.Id);
        if (barcodeVerified)
        {
            throw Oops.Bah("条码已核对");
        }
        
        var ruleByMaterialId = GetRuleByMaterialId(barcode.MaterialId);
        // Stored before the rule count is checked, so it survives the multi-rule error below and
        // is still available to Submit after a rule is picked manually.
        pdaBillData.ExtendArgs["productBarcode"] = barcode.Barcode;
        PrdPartsVerificationRule? fi;
        // Example: two rules exist for the scanned product. The date and product header fields are
        // filled, then an error asks the operator to choose a rule through the rule-number lookup.
        if (ruleByMaterialId.Count > 1)
        {
            var one = App.GetRequiredService<SqlSugarRepository<BdMaterial>>().GetFirst(a=>a.Id ==barcode.MaterialId);
            SetFieldModifyAction(tranId, "ScanHead.Date", DateTime.Now.ToString());
            SetFieldModifyAction(tranId, "ScanHead.Product", one?.Name);
            
            throw Oops.Bah("找到多条配件规则，请手动选择");
        }
        else
        {
            // With no rule for the material, fi is null and the method returns false; with exactly
            // one rule, it goes on to BuildBillData.
            fi = ruleByMaterialId.FirstOrDefault();
            if (fi != null)
            {
                var snVerified =  App.GetRequiredService<SqlSugarRepository<PrdPartsVerificationRecord>>().IsAny(a=>a.BarcodeId  == barcode.Id);
                if (snVerified)
                {
                    throw Oops.Bah("SN已核对配件完成，不允许扫入");
                }
                
            }
            else
            {
                return false;

            }
        }

        return BuildBillData(tranId, fi);
    }

    private bool HandleSelectBillNo(long tranId, string lookupKey, string key, string lookupDataKey)
    {
        var pdaBillData = App.GetService<PdaCacheService>(_serviceProvider).GetBillData(tranId);
        // Choosing a rule number discards all loaded heads, details and barcodes, so switching
        // rules starts from empty. ExtendArgs is not cleared, so a product barcode scanned earlier
        // is kept.
        pdaBillData.SourceHeads.Clear();
        pdaBillData.ScanDetails.Clear();
        pdaBillData.SourceDetails.Clear();
        pdaBillData.BarcodeList.Clear();
        var fi = GetRuleByBillNo(key);
        if (fi == null)
        {
            return false;
        }

        return BuildBillData(tranId, fi);
    }

    private PrdPartsVerificationRule? GetRuleByBillNo(string billNo)
    {
        // IncludesAllFirstLayer loads the first-layer navigations, which BuildBillData reads
        // through Entries and Product. The result is the first rule with this bill number, or
        // null.
        var queryable = App.GetRequiredService<SqlSugarRepository<PrdPartsVerificationRule>>().AsQueryable()
            .IncludesAllFirstLayer()
            .LeftJoin<BdMaterial>((v, m) => m.Id == v.ProductId)
            .Where((v, m) => v.BillNo == billNo);
        return queryable.First();
    }

    private List<PrdPartsVerificationRule> GetRuleByMaterialId(long materialId)
    {
        // Returns every rule whose product is this material; the list is empty when none match.
        var queryable = App.GetRequiredService<SqlSugarRepository<PrdPartsVerificationRule>>().AsQueryable()
            .IncludesAllFirstLayer()
            .LeftJoin<BdMaterial>((v, m) => m.Id == v.ProductId)
            .Where((v, m) => v.ProductId == materialId);
        return queryable.ToList();
    }

    private bool BuildBillData(long tranId, PrdPartsVerificationRule fi)
    {
        var pdaBillData = App.GetService<PdaCacheService>(_serviceProvider).GetBillData(tranId);
        // Entries go through a DataTable and a dictionary list so that Mapster can map them field
        // by field to PdaSourceDetail and then to PdaScanDetail.
        var list = fi.Entries.ToDataTable();
        var toList = list.ToDictionary().Adapt<List<PdaSourceDetail>>().Adapt<List<PdaScanDetail>>();
        var materialRepo = App.GetRequiredService<SqlSugarRepository<BdMaterial>>();
        toList.ForEach(r =>
        {
            // Fresh generated ids keep each DetailId unique. SetDetailValueShow uses these ids as
            // keys into the included-barcode map.
            r.DetailId = $"{ YitIdHelper.NextId()}";
            // MaterialId is a string on the detail; a value that is not numeric makes long.Parse
            // throw and aborts the load.
            var materialId = long.Parse(r.MaterialId);
            var materialAsync = materialRepo
                .GetFirstAsync(f=> f.Id == materialId).GetAwaiter().GetResult();
            // Each rule entry expects exactly one scan, and Submit compares ScanQty with this
            // value.
            r.Qty = 1;
            r.MaterialName = materialAsync.Name;
            r.MaterialNumber = materialAsync.Number;
        });
        pdaBillData.ScanDetails.AddRange(toList);
        // Keeps a single source head; after HandleSelectBillNo clears the heads, one is always
        // added here.
        if (pdaBillData.SourceHeads.Count == 0)
        {
            pdaBillData.SourceHeads.Add(new PdaSourceHead()
            {
                SourceBillNo = fi.BillNo
            });
        }

        // Submit reads this id to reload the rule it records against.
        pdaBillData.ExtendArgs["ruleId"] = fi.Id;
        SetFieldModifyAction(tranId, "ScanHead.Date", fi.CreateTime.ToString());
        SetFieldModifyAction(tranId, "ScanHead.Product", fi.Product.Name);
        SetFieldModifyAction(tranId, "ScanHead.BillNo", fi.BillNo);
        // Header fields are set first so the refreshed display shows the rule date, product name
        // and rule number.
        RefreshShow(tranId);
        return true;
        
    }

    /// <summary>
    /// Example: number M01, name Screw, spec M3 and an empty InventoryShow give the title
    /// "[M01]Screw" and the subtitle "M3". A non-empty inventory text is appended after "||".
    /// </summary>
    public override PdaDetailShowInfo SetDetailValueShow(long tranId,
        Dictionary<string, List<PdaIncludeBarcode>> detailIncludeBarcodes, PdaScanDetail pdaScandDetail)
    {
        PdaDetailShowInfo pdaDetailShowInfo = new PdaDetailShowInfo();
        var invShow = pdaScandDetail["InventoryShow"]?.ToString() ?? "";

        pdaDetailShowInfo.DetailId = pdaScandDetail.DetailId;
        pdaDetailShowInfo.Title = $"[{pdaScandDetail.MaterialNumber}]{pdaScandDetail.MaterialName}";
        pdaDetailShowInfo.SubTitle = !string.IsNullOrEmpty(invShow)
            ? pdaScandDetail.MaterialSpec + "||" + invShow
            : pdaScandDetail.MaterialSpec ?? "";

        pdaDetailShowInfo.ScanQty = pdaScandDetail.ScanQty;
        pdaDetailShowInfo.Qty = pdaScandDetail.Qty;
        pdaDetailShowInfo.IsNew = pdaScandDetail.IsNew;
        if (detailIncludeBarcodes.ContainsKey(pdaScandDetail.DetailId))
        {
            var ids = detailIncludeBarcodes[pdaScandDetail.DetailId]?.ToList();
            // Include barcodes are the DetailIds of the barcodes bound to this detail; a missing
            // key or null list leaves them empty.
            var includeBarcodeDetailIds = ids?.Select(r => r.PdaBarcode.DetailId).ToList();
            if (includeBarcodeDetailIds != null)
            {
                var models = includeBarcodeDetailIds.ToList();
                if (models.Any())
                {
                    pdaDetailShowInfo.IncludeBarcodes.AddRange(models);
                }
            }
        }

        return pdaDetailShowInfo;
    }

    public override void Initialization()
    {
        // Both inserts are at index 0, so PdaScanBomVerificationOperation ends up first, then
        // PdaScanBomVerificationBarcodeOperation, then any operations already present.
        Config.BillParams.ScanBarcodeOperations.Insert(0,
            App.GetService<PdaScanBomVerificationBarcodeOperation>());
        Config.BillParams.ScanBarcodeOperations.Insert(0,
            App.GetService<PdaScanBomVerificationOperation>(_serviceProvider));
        base.Initialization();
    }

    protected override Dictionary<long, PdaBarcodeInfo> GetSubmitWriteBackBillInfo(long tranId,
        PdaSubmitMessage pdaSubmitMessage, Dictionary<string, PdaSummaryInfo> summaryDetails)
    {
        throw new NotSupportedException();
    }

    public override List<PdaScanDetail> GetTotalShowDetails(long tranId, List<PdaScanDetail> scanDetails)
    {
        // In make-bill mode the details are shown unmerged.
        if (Config.BillParams.IsMakeBill)
        {
            return scanDetails;
        }

        List<PdaScanDetail> total = new();
        foreach (var scanDetail in scanDetails)
        {
            // Merges rows by MaterialId. Example: two rows of one material, with Qty 1 and ScanQty
            // 1 and 0, become one row with Qty 2 and ScanQty 1.
            if (total.Exists(r => r.MaterialId == scanDetail.MaterialId))
            {
                var item = total.FirstOrDefault(r => r.MaterialId == scanDetail.MaterialId);
                item.Qty += scanDetail.Qty;
                item.ScanQty += scanDetail.ScanQty;
            }
            else
            {
                // Adapt creates a copy, so the sums above change only the display rows and not the
                // cached scan details.
                total.Add(scanDetail.Adapt<PdaScanDetail>());
            }
        }

        // When the flag is set, every row whose ScanQty has reached Qty is removed; only unfinished
        // rows remain.
        var isShowZero = PdaCacheService.GetBillData(tranId).IsHideFinishScanQty;
        if (isShowZero)
        {
            // ToList is taken before removing so the list is not changed while it is being
            // enumerated.
            total.Where(detail => (detail.ScanQty >= detail.Qty))
                .ToList()
                .ForEach(r => { total.Remove(r); });
        }

        return total;
    }

    public override void BeforeScanBarcode(long tranId, BarBarcode barcode, PdaScanHead scanHead,
        List<PdaScanDetail> scanDetails, PdaBillStockInfo stockInfo, List<PdaBarcode> barcodeList)
    {
        var billData = App.GetService<PdaCacheService>(_serviceProvider).GetBillData(tranId);

        base.BeforeScanBarcode(tranId, barcode, scanHead, scanDetails, stockInfo, barcodeList);
    }

    public override string Submit(long tranId, PdaBillData billData, bool isRepeat, ExtensionObject properties)
    {
        var proxy = App.GetService<PdaCacheService>(_serviceProvider);
        // Any mismatch in either direction blocks submission. For example, a detail with Qty 1 and
        // ScanQty 0 is still open.
        if (billData.ScanDetails.Any(f=>f.ScanQty != f.Qty))
        {
            throw Oops.Bah("配件还未核对完成");
        }

        var ruleId = Convert.ToInt64(billData.ExtendArgs["ruleId"]);
        var rule = App.GetRequiredService<SqlSugarRepository<PrdPartsVerificationRule>>().GetById(ruleId);
        if (rule == null)
        {
            throw Oops.Bah("配件还未核对完成");
        }
        // When no product barcode was stored, an empty string is looked up, productBar is null,
        // the duplicate check is skipped and the record's BarcodeId is null.
        var productBarcode =  billData.ExtendArgs.GetValueOrDefault("productBarcode")?.ToString() ?? "";
        var productBar = App.GetRequiredService<SqlSugarRepository<BdBarcode>>().GetFirst(f=>f.Barcode == productBarcode);
        // Repeats the scan-time check because another device may have recorded the same product
        // barcode since it was scanned.
        var barcodeVerified = productBar != null && App.GetRequiredService<SqlSugarRepository<PrdPartsVerificationRecord>>().IsAny(f=> f.BarcodeId == productBar.Id);
        if (barcodeVerified)
        {
            throw Oops.Bah("条码已核对");
        }
        var id = YitIdHelper.NextId();
        var prdPartsVerificationRecord = new PrdPartsVerificationRecord
        {
            Id = id,
            CreateTime = DateTime.Now,
            CreateUserId = _userManager.UserId,
            CreateUserName = _userManager.RealName,
            ProductId = rule.ProductId,
            RuleId = rule.Id,
            BarcodeId = productBar?.Id,
            Entries = new List<PrdPartsVerificationBarcodeRecord>()
        };
        // One entry is added per scanned barcode, carrying that barcode's quantity and the current
        // user and time.
        foreach (var barcode in billData.BarcodeList)
        {
            prdPartsVerificationRecord.Entries.Add(new PrdPartsVerificationBarcodeRecord
            {
                Id = id,
                BarcodeId = barcode.Barcode.Id,
                OpUserId = _userManager.UserId,
                VerificationTime = DateTime.Now,
                Qty = barcode.Barcode.Qty
            });
        }
        
        // Blocks on the async save and returns an empty message; any failure in the save
        // propagates to the caller.
        App.GetRequiredService<PrdPartsVerificationRecordService>().AddAsync(prdPartsVerificationRecord).GetAwaiter().GetResult();
        return "";
    }

    public override PdaSubmitMessage CheckBill(long tranId, string destKey, string saveInterId)
    {
        // Checking a bill is not part of this model's flow.
        throw new NotSupportedException();
    }

    public override PdaFindSourceInfo GetBarcodeFindSourceInfo(long tranId, BarBarcode barcode)
    {
        // Source lookup by barcode is not used; sources come only from SelectLookupData.
        throw new NotSupportedException();
    }

    protected override void HandleSaveBillParamLogExtra(long tranId, PdaSaveBillParamLog paramLog,
        DataTable submitTable)
    {
        // No save-parameter log is produced, since no submit table is built.
        throw new NotSupportedException();
    }

    public override bool SetLookupValueAction(long tranId, DataTable table, string lookupKey, string lookupDataKey)
    {
        return base.SetLookupValueAction(tranId, table, lookupKey, lookupDataKey);
    }

    #region 单据结构配置

    /// <summary>
    /// The header has an editable date, a read-only product and a rule-number lookup. That lookup
    /// writes to ScanHead.BillNo, which SelectLookupData routes to HandleSelectBillNo.
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// Expression-bodied, so each read builds a new column list.
        /// </summary>
        public List<PdaColumn> DestHead =>
            new List<PdaColumn>
            {
                new()
                {
                    Fieldname = "date",
                    Caption = L.Text["日期"],
                    Type = "date",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.Date"
                },
                new()
                {
                    Fieldname = "product",
                    Caption = L.Text["产品"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.Product"
                },
                new()
                {
                    Fieldname = "billNo",
                    Caption = L.Text["规则编码"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLookup
                    {
                        LookupKey = "BillNo",
                        LookupDataKey = "ScanHead.BillNo",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new("Id", "Id"),
                            new("BillNo", "BillNo")
                        }
                    },
                    FieldDataKey = "ScanHead.BillNo"
                },
            };

        /// <summary>
        /// Only scanQty is editable among the barcode columns; it is bound to BarcodeList.ScanQty.
        /// </summary>
        public List<PdaColumn> Barcode => new List<PdaColumn>
        {
            new()
            {
                Fieldname = "id",
                Caption = L.Text["条形码内码"],
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new()
            {
                Fieldname = "barcode",
                Caption = L.Text["条形码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "materialNumber",
                Caption = L.Text["物料代码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "materialName",
                Caption = L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "scanQty",
                Caption = L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "BarcodeList.ScanQty"
            }
        };

        /// <summary>
        /// The destination key equals the value that HandleLookupKey returns, so the link and the
        /// lookups refer to the same rule data.
        /// </summary>
        public PdaBillLink BillLink => new PdaBillLink()
        {
            SourceKey = "",
            SourceTitle = "",
            DestKey = "PrdPartsVerificationRule",
            DestTitle = "配件核对",
            Rob = 1
        };

        public List<PdaColumn> BillDetail { get; }
    }

    #endregion
}
