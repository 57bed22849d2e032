/*
 * Maps barcodes scanned against a purchase receive bill onto rows for a purchase material return
 * bill (PUR_MRB). BillDataInitialization runs after the base setup and presets the scan header's
 * date and organization. CreateSubmitTable builds the column layout, and SetSubmitRowValue fills
 * one given row from the scan header and one summary entry, so the column names in the two methods
 * must match exactly. Config pairs the nested BillSchema, which describes the header fields,
 * barcode grid and source-to-destination link shown on the device, with BillParams, which fixes
 * the operation type, stock mode and conversion rule id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using SqlSugar;
using Lanvirex.Core;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;

using Yitter.IdGenerator;
using Furion.FriendlyException;
using Furion.DependencyInjection;
using Furion;
using Furion.Localization;

using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Pda.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud
{
	public class PdaCloudPurReceiveBill_PurMrbBillModel : PdaCloudBillModelBase
	{
		/// <summary>
		/// A property initializer runs once per instance, so every model object gets its own
		/// BillSchema and BillParams objects rather than sharing them.
		/// </summary>
		public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
		{
			
			BillSchema = new BillSchema(),
			BillParams = new BillParams()
		
		};
		
		public PdaCloudPurReceiveBill_PurMrbBillModel(IServiceProvider serviceProvider,K3CloudInterface k3CloudInterface) : base(serviceProvider,k3CloudInterface)
		{
			
		}

		/// <summary>
		/// Key(BillKey_Version,格式:大写表单Key_小写版本)
		/// </summary>
		public override string Key => "PUR_ReceiveBill_PUR_MRB(PUR_ReceiveBill-PUR_MRB)";


        /// <summary>
        /// The string indexer of DataRow throws ArgumentException for a column name the table
        /// lacks, so every name written here must also appear in CreateSubmitTable. The header
        /// values, date and return reason, are copied onto each row.
        /// </summary>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // A missing header date becomes DBNull because DataRow rejects a plain null for a
            // DateTime-typed column.
            newRow["FDate"] = scanHead.Date == null ? DBNull.Value : scanHead.Date;
            // The return reason number is read from the header key MrReasonNumber, which the
            // mrReasonName lookup pairs with the lookup record's FNumber.
            newRow["FMRREASON.FNumber"] = scanHead["MrReasonNumber"];
            newRow["[FPURMRBENTRY].FMATERIALID.FNumber"] = summaryInfo.Values.MaterialNumber;
            newRow["[FPURMRBENTRY].FSTOCKID.FNumber"] = summaryInfo.Values.StockNumber;
            newRow["[FPURMRBENTRY].FSTOCKLOCID.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
            // Uses the summarized scan quantity, which the grid lets users edit, so it can differ
            // from the read-only barcode quantity shown as qty.
            newRow["[FPURMRBENTRY].FRMREALQTY"] = summaryInfo.ScanQty;
            newRow["[FPURMRBENTRY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
            // Nullable dates follow the same DBNull rule. The DateTime cast unwraps the value, and
            // the object cast gives both branches of the conditional a common type.
            newRow["[FPURMRBENTRY].FProduceDate"] = (summaryInfo.Values.ProduceDate == null ? DBNull.Value : (object)(DateTime)summaryInfo.Values.ProduceDate);
            newRow["[FPURMRBENTRY].FEXPIRYDATE"] = (summaryInfo.Values.ExpiryDate == null ? DBNull.Value : (object)(DateTime)summaryInfo.Values.ExpiryDate);
            newRow["[FPURMRBENTRY].FAuxPropID.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
            newRow["[FPURMRBENTRY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
            newRow["[FPURMRBENTRY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
            newRow["[FPURMRBENTRY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
            newRow["[FPURMRBENTRY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
        }

        /// <summary>
        /// Builds the empty layout that SetSubmitRowValue fills. Columns created without a type
        /// default to string, so values written to them are stored as text. FDate, FRMREALQTY and
        /// the two dates are typed, so a value that cannot convert to DateTime or Decimal throws
        /// when it is assigned.
        /// </summary>
        public override DataTable CreateSubmitTable()
        {
            DataTable submitTable = new DataTable();
            submitTable.Columns.AddRange(new DataColumn[] {
                new DataColumn("FDate", typeof(DateTime))
                ,new DataColumn("FMRREASON.FNumber")
                ,new DataColumn("[FPURMRBENTRY].FMATERIALID.FNumber")
                ,new DataColumn("[FPURMRBENTRY].FSTOCKID.FNumber")
                ,new DataColumn("[FPURMRBENTRY].FSTOCKLOCID.{stockLoc}.FNumber")
                ,new DataColumn("[FPURMRBENTRY].FRMREALQTY", typeof(Decimal))
                ,new DataColumn("[FPURMRBENTRY].FLot.FNumber")
                ,new DataColumn("[FPURMRBENTRY].FProduceDate", typeof(DateTime))
                ,new DataColumn("[FPURMRBENTRY].FEXPIRYDATE", typeof(DateTime))
                ,new DataColumn("[FPURMRBENTRY].FAuxPropID.{auxProp}.FNumber")
                ,new DataColumn("[FPURMRBENTRY].<FSerialSubEntity>.FSerialNo")
                ,new DataColumn("[FPURMRBENTRY]._SourceBillId_")
                ,new DataColumn("[FPURMRBENTRY]._SourceBillEntryId_")
                ,new DataColumn("[FPURMRBENTRY]._RelateData_")
            });
            return submitTable;
        }

        /// <summary>
        /// The base runs first, and then the header date is overwritten with today's date at
        /// midnight. Only the first organization returned by GetUserCloudOrgs is used. When the
        /// list is empty, the org fields stay as the base left them and can be picked through the
        /// orgName lookup.
        /// </summary>
        public override void BillDataInitialization(PdaBillData billData)
        {
            base.BillDataInitialization(billData);
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
            billData.DataShow.CellAttributes.Add(new PdaCellAttributes("stock", true, false));
            var cloudOrgs = GetUserCloudOrgs(billData.TranId);
            if (cloudOrgs.Count > 0)
            {
                var cloudOrg = cloudOrgs.First();
                SetScanHeadValue(billData.TranId, "orgId", cloudOrg.OrgId);
                SetScanHeadValue(billData.TranId, "orgNumber", cloudOrg.OrgNumber);
                SetScanHeadValue(billData.TranId, "orgName", cloudOrg.OrgName);
            }
        }

        /// <summary>
		/// 业务配置参数
		/// </summary>
		private class BillParams: PdaCloudBillModelParams
		{
			/// <summary>
			/// OpType is Add and FirstStockType is NoStock. RuleId is the same rule name that
			/// appears in the parentheses of Key.
			/// </summary>
			public BillParams()
			{
				OpType = BarOpType.Add;
				FirstStockType = Enum.FirstStockType.NoStock;
				RuleId = "PUR_ReceiveBill-PUR_MRB";	

			}
		}

        
		/// <summary>
		/// Each property getter builds a new object on every read, so changes made to a returned
		/// list are lost and the captions are re-localized through L.Text at each access.
		/// </summary>
		private class BillSchema: IPdaBillSchema
		{
			//目标单据头字段集合(打印会用到)
            public List<PdaColumn> DestHead
            {
                get
                {
                    // The organization and return reason fields are lookups whose mappings pair
                    // scan header keys, such as OrgNumber, with the picked record's FID, FNumber
                    // or FName. Supplier is shown read-only.
                    return new List<PdaColumn>
                    {
						new PdaColumn{ Fieldname = "orgName", Caption = L.Text["组织"], Type = "lookup", Readonly = false, IsShow = true,Lookup = new PdaLookup{LookupKey="ORG_Organizations",LookupDataKey="ScanHead.OrgName",
							LookupMappings = new List<PdaLookupMapping>(){
                                new PdaLookupMapping("OrgId","FID"),
                                new PdaLookupMapping("OrgNumber","FNumber"),
                                new PdaLookupMapping("OrgName","FName")
                                }
                        }},
						new PdaColumn{ Fieldname = "date", Caption = L.Text["日期"], Type = "date", Readonly = false, IsShow = true,Lookup = null,FieldDataKey = "ScanHead.Date"},
						new PdaColumn{ Fieldname = "supplierName", Caption = L.Text["供应商"], Type = "string", Readonly = true, IsShow = true},
						new PdaColumn{ Fieldname = "mrReasonName", Caption = L.Text["退料原因"], Type = "lookup", Readonly = false, IsShow = true,Lookup = new PdaLookup{LookupKey="_AssData_MrReason",LookupDataKey="ScanHead.MrReasonName",
							LookupMappings = new List<PdaLookupMapping>(){
                                new PdaLookupMapping("MrReasonId","FID"),
                                new PdaLookupMapping("MrReasonNumber","FNumber"),
                                new PdaLookupMapping("MrReasonName","FName")
                                }
                        }}
                    };
                }
            }
            //目标单据体条码字段集合
            public List<PdaColumn> Barcode
            {
                get
                {
                    // Only scanQty is editable, and it writes to BarcodeList.ScanQty. The id
                    // column is kept in the grid but hidden.
                    return new List<PdaColumn>
                    {
						new PdaColumn{ Fieldname = "id", Caption = L.Text["条形码内码"], Type = "string", Readonly = true, IsShow = false,Lookup = null},
						new PdaColumn{ Fieldname = "barcode", Caption = L.Text["条形码"], Type = "string", Readonly = true, IsShow = true,Lookup = null},
						new PdaColumn{ Fieldname = "materialNumber", Caption = L.Text["物料代码"], Type = "string", Readonly = true, IsShow = true,Lookup = null},
						new PdaColumn{ Fieldname = "materialName", Caption = L.Text["物料名称"], Type = "string", Readonly = true, IsShow = true,Lookup = null},
						new PdaColumn{ Fieldname = "stockName", Caption = L.Text["仓库名称"], Type = "string", Readonly = true, IsShow = true,Lookup = null},
						new PdaColumn{ Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number", Readonly = false, IsShow = true,Lookup = null,FieldDataKey = "BarcodeList.ScanQty"},
						new PdaColumn{ Fieldname = "qty", Caption = L.Text["条码数量"], Type = "number", Readonly = true, IsShow = true,Lookup = null}
                    };
                }
            }

            //单据关系(上游,RulId相同时无效)
            public PdaBillLink BillLink
            {
                get
                {
                    return new PdaBillLink
                    {
                        SourceKey = "PUR_ReceiveBill",
                        SourceTitle = L.Text["收料通知单"],
                        DestKey = "PUR_MRB",
                        DestTitle = L.Text["采购退料单"],
                        Rob = 1
                    };
                }
            }

            /// <summary>
            /// Has neither a setter nor an initializer, so it stays null in this schema.
            /// </summary>
            public List<PdaColumn> BillDetail { get;  }
        }
    }
}
