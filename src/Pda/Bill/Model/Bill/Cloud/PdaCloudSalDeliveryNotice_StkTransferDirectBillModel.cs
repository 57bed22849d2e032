/*
 * Builds a cloud ERP direct stock transfer bill from PDA barcode scans, and BillLink names a sales
 * delivery notice as the source bill. BillDataInitialization seeds the scan head with today's date
 * and the user's first organisation. BeforeScanBarcode rejects barcodes that have no warehouse or
 * that would move stock to the same warehouse and location. CreateSubmitTable and
 * SetSubmitRowValue then define and fill one submit row per summary entry, matching columns by
 * name. The nested BillParams and BillSchema, exposed through Config, supply the transfer
 * operation type, the rule id, the destination-warehouse summary fields and the PDA screen
 * columns.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud
{
    public class PdaCloudSalDeliveryNotice_StkTransferDirectBillModel : PdaCloudBillModelBase
    {
        /// <summary>
        /// Each model instance gets its own BillSchema and BillParams objects, and because the
        /// property is settable the whole config can be replaced after construction.
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };

        public PdaCloudSalDeliveryNotice_StkTransferDirectBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface)
            : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// The text in parentheses is the same string that BillParams sets as RuleId.
        /// </summary>
        public override string Key => "SAL_DELIVERYNOTICE_STK_TransferDirect(DeliveryNotice-StkTransferDirect)";

        /// <summary>
        /// Fills one row of the table from CreateSubmitTable using a single summary entry. Only the
        /// date comes from the scan head; material, both warehouses and locations, lot data and
        /// quantity come from summaryInfo. Every column name written here must also exist in
        /// CreateSubmitTable, because the DataRow indexer throws for an unknown column name.
        /// </summary>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // A DataRow will not accept null, so a missing head date is stored as DBNull.
            newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;
            newRow["[FBillEntry].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
            newRow["[FBillEntry].FSrcStockId.FNumber"] = summaryInfo.Values.StockNumber;
            newRow["[FBillEntry].FSrcStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
            // The destination warehouse and location come from the Dc summary fields that
            // BillParams adds to the summary, not from the scanned barcode.
            newRow["[FBillEntry].FDestStockId.FNumber"] = summaryInfo.Values.DcStockNumber;
            newRow["[FBillEntry].FDestStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.DcStockLocId;
            // The scanned quantity of the summary entry is written here, not the barcode's own
            // quantity, and it lands in a decimal column.
            newRow["[FBillEntry].FQty"] = summaryInfo.ScanQty;
            newRow["[FBillEntry].FLot.FNumber"] = summaryInfo.Values.BatchNo;
            // The produce and expiry dates use the same DBNull fallback as FDate, because their
            // columns are typed DateTime.
            newRow["[FBillEntry].FProduceDate"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
            newRow["[FBillEntry].FExpiryDate"] = summaryInfo.Values.ExpiryDate ?? (object)DBNull.Value;
            newRow["[FBillEntry].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
            //SerialNo
            newRow["[FBillEntry].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
            //2025-03-20 补充来源信息
            newRow["[FBillEntry]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
            // Together with the source bill id on the line above, this ties each transfer line
            // back to the source bill line carried in the summary values.
            newRow["[FBillEntry]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;

            // Receives whatever GetRelateBarcodeIds returns for this summary entry.
            newRow["[FBillEntry]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
        }

        /// <summary>
        /// Only FDate, FQty and the two lot dates have explicit types; every other column defaults
        /// to string. Rows are filled by column name, so the order here affects only column
        /// position.
        /// </summary>
        public override DataTable CreateSubmitTable()
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new[]{
                new DataColumn("FDate",typeof(DateTime)),
                new DataColumn("[FBillEntry].FMaterialId.FNumber"),
                new DataColumn("[FBillEntry].FSrcStockId.FNumber"),
                new DataColumn("[FBillEntry].FSrcStockLocId.{stockLoc}.FNumber"),
                new DataColumn("[FBillEntry].FDestStockId.FNumber"),
                new DataColumn("[FBillEntry].FDestStockLocId.{stockLoc}.FNumber"),
                new DataColumn("[FBillEntry].FQty",typeof(decimal)),
                new DataColumn("[FBillEntry].FLot.FNumber"),
                new DataColumn("[FBillEntry].FProduceDate",typeof(DateTime)),
                new DataColumn("[FBillEntry].FExpiryDate",typeof(DateTime)),
                new DataColumn("[FBillEntry].FAuxPropId.{auxProp}.FNumber"),
                new DataColumn("[FBillEntry].<FSerialSubEntity>.FSerialNo"),
                new DataColumn("[FBillEntry]._SourceBillId_"),
                new DataColumn("[FBillEntry]._SourceBillEntryId_"),
                new DataColumn("[FBillEntry]._RelateData_")});
            return dataTable;

        }

        /// <summary>
        /// Runs the base initialisation first and then writes defaults into the scan head of this
        /// transaction.
        /// </summary>
        public override void BillDataInitialization(PdaBillData billData)
        {
            base.BillDataInitialization(billData);

            // DateTime.Now.Date drops the time of day, so the default bill date is today at
            // midnight local time.
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);//增加日期
            var orgList = GetUserCloudOrgs(billData.TranId);
            // If the user has no cloud organisations, orgId, orgNumber and orgName stay unset. If
            // there are several, only the first in the returned list is used. Both organisation
            // columns are read-only in BillSchema, so this default is what the screen shows.
            if (orgList.Count > 0)
            {
                var org = orgList.First();
                SetScanHeadValue(billData.TranId, "orgId", org.OrgId);
                SetScanHeadValue(billData.TranId, "orgNumber", org.OrgNumber);
                SetScanHeadValue(billData.TranId, "orgName", org.OrgName);
            }



        }

        /// <summary>
        /// Adds three rules after the base checks run. Any failure throws and stops the scan.
        /// </summary>
        public override void BeforeScanBarcode(long tranId, BarBarcode barcode, PdaScanHead scanHead, List<PdaScanDetail> scanDetails, PdaBillStockInfo stockInfo, List<PdaBarcode> barcodeList)
        {
            base.BeforeScanBarcode(tranId, barcode, scanHead, scanDetails, stockInfo, barcodeList);
            // A stock id of "0" counts as having no warehouse, the same as null or empty.
            if (string.IsNullOrEmpty(barcode.StockId) || barcode.StockId == "0")
            {
                throw Oops.Bah(L.Text["[{0}]条码没有仓库信息!", barcode.Barcode]);

            }
            // The destination warehouse, carried in stockInfo, must be chosen before any barcode
            // is scanned.
            if (string.IsNullOrEmpty(stockInfo.StockId))
            {
                throw Oops.Bah(L.Text["请先选择调入仓库!"]);

            }
            // A barcode is rejected only when both warehouse and location match the destination. A
            // barcode at stock 5, location 1 passes when the destination is stock 5, location 2.
            // The same barcode throws when the destination is 5/1.
            if (barcode.StockId == stockInfo.StockId && barcode.StockLocId == stockInfo.StockLocId)
            {
                throw Oops.Bah(L.Text["[{0}]条码仓库不能和调入仓库一致!", barcode.Barcode]);
            }
        }

        /// <summary>
        /// Transfer-specific settings applied in the constructor, on top of whatever
        /// PdaCloudBillModelParams sets up.
        /// </summary>
        class BillParams : PdaCloudBillModelParams
        {
            public BillParams()
            {
                OpType = BarOpType.TRANSFER;

                FirstStockType = Enum.FirstStockType.Select;

                RuleId = "DeliveryNotice-StkTransferDirect";

                // Appends six destination warehouse and location fields to the summary field list
                // that the base constructor created. SetSubmitRowValue reads DcStockNumber and
                // DcStockLocId back from the summary values.
                SummaryBillFields.AddRange(new List<PdaSummaryBillField> { new PdaSummaryBillField
                    {FieldName = "DcStockId" },new PdaSummaryBillField {FieldName="DcStockNumber" },
                    new PdaSummaryBillField { FieldName="DcStockName"},new PdaSummaryBillField {FieldName="DcStockLocId"},
                    new PdaSummaryBillField{FieldName = "DcStockLocNumber" },new PdaSummaryBillField {FieldName="DcStockLocName"}
                });
            }

        }

        /// <summary>
        /// Describes the PDA screen: the header columns, the barcode grid columns and the link
        /// between the source and destination bill types.
        /// </summary>
        class BillSchema : IPdaBillSchema
        {
            public List<PdaColumn> DestHead
            {
                get
                {
                    // A new list is built on each get. Both organisation columns are read-only
                    // lookups on ORG_Organizations, and each mapping copies the lookup's FID,
                    // FNumber and FName into the matching Id, Number and Name head keys. Only the
                    // date is editable.
                    return new List<PdaColumn> {
                        new PdaColumn{ Fieldname=DestHeadKeys.OutOrgName,Caption = L.Text["调出组织"], Type="lookup",Readonly=true,IsShow=true, Lookup=new PdaLookup{
                            LookupKey="ORG_Organizations",
                            LookupDataKey="ScanHead.OutOrgName",
                            LookupMappings=new List<PdaLookupMapping>{new PdaLookupMapping(nameof(DestHeadKeys.OutOrgId),K3Constant.FID),new PdaLookupMapping(nameof(DestHeadKeys.OutOrgNumber),K3Constant.FNumber),new PdaLookupMapping(nameof(DestHeadKeys.OutOrgName),K3Constant.FName) }}},
                        new PdaColumn{ Fieldname=DestHeadKeys.OrgName,Caption = L.Text["调入组织"], Type="lookup",Readonly=true,IsShow=true, Lookup=new PdaLookup{
                            LookupKey="ORG_Organizations",
                            LookupDataKey="ScanHead.OrgName",
                            LookupMappings=new List<PdaLookupMapping>{new PdaLookupMapping(nameof(DestHeadKeys.OrgId),K3Constant.FID),new PdaLookupMapping(nameof(DestHeadKeys.OrgNumber),K3Constant.FNumber),new PdaLookupMapping(nameof(DestHeadKeys.OrgName),K3Constant.FName) }}},
                        new PdaColumn{ Fieldname=DestHeadKeys.Date,Caption = L.Text["日期"], Type="date",Readonly=false,IsShow=true, FieldDataKey="ScanHead.Date" }
                    };
                }
            }

            public List<PdaColumn> Barcode
            {
                get
                {
                    // The source and destination warehouse columns are editable lookups on
                    // BD_StockStockLoc. Each one maps stock and location id, number and name into
                    // the barcode row. The two location name columns are read-only and are filled
                    // by those mappings. ScanQty can be edited, while the barcode quantity Qty
                    // cannot.
                    return new List<PdaColumn> {
                        new PdaColumn{ Fieldname=BarcodeKeys.Id,Caption = L.Text["条形码内码"], Type="string",Readonly=true,IsShow=false },
                        new PdaColumn{ Fieldname=BarcodeKeys.Barcode,Caption = L.Text["条形码"], Type="string",Readonly=true,IsShow=true },
                        new PdaColumn{ Fieldname=BarcodeKeys.MaterialNumber,Caption = L.Text["物料代码"], Type="string",Readonly=true,IsShow=true },
                        new PdaColumn{ Fieldname=BarcodeKeys.MaterialName,Caption = L.Text["物料名称"], Type="string",Readonly=true,IsShow=true },

						//仓库
						new PdaColumn{ Fieldname=BarcodeKeys.StockName,Caption = L.Text["调出仓库名称"], Type="lookup",Readonly=false,IsShow=true, Lookup = new PdaLookup
                        {
                            LookupKey="BD_StockStockLoc",
                            LookupDataKey=$"BarcodeList.{nameof(BarcodeKeys.StockName)}",
                            LookupMappings=new List<PdaLookupMapping>
                            { new PdaLookupMapping(nameof(BarcodeKeys.StockId),K3Constant.StockId),
                            new PdaLookupMapping(nameof(BarcodeKeys.StockNumber),K3Constant.StockNumber),
                            new PdaLookupMapping(nameof(BarcodeKeys.StockName),K3Constant.StockName),
                            new PdaLookupMapping(nameof(BarcodeKeys.StockLocId),K3Constant.StockLocId),
                            new PdaLookupMapping(nameof(BarcodeKeys.StockLocNumber),K3Constant.StockLocNumber),
                            new PdaLookupMapping(nameof(BarcodeKeys.StockLocName),K3Constant.StockLocName)
                            }
                        } },


                        new PdaColumn{ Fieldname=BarcodeKeys.StockLocName,Caption = L.Text["调出仓位名称"], Type="string",Readonly=true,IsShow=true },

                        //调入仓库
                        new PdaColumn{ Fieldname=BarcodeKeys.DcStockName,Caption = L.Text["调入仓库名称"], Type="lookup",Readonly=false,IsShow=true, Lookup = new PdaLookup
                        {
                            LookupKey="BD_StockStockLoc",
                            LookupDataKey=$"BarcodeList.{nameof(BarcodeKeys.DcStockName)}",
                            LookupMappings=new List<PdaLookupMapping>
                            { new PdaLookupMapping(nameof(BarcodeKeys.DcStockId),K3Constant.StockId),
                            new PdaLookupMapping(nameof(BarcodeKeys.DcStockNumber),K3Constant.StockNumber),
                            new PdaLookupMapping(nameof(BarcodeKeys.DcStockName),K3Constant.StockName),
                            new PdaLookupMapping(nameof(BarcodeKeys.DcStockLocId),K3Constant.StockLocId),
                            new PdaLookupMapping(nameof(BarcodeKeys.DcStockLocNumber),K3Constant.StockLocNumber),
                            new PdaLookupMapping(nameof(BarcodeKeys.DcStockLocName),K3Constant.StockLocName)
                            }
                        } },

                        new PdaColumn{ Fieldname=BarcodeKeys.DcStockLocName,Caption = L.Text["调入仓位名称"], Type="string",Readonly=true,IsShow=true },
                        new PdaColumn{ Fieldname=BarcodeKeys.ScanQty,Caption = L.Text["数量"], Type="number",Readonly=false,IsShow=true , FieldDataKey=$"BarcodeList.{nameof(BarcodeKeys.ScanQty)}" },
                        new PdaColumn{ Fieldname=BarcodeKeys.Qty,Caption = L.Text["条码数量"], Type="number",Readonly=true,IsShow=true }
                    };
                }
            }

            public PdaBillLink BillLink => new PdaBillLink
            {
                SourceKey = K3BusinessInfo.SAL_DELIVERYNOTICE,
                SourceTitle = L.Text["发货通知单"],
                DestKey = K3BusinessInfo.STK_TransferDirect,
                DestTitle = L.Text["直接调拨单"],
                Rob = 1
            };

            /// <summary>
            /// Getter-only with no initializer, so it stays null.
            /// </summary>
            public List<PdaColumn> BillDetail { get; }
        }
    }
}
