/*
 * Builds miscellaneous stock-in bills for the cloud backend from PDA scans. The head carries
 * organisation, note, date, supplier and department, and each entry carries material, stock, lot,
 * dates, aux property, serial numbers and related barcodes. CreateSubmitTable defines the columns,
 * and SetSubmitRowValue fills one row per call from the scan head and a summary by the same names.
 * BillDataInitialization pre-fills the date and the user's first organisation. BillSchema drives
 * what the device shows and edits, and BillParams marks the bill as 入库 with both over-source flags
 * on.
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
/// Model for the miscellaneous stock-in form, keyed by FormIdConst.STK_MISCELLANEOUS; it uses the
/// base helpers for serial numbers and related barcode ids.
/// </summary>
public class PdaCloudStkMiscellaneousBillModel(
    IServiceProvider serviceProvider,
    K3CloudInterface k3CloudInterface)
    : PdaCloudBillModelBase(serviceProvider, k3CloudInterface)
{
    /// <summary>
    /// Each instance builds its own Config with one schema and one params object.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    /// <summary>
    /// Matches BillLink.DestKey below.
    /// </summary>
    public override string Key => FormIdConst.STK_MISCELLANEOUS;


    /// <summary>
    /// Copies head and entry values into newRow. Every name must exist in CreateSubmitTable,
    /// because the DataRow string indexer throws ArgumentException for a missing column.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead,
        PdaSummaryInfo summaryInfo)
    {
        // Org number and note are read through the scan head's string indexer; supplier and
        // department are read through typed properties.
        newRow["FStockOrgId.FNumber"] = scanHead["OrgNumber"];
        newRow["FNote"] = scanHead["Note"];
        // FDate is typed DateTime, so a null date is written as DBNull.Value because a DataRow
        // does not accept a plain null.
        newRow["FDate"] = scanHead.Date != null ? scanHead.Date : DBNull.Value;
        newRow["FSUPPLIERID.FNumber"] = scanHead.SupplierNumber;
        // DepartmentNumber comes from the departmentName lookup mapping in the head schema.
        newRow["FDEPTID.FNumber"] = scanHead.DepartmentNumber;


        // Entry columns share the [FEntity] prefix; the head columns above have none.
        newRow["[FEntity].FMATERIALID.FNumber"] = summaryInfo.Values.MaterialNumber;
        newRow["[FEntity].FSTOCKID.FNumber"] = summaryInfo.Values.StockNumber;
        newRow["[FEntity].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        // ScanQty fills the decimal FQty column, so a summary with ScanQty 3 gives FQty 3.
        newRow["[FEntity].FQty"] = summaryInfo.ScanQty;
        newRow["[FEntity].FLOT.FNumber"] = summaryInfo.Values.BatchNo;
        // The produce and expiry dates use the same null-to-DBNull rule as FDate.
        newRow["[FEntity].FPRODUCEDATE"] =
            summaryInfo.Values.ProduceDate != null ? summaryInfo.Values.ProduceDate : DBNull.Value;
        newRow["[FEntity].FEXPIRYDATE"] =
            summaryInfo.Values.ExpiryDate != null ? summaryInfo.Values.ExpiryDate : DBNull.Value;
        newRow["[FEntity].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        // Serial numbers are built by the base helper from this summary.
        newRow["[FEntity].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);

        // Related barcode ids link this entry to the barcodes merged into the summary.
        newRow["[FEntity]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// Returns a new, empty table. Untyped columns default to string; the dates and FQty are typed,
    /// so incompatible values are rejected when written.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        var dataTable = new DataTable();

        dataTable.Columns.AddRange(new[]
        {
            new DataColumn("FStockOrgId.FNumber"),
            new DataColumn("FNote"),
            new DataColumn("FDate", typeof(DateTime)),
            new DataColumn("FSUPPLIERID.FNumber"),
            new DataColumn("FDEPTID.FNumber"),

            new DataColumn("[FEntity].FMATERIALID.FNumber"),
            new DataColumn("[FEntity].FSTOCKID.FNumber"),
            new DataColumn("[FEntity].FStockLocId.{stockLoc}.FNumber"),
            new DataColumn("[FEntity].FQty", typeof(decimal)),
            new DataColumn("[FEntity].FLOT.FNumber"),
            new DataColumn("[FEntity].FPRODUCEDATE", typeof(DateTime)),
            new DataColumn("[FEntity].FEXPIRYDATE", typeof(DateTime)),
            new DataColumn("[FEntity].FAuxPropId.{auxProp}.FNumber"),
            new DataColumn("[FEntity].<FSerialSubEntity>.FSerialNo"),


            new DataColumn("[FEntity]._RelateData_")
        });

        return dataTable;
    }

    /// <summary>
    /// Runs the base initialisation first, then sets the defaults on this transaction's scan head.
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);

        // Only the date part is kept, so opening the bill at 18:05 stores that day at 00:00.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);

        // An empty organisation list leaves the org fields unset; otherwise the first organisation
        // is used.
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
    /// Every bill of this model gets OpType 入库, with IsOverSourceQty and IsOverSourceItem both
    /// true.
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
    /// Properties written with =&gt; rebuild their list or link on every read, so edits to a
    /// returned list do not persist.
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// Head fields: lookups for organisation, supplier and department, plus an editable date
        /// and a note. Date and note are bound through FieldDataKey, and the note reaches FNote on
        /// submit.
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
            },

            new PdaColumn
            {
                Fieldname = "departmentName",
                Caption = L.Text["部门"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = LookupConst.BD_Department,
                    LookupDataKey = "ScanHead.DepartmentName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("DepartmentId", "FID"),
                        new("DepartmentNumber", "FNumber"),
                        new("DepartmentName", "FName")
                    }
                }
            },
            new PdaColumn
            {
                Fieldname = "note",
                Caption = L.Text["备注"],
                Type = "string",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Note"
            }
        };

        /// <summary>
        /// Barcode grid: only scanQty is editable and bound through FieldDataKey; the id column is
        /// hidden.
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
        /// Empty SourceKey and SourceTitle mean the bill has no source form and is entered
        /// directly.
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = "",
            SourceTitle = "",
            DestKey = FormIdConst.STK_MISCELLANEOUS,
            DestTitle = L.Text["其他入库单"],
            Rob = 1
        };

        public List<PdaColumn> BillDetail { get; }
    }
}
