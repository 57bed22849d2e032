/*
 * Builds stock-in bills for the cloud backend from PDA scan data. The private BillSchema describes
 * the head fields and barcode columns the device shows, and BillParams sets the operation flags.
 * CreateSubmitTable defines the submit columns, and SetSubmitRowValue fills one row of that table
 * from the scan head and one summary, addressing each column by the same name. The two methods
 * must therefore change together. BillDataInitialization pre-fills the scan head with today's date
 * and the user's first organisation before scanning starts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// Model for the stock-in bill, keyed by FormIdConst.STK_InStock; the serial-number and
/// barcode-relation helpers it uses come from PdaCloudBillModelBase.
/// </summary>
public class PdaCloudStkInStockBillModel(
    IServiceProvider serviceProvider,
    K3CloudInterface k3CloudInterface)
    : PdaCloudBillModelBase(serviceProvider, k3CloudInterface)
{
    /// <summary>
    /// Each model instance gets its own Config, holding one BillSchema and one BillParams created
    /// by the initializer.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    /// <summary>
    /// Same constant as BillLink.DestKey below, so the key and the destination form stay in step.
    /// </summary>
    public override string Key => FormIdConst.STK_InStock;

    /// <summary>
    /// Writes head values and one entry's values into newRow. Every column name used here must
    /// exist in CreateSubmitTable, because the DataRow string indexer throws ArgumentException for
    /// an unknown column.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead,
        PdaSummaryInfo summaryInfo)
    {
        newRow["FStockOrgId.FNumber"] = scanHead["OrgNumber"];
        // FDate is a DateTime column, and a DataRow will not take a plain null, so a missing date
        // is stored as DBNull.Value instead.
        newRow["FDate"] = scanHead.Date != null ? scanHead.Date : DBNull.Value;
        newRow["FSupplierId.FNumber"] = scanHead.SupplierNumber;

        // Columns prefixed with [FInStockEntry] belong to the entry; the three columns above carry
        // no prefix and hold head values.
        newRow["[FInStockEntry].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
        newRow["[FInStockEntry].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
        newRow["[FInStockEntry].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        // ScanQty goes into a decimal column, so a summary with ScanQty 12 yields FRealQty 12 in
        // this row.
        newRow["[FInStockEntry].FRealQty"] = summaryInfo.ScanQty;
        newRow["[FInStockEntry].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        // Produce and expiry dates follow the same rule as FDate: null becomes DBNull.Value
        // because both columns are typed DateTime.
        newRow["[FInStockEntry].FProduceDate"] =
            summaryInfo.Values.ProduceDate != null ? summaryInfo.Values.ProduceDate : DBNull.Value;
        newRow["[FInStockEntry].FExpiryDate"] =
            summaryInfo.Values.ExpiryDate != null ? summaryInfo.Values.ExpiryDate : DBNull.Value;
        newRow["[FInStockEntry].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        // The serial number text is built by the base helper from the summary's data.
        newRow["[FInStockEntry].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);

        // Stores the related barcode ids from the base helper, tying this entry to the barcodes
        // that were summarised into it.
        newRow["[FInStockEntry]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// Returns a fresh, empty table. Columns added without a type default to string, while the
    /// dates and FRealQty are typed so the values written later are converted or rejected by the
    /// DataTable.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        var dataTable = new DataTable();

        dataTable.Columns.AddRange(new[]
        {
            new DataColumn("FStockOrgId.FNumber"),
            new DataColumn("FDate", typeof(DateTime)),
            new DataColumn("FSupplierId.FNumber"),

            new DataColumn("[FInStockEntry].FMaterialId.FNumber"),
            new DataColumn("[FInStockEntry].FStockId.FNumber"),
            new DataColumn("[FInStockEntry].FStockLocId.{stockLoc}.FNumber"),
            new DataColumn("[FInStockEntry].FRealQty", typeof(decimal)),
            new DataColumn("[FInStockEntry].FLot.FNumber"),
            new DataColumn("[FInStockEntry].FProduceDate", typeof(DateTime)),
            new DataColumn("[FInStockEntry].FExpiryDate", typeof(DateTime)),
            new DataColumn("[FInStockEntry].FAuxPropId.{auxProp}.FNumber"),

            new DataColumn("[FInStockEntry].<FSerialSubEntity>.FSerialNo"),


            new DataColumn("[FInStockEntry]._RelateData_"),
        });
        return dataTable;
    }

    /// <summary>
    /// Runs the base initialisation first, then writes defaults into the scan head of this
    /// transaction.
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);

        // DateTime.Now.Date drops the time part, so a bill opened at 15:42 gets that day at 00:00.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);

        // With an empty organisation list the org fields are left unset; otherwise only the first
        // organisation in the list is used.
        var orgsList = GetUserCloudOrgs(billData.TranId);
        if (orgsList.Count > 0)
        {
            var org = orgsList.First();
            SetScanHeadValue(billData.TranId, "orgId", org.OrgId);
            SetScanHeadValue(billData.TranId, "orgNumber", org.OrgNumber);
            SetScanHeadValue(billData.TranId, "orgName", org.OrgName);
        }
    }

    /// <summary>
    /// OpType is set to 入库 and both over-source flags are set to true for every bill of this model.
    /// </summary>
    private class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            OpType = BarOpType.入库;
            IsOverSourceQty = true;
            IsOverSourceItem = true;
        }
    }

    /// <summary>
    /// Schema properties written with =&gt; build a new list or link on each read, so changes made
    /// to a returned list are lost on the next access.
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// Head fields shown on the device. Each lookup pairs scan-head fields with the lookup's
        /// FID, FNumber and FName columns.
        /// </summary>
        public List<PdaColumn> DestHead => new()
        {
            new PdaColumn
            {
                Fieldname = "orgName",
                Caption = L.Text["组织"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = LookupConst.ORG_Organizations,
                    LookupDataKey = "ScanHead.OrgName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("OrgId", "FID"),
                        new("OrgNumber", "FNumber"),
                        new("OrgName", "FName")
                    }
                }
            },

            new PdaColumn
            {
                Fieldname = "date",
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            },
            new PdaColumn
            {
                Fieldname = "supplierName",
                Caption = L.Text["供应商"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = LookupConst.BD_Supplier,
                    LookupDataKey = "ScanHead.SupplierName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("SupplierId", "FID"),
                        new("supplierNumber", "FNumber"),
                        new("SupplierName", "FName")
                    }
                }
            }
        };

        /// <summary>
        /// Barcode grid columns. Only scanQty is editable and bound through FieldDataKey; id is
        /// kept hidden.
        /// </summary>
        public List<PdaColumn> Barcode => new()
        {
            new PdaColumn
            {
                Fieldname = "id",
                Caption = L.Text["条形码内码"],
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "barcode",
                Caption = L.Text["条形码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "materialNumber",
                Caption = L.Text["物料代码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "materialName",
                Caption = L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "stockName",
                Caption = L.Text["仓库名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "scanQty",
                Caption = L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "BarcodeList.ScanQty"
            },
            new PdaColumn
            {
                Fieldname = "qty",
                Caption = L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            }
        };

        /// <summary>
        /// Empty SourceKey and SourceTitle: this bill is created directly, with no source bill to
        /// pull from.
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = "",
            SourceTitle = "",
            DestKey = FormIdConst.STK_InStock,
            DestTitle = L.Text["采购入库单"],
            Rob = 1
        };

        public List<PdaColumn> BillDetail { get; }
    }
}
