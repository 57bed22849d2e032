/*
 * Builds the PDA bill model that turns barcodes scanned against a sales order into rows for a
 * K3Cloud sales outbound bill (SAL_SaleOrder to SAL_OUTSTOCK, as BillLink states).
 * BillDataInitialization fills the scan head with today's date and the user's first cloud
 * organization. BillSchema tells the device which head and barcode columns to show and which
 * lookups fill them. At submit time CreateSubmitTable supplies an empty table, and
 * SetSubmitRowValue fills each new row from the scan head and one summary entry, so both methods
 * must use exactly the same column names.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

public class PdaCloudSalSaleOrder_SalOutStockBillModel : PdaCloudBillModelBase
{
    /// <summary>
    /// Each instance gets its own schema and parameter objects from the nested classes below, and
    /// the settable property lets a caller replace the whole configuration.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    public PdaCloudSalSaleOrder_SalOutStockBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
    {
    }

    /// <summary>
    /// The part in parentheses repeats the RuleId set in BillParams ("SaleOrder-OutStock").
    /// </summary>
    public override string Key => "SAL_SaleOrder_SAL_OUTSTOCK(SaleOrder-OutStock)";

    /// <summary>
    /// Every name written here must exist in CreateSubmitTable, because the DataRow indexer throws
    /// ArgumentException for an unknown column. Head values come from scanHead and entry values
    /// from summaryInfo.Values; billData is not read.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // A null scan date is stored as DBNull.Value, which is how DataTable marks a missing
        // value. The entry's produce and expiry dates below use the same pattern.
        newRow["FDate"] = scanHead.Date == null ? DBNull.Value : scanHead.Date.Value;
        newRow["FDeliveryDeptID.FNumber"] = scanHead.DepartmentNumber;

        newRow["[FENTITY].FMaterialID.FNumber"] = summaryInfo.Values.MaterialNumber;
        newRow["[FENTITY].FStockID.FNumber"] = summaryInfo.Values.StockNumber;
        newRow["[FENTITY].FStockLocID.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;

        // FRealQty takes the summary entry's scan quantity, not the barcode's own quantity, and
        // goes into a decimal column.
        newRow["[FENTITY].FRealQty"] = summaryInfo.ScanQty;

        newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        newRow["[FENTITY].FProduceDate"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate.Value;
        newRow["[FENTITY].FExpiryDate"] = summaryInfo.Values.ExpiryDate == null ? DBNull.Value : summaryInfo.Values.ExpiryDate.Value;
        newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        // Serial numbers and related barcode ids both come from helpers in the base class.
        newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);

        // The source order id, its entry id and the related barcode ids travel in the same row as
        // the bill fields. Their underscore-wrapped names keep them apart from the F-prefixed bill
        // fields.
        newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
        newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
        newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }
    /// <summary>
    /// Only the date and quantity columns are typed; every other column defaults to string. Names
    /// use the same path syntax as SetSubmitRowValue (bracketed entry, angle-bracketed sub-entity,
    /// braced segments) and must match it character for character.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        DataTable dataTable = new DataTable();
        dataTable.Columns.AddRange(new DataColumn[]
        {
            new DataColumn("FDate",typeof(DateTime)),
            new DataColumn("FDeliveryDeptID.FNumber") ,

            new DataColumn("[FENTITY].FMaterialID.FNumber"),
            new DataColumn("[FENTITY].FStockID.FNumber"),
            new DataColumn("[FENTITY].FStockLocID.{stockLoc}.FNumber"),

            new DataColumn("[FENTITY].FRealQty",typeof(decimal)),

            new DataColumn("[FENTITY].FLot.FNumber"),
            new DataColumn("[FENTITY].FProduceDate",typeof(DateTime)),
            new DataColumn("[FENTITY].FExpiryDate",typeof(DateTime)),
            new DataColumn("[FENTITY].FAuxPropId.{auxProp}.FNumber"),
            new DataColumn("[FENTITY].<FSerialSubEntity>.FSerialNo"),


            new DataColumn("[FENTITY]._SourceBillId_"),
            new DataColumn("[FENTITY]._SourceBillEntryId_"),
            new DataColumn("[FENTITY]._RelateData_")
        });
        return dataTable;
    }


    /// <summary>
    /// The base initialization runs first, and only then are the head defaults written, through
    /// SetScanHeadValue keyed by the transaction id.
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);

        // DateTime.Now.Date keeps the local date and zeroes the time, so a scan started at 14:35
        // gets midnight of that day.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);


        // If the user has no cloud organizations, the org fields are left untouched. If there are
        // several, only the first in the returned order is used.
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
    /// Sets the operation type to BarOpType.出库 and the conversion rule id that Key echoes.
    /// </summary>
    class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            this.OpType = BarOpType.出库;
            this.RuleId = "SaleOrder-OutStock";
        }
    }
    /// <summary>
    /// All members use =&gt;, so every read builds fresh lists and objects, and changes made to a
    /// returned list are not kept.
    /// </summary>
    class BillSchema : IPdaBillSchema
    {

        public List<PdaColumn> DestHead => new List<PdaColumn>
        {
            new PdaColumn
            {
                // The organization lookup copies FID, FNumber and FName from ORG_Organizations
                // into OrgId, OrgNumber and OrgName, so the user can replace the organization
                // BillDataInitialization set. The date binds to ScanHead.Date, which
                // SetSubmitRowValue writes to FDate, and the customer name is read-only. The
                // department lookup fills DepartmentNumber, which is later submitted as
                // FDeliveryDeptID.FNumber.
                Fieldname="orgName",
                Caption=L.Text["组织"],
                Type="lookup",
                Readonly=false,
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
            },
            new PdaColumn
            {
                 Fieldname="customerName",
                 Caption=L.Text["客户"],
                 Type ="string",
                 Readonly=true,
                 IsShow=true
            },
            new PdaColumn
            {
                Fieldname="departmentName",
                Caption=L.Text["发货部门"],
                Type="lookup",
                Readonly=false,
                IsShow=true,
                Lookup=new PdaLookup
                {
                    LookupKey="BD_Department",
                    LookupDataKey="ScanHead.DepartmentName",
                    LookupMappings=new List<PdaLookupMapping>
                    {
                        new PdaLookupMapping("DepartmentId","FID"),
                        new PdaLookupMapping("DepartmentNumber","FNumber"),
                        new PdaLookupMapping("DepartmentName","FName")
                    }
                }
            }
        };

        /// <summary>
        /// In the barcode grid only scanQty is editable, and it is bound to BarcodeList.ScanQty, so
        /// the entered quantity can differ from the read-only barcode quantity in qty. The id
        /// column is hidden.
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
                 Caption=L.Text["仓库名称"],
                 Type = "string",
                 Readonly=true,
                 IsShow=true,
                 Lookup=null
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
        /// Ties the SAL_SaleOrder source form to the SAL_OUTSTOCK destination form, with the
        /// captions shown for each.
        /// </summary>
        public PdaBillLink BillLink => new PdaBillLink
        {
            SourceKey = "SAL_SaleOrder",
            SourceTitle = L.Text["销售订单"],
            DestKey = "SAL_OUTSTOCK",
            DestTitle = L.Text["销售出库单"],
            Rob = 1
        };

        public List<PdaColumn> BillDetail { get; }
    }
}
