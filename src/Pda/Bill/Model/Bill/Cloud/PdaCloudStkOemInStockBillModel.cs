/*
 * Defines the PDA setup for the cloud 受托加工材料入库单 (STK_OEMInStock) bill and turns scanned results
 * into rows for submission. Config pairs a nested BillSchema with BillParams. BillSchema shows
 * organisation, date and customer in the head plus a barcode grid, and BillParams marks the bill
 * as inbound. BillDataInitialization seeds today's date and the user's first organisation. At
 * submit time, CreateSubmitTable supplies an empty table whose column names SetSubmitRowValue must
 * match when filling a row from the scan head and one summary.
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
/// 受托加工材料入库单(云星空)
/// </summary>
public class PdaCloudStkOemInStockBillModel : PdaCloudBillModelBase
{
    /// <summary>
    /// Created once per model instance. The nested schema and parameter types are private, so they
    /// are reached only through this property.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } =
        new()
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };

    public PdaCloudStkOemInStockBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface)
        : base(serviceProvider, k3CloudInterface)
    {
    }

    /// <summary>
    /// Same string as the DestKey in BillSchema.BillLink below.
    /// </summary>
    public override string Key => "STK_OEMInStock";

    /// <summary>
    /// Writes head values without a bracket prefix from scanHead, and [FBillEntry] entry values
    /// from summaryInfo. Any name written here that CreateSubmitTable does not declare makes the
    /// DataRow indexer throw, so the two lists must change together.
    /// </summary>
    public override void SetSubmitRowValue(
        PdaBillData billData,
        DataRow newRow,
        PdaScanHead scanHead,
        PdaSummaryInfo summaryInfo
    )
    {
        // The organisation lookup pairs OrgNumber with the chosen record's FNumber, and the value
        // is read back here by name.
        newRow["FStockOrgId.FNumber"] = scanHead["OrgNumber"];
        // A missing date becomes DBNull.Value. The object cast gives ?? a single type for
        // DateTime? and DBNull.
        newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;
        newRow["FCustId.FNumber"] = scanHead.CustomerNumber;
        // From here on, every value comes from summaryInfo rather than the scan head.
        newRow["[FBillEntry].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
        newRow["[FBillEntry].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
        newRow["[FBillEntry].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        // The scanned quantity for this summary, written to a decimal-typed column.
        newRow["[FBillEntry].FQty"] = summaryInfo.ScanQty;
        newRow["[FBillEntry].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        // Production and expiry dates use the same DBNull rule, so a batch without dates leaves
        // these typed columns empty.
        newRow["[FBillEntry].FProduceDate"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
        newRow["[FBillEntry].FExpiryDate"] = summaryInfo.Values.ExpiryDate ?? (object)DBNull.Value;
        newRow["[FBillEntry].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        // Serial numbers and related barcode ids come from base-class helpers working on the same
        // summary.
        newRow["[FBillEntry].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
        newRow["[FBillEntry]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// Returns a new, empty table. FDate, FQty and the two entry dates are typed, and the rest
    /// default to string; the names are the exact keys SetSubmitRowValue uses.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        DataTable table = new DataTable();
        table.Columns.AddRange(
            new[]
            {
                new DataColumn("FStockOrgId.FNumber"),
                new DataColumn("FDate", typeof(DateTime)),
                new DataColumn("FCustId.FNumber"),
                new DataColumn("[FBillEntry].FMaterialId.FNumber"),
                new DataColumn("[FBillEntry].FStockId.FNumber"),
                new DataColumn("[FBillEntry].FStockLocId.{stockLoc}.FNumber"),
                new DataColumn("[FBillEntry].FQty", typeof(decimal)),
                new DataColumn("[FBillEntry].FLot.FNumber"),
                new DataColumn("[FBillEntry].FProduceDate", typeof(DateTime)),
                new DataColumn("[FBillEntry].FExpiryDate", typeof(DateTime)),
                new DataColumn("[FBillEntry].FAuxPropId.{auxProp}.FNumber"),
                new DataColumn("[FBillEntry].<FSerialSubEntity>.FSerialNo"),
                new DataColumn("[FBillEntry]._RelateData_"),
            }
        );
        return table;
    }

    /// <summary>
    /// Runs the base initialization first, then seeds the scan head for billData.TranId on top of
    /// it.
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);
        // Stores the date without its time: at 09:20 on a given day, the head date becomes that
        // day at 00:00.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);

        // With several organisations, the first returned is used. With none, the organisation
        // fields are not seeded here and remain available through the lookup.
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
    /// Marks this bill as an inbound operation and switches on both over-source flags; BillLink
    /// gives it no source bill.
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
    /// Describes the head fields, the barcode grid and the bill link. Each getter builds a new list
    /// on every read, so L.Text captions are resolved at that time and callers get a fresh copy.
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        public List<PdaColumn> DestHead
        {
            get
            {
                // The lookups pair scan-head fields with fields of the chosen record, for example
                // CustomerNumber with FNumber; SetSubmitRowValue later reads CustomerNumber and
                // OrgNumber.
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
                };
            }
        }

        /// <summary>
        /// Columns of the scanned barcode list. Only scanQty is editable and is bound to
        /// BarcodeList.ScanQty; qty shows the barcode quantity read-only, and id is hidden.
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
        /// Empty SourceKey and SourceTitle give this link no source bill, only STK_OEMInStock as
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
                    DestKey = "STK_OEMInStock",
                    DestTitle = L.Text["受托加工材料入库单"],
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
