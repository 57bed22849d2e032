/*
 * Lists audited, unclosed sales delivery notice entries from K3 Cloud for labelling, and turns the
 * selected entries into barcodes and matching package records. PageAsync builds a paged K3 Cloud
 * query from the input filters and the user's organisation. It then adds made quantities, the
 * customer project number from the customer material mapping form, and a MinPackRatio default to
 * each row. NewBarcodeMapping copies one such row onto a barcode, so the row keys it reads must
 * match the aliases in the query. Build checks the barcodes against the source quantities, then
 * saves one package per barcode under a shared transaction id and updates the made quantities.
 */
using Yitter.IdGenerator;
using Admin.NET.Core;
using Furion.DynamicApiController;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.Dto;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud
{
	/// <summary>
	/// K3云 发货通知单贴标 服务。
	/// </summary>
	[ApiDescriptionSettings("Erp K3 Cloud", Name = "PackageSalDeliveryNoticeToHn", Module = "erp/k3Cloud", Order = 100)]
	public class PackageK3CloudSalDeliveryNoticeToHnService : K3CloudBaseService<K3CloudSalDeliveryNoticeInput>, IDynamicApiController
	{
		#region Public

		/// <summary>
		/// Only passes the service provider to the base service; the service keeps no state of its
		/// own.
		/// </summary>
		public PackageK3CloudSalDeliveryNoticeToHnService(IServiceProvider serviceProvider) : base(serviceProvider)
		{
		}

		/// <summary>
		/// 装箱：已制作数量为已装箱数量
		/// </summary>
		protected override bool IsPackageBuild => true;

		/// <summary>
		/// Returns rows as dictionaries keyed by the field aliases below, so these aliases are the
		/// contract with NewBarcodeMapping and FillCustMatMapping.
		/// </summary>
		public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3CloudSalDeliveryNoticeInput input)
		{
			// The same form id is reused when filling made counts, so the counts are looked up
			// against delivery notice entries.
			var formId = "SAL_DELIVERYNOTICE";

			// 查询字段
			var query = new QueryBillParam
			{
				FormId = formId,
				FieldKeys = new List<string> {
					"FID", "FEntity_FEntryID AS FEntryID", "FEntity_FSeq AS FEntrySeq",
					"FBillNo", "FDate",
					"FMaterialID.FMasterId AS FMaterialID", "FMaterialID.FNumber AS FMaterialIDNumber", "FMaterialID.FName AS FMaterialIDName", "FMaterialID.FSpecification AS FMaterialIDSpecification",
					"FQty", "FQty AS SourceQty","FUnitID", "FUnitID.FNumber AS FUnitIDNumber", "FUnitID.FName AS FUnitIDName", "FLot.FNumber AS FLot_Text",
					"FMaterialID.FIsBatchManage AS FMaterialIDIsBatchManage", "FMaterialID.FIsKFPeriod AS FMaterialIDIsKFPeriod", "FMaterialID.FIsSNManage AS FMaterialIDIsSNManage",
					"FMaterialID.FExpPeriod AS FMaterialIDExpPeriod", "FMaterialID.FExpUnit AS FMaterialIDExpUnit",
					"FCustomerID", "FCustomerID.FNumber AS FCustomerIDNumber", "FCustomerID.FName AS FCustomerIDName",
					"FPRODUCEDATE AS FProduceDate", "FEXPIRYDATE AS FExpiryDate",
					"FDeliveryOrgID", $"FDeliveryOrgID.FNumber AS FDeliveryOrgIDNumber", "FDeliveryOrgID.FName AS FDeliveryOrgIDName",
					"FMaterialID.F_asdf_Text9 AS Version", "FMaterialID.FMnemonicCode AS FHelpCode",
					"F_asdf_Text AS CustomerBillNo",
					"FCustMatID AS FMapId", "FCustMatID.FNumber AS FMapNumber", "FCustMatID.FName AS FMapName",
					"FMaterialID.FNETWEIGHT AS NetWeight", "FMaterialID.FGROSSWEIGHT AS GrossWeight",
					"FMaterialID.F_asdf_Integer1 AS MinPackQty",
					"F_UNW_BaseProperty_83g AS TortaviaApplicant", "F_UNW_Text_qtr AS TortaviaBuyer", "F_UNW_BaseProperty_re5 AS CustomerProject", "F_UNW_BaseProperty_apv AS ProductionStage"
				},
				PageNo = input.Page,
				PageSize = input.PageSize
			};

			// 转单条件
			query.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C"));  // 审核状态 C.已审核
			// These two filters always apply, so only audited (C) and not closed (A) notices can
			// be listed.
			query.Filters.Add(new QueryFilter("FCLOSESTATUS", QueryType.Equals, "A"));      // 关闭状态 B.已关闭 A.未关闭

			// 查询条件
			query.CustomFilter = input.ComboIds.Count == 0 ? "" : $"({string.Join(" OR ", input.ComboIds.Select(o => $"(FID={o.Id} AND FEntity_FEntryID={o.EntryId})"))})";
			// The custom filter set just above is empty when no ComboIds are given. Ids {100,5}
			// and {101,7} give "((FID=100 AND FEntity_FEntryID=5) OR (FID=101 AND
			// FEntity_FEntryID=7))", which is ANDed with the text filters below.
			if (!string.IsNullOrWhiteSpace(input.BillNo))
			{
				query.Filters.Add(new QueryFilter("FBillNo", QueryType.Contains, input.BillNo));
			}

			if (!string.IsNullOrWhiteSpace(input.MaterialIdNumber))
			{
				query.Filters.Add(new QueryFilter("FMaterialID.FNumber", QueryType.Contains, input.MaterialIdNumber));
			}

			if (!string.IsNullOrWhiteSpace(input.MaterialIdName))
			{
				query.Filters.Add(new QueryFilter("FMaterialID.FName", QueryType.Contains, input.MaterialIdName));
			}

			// A date bound is added only when given, so either end of the range can stay open.
			if (input.DateBegin != null)
			{
				query.Filters.Add(new QueryFilter("FDate", QueryType.GreaterThanOrEquals, input.DateBegin));
			}

			if (input.DateEnd != null)
			{
				query.Filters.Add(new QueryFilter("FDate", QueryType.LessThanOrEquals, input.DateEnd));
			}

			if (!string.IsNullOrWhiteSpace(input.CustIdNumber))
			{
				query.Filters.Add(new QueryFilter("FCustomerID.FNumber", QueryType.Contains, input.CustIdNumber));
			}

			if (!string.IsNullOrWhiteSpace(input.CustIdName))
			{
				query.Filters.Add(new QueryFilter("FCustomerID.FName", QueryType.Contains, input.CustIdName));
			}

			if (!string.IsNullOrWhiteSpace(input.DeliveryOrgIdNumber))
			{
				query.Filters.Add(new QueryFilter($"FDeliveryOrgID.FNumber", QueryType.Contains, input.DeliveryOrgIdNumber));
			}
			if (!string.IsNullOrWhiteSpace(input.DeliveryOrgIdName))
			{
				query.Filters.Add(new QueryFilter("FDeliveryOrgID.FName", QueryType.Contains, input.DeliveryOrgIdName));
			}

			if (!string.IsNullOrWhiteSpace(input.FMapNumber))
			{
				query.Filters.Add(new QueryFilter($"FCustMatID.FNumber", QueryType.Contains, input.FMapNumber));
			}

			if (!string.IsNullOrWhiteSpace(input.CustomerBillNo))
			{
				query.Filters.Add(new QueryFilter($"F_asdf_Text", QueryType.Contains, input.CustomerBillNo));
			}

			// 组织过滤
			AddOrgFilterByUser(query, "FDeliveryOrgID.FNumber");

			// 排序
			var o = GetOrderBy(input, query.FieldKeys);
			// GetOrderBy returns null when the input names no usable sort, and rows then come
			// newest document first.
			query.Orders.Add(o ?? new QueryOrder("FID", QueryOrderType.Desc));

			// The enrichment steps below change the rows of this page in place.
			var result = await PageQuery(query);

			// 补充制作数量
			await FillMadeCountAsync(result.Items, formId, u => u["FID"]?.ToString() ?? "", u => u["FEntryID"]?.ToString() ?? "");

			// 补充客户产品编码
			await FillCustMatMapping(result.Items);

			// 兼容包装平台功能
			foreach (var u in result.Items)
			{
				// TryAdd keeps any MinPackRatio already present and only fills 0 where the key is
				// missing.
				u.TryAdd("MinPackRatio", 0);
			}

			// The paged result is the one from PageQuery, with its rows enriched in place.
			return result;
		}

		/// <summary>
		/// 条码基础设置
		/// </summary>
		/// <param name="billRow"></param>
		/// <param name="barcode"></param>
		protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
		{
			// The base mapping runs first, so every field set below overrides whatever it set.
			base.NewBarcodeMapping(billRow, barcode);

			barcode.BarcodeType = BarcodeType.工单条码;
			barcode.SourceBillKey = "SAL_DELIVERYNOTICE";
			barcode.SourceBillId = billRow["FID"]?.ToString() ?? "";
			barcode.SourceBillEntryId = billRow["FEntryID"]?.ToString() ?? "";
			barcode.SourceBillNo = billRow["FBillNo"]?.ToString() ?? "";
			barcode.SourceBillEntrySeq = billRow["FEntrySeq"]?.ToString() ?? "";

			barcode.MaterialId = billRow["FMaterialID"]?.ToString() ?? "";
			barcode.MaterialNumber = billRow["FMaterialIDNumber"]?.ToString() ?? "";
			barcode.MaterialName = billRow["FMaterialIDName"]?.ToString() ?? "";
			barcode.MaterialShortNumber = "";
			barcode.MaterialSpec = billRow["FMaterialIDSpecification"]?.ToString() ?? "";

			// Convert.ToDecimal gives 0 for a null value, so a missing quantity becomes 0 rather
			// than failing.
			barcode.Qty = Convert.ToDecimal(billRow["FQty"]);
			barcode.SourceQty = Convert.ToDecimal(billRow["SourceQty"]);
			barcode.UnitId = billRow["FUnitID"]?.ToString() ?? "";
			barcode.UnitNumber = billRow["FUnitIDNumber"]?.ToString() ?? "";
			barcode.UnitName = billRow["FUnitIDName"]?.ToString() ?? "";
			barcode.BatchNo = billRow["FLot_Text"]?.ToString() ?? "";

			// Convert.ToBoolean gives false for null, so a material without these flags counts as
			// not managed.
			barcode.IsBatchManage = Convert.ToBoolean(billRow["FMaterialIDIsBatchManage"]);
			barcode.IsSnManage = Convert.ToBoolean(billRow["FMaterialIDIsSNManage"]);
			barcode.IsKfPeriod = Convert.ToBoolean(billRow["FMaterialIDIsKFPeriod"]);
			// The raw period number and its unit code are both passed to CalcExpPeriod, which
			// turns them into the period value stored on the barcode.
			barcode.ExpPeriod = K3CloudClient.CalcExpPeriod(Convert.ToInt32(billRow["FMaterialIDExpPeriod"] ?? 0), billRow["FMaterialIDExpUnit"]?.ToString() ?? "");

			// With no produce date on the row, today is used only for shelf-life managed
			// materials; others keep null.
			barcode.ProduceDate = billRow["FPRODUCEDATE"] != null ? Convert.ToDateTime(billRow["FPRODUCEDATE"]) : barcode.IsKfPeriod ? DateTime.Now.Date : null;
			barcode.ExpiryDate = billRow["FEXPIRYDATE"] != null ? Convert.ToDateTime(billRow["FEXPIRYDATE"]) : null;

			barcode.CustomerId = billRow["FCustomerID"]?.ToString() ?? "";
			barcode.CustomerNumber = billRow["FCustomerIDNumber"]?.ToString() ?? "";
			barcode.CustomerName = billRow["FCustomerIDName"]?.ToString() ?? "";
			barcode.Version = billRow["Version"]?.ToString() ?? "";
			barcode.FHelpCode = billRow["FHelpCode"]?.ToString() ?? "";
			barcode.CustomerBillNo = billRow["CustomerBillNo"]?.ToString() ?? "";
			// A missing mapping stays null instead of an empty string, so barcodes without a
			// customer material mapping can be told apart.
			barcode.FMapId = billRow["FMapId"] != null ? billRow["FMapId"]?.ToString() ?? "" : null;
			barcode.FMapNumber = billRow["FMapNumber"] != null ? billRow["FMapNumber"]?.ToString() ?? "" : null;
			barcode.FMapName = billRow["FMapName"] != null ? billRow["FMapName"]?.ToString() ?? "" : null;

			barcode.SourceBillDate = billRow["FDate"] == null ? null : Convert.ToDateTime(billRow["FDate"]);
			// An empty or missing weight becomes 0 instead of reaching Convert.ToDecimal.
			barcode.GrossWeight = String.IsNullOrEmpty(billRow["GrossWeight"]?.ToString() ?? "") ? 0 : Convert.ToDecimal(billRow["GrossWeight"]);
			barcode.NetWeight = String.IsNullOrEmpty(billRow["NetWeight"]?.ToString() ?? "") ? 0 : Convert.ToDecimal(billRow["NetWeight"]);

			// CusProjectNo exists only when FillCustMatMapping found a mapping, so the key is
			// checked before it is read.
			barcode.CusProjectNo = !billRow.ContainsKey("CusProjectNo") ? "" : billRow["CusProjectNo"]?.ToString() ?? "";
			barcode.TortaviaApplicant = !billRow.ContainsKey("TortaviaApplicant") ? "" : billRow["TortaviaApplicant"]?.ToString() ?? "";
			barcode.TortaviaBuyer = !billRow.ContainsKey("TortaviaBuyer") ? "" : billRow["TortaviaBuyer"]?.ToString() ?? "";
			barcode.CustomerProject = !billRow.ContainsKey("CustomerProject") ? "" : billRow["CustomerProject"]?.ToString() ?? "";
			barcode.ProductionStage = !billRow.ContainsKey("ProductionStage") ? "" : billRow["ProductionStage"]?.ToString() ?? "";
		}

		/// <summary>
		/// 填充客户产品编码
		/// </summary>
		/// <param name="resultItems"></param>
		/// <returns></returns>
		private async Task FillCustMatMapping(IEnumerable<Dictionary<string, object>> resultItems)
		{
			// Sends one extra K3 Cloud query per batch of rows, instead of one query per row.
			var client = K3CloudInterface.GetK3CloudClient();
			// The mapping field is aliased as CusProjectNo, which is the key copied onto the rows
			// and later read by NewBarcodeMapping.
			var cusProjectNo = "F_asdf_MulLangText_83g";
			var allData = new List<Dictionary<string, object>>();

			// 分批处理，每批25条
			const int batchSize = 25;

			// Rows are sent in groups of 25 to keep each OR filter short; 60 rows give batches of
			// 25, 25 and 10, so three queries.
			foreach (var batch in resultItems.Chunk(batchSize))
			{
				// 构建当前批次的查询条件：(FMaterialId = xx AND FCustomerId = xx) OR (FMaterialId =xx AND FCustomerId=xx)
				List<string> orConditions = new List<string>();

				foreach (var item in batch)
				{
					// Single quotes are doubled so that each id stays inside its quoted literal in
					// the filter text.
					var customerId = (item["FCustomerId"]?.ToString() ?? "").Replace("'", "''");
					var materialId = (item["FMaterialId"]?.ToString() ?? "").Replace("'", "''");
					orConditions.Add($"(FMaterialId.FMasterId = '{materialId}' AND FCustomerId = '{customerId}')");
				}

				// 执行当前批次的批量查询
				var batchData = await client.QueryBillData(new QueryBillParam
				{
					FormId = "SAL_CustMatMapping",
					FieldKeys = new List<string>
					{
						"FCustMatNo",
						"FCustMatName",
						"FID AS FID",
						"FEntity_FEntryID AS FEntryID",
						"FMaterialId.FMasterId AS FMaterialId",
						"FCustomerId",
						$"{cusProjectNo} AS CusProjectNo",
					},
					Filters = new List<QueryFilter>(),
					CustomFilter = String.Join(" OR ", orConditions),
					Orders = new List<QueryOrder>(),
					PageNo = 0,
					PageSize = 0
				});

				// Results from all batches are gathered first and matched once all queries are
				// done.
				allData.AddRange(batchData);
			}

			// 将查询结果匹配回原始数据
			foreach (var item in resultItems)
			{
				var customerId = item["FCustomerId"]?.ToString() ?? "";
				var materialId = item["FMaterialId"]?.ToString() ?? "";

				// If several mapping records match the same customer and material, the first one
				// returned is used.
				var mappedData = allData.FirstOrDefault(r => customerId == (r["FCustomerId"]?.ToString() ?? "") && materialId == (r["FMaterialId"]?.ToString() ?? ""));

				if (mappedData != null)
				{
					// Rows without a match are left without the key, which is why
					// NewBarcodeMapping checks for it.
					item["CusProjectNo"] = mappedData["CusProjectNo"];
				}
			}
		}

		protected override async Task<long> Build(List<BarBarcode> barcodes)
		{
			// 源单数量检查
			var overs = CheckPackageOverQty(barcodes);
			// An empty barcode list throws before any quantity check or database write.
			if (barcodes.Count == 0) throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1000, "barcodes");

			// 制作数量检查（相同FID与FEntryID的条码求和后计算是否超过订单数量）
			var checkList = barcodes.GroupBy(r => new { r.SourceBillId, r.SourceBillEntryId, r.SourceQty })
				.Select(r => new { r.Key.SourceBillId, r.Key.SourceBillEntryId, r.Key.SourceQty, TotalQty = r.Sum(x => x.Qty) }).ToList();
			// Quantity check example: source quantity 100, new barcodes of 30 and 40 (70) plus 40
			// already packed gives 110, which is over 100 and throws.
			foreach (var c in checkList)
			{
				// Every package for the entry counts except voided ones, so voiding a package
				// frees its quantity again.
				var packQty = (await Rep.Change<BarPackage>().AsQueryable().Where(r => r.Status != (int)BarPackageStatus.已作废 && r.SourceBillId == c.SourceBillId && r.SourceBillEntryId == c.SourceBillEntryId)
					.ToListAsync()).Sum(r => r.Qty);
				if (c.TotalQty + packQty > c.SourceQty) throw Oops.Bah("制作数量大于源单数量");
			}

			// 组件服务
			var packageService = App.GetService<BarPackageService>(ServiceProvider);
			// Both services are resolved from this request's service provider.
			var sysCodeRuleService = App.GetService<SysCodeRuleService>(ServiceProvider);

			// 构建交易单号
			var curTranId = YitIdHelper.NextId();

			// 要打印的数据
			var prints = new List<BarPackage>();

			// 遍历条码，创建条码相关明细
			foreach (var barcode in overs)
			{
				// Barcodes that already carry an id keep it; only a zero id gets a new one.
				barcode.Id = barcode.Id == 0L ? YitIdHelper.NextId() : barcode.Id;
				barcode.BatchNo = barcode.BatchNo ?? "";

				// 如果无批次管理，则无批次，如果有批次从条码获取
				if (!barcode.IsBatchManage) barcode.BatchNo = "";
				else if (string.IsNullOrEmpty(barcode.BatchNo)) throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1001, barcode.MaterialNumber);

				// 如果无保质期，条码的生产日期、失效日期无意义都是0
				if (!barcode.IsKfPeriod)
				{
					barcode.ExpPeriod = 0;
					barcode.ProduceDate = barcode.ExpiryDate = null;
				}
				else // 如果保质期管理，如果无生产日期做异常，失效日期为空生成失效日期
				{
					if (barcode.ProduceDate == null) throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1002, barcode.MaterialNumber);
					// A missing expiry date is derived from the produce date, e.g. an ExpPeriod of
					// 365 gives the day 365 days after the produce date.
					if (barcode.ExpiryDate == null) barcode.ExpiryDate = barcode.ProduceDate.Value.AddDays(barcode.ExpPeriod);
					// Time parts are cut off so both dates hold whole days only.
					barcode.ProduceDate = barcode.ProduceDate.Value.Date;
					barcode.ExpiryDate = barcode.ExpiryDate.Value.Date;
				}

				// Creation audit fields are stamped before the number is generated and the barcode
				// is copied to a package, so the package gets the same values.
				barcode.CreateTime = DateTime.Now;
				barcode.CreateUserId = CurUserId;
				barcode.CreateUserName = CurUserName;

				// 生成条码流水号
				await BarcodeService.GenericNoAsync(barcode);

				// 通过条码创建包装
				var package = barcode.Adapt<BarPackage>();
				package.CreateTime = DateTime.Now;
				package.CreateUserId = CurUserId;
				package.CreateUserName = CurUserName;
				package.UpdateTime = null;
				package.UpdateUserId = null; package.UpdateUserName = null;

				package.Id = YitIdHelper.NextId();
				package.BuildTranId = curTranId;
				package.ParentPackageIds = packageService.CreateNewParentPackageIds(0L).Result;
				package.PackageBarcode = barcode.Barcode;
				// Each package gets a new id but shares the transaction id, and its PackageBarcode
				// is the number generated just above, so number generation must come first.
				await Rep.Change<BarPackage>().InsertAsync(package);

				prints.Add(package);
			}

			// 更新制作数量
			await BarcodeService.CreateOrUpdateMadeQtyAsync(barcodes, true);

			// The returned transaction id is the BuildTranId shared by every package inserted in
			// this call.
			return curTranId;
		}
		#endregion

	}
}
