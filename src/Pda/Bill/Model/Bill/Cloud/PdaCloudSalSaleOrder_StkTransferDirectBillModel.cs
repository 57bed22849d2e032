/*
 * Builds the PDA bill model that creates a K3Cloud direct transfer bill from a sales order, moving
 * scanned barcodes out of their own stock into a chosen destination stock. Compared with the sales
 * outbound model, the destination stock runs through the whole flow. BillParams adds the Dc*
 * fields to the summary fields, the barcode grid lets the user pick both stocks, and
 * SetSubmitRowValue writes them to the source and destination columns. BeforeScanBarcode rejects a
 * barcode that has no stock, that is scanned before a destination is chosen, or whose stock and
 * location both equal the destination. Initialization runs the base first and then sets head
 * defaults, and CreateSubmitTable and SetSubmitRowValue must share exact column names.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Core.Entity;
using Furion.FriendlyException;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

public class PdaCloudSalSaleOrder_StkTransferDirectBillModel : PdaCloudBillModelBase
{
    /// <summary>
    /// Each instance gets its own schema and parameter objects from the nested classes below, and
    /// the whole configuration can be replaced through the setter.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };


    public PdaCloudSalSaleOrder_StkTransferDirectBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
    {
    }

    /// <summary>
    /// The part in parentheses repeats the RuleId set in BillParams
    /// ("SaleOrder-StkTransferDirect").
    /// </summary>
    public override string Key => "SAL_SaleOrder_STK_TransferDirect(SaleOrder-StkTransferDirect)";

    /// <summary>
    /// Every name written here must exist in CreateSubmitTable, or the DataRow indexer throws.
    /// Unlike the outbound model, the entry is FBillEntry, no department is written, and billData
    /// is not read.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // A null scan date is stored as DBNull.Value; the entry's produce and expiry dates below
        // are handled the same way.
        newRow["FDate"] = scanHead.Date == null ? DBNull.Value : scanHead.Date.Value;

        // The source stock and location come from the barcode's own stock values in the summary,
        // and the destination comes from the Dc* values. For example, a line moved from stock A
        // into stock B writes A to FSrcStockId and B to FDestStockId.
        newRow["[FBillEntry].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
        newRow["[FBillEntry].FSrcStockId.FNumber"] = summaryInfo.Values.StockNumber;
        newRow["[FBillEntry].FSrcStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;

        // DcStockNumber and DcStockLocId are available on the summary values because BillParams
        // adds the Dc* fields to SummaryBillFields.
        newRow["[FBillEntry].FDestStockId.FNumber"] = summaryInfo.Values.DcStockNumber;
        newRow["[FBillEntry].FDestStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.DcStockLocId;

        // FQty holds the summary entry's scan quantity in a decimal column.
        newRow["[FBillEntry].FQty"] = summaryInfo.ScanQty;
        newRow["[FBillEntry].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        newRow["[FBillEntry].FProduceDate"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate.Value;
        newRow["[FBillEntry].FExpiryDate"] = summaryInfo.Values.ExpiryDate == null ? DBNull.Value : summaryInfo.Values.ExpiryDate.Value;
        newRow["[FBillEntry].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;

        // Serial numbers and related barcode ids come from base helpers. The source order and
        // entry ids travel in underscore-wrapped columns next to the bill fields.
        newRow["[FBillEntry].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
        newRow["[FBillEntry]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
        newRow["[FBillEntry]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
        newRow["[FBillEntry]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// Only the date and quantity columns are typed; the rest default to string. The source and
    /// destination stock columns must stay paired with the names SetSubmitRowValue writes.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        DataTable dataTable = new DataTable();
        dataTable.Columns.AddRange(new DataColumn[]
        {
            new DataColumn("FDate",typeof(DateTime)),

            new DataColumn("[FBillEntry].FMaterialId.FNumber") ,
            new DataColumn("[FBillEntry].FSrcStockId.FNumber") ,
            new DataColumn("[FBillEntry].FSrcStockLocId.{stockLoc}.FNumber") ,

            new DataColumn("[FBillEntry].FDestStockId.FNumber") ,
            new DataColumn("[FBillEntry].FDestStockLocId.{stockLoc}.FNumber") ,

            new DataColumn("[FBillEntry].FQty",typeof(decimal)),

            new DataColumn("[FBillEntry].FLot.FNumber"),
            new DataColumn("[FBillEntry].FProduceDate",typeof(DateTime)),
            new DataColumn("[FBillEntry].FExpiryDate",typeof(DateTime)),
            new DataColumn("[FBillEntry].FAuxPropId.{auxProp}.FNumber"),

            new DataColumn("[FBillEntry].<FSerialSubEntity>.FSerialNo"),
            new DataColumn("[FBillEntry]._SourceBillId_"),
            new DataColumn("[FBillEntry]._SourceBillEntryId_"),
            new DataColumn("[FBillEntry]._RelateData_")
        });
        return dataTable;
    }

    /// <summary>
    /// The base initialization runs first. Only the in-organization fields (orgId, orgNumber,
    /// orgName) are set here; the out-organization fields shown in DestHead are not set.
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);

        // DateTime.Now.Date keeps today's local date with the time set to midnight.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);

        // If there are no organizations, the org fields stay as they were. If there are several,
        // only the first one returned is used.
        var orgs = GetUserCloudOrgs(billData.TranId);
        if (orgs.Count > 0)
        {
            var org = orgs.First();
            SetScanHeadValue(billData.TranId, "orgId", org.OrgId);
            SetScanHeadValue(billData.TranId, "orgNumber", org.OrgNumber);
            SetScanHeadValue(billData.TranId, "orgName", org.OrgName);
        }
    }

    /// <summary>
    /// Runs the base checks first, then three rules of its own in order. Each rule throws the
    /// exception built by Oops.Bah with a localized message, and two of them put the barcode text
    /// into it.
    /// </summary>
    public override void BeforeScanBarcode(long tranId, BarBarcode barcode, PdaScanHead scanHead, List<PdaScanDetail> scanDetails, PdaBillStockInfo stockInfo, List<PdaBarcode> barcodeList)
    {
        base.BeforeScanBarcode(tranId, barcode, scanHead, scanDetails, stockInfo, barcodeList);
        // A barcode whose StockId is empty or "0" has no stock to transfer from, so it is rejected
        // before the destination is even looked at.
        if (string.IsNullOrEmpty(barcode.StockId) || barcode.StockId == "0")
        {
            throw Oops.Bah(L.Text["[{0}]条码没有仓库信息!", barcode.Barcode]);
        }
        // stockInfo holds the destination stock chosen on the device. Without it the scan stops
        // here, before any comparison with the barcode's stock.
        if (string.IsNullOrEmpty(stockInfo.StockId))
        {
            throw Oops.Bah(L.Text["请先选择调入仓库!"]);
        }
        // A barcode is rejected only when both StockId and StockLocId match the destination. Stock
        // 5, location 12 into stock 5, location 13 is allowed, while stock 5, location 12 into
        // that same stock and location throws.
        if (barcode.StockId == stockInfo.StockId && barcode.StockLocId == stockInfo.StockLocId)
        {
            throw Oops.Bah(L.Text["[{0}]条码仓库不能和调入仓库一致!", barcode.Barcode]);
        }
    }
    class BillParams : PdaCloudBillModelParams
    {
        /// <summary>
        /// Sets OpType to BarOpType.D, sets the first stock type to Select, and sets the rule id
        /// that Key echoes.
        /// </summary>
        public BillParams()
        {
            this.OpType = Core.Enum.BarOpType.D;
            this.FirstStockType = FirstStockType.Select;
            this.RuleId = "SaleOrder-StkTransferDirect";
            //加下调入仓库到单据
            this.SummaryBillFields.AddRange(new List<PdaSummaryBillField>
            {
                new PdaSummaryBillField{ FieldName="DcStockId"},
                new PdaSummaryBillField{ FieldName="DcStockNumber"},
                new PdaSummaryBillField{ FieldName="DcStockName"},
                new PdaSummaryBillField{ FieldName="DcStockLocId"},
                new PdaSummaryBillField{ FieldName="DcStockLocNumber"},
                new PdaSummaryBillField{ FieldName="DcStockLocName"}
            });
        }
    }
    class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// Both organization lookups are read-only, so the date is the only editable head field.
        /// The out-organization lookup maps into OutOrgId, OutOrgNumber and OutOrgName, which this
        /// model's initialization never sets.
        /// </summary>
        public List<PdaColumn> DestHead => new List<PdaColumn>
        {
            new PdaColumn
            {
                Fieldname="outOrgName",
                Caption=L.Text["调出组织"],
                Type="lookup",
                Readonly=true,
                IsShow=true,
                Lookup=new PdaLookup
                {
                    LookupKey="ORG_Organizations",
                    LookupDataKey="ScanHead.OutOrgName",
                    LookupMappings=new List<PdaLookupMapping>
                    {
                        new PdaLookupMapping("OutOrgId","FID"),
                        new PdaLookupMapping("OutOrgNumber","FNumber"),
                        new PdaLookupMapping("OutOrgName","FName")
                    }
                }
            },
            new PdaColumn
            {
                Fieldname="orgName",
                Caption=L.Text["调入组织"],
                Type="lookup",
                Readonly=true,
                IsShow=true,
                Lookup=new PdaLookup
                {
                    LookupKey="ORG_Organizations",
                    LookupDataKey="ScanHead.OrgName",
                    LookupMappings=new List<PdaLookupMapping>
                    {
                        new PdaLookupMapping("OrgId","FID"),
                        new PdaLookupMapping("OrgNumber","FNumber"),
                        new PdaLookupMapping("OrgName","FName")
                    }
                }
            },
            new PdaColumn
            {
                 Fieldname="date",
                 Caption=L.Text["日期"],
                 Type ="date",
                 Readonly=false,
                 IsShow=true,
                 Lookup=null,
                 FieldDataKey="ScanHead.Date"
            }
        };

        /// <summary>
        /// The stockName and dcStockName lookups both use BD_StockStockLoc, so one pick fills a
        /// stock and its location together. The first pick goes into the barcode's Stock* fields
        /// and the second into the Dc* fields, and the read-only location name columns change only
        /// through these picks. Apart from those two lookups, scanQty is the only editable column,
        /// and it is bound to BarcodeList.ScanQty.
        /// </summary>
        public List<PdaColumn> Barcode => new List<PdaColumn>
        {
            new PdaColumn
            {
                 Fieldname="id",
                 Caption=L.Text["条形码内码"],
                 Type = "string",
                 Readonly=true,
                 IsShow=false,
                 Lookup=null
            },
            new PdaColumn
            {
                 Fieldname="barcode",
                 Caption=L.Text["条形码"],
                 Type = "string",
                 Readonly=true,
                 IsShow=true,
                 Lookup=null
            },
            new PdaColumn
            {
                 Fieldname="materialNumber",
                 Caption=L.Text["物料代码"],
                 Type = "string",
                 Readonly=true,
                 IsShow=true,
                 Lookup=null
            },
            new PdaColumn
            {
                 Fieldname="materialName",
                 Caption=L.Text["物料名称"],
                 Type = "string",
                 Readonly=true,
                 IsShow=true,
                 Lookup=null
            },
            new PdaColumn
            {
                Fieldname="stockName",
                Caption=L.Text["调出仓库名称"],
                Type = "lookup",
                Readonly=false,
                IsShow=true,
                Lookup=new PdaLookup
                {
                    LookupKey="BD_StockStockLoc",
                    LookupDataKey="BarcodeList.StockName",
                    LookupMappings=new List<PdaLookupMapping>
                    {
                        new PdaLookupMapping("StockId","StockId"),
                        new PdaLookupMapping("StockNumber","StockNumber"),
                        new PdaLookupMapping("StockName","StockName"),
                        new PdaLookupMapping("StockLocId","StockLocId"),
                        new PdaLookupMapping("StockLocNumber","StockLocNumber"),
                        new PdaLookupMapping("StockLocName","StockLocName")
                    }
                }
            },
            new PdaColumn
            {
                Fieldname="stockLocName",
                Caption=L.Text["调出仓位名称"],
                Type = "string",
                Readonly=true,
                IsShow=true,
                Lookup=null,
            },
            new PdaColumn
            {
                Fieldname="dcStockName",
                Caption=L.Text["调入仓库名称"],
                Type = "lookup",
                Readonly=false,
                IsShow=true,
                Lookup=new PdaLookup
                {
                    LookupKey="BD_StockStockLoc",
                    LookupDataKey="BarcodeList.DcStockName",
                    LookupMappings=new List<PdaLookupMapping>
                    {
                        new PdaLookupMapping("DcStockId","StockId"),
                        new PdaLookupMapping("DcStockNumber","StockNumber"),
                        new PdaLookupMapping("DcStockName","StockName"),
                        new PdaLookupMapping("DcStockLocId","StockLocId"),
                        new PdaLookupMapping("DcStockLocNumber","StockLocNumber"),
                        new PdaLookupMapping("DcStockLocName","StockLocName")
                    }
                }
            },
            new PdaColumn
            {
                Fieldname="dcStockLocName",
                Caption=L.Text["调入仓位名称"],
                Type = "string",
                Readonly=true,
                IsShow=true,
                Lookup=null,
            },
            new PdaColumn
            {
                 Fieldname="scanQty",
                 Caption=L.Text["数量"],
                 Type = "number",
                 Readonly=false,
                 IsShow=true,
                 Lookup=null,
                 FieldDataKey="BarcodeList.ScanQty"
            },
            new PdaColumn
            {
                 Fieldname="qty",
                 Caption=L.Text["条码数量"],
                 Type = "number",
                 Readonly=true,
                 IsShow=true,
                 Lookup=null
            }
        };

        /// <summary>
        /// Ties the SAL_SaleOrder source form to the STK_TransferDirect destination form, with the
        /// captions shown for each.
        /// </summary>
        public PdaBillLink BillLink => new PdaBillLink
        {
            SourceKey = "SAL_SaleOrder",
            SourceTitle = L.Text["销售订单"],
            DestKey = "STK_TransferDirect",
            DestTitle = L.Text["直接调拨单"],
            Rob = 1
        };

        public List<PdaColumn> BillDetail { get; }
    }


}
