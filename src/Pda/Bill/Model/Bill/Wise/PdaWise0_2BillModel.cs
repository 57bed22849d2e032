/*
 * Builds the inbound bill with key 0_2. After the base setup, BillDataInitialization dates the
 * scan head today. The schema lets the user choose a date and a department through a lookup that
 * fills FDeptId. SetSubmitRowValue maps one scanned summary line into the row layout from
 * CreateSubmitTable and rejects a submit without that department. Unlike the two outbound models,
 * the params select the first stock type and the schema lists are built once per schema instance.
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
	/// 生产入库单
	/// </summary>
	public class PdaWise0_2BillModel : PdaWiseBillModelBase
	{
		/// <summary>
		/// Each model instance creates its own schema and params through this initializer.
		/// </summary>
		public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig { BillSchema = new BillSchema(),BillParams=new BillParams() };
		public PdaWise0_2BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
		{
		}

		/// <summary>
		/// This key combines the BillLink source key 0 and destination key 2.
		/// </summary>
		public override string Key => "0_2";
        /// <summary>
        /// Writes the shared head values and the summary's material, stock and batch data into the
        /// row, then requires the department.
        /// </summary>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // A head without a date falls back to today's date without time.
            newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
            newRow["FFManagerID__0"] = EmpId;
            newRow["FSManagerID__0"] = EmpId;
            newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
            // This column is spelled FUnitID__1 here, and the submit table uses the same spelling.
            newRow["FUnitID__1"] = summaryInfo.Values.UnitId;
            newRow["Fauxqty__1"] = summaryInfo.ScanQty;
            newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
            newRow["FDCStockID__1"] = summaryInfo.Values.StockId;
            newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
            // A missing production date is stored as DBNull.
            newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate.Value;
            newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;
			// String interpolation maps a null head value to an empty string, so a missing FDeptId
			// and an empty FDeptId both raise this error.
			if ($"{scanHead["FDeptId"]}" == "")
			{
				throw Oops.Bah(L.Text["部门不能为空!"]);
			}
			// FDeptId is the head key written by the department lookup's mapping in DestHead.
			newRow["FDeptID__0"] = scanHead["FDeptId"];
		}
        /// <summary>
        /// The column names must match those set in SetSubmitRowValue exactly, or assigning a value
        /// throws. The columns default to type string.
        /// </summary>
        public override DataTable CreateSubmitTable()
		{
			return new DataTable
			{
				Columns =
				{
					"FDate__0",
					"FFManagerID__0",
					"FSManagerID__0",
					"FItemId__1",
					"FUnitID__1",
					"Fauxqty__1",
					"FDCStockID__1",
					"FDCSPID__1",
					"FBatchNo__1",
					"FKFDate__1",
					"FKFPeriod__1",
					"FDeptID__0"
				}
			};
		}
		/// <summary>
		/// Runs the base initialization, then sets the head date to today.
		/// </summary>
		public override void BillDataInitialization(PdaBillData billData)
		{
			base.BillDataInitialization(billData);
			SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
		}

		/// <summary>
		/// Inbound, with the first stock type set to Select, and with quantities and items allowed
		/// beyond a source bill.
		/// </summary>
		class BillParams : PdaWiseBillModelParams
		{
			public BillParams()
			{
				OpType = BarOpType.入库;
				FirstStockType= FirstStockType.Select;
				IsOverSourceQty = true;
				IsOverSourceItem = true;
			}
		}

		public class BillSchema : IPdaBillSchema
		{
			public PdaBillLink BillLink => new() { SourceKey="0",SourceTitle="",DestKey="2",DestTitle= L.Text["产品入库"],Rob=1 };

			public List<PdaColumn> BillDetail { get; }

			/// <summary>
			/// These lists are created once, when the schema is constructed, so their captions are
			/// localized at that time rather than on each read.
			/// </summary>
			public List<PdaColumn> DestHead { get; } = [
					new (){ Fieldname="date",Caption=L.Text["日期"],Type = "date",Readonly=false,IsShow=true,Lookup=null,FieldDataKey="ScanHead.Date"},
					new (){ Fieldname="fDeptName", Caption =L.Text["交货单位"],Type="lookup",Readonly=false,IsShow=true,Lookup=new(){LookupKey="t_Department",LookupDataKey="ScanHead.FDeptName",LookupMappings=[new("FDeptId","FItemId"), new("FDeptNumber","FNumber"),new("FDeptName","FName")]}},
                ];
			/// <summary>
			/// Only scanQty is editable, bound to BarcodeList.ScanQty; the id column stays hidden.
			/// </summary>
			public List<PdaColumn> Barcode { get; } = [
					new (){Fieldname="id",Caption=L.Text[ "条形码内码" ],Type="string",Readonly=true,IsShow=false,Lookup=null},
					new (){Fieldname="barcode",Caption=L.Text["条形码"], Type="string",Readonly=true,IsShow=true,Lookup=null},
					new (){Fieldname="materialNumber",Caption=L.Text["物料代码"], Type="string",Readonly=true,IsShow=true,Lookup=null},
					new (){Fieldname="materialName",Caption=L.Text["物料名称"], Type="string",Readonly=true,IsShow=true,Lookup=null},
					new (){Fieldname="stockName", Caption =L.Text["仓库名称"],Type="string",Readonly=true,IsShow=true,Lookup=null},
					new (){Fieldname="scanQty",Caption=L.Text["数量"],Type="number",Readonly=false,IsShow=true,Lookup=null,FieldDataKey="BarcodeList.ScanQty"},
                    new (){Fieldname="qty",Caption=L.Text["条码数量"],Type="number",Readonly=true,IsShow=true,Lookup=null}
				];
		}

	}
}
