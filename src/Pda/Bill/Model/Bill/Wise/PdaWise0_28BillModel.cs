/*
 * Builds the bill with key 0_28. BillDataInitialization seeds a default purpose onto the scan
 * head. The schema's head lookups let the user replace that purpose and pick a supplier.
 * SetSubmitRowValue then turns a scanned summary line into one row of the table that
 * CreateSubmitTable builds. If the purpose or supplier is missing, the submit stops with a
 * localized friendly exception. Every column name written to a row must exist in the submit table,
 * because the DataRow indexer throws for an unknown column.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.FriendlyException;
using Furion.JsonSerialization;
using Furion.Localization;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Extension;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Core.Enum;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise
{
	/// <summary>
	/// 委外加工出库单
	/// </summary>
	public class PdaWise0_28BillModel : PdaWiseBillModelBase
	{
		/// <summary>
		/// Each model instance gets its own config, which holds fresh instances of the nested
		/// schema and params classes below.
		/// </summary>
		public override PdaBillModelConfig Config { get; set; }= new PdaBillModelConfig { BillSchema = new BillSchema(),BillParams = new BillParams() };
		public PdaWise0_28BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
		{
		}


		/// <summary>
		/// This key joins the BillLink source key 0 and destination key 28 with an underscore.
		/// </summary>
		public override string Key => "0_28";
		/// <summary>
		/// Fills one submit row from a summary line. Head fields such as the managers, date,
		/// purpose and supplier repeat on the row, and both quantity columns receive the scanned
		/// quantity.
		/// </summary>
		public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
		{
			newRow["FFManagerID__0"] = EmpId;
			newRow["FSManagerID__0"] = EmpId;
			// If the head has no date, today's date with the time cleared is used.
			newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
			newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
			newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
			newRow["Fauxqty__1"] = summaryInfo.ScanQty;
			newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
			newRow["FSCStockID__1"] = summaryInfo.Values.StockId;
			newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
			// A missing production date is stored as DBNull rather than as a default date.
			newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate == null? DBNull.Value: summaryInfo.Values.ProduceDate.Value;
			newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;
			// Interpolating the indexer result turns null into an empty string, so an absent
			// purpose and an empty purpose both fail here. The default seeded by
			// BillDataInitialization passes this check.
			if ($"{scanHead["FPurposeID"]}" == "")
			{
				throw Oops.Bah(L.Text["委外类型不能为空!"]);
			}
			// A null supplier id is folded to an empty string, so null and empty raise the same
			// error.
			if ((scanHead.SupplierId ?? "") == "")
			{
				throw Oops.Bah(L.Text["加工单位不能为空!"]);
			}
			// FPurposeID is the scan head key that the purpose lookup's first mapping fills.
			newRow["FPurposeID__0"] = scanHead["FPurposeID"];
			newRow["FSupplyID__0"] = scanHead.SupplierId;
			newRow["FQty__1"] = summaryInfo.ScanQty;
			// Every row carries zero as the source entry id; nothing from the summary is used.
			newRow["FSourceEntryID__1"] = 0;
		}
		/// <summary>
		/// The columns are added by name only, so each has the default string type and assigned ids
		/// or quantities are stored converted. A field written in SetSubmitRowValue but missing
		/// from this list makes the row indexer throw.
		/// </summary>
		public override DataTable CreateSubmitTable()
		{
			return new DataTable
			{
				Columns =
				{
					"FFManagerID__0",
					"FSManagerID__0",
					"FDate__0",
					"FItemId__1",
					"FUnitId__1",
					"Fauxqty__1",
					"FSCStockID__1",
					"FDCSPID__1",
					"FBatchNo__1",
					"FKFDate__1",
					"FKFPeriod__1",
					"FPurposeID__0",
					"FSupplyID__0",
					"FQty__1",
					"FSourceEntryID__1"
				}
			};
		}
		/// <summary>
		/// Runs the base setup first. It then puts a fixed default purpose id, number and name on
		/// the scan head under the same keys the purpose lookup maps, so a new bill passes the
		/// purpose check until the user picks another purpose.
		/// </summary>
		public override void BillDataInitialization(PdaBillData billData)
		{
			base.BillDataInitialization(billData);
			SetScanHeadValue(billData.TranId, "FPurposeID", 14190);
			SetScanHeadValue(billData.TranId, "FPurposeNumber", "WW001");
			SetScanHeadValue(billData.TranId, "FPurposeName", "普通订单");
		}

		/// <summary>
		/// Marks the bill as outbound and allows quantities and items beyond a source bill.
		/// </summary>
		class BillParams : PdaWiseBillModelParams
		{
			public BillParams()
			{
				this.OpType = BarOpType.出库;
				base.IsOverSourceQty = true;
				base.IsOverSourceItem = true;
			}
		}

		/// <summary>
		/// The expression-bodied lists below are rebuilt, with their captions localized again, on
		/// each read.
		/// </summary>
		class BillSchema : IPdaBillSchema
		{
			/// <summary>
			/// Each lookup's mappings copy FItemId, FNumber and FName from the chosen record into
			/// the named scan head fields. The ids copied this way are what SetSubmitRowValue later
			/// reads and validates.
			/// </summary>
			public List<PdaColumn> DestHead => [
					new (){ Fieldname="fPurposeName",Caption= L.Text["委外类别"],Type="lookup",Readonly=false,IsShow=true,Lookup=new(){LookupKey="t_submessage632",LookupDataKey="ScanHead.FPurposeName",LookupMappings=[new("FPurposeID","FItemId"), new("FPurposeNumber","FNumber"),new("FPurposeName","FName")]}},
					new (){ Fieldname="supplierName", Caption =L.Text["加工单位"],Type="lookup",Readonly=false,IsShow=true,Lookup=new(){LookupKey="t_Supplier",LookupDataKey="ScanHead.SupplierName",LookupMappings=[new("SupplierId","FItemId"), new("SupplierNumber","FNumber"),new("SupplierName","FName")]}}
				];
			/// <summary>
			/// Only scanQty is editable, and it is bound to BarcodeList.ScanQty; the id column is
			/// hidden.
			/// </summary>
			public List<PdaColumn> Barcode => [
					new (){Fieldname="id",Caption=L.Text[ "条形码内码" ],Type="string",Readonly=true,IsShow=false,Lookup=null},
					new (){Fieldname="barcode",Caption=L.Text["条形码"], Type="string",Readonly=true,IsShow=true,Lookup=null},
					new (){Fieldname="materialNumber",Caption=L.Text["物料代码"], Type="string",Readonly=true,IsShow=true,Lookup=null},
					new (){Fieldname="materialName",Caption=L.Text["物料名称"], Type="string",Readonly=true,IsShow=true,Lookup=null},
					new (){Fieldname="stockName", Caption =L.Text["仓库名称"],Type="string",Readonly=true,IsShow=true,Lookup=null},
					new (){Fieldname="scanQty",Caption=L.Text["数量"],Type="number",Readonly=false,IsShow=true,Lookup=null,FieldDataKey="BarcodeList.ScanQty"},
                    new (){Fieldname="qty",Caption=L.Text["条码数量"],Type="number",Readonly=true,IsShow=true,Lookup=null}
				];
			public PdaBillLink BillLink => new() { SourceKey = "0", SourceTitle = "", DestKey = "28", DestTitle = L.Text["委外加工出库"], Rob = 1 };
			/// <summary>
			/// This property is never assigned, so it stays null.
			/// </summary>
			public List<PdaColumn> BillDetail { get; }
		}

	}
}
