/*
 * Configures and drives a PDA stock-transfer bill whose target document type defaults to SCRKDBD,
 * built on the shared stock-transfer model. Initialization replaces the barcode scan operations,
 * and BillDataInitialization fills the header's target bill type, then overrides it with a choice
 * saved under the "destBillType" user-config key, which LocalBillLookupSelect writes whenever that
 * lookup is used. Each scan first passes BeforeMatchingBarcode, which demands a destination area
 * and rejects a source equal to the destination. It then passes AfterMatchingBarcode, which copies
 * the header's source and destination area and location onto every barcode of the matched detail.
 * The per-transaction ScanHead dictionary is the state all these steps read and write.
 */
using System;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.LocalBill.Bill._StkTransfer;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Pda.Scan.LocalBill;
using Lanvirex.Application.Pda.Scan.Proj;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkTransfer_SCRKDBD;

/// <summary>
/// 生產入庫調撥單
/// <para>業務類型：調撥.庫存調拨</para>
/// <para>調入：指定调入库区库位，整单调入调入库区库位，表头输入</para>
/// <para>調出：自动拆单，按明细中调出库区库位相同的拆分</para>
/// <para>單據類型：自动判断，整单自动分配【生產入庫調撥單】</para>
/// </summary>
public class PdaLocalBillStkTransfer_SCRKDBDModel : PdaLocalBillStkTransferModel
{
    /// <summary>
    /// Matches the last segment of this file's namespace.
    /// </summary>
    public override string Key { get; } = "_StkTransfer_SCRKDBD";

