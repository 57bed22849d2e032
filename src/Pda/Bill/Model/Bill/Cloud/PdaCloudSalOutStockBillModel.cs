/*
 * Builds a cloud ERP sales outbound bill from PDA barcode scans with no source bill, since
 * BillLink leaves the source key and title empty. BillDataInitialization seeds today's date and
 * the user's first organisation into the scan head. SetSubmitRowValue copies organisation,
 * customer and delivery department from the head, and material, warehouse, lot and quantity from
 * each summary entry, into the table from CreateSubmitTable. BillParams marks the operation type
 * and lets quantities and items exceed a source. BillSchema defines the header lookups and a
 * barcode grid with a single warehouse.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud
{
    public class PdaCloudSalOutStockBillModel : PdaCloudBillModelBase
    {
        /// <summary>
        /// Each instance gets its own schema and params objects, and the settable property lets the
        /// whole config be replaced.
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };

        public PdaCloudSalOutStockBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface)
            : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// The key is the plain SAL_OUTSTOCK string, with no rule-id suffix.
        /// </summary>
        public override string Key => "SAL_OUTSTOCK";

        /// <summary>
        /// Writes one submit row per summary entry, so the four header values are repeated on every
        /// row. Column names must match CreateSubmitTable, because the DataRow indexer throws for
        /// an unknown name.
        /// </summary>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // The organisation and delivery department are read through the scan head's string
            // indexer, while the date and customer use its typed properties.
            newRow["FStockOrgId.FNumber"] = scanHead["OrgNumber"];
            // A DataRow will not take null, so a missing date becomes DBNull.
            newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;
            newRow["FCustomerID.FNumber"] = scanHead.CustomerNumber;
            newRow["FDeliveryDeptID.FNumber"] = scanHead["DeliveryDeptNumber"];

            newRow["[FENTITY].FMaterialID.FNumber"] = summaryInfo.Values.MaterialNumber;
            newRow["[FENTITY].FStockID.FNumber"] = summaryInfo.Values.StockNumber;
            newRow["[FENTITY].FStockLocID.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
            // The scanned quantity of the summary entry goes into FRealQty, which is a decimal
            // column.
            newRow["[FENTITY].FRealQty"] = summaryInfo.ScanQty;
            newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
            // The lot dates fall back to DBNull the same way as FDate, because their columns are
            // typed DateTime.
            newRow["[FENTITY].FProduceDate"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
            newRow["[FENTITY].FExpiryDate"] = summaryInfo.Values.ExpiryDate ?? (object)DBNull.Value;
            newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
            //SerialNo

            newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);

            // Receives whatever GetRelateBarcodeIds returns for this summary entry.
            newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
        }

        public override DataTable CreateSubmitTable()
        {
            var dataTable = new DataTable();
            // FDate, FRealQty and the two lot dates are typed; all other columns default to
            // string. There is only one warehouse and location pair, with no destination columns.
            dataTable.Columns.AddRange(new[]{new DataColumn("FStockOrgId.FNumber"),
                new DataColumn("FDate",typeof(DateTime)),
                new DataColumn("FCustomerID.FNumber"),
                new DataColumn("FDeliveryDeptID.FNumber"),
                new DataColumn("[FENTITY].FMaterialID.FNumber"),
                new DataColumn("[FENTITY].FStockID.FNumber"),
                new DataColumn("[FENTITY].FStockLocID.{stockLoc}.FNumber"),
                new DataColumn("[FENTITY].FRealQty",typeof(decimal)),
                new DataColumn("[FENTITY].FLot.FNumber"),
                new DataColumn("[FENTITY].FProduceDate",typeof(DateTime)),
                new DataColumn("[FENTITY].FExpiryDate",typeof(DateTime)),
                new DataColumn("[FENTITY].FAuxPropId.{auxProp}.FNumber"),
                new DataColumn("[FENTITY].<FSerialSubEntity>.FSerialNo"),
                new DataColumn("[FENTITY]._RelateData_")});
            return dataTable;
        }

        public override void BillDataInitialization(PdaBillData billData)
        {
            // The base initialisation runs before the defaults below are written into this
            // transaction's scan head.
            base.BillDataInitialization(billData);

            // .Date drops the time of day, so the default bill date is today at midnight local
            // time.
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
            var orgList = GetUserCloudOrgs(billData.TranId);
            // With no cloud organisations the org keys stay unset. With several, only the first in
            // the list is used, and the header's editable organisation lookup can change it.
            if (orgList.Count > 0)
            {
                var org = orgList.First();
                SetScanHeadValue(billData.TranId, "orgId", org.OrgId);
                SetScanHeadValue(billData.TranId, "orgNumber", org.OrgNumber);
                SetScanHeadValue(billData.TranId, "orgName", org.OrgName);
            }
        }

        /// <summary>
        /// The constructor sets the operation type and turns on both over-source allowances;
        /// everything else keeps the values from PdaCloudBillModelParams.
        /// </summary>
        class BillParams : PdaCloudBillModelParams
        {
            public BillParams()
            {
                OpType = BarOpType.出库;
                //是否允许超内码
                IsOverSourceQty = true;
                //是否允许超单据
                IsOverSourceItem = true;
            }
        }

        class BillSchema : IPdaBillSchema
        {
            public List<PdaColumn> DestHead
            {
                get
                {
                    // Unlike the transfer model, the organisation lookup here is editable. The
                    // customer lookup on BD_Customer and the department lookup on BD_Department
                    // each copy FID, FNumber and FName into Id, Number and Name head keys. This
                    // includes CustomerNumber and DeliveryDeptNumber, which SetSubmitRowValue
                    // reads.
                    return new List<PdaColumn>
                    {
                        new PdaColumn
                        {
                            Fieldname = DestHeadKeys.OrgName,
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
                                    new PdaLookupMapping(nameof(DestHeadKeys.OrgId), K3Constant.FID),
                                    new PdaLookupMapping(nameof(DestHeadKeys.OrgNumber), K3Constant.FNumber),
                                    new PdaLookupMapping(nameof(DestHeadKeys.OrgName), K3Constant.FName)
                                }
                            }
                        },

                        new PdaColumn
                        {
                            Fieldname = DestHeadKeys.Date,
                            Caption = L.Text["日期"],
                            Type = "date",
                            Readonly = false,
                            IsShow = true,
                            FieldDataKey = "ScanHead.Date"
                        },

						//客户
						new PdaColumn{ Fieldname=DestHeadKeys.CustomerName,Caption = L.Text["客户"], Type="lookup",Readonly=false,IsShow=true, Lookup=new PdaLookup{ LookupKey="BD_Customer",LookupDataKey="ScanHead.CustomerName",
                            LookupMappings=new List<PdaLookupMapping>{new PdaLookupMapping(nameof(DestHeadKeys.CustomerId),K3Constant.FID),new PdaLookupMapping(nameof(DestHeadKeys.CustomerNumber),K3Constant.FNumber),new PdaLookupMapping(nameof(DestHeadKeys.CustomerName),K3Constant.FName) }}},


						//发货部门
						new PdaColumn{ Fieldname=DestHeadKeys.DeliveryDeptName,Caption = L.Text["发货部门"], Type="lookup",Readonly=false,IsShow=true, Lookup=new PdaLookup{ LookupKey="BD_Department",LookupDataKey="ScanHead.DeliveryDeptName",
                            LookupMappings=new List<PdaLookupMapping>{new PdaLookupMapping(nameof(DestHeadKeys.DeliveryDeptId),K3Constant.FID),new PdaLookupMapping(nameof(DestHeadKeys.DeliveryDeptNumber),K3Constant.FNumber),new PdaLookupMapping(nameof(DestHeadKeys.DeliveryDeptName),K3Constant.FName) }}},
                    };
                }
            }

            public List<PdaColumn> Barcode
            {
                get
                {
                    // The warehouse name is a read-only string with no lookup, so it cannot be
                    // changed in the grid. ScanQty is the only editable column.
                    return new List<PdaColumn>
                    {
                        new PdaColumn
                        {
                            Fieldname = BarcodeKeys.Id,
                            Caption = L.Text["条形码内码"],
                            Type = "string",
                            Readonly = true,
                            IsShow = false
                        },

                        new PdaColumn
                        {
                            Fieldname = BarcodeKeys.Barcode,
                            Caption = L.Text["条形码"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true
                        },
                        new PdaColumn
                        {
                            Fieldname = BarcodeKeys.MaterialNumber,
                            Caption = L.Text["物料代码"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true
                        },
                        new PdaColumn
                        {
                            Fieldname = BarcodeKeys.MaterialName,
                            Caption = L.Text["物料名称"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true
                        },
						//仓库
						new PdaColumn{ Fieldname=BarcodeKeys.StockName,Caption = L.Text["仓库名称"], Type="string",Readonly=true,IsShow=true },
                        new PdaColumn
                        {
                            Fieldname = BarcodeKeys.ScanQty,
                            Caption = L.Text["数量"],
                            Type = "number",
                            Readonly = false,
                            IsShow = true,
                            FieldDataKey = "BarcodeList.ScanQty"
                        },
                        new PdaColumn
                        {
                            Fieldname = BarcodeKeys.Qty,
                            Caption = L.Text["条码数量"],
                            Type = "number",
                            Readonly = true,
                            IsShow = true
                        }
                    };
                }
            }

            /// <summary>
            /// The empty source key and title mean this bill is built without a source bill.
            /// </summary>
            public PdaBillLink BillLink => new PdaBillLink
            {
                SourceKey = "",
                SourceTitle = "",
                DestKey = K3BusinessInfo.SAL_OUTSTOCK,
                DestTitle = L.Text["销售出库单"],
                Rob = 1
            };

            /// <summary>
            /// Getter-only with no initializer, so it stays null.
            /// </summary>
            public List<PdaColumn> BillDetail { get; }
        }
    }
}
