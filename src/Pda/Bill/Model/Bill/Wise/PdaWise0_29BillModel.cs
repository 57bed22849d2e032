/*
 * Builds the outbound bill with key 0_29. It seeds today's date on the scan head and offers
 * lookups for date, supplier and department. It writes each scanned summary line into one row of
 * the table that CreateSubmitTable defines. The submit needs at least one of supplier or
 * department. Whichever of the two is missing goes out as the string "0" instead of failing, so
 * rows always have both head columns filled.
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
	/// 其他出库单
	/// </summary>
	public class PdaWise0_29BillModel : PdaWiseBillModelBase
	{
		/// <summary>
		/// Each model instance gets its own config with new schema and params objects.
		/// </summary>
		public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig { BillSchema = new BillSchema(), BillParams = new BillParams() };
		public PdaWise0_29BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
		{
		}

		/// <summary>
		/// This key combines the BillLink source key 0 with the destination key 29.
		/// </summary>
		public override string Key => "0_29";
		/// <summary>
		/// Copies the managers, date, material, unit, quantity, warehouse, location, batch and
		/// shelf-life data from the scan head and the summary into the row. It then applies the
		/// supplier and department rule.
		/// </summary>
		public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
		{
			newRow["FFManagerID__0"] = EmpId;
			newRow["FSManagerID__0"] = EmpId;
			// Uses the head date if present, otherwise today's date with no time part.
			newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
			newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
			newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
			newRow["Fauxqty__1"] = summaryInfo.ScanQty;
			newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
			// Unlike the 0_28 bill, the warehouse id is written under FDCStockID__1.
			newRow["FDCStockID__1"] = summaryInfo.Values.StockId;
			newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
			// A production date that is not set becomes DBNull in the row.
			newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate.Value;
			newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;

			// Null and empty are treated alike. The check fails only when both ids are blank, so
			// either one alone is enough.
			if ((scanHead.SupplierId ?? "") == "" && (scanHead.DepartmentId ?? "") == "")
			{
				throw Oops.Bah(L.Text["客户或领料部门不能为空!"]);
			}
			// For example, with SupplierId "105" and DepartmentId null, FDeptID__0 becomes "0" and
			// FSupplyID__0 becomes "105".
			newRow["FDeptID__0"] = (scanHead.DepartmentId ?? "") == "" ? "0" : scanHead.DepartmentId;
            newRow["FSupplyID__0"] = (scanHead.SupplierId ?? "") == "" ? "0" : scanHead.SupplierId;
        }
		/// <summary>
		/// Must contain every column that SetSubmitRowValue writes, or the row indexer throws. The
		/// columns have no declared type, so they default to string.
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
						"FDCStockID__1",
						"FDCSPID__1",
						"FBatchNo__1",
						"FKFDate__1",
						"FKFPeriod__1",
						"FDeptID__0",
						"FSupplyID__0"
					}
			};
		}
		/// <summary>
		/// After the base setup, sets the head date to today, so a new bill shows today's date
		/// until the user changes it.
		/// </summary>
		public override void BillDataInitialization(PdaBillData billData)
		{
			base.BillDataInitialization(billData);
			SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
		}
		/// <summary>
		/// Outbound, and over-issuing against a source quantity or item is allowed.
		/// </summary>
		class BillParams : PdaWiseBillModelParams
		{
			public BillParams()
			{
				this.OpType = BarOpType.出库;
				IsOverSourceQty = true;
				IsOverSourceItem = true;
			}
		}

		class BillSchema : IPdaBillSchema
		{
			/// <summary>
			/// The supplier lookup reads the t_Organization lookup key but fills the Supplier
			/// fields that SetSubmitRowValue checks. Because the list is expression-bodied, it is
			/// rebuilt on every read.
			/// </summary>
			public List<PdaColumn> DestHead => [
					new(){ Fieldname="date",Caption=L.Text["日期"],Type = "date",Readonly=false,IsShow=true,Lookup=null,FieldDataKey="ScanHead.Date"},
					new (){ Fieldname="supplierName", Caption =L.Text["客户"],Type="lookup",Readonly=false,IsShow=true,Lookup=new(){LookupKey="t_Organization",LookupDataKey="ScanHead.SupplierName",LookupMappings=[new("SupplierId","FItemId"), new("SupplierNumber","FNumber"),new("SupplierName","FName")]}},
					new (){ Fieldname="departmentName", Caption =L.Text["部门"],Type="lookup",Readonly=false,IsShow=true,Lookup=new(){LookupKey="t_Department",LookupDataKey="ScanHead.DepartmentName",LookupMappings=[new("DepartmentId","FItemId"), new("DepartmentNumber","FNumber"),new("DepartmentName","FName")]}},
				];
			/// <summary>
			/// The hidden id column is followed by read-only barcode and material columns; only
			/// scanQty can be edited.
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
			public PdaBillLink BillLink => new() { SourceKey = "0", SourceTitle = "", DestKey = "29", DestTitle = L.Text["其他出库"], Rob = 1 };
			/// <summary>
			/// This property has no setter or initializer, so it is always null.
			/// </summary>
			public List<PdaColumn> BillDetail { get; }
		}
	}
}