    /// <summary>
    /// SummaryOperationFields pair a dotted path on the scanned data with the scan field name it is
    /// read from. SummaryBillFields carry the source and destination area and location ids, numbers
    /// and names on each summary row, next to the material, batch, shelf-life and source-bill
    /// fields.
    /// </summary>
    public override PdaLocalBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new ProjPdaSchema(),
        BillParams = new PdaLocalBillModelParams
        {
            IsOverSourceQty = true,
            IsOverSourceItem = true,
            // 單据头默认条码解析
            SummaryOperationFields = new List<PdaLocalBillSummaryOperationField>{
                new PdaLocalBillSummaryOperationField{ FieldName = "Material.Number", ScanFieldName = "MaterialNumber" },
                new PdaLocalBillSummaryOperationField{ FieldName = "BatchNo", ScanFieldName = "BatchNo" },
                new PdaLocalBillSummaryOperationField{ FieldName = "SrcWhArea.Number", ScanFieldName = "SrcWhAreaNumber" },
                new PdaLocalBillSummaryOperationField{ FieldName = "SrcWhLoc.Number", ScanFieldName = "SrcWhLocNumber" }
            },
            SummaryBillFields = new List<PdaLocalBillSummaryBillField>
            {
                new PdaLocalBillSummaryBillField { FieldName = "MaterialId" },
                new PdaLocalBillSummaryBillField { FieldName = "MaterialNumber" },
                new PdaLocalBillSummaryBillField { FieldName = "MaterialName" },
                new PdaLocalBillSummaryBillField { FieldName = "UnitId" },
                new PdaLocalBillSummaryBillField { FieldName = "UnitNumber" },
                new PdaLocalBillSummaryBillField { FieldName = "UnitName" },
                new PdaLocalBillSummaryBillField { FieldName = "BatchNo" },
                new PdaLocalBillSummaryBillField { FieldName = "ProduceDate" },
                new PdaLocalBillSummaryBillField { FieldName = "ExpPeriod" },
                new PdaLocalBillSummaryBillField { FieldName = "ExpUnit" },
                new PdaLocalBillSummaryBillField { FieldName = "ExpiryDate" },

                new PdaLocalBillSummaryBillField { FieldName = "SrcWhAreaId" },
                new PdaLocalBillSummaryBillField { FieldName = "SrcWhAreaNumber" },
                new PdaLocalBillSummaryBillField { FieldName = "SrcWhAreaName" },
                new PdaLocalBillSummaryBillField { FieldName = "SrcWhLocId" },
                new PdaLocalBillSummaryBillField { FieldName = "SrcWhLocNumber" },
                new PdaLocalBillSummaryBillField { FieldName = "SrcWhLocName" },

                new PdaLocalBillSummaryBillField { FieldName = "DestWhAreaId" },
                new PdaLocalBillSummaryBillField { FieldName = "DestWhAreaNumber" },
                new PdaLocalBillSummaryBillField { FieldName = "DestWhAreaName" },
                new PdaLocalBillSummaryBillField { FieldName = "DestWhLocId" },
                new PdaLocalBillSummaryBillField { FieldName = "DestWhLocNumber" },
                new PdaLocalBillSummaryBillField { FieldName = "DestWhLocName" },

                new PdaLocalBillSummaryBillField { FieldName = "SrcBillId" },
                new PdaLocalBillSummaryBillField { FieldName = "SourceBillEntryId" },
                new PdaLocalBillSummaryBillField { FieldName = "SrcBillKey" }
            }
        }
    };

    /// <summary>
    /// The provider reaches the base model, which exposes it as ServiceProvider; Initialization
    /// passes it to each scan operation it creates.
    /// </summary>
    public PdaLocalBillStkTransfer_SCRKDBDModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override void Initialization()
    {
        // The base runs first, so the Clear below removes whatever scan operations it registered,
        // and the NoStock setting overrides any value the base chose.
        base.Initialization();

        // 清空
        Config.BillParams.ScanBarcodeOperations.Clear();

        // Operations are added in this order: the area operation specific to this bill, then the
        // generic barcode operation, then the source-bill operation.
        Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaScanLocalBillWhAreaOperation_SCRKDBD(ServiceProvider));
        Config.BillParams.ScanBarcodeOperations.Add(new PdaLocalBillScanBarcodeOperation(ServiceProvider));
        Config.BillParams.ScanBarcodeOperations.Add(new PdaLocalBillScanSourceBillOperation(ServiceProvider));

        // Assigned after base.Initialization, so this value wins over the base's setting.
        Config.BillParams.FirstStockType = FirstStockType.NoStock;
    }

    /// <summary>
    /// 单据数据初始化
    /// </summary>
    /// <param name="pdaData"></param>
    public override void BillDataInitialization(IPdaData pdaData)
    {
        // Base initialization runs first so that the header data exists before the default type is
        // written into it.
        base.BillDataInitialization(pdaData);

        var data = GetPdaData(pdaData.TranId);

        // The defaults are written unconditionally; the saved user choice below replaces them only
        // when one exists.
        SetScanHeadValue(data.TranId, "DestBillType", "SCRKDBD");
        SetScanHeadValue(data.TranId, "DestBillTypeName", "生产入库调拨单");

        var show = GetPdaShow(pdaData.TranId);

        // 修改现存量访问
        show.CellAttributes.Add(new PdaCellAttributes("stock", true, false));

        // Reads with the same key and type that LocalBillLookupSelect writes with. The .Result
        // call blocks until the asynchronous read finishes, because this method is synchronous.
        var userConfig = GetUserConfig<Config_StkTransfer_ZJDBD>("destBillType").Result;
        // With no saved config, or a saved config without a header, the SCRKDBD defaults set above
        // stay in place.
        if (userConfig != null && userConfig.ScanHead != null)
        {
            // Only the two bill-type values are restored from the saved header, even though the
            // whole header was stored.
            SetScanHeadValue(pdaData.TranId, "DestBillType", userConfig.ScanHead["DestBillType"]);
            SetScanHeadValue(pdaData.TranId, "DestBillTypeName", userConfig.ScanHead["DestBillTypeName"]);
        }

        // Called last so the display reflects both the defaults and any restored choice.
        RefreshShow(pdaData.TranId);
    }

    /// <summary>
    /// <para>扫描条码之前</para>
    /// </summary>
    protected override void BeforeMatchingBarcode(long tranId, BdBarcode barcode)
    {
        // Runs before the barcode is matched to a detail, so throwing here rejects the scan before
        // anything is recorded.
        base.BeforeMatchingBarcode(tranId, barcode);

        var scanHead = GetPdaData(tranId);

        // A destination area is required for every scan, whether or not the barcode carries its
        // own area.
        if (IsEmptyValue(scanHead.ScanHead["DestWhAreaId"]))
        {
            throw Oops.Bah(L.Text["请先选择调入库区"]);
        }

        // A WhAreaId of null or 0 means the barcode has no area of its own, so the source must
        // come from the header's source lookup.
        if (barcode.WhAreaId == null || barcode.WhAreaId == 0)
        {
            if (IsEmptyValue(scanHead.ScanHead["SrcWhAreaId"]))
            {
                throw Oops.Bah(L.Text["请先选择调出库区"]);
            }

            // The scan is rejected only when both area and location are equal; a null on either
            // side compares as "". Example: destination area 5, location 7 and source area 5,
            // location 7 gives "5"=="5" and "7"=="7", so the scan is rejected, but source location
            // 8 is allowed.
            if ((scanHead.ScanHead["DestWhAreaId"]?.ToString() ?? "") == (scanHead.ScanHead["SrcWhAreaId"]?.ToString() ?? "")
                && (scanHead.ScanHead["DestWhLocId"]?.ToString() ?? "") == (scanHead.ScanHead["SrcWhLocId"]?.ToString() ?? ""))
            {
                throw Oops.Bah(L.Text["调拨单调入调出库位相同,请重新选择调入库位"]);
            }
        }
        else
        {
            // The barcode's own area is the source here. A null WhLocId on the nullable id prints
            // as "", so a barcode with no location in area 5 is rejected when the header
            // destination is area 5 with no location.
            if ((scanHead.ScanHead["DestWhAreaId"]?.ToString() ?? "") == barcode.WhAreaId.ToString()
                && (scanHead.ScanHead["DestWhLocId"]?.ToString() ?? "") == barcode.WhLocId.ToString())
            {
                throw Oops.Bah(L.Text["调拨单调入调出库位相同,请重新选择调入库位"]);
            }
        }
    }

    /// <summary>
    /// 條碼匹配之後
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="pdaBarcode"></param>
    protected override void AfterMatchingBarcode(long tranId, PdaLocalBillBarcode pdaBarcode)
    {
        // The base runs first so the barcode is already placed in BarcodeList and
        // DetailIncludeBarcodes before they are searched below.
        base.AfterMatchingBarcode(tranId, pdaBarcode);
        var data = GetPdaData(tranId);

        // Takes the first entry in BarcodeList with the same detail id. First throws if none
        // exists, so the base call must have added at least one.
        var matchingPdaBarcode = data.BarcodeList.First(r => r.DetailId == pdaBarcode.DetailId);

        // 存储明细所有条码
        var detailPdaBarcodeList = new List<PdaLocalBillBarcode>();
        // Gathers the barcode of every entry, across all groups, that belongs to the same detail
        // as the scanned one.
        foreach (var item in data.DetailIncludeBarcodes)
        {
            foreach (var barcode in item.Value)
            {
                if (barcode.PdaBarcode.DetailId == pdaBarcode.DetailId)
                {
                    detailPdaBarcodeList.Add(barcode.PdaBarcode);
                }
            }
        }

        // When the matched barcode carries an area, it overwrites the header source, so later
        // scans without an area inherit this location. This reads WhArea with no null check, so
        // it must be loaded whenever WhAreaId is set; a missing WhLoc leaves the location empty.
        // Otherwise the header source chosen by lookup is kept.
        if (!IsEmptyValue(matchingPdaBarcode.Barcode.WhAreaId))
        {
            data.ScanHead["SrcWhAreaId"] = matchingPdaBarcode.Barcode.WhAreaId;
            data.ScanHead["SrcWhAreaNumber"] = matchingPdaBarcode.Barcode.WhArea.Number;
            data.ScanHead["SrcWhAreaName"] = matchingPdaBarcode.Barcode.WhArea.Name;
            data.ScanHead["SrcWhLocId"] = matchingPdaBarcode.Barcode.WhLocId;
            data.ScanHead["SrcWhLocNumber"] = matchingPdaBarcode.Barcode.WhLoc?.Number;
            data.ScanHead["SrcWhLocName"] = matchingPdaBarcode.Barcode.WhLoc?.Name;
            data.ScanHead["SrcWhAreaLoc"] = $"{matchingPdaBarcode.Barcode.WhArea.Name}[{matchingPdaBarcode.Barcode.WhLoc?.Name}]";
        }

        // Rewrites the locations on every barcode of the detail with the header's current values.
        // Earlier scans on that detail therefore lose their previous source and destination if the
        // header changed since; a null header value becomes "".
        foreach (var item in detailPdaBarcodeList)
        {
            item.CalcBarcode.SrcWhAreaId = data.ScanHead["SrcWhAreaId"]?.ToString() ?? "";
            item.CalcBarcode.SrcWhAreaNumber = data.ScanHead["SrcWhAreaNumber"]?.ToString() ?? "";
            item.CalcBarcode.SrcWhAreaName = data.ScanHead["SrcWhAreaName"]?.ToString() ?? "";
            item.CalcBarcode.SrcWhLocId = data.ScanHead["SrcWhLocId"]?.ToString() ?? "";
            item.CalcBarcode.SrcWhLocNumber = data.ScanHead["SrcWhLocNumber"]?.ToString() ?? "";
            item.CalcBarcode.SrcWhLocName = data.ScanHead["SrcWhLocName"]?.ToString() ?? "";

            item.CalcBarcode.DestWhAreaId = data.ScanHead["DestWhAreaId"]?.ToString() ?? "";
            item.CalcBarcode.DestWhAreaNumber = data.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
            item.CalcBarcode.DestWhAreaName = data.ScanHead["DestWhAreaName"]?.ToString() ?? "";
            item.CalcBarcode.DestWhLocId = data.ScanHead["DestWhLocId"]?.ToString() ?? "";
            item.CalcBarcode.DestWhLocNumber = data.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
            item.CalcBarcode.DestWhLocName = data.ScanHead["DestWhLocName"]?.ToString() ?? "";
        }

        // The barcode found in BarcodeList is stamped separately with the same values, whether or
        // not it is among the collected barcodes.
        matchingPdaBarcode.CalcBarcode.SrcWhAreaId = data.ScanHead["SrcWhAreaId"]?.ToString() ?? "";
        matchingPdaBarcode.CalcBarcode.SrcWhAreaNumber = data.ScanHead["SrcWhAreaNumber"]?.ToString() ?? "";
        matchingPdaBarcode.CalcBarcode.SrcWhAreaName = data.ScanHead["SrcWhAreaName"]?.ToString() ?? "";
        matchingPdaBarcode.CalcBarcode.SrcWhLocId = data.ScanHead["SrcWhLocId"]?.ToString() ?? "";
        matchingPdaBarcode.CalcBarcode.SrcWhLocNumber = data.ScanHead["SrcWhLocNumber"]?.ToString() ?? "";
        matchingPdaBarcode.CalcBarcode.SrcWhLocName = data.ScanHead["SrcWhLocName"]?.ToString() ?? "";

        matchingPdaBarcode.CalcBarcode.DestWhAreaId = data.ScanHead["DestWhAreaId"]?.ToString() ?? "";
        matchingPdaBarcode.CalcBarcode.DestWhAreaNumber = data.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
        matchingPdaBarcode.CalcBarcode.DestWhAreaName = data.ScanHead["DestWhAreaName"]?.ToString() ?? "";
        matchingPdaBarcode.CalcBarcode.DestWhLocId = data.ScanHead["DestWhLocId"]?.ToString() ?? "";
        matchingPdaBarcode.CalcBarcode.DestWhLocNumber = data.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
        matchingPdaBarcode.CalcBarcode.DestWhLocName = data.ScanHead["DestWhLocName"]?.ToString() ?? "";
    }

    /// <summary>
    /// The body is empty and base.VerifySubmit is not called, so the base submit check does not run
    /// for this model.
    /// </summary>
    protected override void VerifySubmit(long tranId)
    {
    }

    /// <summary>
    /// The base call is awaited first, and only afterwards is the header saved, so the saved header
    /// is the state after the base lookup handling returns.
    /// </summary>
    public async override Task<object> LocalBillLookupSelect(PdaLocalBillLookSelectInput input)
    {
        var res = await base.LocalBillLookupSelect(input);

        // Only the bill-type lookup saves the header; the area, location, owner and date lookups
        // do not.
        if (input.LookupDataKey == "ScanHead.DestBillType")
        {
            var data = GetPdaData(input.TranId);
            // Stores the whole header under "destBillType", the key BillDataInitialization reads
            // to restore the bill type for later bills.
            await SetUserConfig(new Config_StkTransfer_ZJDBD() { ScanHead = data.ScanHead }, "destBillType");
        }

        return res;
    }

    /// <summary>
    /// 業務類型：調撥
    /// </summary>
    public class ProjPdaSchema : IPdaLocalBillSchema, IPdaSchema
    {
        /// <summary>
        /// <para>單據明細對象</para>
        /// <para>配置明細顯示字段</para>
        /// <para>接口對象 IPdaSchema：Column List</para>
        /// </summary>
        public List<PdaLocalBillColumn> BillDetail { get; }

        /// <summary>
        /// 表头 - 显示字段
        /// <para>singleGird识别此配置，如果表头字段输入框需要添加查询按钮，则添加【Lookup】节点</para>
        /// </summary>
        public List<PdaLocalBillColumn> DestHead { get; } = new()
        {
            new ()
            {
                // The source and destination lookups both use BdWhAreaLocModel and differ only in
                // the Src or Dest prefix of the header keys they fill. These are the keys
                // BeforeMatchingBarcode checks and AfterMatchingBarcode copies. BillDetail has no
                // initializer, setter or constructor, so it stays null. The bill-type lookup's
                // LookupDataKey "ScanHead.DestBillType" is the value LocalBillLookupSelect tests
                // to decide when to save.
                Fieldname="srcWhAreaLoc",Caption=L.Text["调出库区库位"],Type="lookup",Readonly=false,IsShow=true,
                Lookup = new PdaLocalBillLookup()
                {
                    LookupKey = "BdWhAreaLocModel",
                    LookupDataKey="ScanHead.SrcWhAreaLoc",
                    LookupMappings=new List<PdaLookupMapping>{
                        new PdaLookupMapping("SrcWhAreaId","WhAreaId"),
                        new PdaLookupMapping("SrcWhAreaNumber","WhAreaNumber"),
                        new PdaLookupMapping("SrcWhAreaName","WhAreaName"),
                        new PdaLookupMapping("SrcWhLocId","WhLocId"),
                        new PdaLookupMapping("SrcWhLocNumber","WhLocNumber"),
                        new PdaLookupMapping("SrcWhLocName","WhLocName"),
                        new PdaLookupMapping("SrcWhAreaLoc","WhAreaLoc")
                    }
                }
            },
            new ()
            {
                Fieldname="destWhAreaLoc",Caption=L.Text["调入库区库位"],Type="lookup",Readonly=false,IsShow=true,
                Lookup = new PdaLocalBillLookup()
                {
                    LookupKey = "BdWhAreaLocModel",
                    LookupDataKey="ScanHead.DestWhAreaLoc",
                    LookupMappings=new List<PdaLookupMapping>{
                        new PdaLookupMapping("DestWhAreaId","WhAreaId"),
                        new PdaLookupMapping("DestWhAreaNumber","WhAreaNumber"),
                        new PdaLookupMapping("DestWhAreaName","WhAreaName"),
                        new PdaLookupMapping("DestWhLocId","WhLocId"),
                        new PdaLookupMapping("DestWhLocNumber","WhLocNumber"),
                        new PdaLookupMapping("DestWhLocName","WhLocName"),
                        new PdaLookupMapping("DestWhAreaLoc","WhAreaLoc")
                    }
                }
            },
            new ()
            {
                Fieldname="date",Caption=L.Text["日期"],Type="date",Readonly=false,IsShow=true,
                FieldDataKey="ScanHead.Date"
            },
            new ()
            {
                Fieldname="ownerName",Caption=L.Text["货主"],Type="lookup",Readonly=false,IsShow=true,
                Lookup = new PdaLocalBillLookup
                {
                    LookupKey="BdOwnerModel",
                    LookupDataKey="ScanHead.OwnerName",
                    LookupMappings=new List<PdaLookupMapping>{
                        new("OwnerId","Id"),
                        new("OwnerNumber","Number"),
                        new("OwnerName","Name")
                    },
                    Properties =
                    {
                        // 货主数据来源 自定义业务对象
                        { "EntityName", "StkTransfer" }
                    }
                }
            },
            new ()
            {
                Fieldname="destBillTypeName",Caption=L.Text["单据类型"],Type="lookup",Readonly=false,IsShow=true,
                Lookup = new PdaLocalBillLookup()
                {
                    LookupKey = "BdBillTypeModel",
                    LookupDataKey="ScanHead.DestBillType",
                    LookupMappings=new List<PdaLookupMapping>{
                        new PdaLookupMapping("DestBillType","Number"),
                        new PdaLookupMapping("DestBillTypeName","Name")
                    },
                    Properties =
                    {
                        // 单据类型数据来源 自定义业务对象
                        { "EntityName", "StkTransfer" }, { "Number", "SCRKDBD" }
                    }
                }
            }
        };

        /// <summary>
        /// 扫描条码 - 显示字段
        /// </summary>
        public List<PdaLocalBillColumn> Barcode { get; } = new()
        {
            new() { Fieldname="id",Caption=L.Text["条形码内码"],Type="string",Readonly=true,IsShow=false,Lookup=null },
            new() { Fieldname="barcode",Caption=L.Text["条形码"],Type="string",Readonly=true,IsShow=true,Lookup=null },
            new() { Fieldname="material.Number",Caption=L.Text["物料代码"],Type="string",Readonly=true,IsShow=true,Lookup=null },
            new() { Fieldname="material.Name",Caption=L.Text["物料名称"],Type="string",Readonly=true,IsShow=true,Lookup=null },
            new() { Fieldname="batchNo",Caption=L.Text["批号"],Type="string",Readonly=true,IsShow=true,Lookup=null },

            new() { Fieldname="whAreaName",Caption=L.Text["调出库区名称"],Type="string",Readonly=true,IsShow=true,Lookup=null},
            new() { Fieldname="whLocName",Caption=L.Text["调出仓位名称"],Type="string",Readonly=true,IsShow=true,Lookup=null },
            new() { Fieldname="destWhAreaName",Caption=L.Text["调入库区名称"],Type="string",Readonly=true,IsShow=true,Lookup=null },
            new() { Fieldname="destWhLocName",Caption=L.Text["调入仓位名称"],Type="string",Readonly=true,IsShow=true,Lookup=null },

            new() { Fieldname="scanQty",Caption=L.Text["数量"],Type="number",Readonly=false,IsShow=true,Lookup=null,FieldDataKey="ScanQty" },
            new() { Fieldname="qty",Caption=L.Text["条码数量"],Type="number",Readonly=true,IsShow=true,Lookup=null }
        };

        /// <summary>
        /// 單據來源
        /// </summary>
        public PdaBillLink BillLink { get; } = new()
        {
            SourceKey = "",
            SourceTitle = "",
            DestKey = "StkTransfer",
            DestTitle = L.Text["库存调拨单"],
            Rob = 1
        };
    }

    /// <summary>
    /// Serves as the stored user-config shape for this model under the "destBillType" key, despite
    /// the ZJDBD in its name.
    /// </summary>
    public class Config_StkTransfer_ZJDBD : IModelUserConfig
    {
        /// <summary>
        /// Holds the full header at the moment the bill type was chosen; only DestBillType and
        /// DestBillTypeName are read back.
        /// </summary>
        public PdaLocalBillScanHead ScanHead { get; set; }
    }
}
