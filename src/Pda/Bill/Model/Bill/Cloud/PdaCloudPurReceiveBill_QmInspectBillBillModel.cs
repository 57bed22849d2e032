/*
 * Maps barcodes scanned against a purchase receive bill onto inspection bill rows, recording a
 * qualified and an unqualified quantity for each summary entry. Initialization registers the
 * barcode scan operations on this instance's Config, and BillDataInitialization presets the scan
 * header. CreateSubmitTable and SetSubmitRowValue then build and fill the submit rows.
 * SetSubmitRowValue also packs the two quantities into a JSON policy list stored in a single text
 * column. BeforeSaveBill points the save at the organization chosen in the header. The nested
 * BillSchema and BillParams supply the screen layout, the conversion rule id and the two extra
 * summary quantity fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using Lanvirex.Core;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;

using Yitter.IdGenerator;
using Furion.FriendlyException;
using Furion.DependencyInjection;
using Furion;
using Furion.Localization;
using Furion.JsonSerialization;

using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Pda.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Scan;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud
{
	public class PdaCloudPurReceiveBill_QmInspectBillBillModel : PdaCloudBillModelBase
	{
		/// <summary>
		/// Created once per instance. Initialization later adds to Config.BillParams, so this
		/// object is where that instance's scan operations collect.
		/// </summary>
		public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
		{
			
			BillSchema = new BillSchema(),
			BillParams = new BillParams()
		
		};
		
		public PdaCloudPurReceiveBill_QmInspectBillBillModel(IServiceProvider serviceProvider,K3CloudInterface k3CloudInterface) : base(serviceProvider,k3CloudInterface)
		{
			
		}

		/// <summary>
		/// Key(BillKey_Version,格式:大写表单Key_小写版本)
		/// </summary>
		public override string Key => "PUR_ReceiveBill_QM_InspectBill(QM_PURReceive2Inspect)";

		/// <summary>
		/// The policy list is derived first, so the same converted quantities feed both the
		/// quantity columns and FPOLICYDETAIL.
		/// </summary>
		public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
		{
            // Convert.ToDecimal turns a null value into 0 and throws FormatException on
            // non-numeric text.
            decimal qualifiedQty = Convert.ToDecimal(summaryInfo.Values["QualifiedQty"]);
            decimal unqualifiedQty = Convert.ToDecimal(summaryInfo.Values["UnqualifiedQty"]);
            List<Dictionary<string, object>> fpolicyDetail = new List<Dictionary<string, object>>();
            // Only positive quantities get a policy entry. For example, qualified 8 with
            // unqualified 2 yields two entries, and qualified 10 with unqualified 0 yields only
            // the qualified one. Both at 0, or both negative, leave the list empty.
            if (qualifiedQty > 0)
            {
                fpolicyDetail.Add(new Dictionary<string, object>
                {
                    { "FPolicyStatus", "1" },
                    { "FPolicyQty", qualifiedQty },
                    { "FUsePolicy", "A" }
                });
            }
            // The unqualified entry carries its own status and use-policy codes, which differ from
            // those of the qualified entry.
            if (unqualifiedQty > 0)
            {
                fpolicyDetail.Add(new Dictionary<string, object>
                {
                    { "FPolicyStatus", "2" },
                    { "FPolicyQty", unqualifiedQty },
                    { "FUsePolicy", "F" }
                });
            }

            // DataRow rejects a plain null for the DateTime-typed FDate column, so a missing
            // header date becomes DBNull.
            newRow["FDate"] = scanHead.Date == null ? DBNull.Value : scanHead.Date;
			// The inspector number comes from the header key InspectorNumber, which the
			// inspectorId lookup pairs with the lookup record's FNumber.
			newRow["FInspectorId.FNumber"] = scanHead["InspectorNumber"];
			newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
			// The converted quantities are written here even when they are zero, whereas the
			// policy list drops them.
			newRow["[FENTITY].FQualifiedQty"] = qualifiedQty;
			newRow["[FENTITY].FUnqualifiedQty"] = unqualifiedQty;
			newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
			// The nullable production and expiry dates follow the same DBNull rule. The object
			// cast gives both branches of the conditional a common type.
			newRow["[FENTITY].FProduceDate"] = (summaryInfo.Values.ProduceDate == null? DBNull.Value: (object)(DateTime)summaryInfo.Values.ProduceDate);
			newRow["[FENTITY].FExpiryDate"] = (summaryInfo.Values.ExpiryDate == null? DBNull.Value: (object)(DateTime)summaryInfo.Values.ExpiryDate);
			newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
			newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
			newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
			newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
			newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
            // FPOLICYDETAIL is an untyped, and therefore string, column, so the list is stored as
            // serialized JSON text. An empty list serializes to an empty array.
            newRow["[FENTITY].FPOLICYDETAIL"] = JSON.Serialize(fpolicyDetail);
        }

        /// <summary>
        /// Builds the layout that SetSubmitRowValue fills, and every name must match that method
        /// exactly. The two quantity columns are decimal and the date columns DateTime, so
        /// unconvertible values throw on assignment. All the others, including FPOLICYDETAIL,
        /// default to string.
        /// </summary>
        public override DataTable CreateSubmitTable()
		{
			DataTable submitTable = new DataTable();
			submitTable.Columns.AddRange(new DataColumn[] {
				new DataColumn("FDate", typeof(DateTime)),
                new DataColumn("FInspectorId.FNumber"),
				new DataColumn("[FENTITY].FMaterialId.FNumber"),
				new DataColumn("[FENTITY].FQualifiedQty", typeof(decimal)),
				new DataColumn("[FENTITY].FUnqualifiedQty", typeof(decimal)),
				new DataColumn("[FENTITY].FLot.FNumber"),
				new DataColumn("[FENTITY].FProduceDate", typeof(DateTime)),
				new DataColumn("[FENTITY].FExpiryDate", typeof(DateTime)),
				new DataColumn("[FENTITY].FAuxPropId.{auxProp}.FNumber"),
				new DataColumn("[FENTITY].<FSerialSubEntity>.FSerialNo"),
				new DataColumn("[FENTITY]._SourceBillId_"),
				new DataColumn("[FENTITY]._SourceBillEntryId_"),
				new DataColumn("[FENTITY]._RelateData_"),
                new DataColumn("[FENTITY].FPOLICYDETAIL")
            });
			return submitTable;
		}

		/// <summary>
		/// 表单保存前处理
		/// </summary>
		/// <param name="tranId">业务事务Id</param>
		/// <param name="sourceKey">源头表单Key</param>
		/// <param name="destKey">目标表单Key</param>
		/// <param name="rob">rob</param>
		/// <param name="submitTable">上游表单提交的数据表</param>
		/// <param name="summaryDetails">汇总明细</param>
		/// <param name="saveBillParam">保存单据参数</param>
		protected override void BeforeSaveBill(long tranId, string sourceKey, string destKey, int rob, DataTable submitTable, Dictionary<string, PdaSummaryInfo> summaryDetails, SaveBillParam saveBillParam)
		{
			// The base runs first, so a header organization, when one is set, overrides any
			// TargetOrgId the base assigned.
			base.BeforeSaveBill(tranId, sourceKey, destKey, rob, submitTable, summaryDetails, saveBillParam);
			//表头设置了组织
			var headOrgId = _serviceProvider.GetService<PdaCacheService>().GetBillData(tranId).ScanHead["OrgId"]?.ToString() ?? "";
			// The OrgId is read from the cached bill data for this transaction. A null value
			// becomes an empty string, which leaves TargetOrgId as it was.
			if (!string.IsNullOrWhiteSpace(headOrgId))
			{
				// Convert.ToInt32 throws FormatException for non-integer text and
				// OverflowException outside the Int32 range. For example, "100" becomes 100.
				saveBillParam.TargetOrgId = Convert.ToInt32(headOrgId);
			}
		}

        /// <summary>
        /// Adds to this instance's operation list, so calling it twice registers duplicates. The
        /// stock operation is inserted at index 0, ahead of every other entry including the ones
        /// added here. Inspect, package and source-bill operations follow it in that order.
        /// </summary>
        public override void Initialization()
        {
			// Each operation is resolved through Furion's App.GetService using this model's
			// service provider.
			Config.BillParams.ScanBarcodeOperations.Add(Furion.App.GetService<PdaScanBarcodeInspectOperation>(_serviceProvider));
            Config.BillParams.ScanBarcodeOperations.Add(Furion.App.GetService<PdaScanPackageOperation>(_serviceProvider));
            Config.BillParams.ScanBarcodeOperations.Insert(0, Furion.App.GetService<PdaCloudScanStockOperation>(_serviceProvider));
            Config.BillParams.ScanBarcodeOperations.Add(Furion.App.GetService<PdaCloudScanSourceBillOperation>(_serviceProvider));
        }

        /// <summary>
        /// The base runs first, and then the header date is set to today at midnight. Only the
        /// first organization from GetUserCloudOrgs is used. When there is none, the org fields are
        /// left as the base set them.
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
			/// RuleId repeats the rule name inside the parentheses of Key. SummaryBillQtyFields
			/// lists the qualified and unqualified quantities as extra summary quantity fields.
			/// </summary>
			public BillParams()
			{
				OpType = BarOpType.Add;
				FirstStockType = Enum.FirstStockType.NoStock;
				RuleId = "QM_PURReceive2Inspect";
                SummaryBillQtyFields = new List<PdaSummaryBillField>
                {
                    new PdaSummaryBillField
                    {
                        FieldName = "QualifiedQty"
                    },
                    new PdaSummaryBillField
                    {
                        FieldName = "UnQualifiedQty"
                    }
                };

            }
        }

        
        /// <summary>
        /// Each getter returns a fresh object on every read, so edits to a returned list do not
        /// persist and the captions are localized at access time.
        /// </summary>
        private class BillSchema: IPdaBillSchema
		{
			//目标单据头字段集合(打印会用到)
            public List<PdaColumn> DestHead
            {
                get
                {
                    // The organization and inspector fields are lookups pairing scan header keys,
                    // such as InspectorNumber, with the picked record's FID, FNumber or FName.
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
						new PdaColumn{ Fieldname = "inspectorId", Caption = L.Text["质检员"], Type = "lookup", Readonly = false, IsShow = true,Lookup = new PdaLookup{LookupKey="BD_Inspector",LookupDataKey="ScanHead.InspectorName",
							LookupMappings = new List<PdaLookupMapping>(){
                                new PdaLookupMapping("InspectorId","FID"),
                                new PdaLookupMapping("InspectorNumber","FNumber"),
                                new PdaLookupMapping("InspectorName","FName")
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
                    // Unlike the return-bill model, scanQty is read-only here. Users edit the
                    // qualified and unqualified quantities instead, which write to
                    // BarcodeList.QualifiedQty and BarcodeList.UnqualifiedQty.
                    return new List<PdaColumn>
                    {
						new PdaColumn{ Fieldname = "id", Caption = L.Text["条形码内码"], Type = "string", Readonly = true, IsShow = false,Lookup = null},
						new PdaColumn{ Fieldname = "barcode", Caption = L.Text["条形码"], Type = "string", Readonly = true, IsShow = true,Lookup = null},
						new PdaColumn{ Fieldname = "materialNumber", Caption = L.Text["物料代码"], Type = "string", Readonly = true, IsShow = true,Lookup = null},
						new PdaColumn{ Fieldname = "materialName", Caption = L.Text["物料名称"], Type = "string", Readonly = true, IsShow = true,Lookup = null},
						new PdaColumn{ Fieldname = "stockName", Caption = L.Text["仓库名称"], Type = "string", Readonly = true, IsShow = true,Lookup = null},
						new PdaColumn{ Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number", Readonly = true, IsShow = true,Lookup = null,FieldDataKey = "BarcodeList.ScanQty"},
						new PdaColumn{ Fieldname = "qualifiedQty", Caption = L.Text["合格数量"], Type = "number", Readonly = false, IsShow = true,Lookup = null,FieldDataKey = "BarcodeList.QualifiedQty"},
						new PdaColumn{ Fieldname = "unqualifiedQty", Caption = L.Text["不合格数量"], Type = "number", Readonly = false, IsShow = true,Lookup = null,FieldDataKey = "BarcodeList.UnqualifiedQty"},
						new PdaColumn{ Fieldname = "qty", Caption = L.Text["条码数量"], Type = "number", Readonly = true, IsShow = true,Lookup = null}
                    };
                }
            }

            //单据关系(上游,RulId相同时无效)
            public PdaBillLink BillLink
            {
                get
                {
                    // Links the PUR_ReceiveBill source to the QM_InspectBill destination, with Rob
                    // set to 1.
                    return new PdaBillLink
                    {
                        SourceKey = "PUR_ReceiveBill",
                        SourceTitle = L.Text["收料通知单"],
                        DestKey = "QM_InspectBill",
                        DestTitle = L.Text["检验单"],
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
