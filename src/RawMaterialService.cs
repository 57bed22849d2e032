/*
 * Traces finished goods back from one raw-material lot. PageAsync runs three ERP queries in a
 * chain: pick-material bills for the material and batch, then their production BOM entries, then
 * the inbound bills fed by those BOMs' manufacturing-order entries. It then joins local barcodes
 * to their inbound logs on those inbound entries, pages the result, and adds each barcode's
 * outbound log when one exists. ExportByQuery reruns PageAsync with a large page and returns the
 * rows as an xlsx file. GetBarcodeInfo gives the material number and batch stored on a barcode,
 * the two inputs PageAsync requires.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Magicodes.ExporterAndImporter.Excel;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
///  原材料追溯
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "RawMaterial", Order = 100)]
public class RawMaterialService : LanvirexBaseService<BarPackage, RawMaterialInput, RawMaterialOutput>, IDynamicApiController
{
	/// <summary>
	/// 构造函数
	/// </summary>
	/// <param name="serviceProvider"></param>
	/// <param name="rep"></param>
	public RawMaterialService(IServiceProvider serviceProvider, SqlSugarRepository<BarPackage> rep) :
		base(serviceProvider, rep) { }

	/// <summary>
	/// 分页查询
	/// </summary>
	/// <param name="input"></param>
	/// <returns></returns>
	public override async Task<SqlSugarPagedList<RawMaterialOutput>> PageAsync(RawMaterialInput input)
	{
		// 检查必填输入
		if (input.MaterialNumber == null)
		{
			// Only null is rejected here; an empty string passes on to the ERP filter unchanged.
			throw Oops.Bah("请输入原材料编码");
		}

		if (input.BatchNo == null)
		{
			throw Oops.Bah("请输入原材料批号");
		}

		// 查询符合查询条件的ERP生产领料单
		var k3CloudInterface = App.GetService<K3CloudInterface>(ServiceProvider);
		// One client serves all three ERP queries below.
		var k3CloudClient    = k3CloudInterface.GetK3CloudClient();
		// Each ERP query asks for page 0 with up to 99999 rows, so the chain sees only what fits
		// in that single page.
		var pickMtrlBills = await k3CloudClient.QueryBillData(new QueryBillParam
		{
			FormId = "PRD_PickMtrl",
			FieldKeys = new List<string>
			{
				"FPPBomEntryId",
				"FBillNo",
				"FMaterialId.FNumber AS FMaterialNumber",
				"FMaterialId.FName AS FMaterialName",
				"FLot.FNumber AS FBatchNo"
			},
			Filters = new List<QueryFilter>
			{
				new("FMaterialId.FNumber", QueryType.Equals, input.MaterialNumber),
				new("FLot.FNumber", QueryType.Equals, input.BatchNo)
			},
			CustomFilter = null,
			Orders       = new List<QueryOrder>(),
			PageNo       = 0,
			PageSize     = 99999
		});
		// 是否有符合查询条件的ERP生产领料单
		// ReSharper disable once InvertIf
		if (pickMtrlBills == null || pickMtrlBills.Count == 0)
		{
			// The chain stops at the first query that comes back null or empty, and the message
			// names the query that failed.
			throw Oops.Bah($"ERP生产领料单不存在原材料{input.MaterialNumber},批号{input.BatchNo}");
		}

		// 查询这些生产领料单的生产用料清单
		var pPBomBills = await k3CloudClient.QueryBillData(new QueryBillParam
		{
			FormId = "PRD_PPBOM",
			FieldKeys = new List<string>
			{
				"FMOEntryID",
				"FMoId",
				"FMOBillNO",
				"FPARENTMATERIALID.FNumber AS FParentMaterialNumber",
				"FPARENTMATERIALID.FName AS FParentMaterialName",
				"FLot.FNumber AS FBatchNo"
			},
			Filters = new List<QueryFilter>
			{
				new("FEntity_FEntryID ", QueryType.StdIn,
					pickMtrlBills.Select(r => r["FPPBomEntryId"]?.ToString() ?? "").ToList())
			},
			CustomFilter = null,
			Orders       = new List<QueryOrder>(),
			PageNo       = 0,
			PageSize     = 99999
		});
		// 是否有符合条件的生产用料清单
		// ReSharper disable once InvertIf
		if (pPBomBills == null || pPBomBills.Count == 0)
		{
			// Lists the pick bill numbers whose BOM entries were not found, joined by commas.
			throw Oops.Bah(
				$"ERP生产用料清单不存在领料单号[{string.Join(",", pickMtrlBills.Select(r => r["FBillNo"]?.ToString() ?? "").ToList())}]");
		}

		// 查询这些生产用料清单的生产入库任务单
		var moEntryIds = pPBomBills
			.Select(r => r["FMOEntryID"]?.ToString() ?? "")
			.ToList();
		// This query uses a raw filter string, so each id has its single quotes doubled, e.g. O'1
		// becomes 'O''1' inside the IN list.
		var inStockBills = await k3CloudClient.QueryBillData(new QueryBillParam
		{
			FormId = "PRD_INSTOCK",
			FieldKeys = new List<string> { "FDate", "FCreatorId.FName AS FCreatorIdName", "FEntity_FEntryID AS FEntryID", "FBillNo" },
			Filters = new List<QueryFilter>(),
			CustomFilter = "FSrcEntryId IN ('" + string.Join("','", moEntryIds.Select(id => id.Replace("'", "''"))) + "')",
			Orders       = new List<QueryOrder>(),
			PageNo       = 0,
			PageSize     = 99999
		});
		// 是否有符合条件的生产入库任务单
		// ReSharper disable once InvertIf
		if (inStockBills == null || inStockBills.Count == 0)
		{
			// No inbound bill means no finished barcodes can be traced, so nothing is paged.
			throw Oops.Bah("ERP生产任务单没有生产入库记录");
		}

		// Inbound entry ids are matched against TargetBillEntryId in the local barcode logs.
		var inStockEntryIds = inStockBills
			.Select(r => r["FEntryID"]?.ToString() ?? "")
			.ToList();
		var outBarsQuery = Rep.Change<BarBarcode>().AsQueryable()
			.LeftJoin<BarBarcodeLog>((t1, t2) => t2.BarcodeId == t1.Id)
			.Where((t1, t2) => inStockEntryIds.Contains(t2.TargetBillEntryId));
		// The total comes from its own count over the join, run before the paged query.
		var total = await outBarsQuery.CountAsync();
		// Only logs of type In become rows; their time and user become the row's in-date and
		// in-user.
		var barsCondition = await Rep.Change<BarBarcode>().AsQueryable()
			.LeftJoin<BarBarcodeLog>((t1, t2) => t2.BarcodeId == t1.Id)
			.Where((t1, t2) => t2.OpType == BarOpType.In && inStockEntryIds.Contains(t2.TargetBillEntryId))
			.Select((t1, t2) => new
			{
				t1.PackageNumber,
				t1.MaterialNumber,
				t1.MaterialName,
				t1.BatchNo,
				t1.Barcode,
				t1.SourceBillNo,
				t2.CreateTime,
				t2.CreateUserName
			})
			.ToPagedListAsync(input.Page, input.PageSize);
		// Barcodes are taken from the current page only, so the outbound-log lookup stays limited
		// to this page.
		var outBars = barsCondition.Items.Select(r => r.Barcode)
			.ToList();
		// One query fetches the Out logs for every barcode on the page, so the loop needs no
		// further database calls.
		var logs = await Rep.Change<BarBarcodeLog>().AsQueryable()
			.Where(r => r.OpType == BarOpType.Out &&
			            outBars.Contains(r.Barcode)).ToListAsync();
		// Each output row takes its raw-material fields from the first pick-material row; the ERP
		// filter already fixed the material and batch.
		var resultItems = new List<RawMaterialOutput>();
		// 合并两个请求结果集,返回请求条件的数据,没出库的OutDate为NULL,出库的OutDate为实际日期
		foreach (var item in barsCondition.Items)
		{
			// ReSharper disable once AccessToModifiedClosure
			var outedLog = logs.FirstOrDefault(r => r.Barcode == item.Barcode);
			// If a barcode has several Out logs, the first one in the fetched list is used. If it
			// has none, OutDate and OutUser stay null.
			resultItems.Add(new RawMaterialOutput
			{
				PackageNo = item.PackageNumber,
				MaterialNumber = item.MaterialNumber,
				MaterialName = item.MaterialName,
				BatchNo = item.BatchNo,
				Barcode = item.Barcode,
				MoBillNo = item.SourceBillNo,
				RawMaterialNumber = pickMtrlBills[0]["FMaterialNumber"]?.ToString() ?? "",
				RawMaterialName = pickMtrlBills[0]["FMaterialName"]?.ToString() ?? "",
				RawBatchNo = pickMtrlBills[0]["FBatchNo"]?.ToString() ?? "",
				InDate = item.CreateTime!.Value.ToString("yyyy-MM-dd HH:mm:ss"),
				InUser = item.CreateUserName,
				OutDate = outedLog?.CreateTime!.Value.ToString("yyyy-MM-dd HH:mm:ss"),
				OutUser = outedLog?.CreateUserName
			});
		}

		// Page and PageSize echo the request, and Items holds only the rows of this page.
		return new SqlSugarPagedList<RawMaterialOutput>
		{
			Page = input.Page,
			PageSize = input.PageSize,
			Total = total,
			TotalPages = 0,
			Items = resultItems
		};
	}

	/// <summary>
	///  获取条码信息
	/// </summary>
	/// <param name="input"></param>
	/// <returns></returns>
	[HttpPost]
	[Route("getBarcodeInfo")]
	public async Task<object> GetBarcodeInfo(RawMaterialServiceGetBarcodeInfoInput input)
	{
		// Looks up a barcode by its exact code and takes the first match.
		var barcode = await Rep.Change<BarBarcode>().GetFirstAsync(r => r.Barcode == input.Barcode);
		// An unknown barcode raises an error instead of returning an empty object.
		if (barcode == null)
		{
			throw Oops.Bah($"没有找到条码[{input.Barcode}]");
		}

		return new { barcode.MaterialNumber, barcode.BatchNo };
	}
	
	/// <summary>
	/// Excel导出
	/// </summary>
	/// <param name="input"></param>
	/// <returns></returns>
	[HttpPost("exportByQuery")]
	public async Task<FileContentResult> ExportByQuery(RawMaterialInput input)
	{
		// Export always reads the first page with up to 50000 rows, whatever paging the caller
		// sent.
		input.Page     = 1;
		input.PageSize = 50000;
		var data  = await PageAsync(input);
		// Exporter columns come from the RawMaterialOutput type.
		var bytes = await new ExcelExporter().ExportAsByteArray(data.Items.ToList());
		// The file name carries the local time to the second, in the pattern yyyyMMddHHmmss.
		var filteName = $"报表_{DateTimeOffset.Now:yyyyMMddHHmmss}.xlsx";
		return await Task.FromResult(
			new FileContentResult(bytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
			{
				FileDownloadName = filteName
			});
	}
	
	/// <summary>
	/// 重写 GetReportDataColAlias方法
	/// </summary>
	/// <param name="entityMaintenance">实体维护信息</param>
	/// <param name="entityType">实体类型</param>
	/// <param name="nestedLevel">嵌套等级</param>
	/// <returns></returns>
	protected override IDictionary<string, object> GetReportDataColAlias(EntityMaintenance entityMaintenance, Type entityType,
		int nestedLevel)
	{
		// Hands the call to the base implementation unchanged.
		return base.GetReportDataColAlias(entityMaintenance, entityType, nestedLevel);
	}
}
