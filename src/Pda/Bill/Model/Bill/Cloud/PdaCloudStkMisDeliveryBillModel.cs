/*
 * Defines the PDA setup for the cloud 其他出库单 (STK_MisDelivery) bill and turns scanned results into
 * rows for submission. Config pairs a nested BillSchema with BillParams. BillSchema describes the
 * head fields, barcode grid and bill link the PDA shows, and BillParams marks the bill as
 * outbound. BillDataInitialization seeds the scan head with today's date and the user's first
 * organisation. At submit time, CreateSubmitTable supplies an empty table, and SetSubmitRowValue
 * fills a given row from the scan head and one summary, using exactly the column names that table
 * declares.
 */
using System.Data;
using Furion.Localization;
using Magicodes.ExporterAndImporter.Core.Extension;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Pda;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// 其他出库单(云星空)
/// </summary>
public class PdaCloudStkMisDeliveryBillModel : PdaCloudBillModelBase
{
    /// <summary>
    /// Created once per model instance. The nested BillSchema and BillParams types are private, so
    /// the rest of the program reaches them only through this property.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } =
        new()
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };

    public PdaCloudStkMisDeliveryBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface)
        : base(serviceProvider, k3CloudInterface)
    {
    }

    /// <summary>
    /// Same string as the DestKey in BillSchema.BillLink below.
    /// </summary>
    public override string Key => "STK_MisDelivery";

    /// <summary>
    /// Writes head values from scanHead into the columns without a bracket prefix, and entry values
    /// from summaryInfo into the [FEntity] columns. Every name used here must exist in the table
    /// built by CreateSubmitTable, because the DataRow indexer throws on an unknown column name, so
    /// the two lists have to change together.
    /// </summary>
    public override void SetSubmitRowValue(
        PdaBillData billData,
        DataRow newRow,
        PdaScanHead scanHead,
        PdaSummaryInfo summaryInfo
    )
    {
        // Read by name through the scan head indexer; the organisation lookup in DestHead pairs
        // OrgNumber with the chosen record's FNumber.
        newRow["FStockOrgId.FNumber"] = scanHead["OrgNumber"];
        newRow["FNote"] = scanHead["Note"];
        // A missing date is stored as DBNull.Value. The cast to object is needed because ?? must
        // find one type for DateTime? and DBNull.
        newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;
        newRow["FCustId.FNumber"] = scanHead.CustomerNumber;
        newRow["FDeptId.FNumber"] = scanHead.DepartmentNumber;
        // The staff number is paired with the picker lookup's FStaffNumber. When the value is
        // null, an empty string is written rather than DBNull.
        newRow["FPickerId.FStaffNumber"] = scanHead["PickerStaffNumber"]?.ToString() ?? string.Empty;
        // From here on, every value comes from summaryInfo rather than the scan head.
        newRow["[FEntity].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
        newRow["[FEntity].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
        newRow["[FEntity].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        // ScanQty is the quantity scanned for this summary, not the barcode's own quantity, and
        // the column it goes into is typed decimal.
        newRow["[FEntity].FQty"] = summaryInfo.ScanQty;
        newRow["[FEntity].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        // Production and expiry dates follow the same DBNull rule as FDate, so a batch without
        // dates leaves these typed columns empty.
        newRow["[FEntity].FProduceDate"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
        newRow["[FEntity].FExpiryDate"] = summaryInfo.Values.ExpiryDate ?? (object)DBNull.Value;
        newRow["[FEntity].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        // Serial numbers and related barcode ids are built by base-class helpers from the same
        // summary.
        newRow["[FEntity].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
        newRow["[FEntity]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// Returns a new, empty table whose column names are the keys SetSubmitRowValue writes. FDate,
    /// FQty and the two entry dates are typed; every other column keeps the DataColumn default of
    /// string.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        DataTable table = new DataTable();
        table.Columns.AddRange(
            new[]
            {
                new DataColumn("FStockOrgId.FNumber"),
                new DataColumn("FNote"),
                new DataColumn("FDate", typeof(DateTime)),
                new DataColumn("FCustId.FNumber"),
                new DataColumn("FDeptId.FNumber"),
                new DataColumn("FPickerId.FStaffNumber"),
                new DataColumn("[FEntity].FMaterialId.FNumber"),
                new DataColumn("[FEntity].FStockId.FNumber"),
                new DataColumn("[FEntity].FStockLocId.{stockLoc}.FNumber"),
                new DataColumn("[FEntity].FQty", typeof(decimal)),
                new DataColumn("[FEntity].FLot.FNumber"),
                new DataColumn("[FEntity].FProduceDate", typeof(DateTime)),
                new DataColumn("[FEntity].FExpiryDate", typeof(DateTime)),
                new DataColumn("[FEntity].FAuxPropId.{auxProp}.FNumber"),
                new DataColumn("[FEntity].<FSerialSubEntity>.FSerialNo"),
                new DataColumn("[FEntity]._RelateData_"),
            }
        );
        return table;
    }

    /// <summary>
    /// Seeds the scan head for billData.TranId after the base initialization has run, so these
    /// defaults are applied on top of whatever the base class prepares.
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);
        // Stores the date only, with the time cut off: at 14:35 on a given day, the head date
        // becomes that day at 00:00.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);

        // If the user has several organisations, the first in the returned list is used. With
        // none, the organisation fields are not seeded here and can still be chosen through the
        // lookup.
        List<CloudOrg> userCloudOrgs = GetUserCloudOrgs(billData.TranId);
        if (userCloudOrgs.Count > 0)
        {
            CloudOrg cloudOrg = userCloudOrgs.First();
            SetScanHeadValue(billData.TranId, "orgId", cloudOrg.OrgId);
            SetScanHeadValue(billData.TranId, "orgNumber", cloudOrg.OrgNumber);
            SetScanHeadValue(billData.TranId, "orgName", cloudOrg.OrgName);
        }
    }

    /// <summary>
    /// Marks this bill as an outbound operation and switches on both over-source flags; BillLink
    /// gives it no source bill.
    /// </summary>
    private class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            OpType = BarOpType.出库;
            IsOverSourceQty = true;
            IsOverSourceItem = true;
        }
    }

    /// <summary>
    /// Describes what the PDA shows: the editable head fields, the barcode grid and the bill link.
    /// Each getter builds a new list on every read, so L.Text captions are looked up at that moment
    /// and callers always get a fresh copy.
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        public List<PdaColumn> DestHead
        {
            get
            {
                // Each lookup pairs scan-head fields with fields of the looked-up record, for
                // example OrgId with FID, OrgNumber with FNumber and OrgName with FName.
                // SetSubmitRowValue later reads some of these, such as OrgNumber and
                // PickerStaffNumber.
                return new List<PdaColumn>
                {
                    //组织
                    new()
                    {
                        Fieldname = "orgName",
                        Caption = L.Text["组织"],
                        Type = "lookup",
                        Readonly = false,
                        IsShow = true,
                        Lookup = new PdaLookup
                        {
                            LookupKey = "ORG_Organizations",
                            LookupDataKey = "ScanHead.OrgName",
                            LookupMappings = new List<PdaLookupMapping>
                            {
                                new("OrgId", "FID"),
                                new("OrgNumber", "FNumber"),
                                new("OrgName", "FName"),
                            },
                        },
                    },
                    //日期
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
                    //客户
                    new()
                    {
                        Fieldname = "customerName",
                        Caption = L.Text["客户"],
                        Type = "lookup",
                        Readonly = false,
                        IsShow = true,
                        Lookup = new PdaLookup
                        {
                            LookupKey = "BD_Customer",
                            LookupDataKey = "ScanHead.CustomerName",
                            LookupMappings = new List<PdaLookupMapping>
                            {
                                new("CustomerId", "FID"),
                                new("CustomerNumber", "FNumber"),
                                new("CustomerName", "FName"),
                            },
                        },
                    },
                    //部门
                    new()
                    {
                        Fieldname = "departmentName",
                        Caption = L.Text["部门"],
                        Type = "lookup",
                        Readonly = false,
                        IsShow = true,
                        Lookup = new PdaLookup
                        {
                            LookupKey = "BD_Department",
                            LookupDataKey = "ScanHead.DepartmentName",
                            LookupMappings = new List<PdaLookupMapping>
                            {
                                new("DepartmentId", "FID"),
                                new("DepartmentNumber", "FNumber"),
                                new("DepartmentName", "FName"),
                            },
                        },
                    },
                    //领料人
                    new()
                    {
                        Fieldname = "pickerName",
                        Caption = L.Text["领料人"],
                        Type = "lookup",
                        Readonly = false,
                        IsShow = true,
                        Lookup = new PdaLookup
                        {
                            LookupKey = "BD_NEWSTAFF",
                            LookupDataKey = "ScanHead.PickerName",
                            LookupMappings = new List<PdaLookupMapping>
                            {
                                new("PickerId", "FID"),
                                new("PickerNumber", "FNumber"),
                                new("PickerName", "FName"),
                                new("PickerStaffNumber", "FStaffNumber"),
                            },
                        },
                    },
                    //备注
                    new()
                    {
                        Fieldname = "note",
                        Caption = L.Text["备注"],
                        Type = "string",
                        Readonly = false,
                        IsShow = true,
                        Lookup = null,
                        FieldDataKey = "ScanHead.Note"
                    },
                };
            }
        }

        /// <summary>
        /// Columns of the scanned barcode list. Only scanQty is editable and is bound to
        /// BarcodeList.ScanQty; qty shows the barcode's own quantity read-only, and id stays
        /// hidden.
        /// </summary>
        public List<PdaColumn> Barcode
        {
            get
            {
                return new List<PdaColumn>
                {
                    //条形码内码
                    new()
                    {
                        Fieldname = "id",
                        Caption = L.Text["条形码内码"],
                        Type = "string",
                        Readonly = true,
                        IsShow = false,
                        Lookup = null
                    },
                    //条形码
                    new()
                    {
                        Fieldname = "barcode",
                        Caption = L.Text["条形码"],
                        Type = "string",
                        Readonly = true,
                        IsShow = true,
                        Lookup = null
                    },
                    //物料代码
                    new()
                    {
                        Fieldname = "materialNumber",
                        Caption = L.Text["物料代码"],
                        Type = "string",
                        Readonly = true,
                        IsShow = true,
                        Lookup = null
                    },
                    //物料名称
                    new()
                    {
                        Fieldname = "materialName",
                        Caption = L.Text["物料名称"],
                        Type = "string",
                        Readonly = true,
                        IsShow = true,
                        Lookup = null
                    },
                    //仓库名称
                    new()
                    {
                        Fieldname = "stockName",
                        Caption = L.Text["仓库名称"],
                        Type = "string",
                        Readonly = true,
                        IsShow = true,
                        Lookup = null
                    },
                    //数量
                    new()
                    {
                        Fieldname = "scanQty",
                        Caption = L.Text["数量"],
                        Type = "number",
                        Readonly = false,
                        IsShow = true,
                        Lookup = null,
                        FieldDataKey = "BarcodeList.ScanQty"
                    },
                    //条码数量
                    new()
                    {
                        Fieldname = "qty",
                        Caption = L.Text["条码数量"],
                        Type = "number",
                        Readonly = true,
                        IsShow = true,
                        Lookup = null
                    },
                };
            }
        }

        /// <summary>
        /// Empty SourceKey and SourceTitle give this link no source bill, only STK_MisDelivery as
        /// the destination.
        /// </summary>
        public PdaBillLink BillLink
        {
            get
            {
                return new PdaBillLink
                {
                    SourceKey = "",
                    SourceTitle = "",
                    DestKey = "STK_MisDelivery",
                    DestTitle = L.Text["其他出库单"],
                    Rob = 1
                };
            }
        }

        /// <summary>
        /// Has no setter or initializer, so it is always null for this schema.
        /// </summary>
        public List<PdaColumn> BillDetail { get; }
    }
}
