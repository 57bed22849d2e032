/*
 * Receives production data pushed by shop-floor systems (electrical inspection, press line and
 * welding), checks it, stores it, and creates and prints barcodes for it. It also offers one
 * lookup of a material value from the ERP. The endpoints validate input and then call SetContext,
 * which swaps the HTTP context for a tenant system administrator. They read production orders and
 * materials through the ERP client and insert records inside one unit of work. Barcodes are made
 * in two steps through BarModelController: NewBarcodeAsync returns a template from an order row,
 * and BuildAsync returns a transaction id that is used to read the built barcodes back. Printing
 * runs after Commit, so print failures never undo saved rows.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.Dto;
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Model;
using Lanvirex.Application.Model.Dto;
using Lanvirex.Application.Pda.Barcode;
using Lanvirex.Application.Pda.Barcode.Dto;
using Lanvirex.Application.Proj.ThirdSys.Dto;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Proj.ThirdSys
{
	/// <summary>
	/// 第三方系统对接服务
	/// </summary>
	[ApiDescriptionSettings("第三方接口", Name = "ThirdSys", Order = 100)]
	public partial class ProjThirdSysService : IDynamicApiController
	{
		/// <summary>
		/// 焊接数据打印信息
		/// </summary>
		public class ProjWeldingPrintInfo
		{
			/// <summary>
			/// 生产订单号
			/// </summary>
			public string MoBillNo { get; set; }

			/// <summary>
			/// 设备编码
			/// </summary>
			public string DeviceNo { get; set; }

			/// <summary>
			/// 物料编码
			/// </summary>
			public string MaterialNumber { get; set; }

			/// <summary>
			/// 模板编码
			/// </summary>
			public long TemplateId { get; set; }

			/// <summary>
			/// 打印机名称
			/// </summary>
			public string PrintName { get; set; }

			/// <summary>
			/// 条码ID
			/// </summary>
			public List<long> BarcodeIds { get; set; } = new();
		}

		/// <summary>
		/// 物料最小装箱数入参
		/// </summary>
		public class ProjErpMaterialMinPackQtyInput
		{
			/// <summary>
			/// 物料编码
			/// </summary>
			public string MaterialNumber { get; set; }
		}

		#region 属性注入service

		/// <summary>
		/// Services are not kept in fields; each property below resolves its service from this
		/// provider on every access.
		/// </summary>
		protected readonly IServiceProvider ServiceProvider;

		/// <summary>
		/// SysCacheService also holds the one-hour UId keys that InspectionDataPush uses to reject
		/// repeated pushes.
		/// </summary>
		protected SysCacheService SysCacheService => App.GetService<SysCacheService>(ServiceProvider);
		protected SqlSugarRepository<SysUser> UserRep => App.GetService<SqlSugarRepository<SysUser>>(ServiceProvider);
		protected SqlSugarRepository<SysTenant> TenantRep => App.GetService<SqlSugarRepository<SysTenant>>(ServiceProvider);
		protected IHttpContextAccessor HttpContextAccessor => App.GetService<IHttpContextAccessor>(ServiceProvider);
		private BarBarcodeService BarcodeService => ServiceProvider.GetService<BarBarcodeService>();
		/// <summary>
		/// Rep is the repository for inspection rows. Change&lt;T&gt;() on it is used throughout
		/// this class to query and write other entity tables.
		/// </summary>
		private SqlSugarRepository<ProjInspectionData> Rep => ServiceProvider.GetService<SqlSugarRepository<ProjInspectionData>>();

		public ProjThirdSysService(IServiceProvider serviceProvider)
		{
			ServiceProvider = serviceProvider;
		}

		#endregion

		#region 接口

		/// <summary>
		/// 获取Erp物料 每箱最小装箱数(千只) x 1000
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		[HttpPost("GetErpMaterialMinPackQty")]
		[Authorize]
		public async Task<decimal> GetErpMaterialMinPackQty(ProjErpMaterialMinPackQtyInput input)
		{
			// An empty number is rejected before SetContext, so no tenant switch and no ERP call
			// happen.
			if (string.IsNullOrEmpty(input.MaterialNumber))
			{
				throw Oops.Bah($"[MaterialNumber]物料编码不能为空");
			}

			SetContext();

			// Reads one custom decimal field from the material master for the given number, using
			// the same document-status and master-id filters as every material query in this
			// service.
			var erpClient = App.GetService<K3CloudInterface>(ServiceProvider).GetK3CloudClient();
			var dicts = await erpClient.QueryBillData(new QueryBillParam
			{
				FormId = "BD_MATERIAL",
				FieldKeys = new List<string>
				{
					"F_asdf_Decimal3",
				},
				Filters = new List<QueryFilter>
				{
					new QueryFilter("FDocumentStatus", QueryType.Equals, "C"),
					new QueryFilter("FMATERIALID", QueryType.Equals, "#FMasterId"),
					new QueryFilter("FNumber", QueryType.Equals, input.MaterialNumber)
				},
			});
			// An empty result means the number is unknown or its document does not pass the status
			// filter.
			if (dicts.Count == 0)
			{
				throw Oops.Bah($"Erp找不到编码为[{input.MaterialNumber}]的物料");
			}

			// Only the first row is read, and the value is scaled by 1000, so a stored 2.5 returns
			// 2500.
			return Convert.ToDecimal(dicts[0]["F_asdf_Decimal3"]?.ToString() ?? "") * 1000;
		}

		/// <summary>
		/// 电测数据推送
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		[HttpPost("InspectionDataPush")]
		[Authorize]
		public async Task<string> InspectionDataPush(ThirdSysInspectionDataPushInput input)
		{
			// Rows without a type count as an empty string. A batch mixing missing and A types
			// therefore has two distinct values and is rejected, even though both would route to
			// type A below.
			var inspectionTypes = input.Data.Select(r => r.InspectionType ?? "").Distinct().ToList();
			if (inspectionTypes.Count <= 0)
			{
				throw Oops.Bah($"没有电测数据");
			}
			if (inspectionTypes.Count > 1)
			{
				throw Oops.Bah($"有不同的电测类型");
			}

			// Only rows that carry a UId take part in duplicate detection; rows without one are
			// never blocked.
			var uids = input.Data.Where(r => !string.IsNullOrEmpty(r.UId ?? "")).Select(r => r.UId).ToList();
			foreach (var uid in uids)
			{
				// A cached key means the same UId was handled successfully within the last hour.
				// One such duplicate rejects the whole batch.
				if (SysCacheService.Get<string>("ThirdSys_InspectionDataPush:" + uid) != null)
				{
					throw Oops.Bah($"Uid[{uid}]一小时内已上传, 不处理!");
				}
			}

			// Field checks run before SetContext, so invalid input fails without changing the
			// tenant context.
			await CheckInspectionDataPushFieldNameEmpty(input);

			SetContext();

			string result;

			// An empty type or A links existing barcodes, B creates new barcodes, and C only
			// stores the rows.
			if (string.IsNullOrEmpty(inspectionTypes[0]) || inspectionTypes[0] == "A")
			{
				result = await InspectionType1DataPush(input);
			}
			else if (inspectionTypes[0] == "B")
			{
				result = await InspectionType2DataPush(input);
			}
			else if (inspectionTypes[0] == "C")
			{
				result = await InspectionType3DataPush(input);
			}
			else
			{
				throw Oops.Bah($"不支持的类型[{inspectionTypes[0]}]");
			}

			// Keys are written only after the chosen handler returns, so a batch that throws can
			// be resent with the same UIds at once. Each key expires after one hour.
			foreach (var uid in uids)
			{
				SysCacheService.Set("ThirdSys_InspectionDataPush:" + uid, uid, TimeSpan.FromHours(1));
			}

			return result;
		}

		/// <summary>
		/// Type C stores each row as inspection data, taking order and material from the device's
		/// newest check report, and returns the pushed barcodes joined by commas. No barcode is
		/// read or changed.
		/// </summary>
		private async Task<string> InspectionType3DataPush(ThirdSysInspectionDataPushInput input)
		{
			if (input.Data.Count == 0)
			{
				throw Oops.Bah($"没有请求数据");
			}
			// All rows must share one device, because a single check report is looked up for the
			// first row's device.
			if (input.Data.Select(r => r.DeviceNo).Distinct().Count() > 1)
			{
				throw Oops.Bah($"明细数据不能传不同设备号");
			}

			var deviceNo = input.Data[0].DeviceNo;

			// The newest check report for the device, ordered by CreateTime, supplies the
			// production order and material for every row.
			var dcReport = await Rep.Change<ProjDcReport>().AsQueryable()
				.OrderBy(r => r.CreateTime, OrderByType.Desc)
				.FirstAsync(r => r.PdaDevice == deviceNo);
			if (dcReport == null)
			{
				throw Oops.Bah($"没有找到设备[{deviceNo}]点检记录");
			}

			var argService = App.GetService<ProjDcArgService>(ServiceProvider);

			// A transaction is opened only when the connection is not already in one. Dispose in
			// finally runs whether or not Commit was reached.
			var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
			try
			{
				foreach (var push in input.Data)
				{
					var data = push.Adapt<ProjInspectionData>();
					// Each row gets a newly generated id, which also serves as the text of Number
					// and Name.
					data.Id = YitIdHelper.NextId();
					data.TenantId = argService.租户;
					data.Number = data.Id.ToString() ?? "";
					data.Name = data.Id.ToString() ?? "";
					data.MoBillNo = dcReport.MoBillNo;
					data.MaterialNumber = dcReport.MaterialNumber;
					data.MaterialName = dcReport.MaterialName;
					await Rep.InsertAsync(data);
				}

				uow.Commit();

				// The response echoes the pushed barcodes in input order rather than anything read
				// back from the database.
				return string.Join(",", input.Data.Select(r => r.Barcode).ToList());
			}
			finally
			{
				uow.Dispose();
			}
		}

		/// <summary>
		/// Type B generates a barcode for each qualified row from the device's current production
		/// order. It stores every row, linked to a barcode where one was made, then prints the new
		/// barcodes.
		/// </summary>
		private async Task<string> InspectionType2DataPush(ThirdSysInspectionDataPushInput input)
		{
			if (input.Data.Count == 0)
			{
				throw Oops.Bah($"没有请求数据");
			}
			if (input.Data.Select(r => r.DeviceNo).Distinct().Count() > 1)
			{
				throw Oops.Bah($"明细数据不能传不同设备号");
			}

			var argService = App.GetService<ProjDcArgService>(ServiceProvider);
			var deviceNo = input.Data[0].DeviceNo;
			var dcReport = await Rep.Change<ProjDcReport>().AsQueryable()
				.OrderBy(r => r.CreateTime, OrderByType.Desc)
				.FirstAsync(r => r.PdaDevice == deviceNo);
			if (dcReport == null)
			{
				throw Oops.Bah($"没有找到设备[{deviceNo}]点检记录");
			}

			// The order number comes from the check report, not from the pushed rows. The ERP must
			// return exactly one order row, so its FID and entry id can identify the barcode
			// source.
			var moBillNo = dcReport.MoBillNo;
			var erpClient = App.GetService<K3CloudInterface>(ServiceProvider).GetK3CloudClient();
			var bData = await erpClient.QueryBillData(new QueryBillParam
			{
				FormId = "PRD_MO",
				FieldKeys = new List<string>
				{
					"FID",
					"FTreeEntity_FEntryId AS FEntryID",
					"FMaterialId.FNumber AS FMaterialIdNumber",
					"FBillNo"
				},
				Filters = new List<QueryFilter>
				{
					new QueryFilter("FBillNo", QueryType.Equals, moBillNo)
				}
			});
			if (bData == null || bData.Count == 0)
			{
				throw Oops.Bah($"ERP没有找到生产订单[{moBillNo}]");
			}
			if (bData.Count > 1)
			{
				throw Oops.Bah($"ERP生产订单[{moBillNo}]有多行记录, 只支持一行记录的生产订单");
			}

			// Reads the order's material. The F_asdf_Text_apv field is used below as the barcode
			// rule name and F_asdf_Text_ca9 as the print template name.
			var mData = await erpClient.QueryBillData(new QueryBillParam
			{
				FormId = "BD_MATERIAL",
				FieldKeys = new List<string>
				{
					"FIncreaseQty",
					"FNumber",
					"FName",
					"F_asdf_Text_apv",
					"F_asdf_Text_ca9",
					"F_asdf_Text_uky",
					"F_asdf_Text_tzk",
					"F_asdf_Text_dvn",
					"F_asdf_Text_w5c"
				},
				Filters = new List<QueryFilter>
				{
					new QueryFilter("FDocumentStatus", QueryType.Equals, "C"),
					new QueryFilter("FMATERIALID", QueryType.Equals, "#FMasterId"),
					new QueryFilter("FNumber", QueryType.Equals, bData[0]["FMaterialIdNumber"]),
				}
			});
			if (mData == null || mData.Count == 0)
			{
				throw Oops.Bah($"ERP找不到物料[{bData[0]["FMaterialIdNumber"]}]");
			}

			// Passed to PressLineDataAfterPrint, which uses it only to find press-line rows whose
			// ErrorMsg is set when printing fails.
			var dataName = YitIdHelper.NextId().ToString() ?? "";

			var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
			try
			{
				var barModelService = App.GetService<BarModelController>(ServiceProvider);
				// The order row's FID and entry id are serialized into the shape NewBarcodeAsync
				// takes; exactly one template barcode must come back.
				var newBarcodeJObject = JObject.Parse(JsonConvert.SerializeObject(new ErpNewBarcodeInput
				{
					ComboIds = new List<ErpComboId>
					{
						new ErpComboId
						{
							Id = bData[0]["FID"]?.ToString() ?? "",
							EntryId = bData[0]["FEntryID"]?.ToString() ?? "",
						}
					}
				}));
				var newBarcodes = await barModelService.NewBarcodeAsync("BarK3CloudPrdMoModel", newBarcodeJObject);
				if (newBarcodes.Count <= 0)
				{
					throw Oops.Bah($"创建条码失败,ERP没找到单号: {newBarcodeJObject}");
				}
				if (newBarcodes.Count > 1)
				{
					throw Oops.Bah($"找到了多个单据明细:{newBarcodeJObject}");
				}

				// The batch number rule is fixed to code SCPC, while the barcode rule is chosen by
				// the name read from the material. Both are searched among rules bound to
				// K3CloudPrdMoService properties.
				var barcodeRuleName = mData[0]["F_asdf_Text_apv"]?.ToString() ?? "";
				var batchNoRule = await Rep.Change<BarBarcodeCodeRule>().AsQueryable()
					.LeftJoin<SysCodeRule>((t1, t2) => t1.CodeRuleId == t2.Id)
					.Where((t1, t2) => t1.FuncKey == "K3CloudPrdMoService" && t1.PropertyName == "BatchNo" && t2.Number == "SCPC")
					.Select((t1, t2) => t2)
					.FirstAsync();
				if (batchNoRule == null)
				{
					throw Oops.Bah($"没有找到[SCPC]批号规则");
				}
				var barcodeRule = await Rep.Change<BarBarcodeCodeRule>().AsQueryable()
					.LeftJoin<SysCodeRule>((t1, t2) => t1.CodeRuleId == t2.Id)
					.Where((t1, t2) => t1.FuncKey == "K3CloudPrdMoService" && t1.PropertyName == "Barcode" && t2.Name == barcodeRuleName)
					.Select((t1, t2) => t2)
					.FirstAsync();
				if (barcodeRule == null)
				{
					throw Oops.Bah($"没有找到[{barcodeRuleName}]条码规则");
				}

				var newBarcode = newBarcodes[0];
				var buildBars = new List<BarBarcode>();
				foreach (var push in input.Data)
				{
					// Only rows with status 合格 get a barcode. Each copy of the template takes its
					// quantity from the material's FIncreaseQty field and is linked to the pushed
					// row's Id.
					if (push.Status != "合格")
					{
						continue;
					}

					var buildItem = newBarcode.Adapt<BarBarcode>();
					buildItem.Qty = Convert.ToDecimal(mData[0]["FIncreaseQty"]);
					buildItem.InspectionDataId = push.Id;
					buildItem.InspectionDataStatus = push.Status;
					// Barcode and BatchNo hold the matched rule ids in the form codeRuleId_<id>,
					// not literal numbers, when passed to BuildAsync.
					buildItem.Barcode = $"codeRuleId_{barcodeRule.Id}";
					buildItem.BatchNo = $"codeRuleId_{batchNoRule.Id}";
					buildBars.Add(buildItem);
				}


				// The device's print mapping is checked before any barcode is built, so a missing
				// mapping fails before BuildAsync and before Commit.
				var mapping = await App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider).Change<ProjBarPrintMapping>().AsQueryable().FirstAsync(r => dcReport.PdaDevice == r.Number);
				if (mapping == null)
				{
					throw Oops.Bah($"没有找到打印映射[" + dcReport.PdaDevice + "]");
				}

				var barcodes = new List<BarBarcode>();
				// With no qualified rows nothing is built and barcodes stays empty, so the
				// response is an empty string.
				if (buildBars.Count > 0)
				{
					var buildTranId = await barModelService.BuildAsync(new BarModelControllerBuildInput
					{
						Barcodes = buildBars,
					});
					// Built barcodes are read back by their transaction id, and their count must
					// equal the number requested.
					barcodes = await Rep.Change<BarBarcode>().AsQueryable().Where(r => buildTranId == r.BuildTranId).ToListAsync();
					if (barcodes.Count != buildBars.Count)
					{
						throw Oops.Bah($"生成的条码数量与入参数量不对, 生成条码数量: [{barcodes.Count}], 入参数量: [{buildBars.Count}]");
					}
				}
				// Clearing the template's number means rows without a barcode store an empty
				// Barcode, while still taking order and material from the template.
				newBarcode.Barcode = "";

				var index = 0;
				// Walks the input again in order, and the n-th qualified row takes barcodes[n-1].
				// For example, statuses 合格, 不合格, 合格 give rows 1 and 3 barcodes[0] and barcodes[1],
				// and row 2 the template. If fewer barcodes exist than qualified rows, the extra
				// rows also fall back to the template.
				foreach (var push in input.Data)
				{
					BarBarcode curBar;
					if (push.Status != "合格")
					{
						curBar = newBarcode;
					}
					else
					{
						index++;
						curBar = barcodes.Count >= index ? barcodes[index - 1] : newBarcode;
					}

					var data = push.Adapt<ProjInspectionData>();
					data.Id = YitIdHelper.NextId();
					data.TenantId = argService.租户;
					data.Number = data.Id.ToString() ?? "";
					data.Name = data.Id.ToString() ?? "";

					data.MoBillNo = curBar.SourceBillNo;
					data.MaterialNumber = curBar.MaterialNumber;
					data.MaterialName = curBar.MaterialName;
					data.Barcode = curBar.Barcode;

					await Rep.InsertAsync(data);
				}

				uow.Commit();

				// Printing runs after Commit, so a print error cannot undo the stored rows and
				// barcodes.
				await PressLineDataAfterPrint(bData, mData, dcReport, barcodes, dataName, mapping);

				return string.Join(",", barcodes.Select(r => r.Barcode));
			}
			finally
			{
				uow.Dispose();
			}
		}

		/// <summary>
		/// Type A links each pushed row to an existing barcode, which must belong to the device's
		/// current production order. It stores the inspection data, then passes the qualified
		/// barcodes to AfterPrint.
		/// </summary>
		private async Task<string> InspectionType1DataPush(ThirdSysInspectionDataPushInput input)
		{
			if (input.Data.Count == 0)
			{
				throw Oops.Bah($"没有请求数据");
			}
			if (input.Data.Select(r => r.DeviceNo).Distinct().Count() > 1)
			{
				throw Oops.Bah($"明细数据不能传不同设备号");
			}

			var deviceNo = input.Data[0].DeviceNo;

			var dcReport = await Rep.Change<ProjDcReport>().AsQueryable()
				.OrderBy(r => r.CreateTime, OrderByType.Desc)
				.FirstAsync(r => r.PdaDevice == deviceNo);
			if (dcReport == null)
			{
				throw Oops.Bah($"没有找到设备[{deviceNo}]点检记录");
			}
			var argService = App.GetService<ProjDcArgService>(ServiceProvider);

			var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
			try
			{
				foreach (var push in input.Data)
				{
					// Each barcode must exist, and its SourceBillNo must match the check report's
					// order exactly (ordinal, case-sensitive). One mismatch throws before Commit.
					var curBarcode = await BarcodeService.GetBarcodeAsync(push.Barcode);
					if (curBarcode == null)
					{
						throw Oops.Bah($"[{push.Barcode}]系统找不到该条码");
					}
					if (!dcReport.MoBillNo.Equals(curBarcode.SourceBillNo, StringComparison.Ordinal))
					{
						throw Oops.Bah($"点检订单号[{dcReport.MoBillNo}], 条码订单号[{curBarcode.SourceBillNo}]不一致");
					}

					var data = push.Adapt<ProjInspectionData>();
					data.Id = YitIdHelper.NextId();
					data.TenantId = argService.租户;
					data.Number = data.Id.ToString() ?? "";
					data.Name = data.Id.ToString() ?? "";

					// The barcode records the new inspection row's id and status, so the link is
					// kept on both records.
					curBarcode.InspectionDataId = data.Id;
					curBarcode.InspectionDataStatus = data.Status;

					data.MoBillNo = curBarcode.SourceBillNo;
					data.MaterialNumber = curBarcode.MaterialNumber;
					data.MaterialName = curBarcode.MaterialName;

					await Rep.InsertAsync(data);

					await Rep.Change<BarBarcode>().UpdateAsync(curBarcode);
				}

				uow.Commit();

				// Errors after Commit are caught, and their message becomes the response text
				// instead of an error, since the rows are already saved.
				try
				{
					var barcodes = new List<string>();
					foreach (var push in input.Data)
					{
						if (push.Status != "合格")
						{
							continue;
						}

						barcodes.Add(push.Barcode);
					}

					// If no row is qualified, nothing is printed and an empty string is returned.
					if (barcodes.Count <= 0)
					{
						return "";
					}

					// Full barcode records are reloaded by number to give AfterPrint the records
					// plus their distinct orders and materials. No error callback is passed.
					var bars = await Rep.Change<BarBarcode>().AsQueryable().Where(r => barcodes.Contains(r.Barcode)).ToListAsync();
					var moBills = bars.Select(r => r.SourceBillNo).Distinct().ToList();
					var ms = bars.Select(r => r.MaterialNumber).Distinct().ToList();
					await AfterPrint(moBills, ms, bars, null);

					return string.Join(",", barcodes);
				}
				catch (Exception ex)
				{
					return ex.Message;
				}
			}
			finally
			{
				uow.Dispose();
			}
		}

		/// <summary>
		/// 冲压线数据推送
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		[HttpPost("PressLineDataPush")]
		[Authorize]
		public async Task PressLineDataPush(ThirdSysPressLineDataPushInput input)
		{
			// An empty list or rows from more than one device are rejected, since one check report
			// per device drives the whole push.
			if (input.Data.Count == 0)
			{
				throw Oops.Bah($"没有请求数据");
			}
			if (input.Data.Select(r => r.DeviceNo).Distinct().Count() > 1)
			{
				throw Oops.Bah($"明细数据不能传不同设备号");
			}

			await CheckPressLineDataPushFieldNameEmpty(input);

			SetContext();

			var argService = App.GetService<ProjDcArgService>(ServiceProvider);
			var deviceNo = input.Data[0].DeviceNo;
			var dcReport = await Rep.Change<ProjDcReport>().AsQueryable()
				.OrderBy(r => r.CreateTime, OrderByType.Desc)
				.FirstAsync(r => r.PdaDevice == deviceNo);
			if (dcReport == null)
			{
				throw Oops.Bah($"没有找到设备[{deviceNo}]点检记录");
			}
			// The production order comes from the device's newest check report, and the ERP must
			// return exactly one order row for it.
			var moBillNo = dcReport.MoBillNo;
			var erpClient = App.GetService<K3CloudInterface>(ServiceProvider).GetK3CloudClient();
			var bData = await erpClient.QueryBillData(new QueryBillParam
			{
				FormId = "PRD_MO",
				FieldKeys = new List<string>
				{
					"FID",
					"FTreeEntity_FEntryId AS FEntryID",
					"FMaterialId.FNumber AS FMaterialIdNumber",
					"FBillNo"
				},
				Filters = new List<QueryFilter>
				{
					new QueryFilter("FBillNo", QueryType.Equals, moBillNo)
				}
			});
			if (bData == null || bData.Count == 0)
			{
				throw Oops.Bah($"ERP没有找到生产订单[{moBillNo}]");
			}
			if (bData.Count > 1)
			{
				throw Oops.Bah($"ERP生产订单[{moBillNo}]有多行记录, 只支持一行记录的生产订单");
			}

			// This material query has no FIncreaseQty, because press-line barcode quantities come
			// from QualifiedQty instead.
			var mData = await erpClient.QueryBillData(new QueryBillParam
			{
				FormId = "BD_MATERIAL",
				FieldKeys = new List<string>
				{
					"FNumber",
					"FName",
					"F_asdf_Text_apv",
					"F_asdf_Text_ca9",
					"F_asdf_Text_uky",
					"F_asdf_Text_tzk",
					"F_asdf_Text_dvn",
					"F_asdf_Text_w5c"
				},
				Filters = new List<QueryFilter>
				{
					new QueryFilter("FDocumentStatus", QueryType.Equals, "C"),
					new QueryFilter("FMATERIALID", QueryType.Equals, "#FMasterId"),
					new QueryFilter("FNumber", QueryType.Equals, bData[0]["FMaterialIdNumber"]),
				}
			});
			if (mData == null || mData.Count == 0)
			{
				throw Oops.Bah($"ERP找不到物料[{bData[0]["FMaterialIdNumber"]}]");
			}

			// Collects one build transaction id per pushed row, so every barcode made in this call
			// can be read back after Commit.
			var buildTranIds = new List<long>();
			// Every row of this push shares this Name, which is how PressLineDataAfterPrint finds
			// them to record a print error.
			var dataName = YitIdHelper.NextId().ToString() ?? "";
			var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
			try
			{
				foreach (var push in input.Data)
				{
					var data = push.Adapt<ProjPressLineData>();
					data.Id = YitIdHelper.NextId();
					data.TenantId = argService.租户;
					data.Number = data.Id.ToString() ?? "";
					data.Name = dataName;

					data.MoBillNo = moBillNo;
					// Every stored row is marked 合格, whatever the input says.
					data.Status = "合格";
					data.Solside1 = push.Solside1.Adapt<List<ProjPressLineDataSolside>>();
					data.Solside2 = push.Solside2.Adapt<List<ProjPressLineDataSolside>>();
					data.DcPdaEmp = dcReport.PdaEmp;
					// Child rows point to their parent through Solside1Id or Solside2Id, so these
					// ids must be set before the inserts below.
					foreach (var item in data.Solside1)
					{
						item.Solside1Id = data.Id;
					}
					foreach (var item in data.Solside2)
					{
						item.Solside2Id = data.Id;
					}

					await Rep.Change<ProjPressLineDataSolside>().InsertRangeAsync(data.Solside1);
					await Rep.Change<ProjPressLineDataSolside>().InsertRangeAsync(data.Solside2);

					await Rep.Change<ProjPressLineData>().InsertAsync(data);

					// One barcode is built per row. Its numbers are then read back by transaction
					// id and saved comma-joined on the row, which needs a second update because
					// the row was inserted before the barcode existed.
					var buildBarcode = await PressLineDataBuildBarcode(input, bData, mData, data);
					buildTranIds.Add(buildBarcode);

					var barcodeNos = await Rep.Change<BarBarcode>().AsQueryable().Where(r => r.BuildTranId == buildBarcode).Select(r => r.Barcode).ToListAsync();
					data.Barcode = string.Join(",", barcodeNos);
					await Rep.Change<ProjPressLineData>().UpdateAsync(data);
				}

				// The print mapping is checked before Commit, so a device without one throws and
				// nothing from this push is committed.
				var mapping = await App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider).Change<ProjBarPrintMapping>().AsQueryable().FirstAsync(r => dcReport.PdaDevice == r.Number);
				if (mapping == null)
				{
					throw Oops.Bah($"没有找到打印映射[" + dcReport.PdaDevice + "]");
				}

				uow.Commit();

				var barcodes = await Rep.Change<BarBarcode>().AsQueryable().Where(r => buildTranIds.Contains(r.BuildTranId)).ToListAsync();

				await PressLineDataAfterPrint(bData, mData, dcReport, barcodes, dataName, mapping);
			}
			finally
			{
				uow.Dispose();
			}
		}

		/// <summary>
		/// Prints the given barcodes on the device's mapped printer, then updates their print
		/// counters. Any exception inside is caught and written as ErrorMsg on every press-line row
		/// named dataName instead of being rethrown.
		/// </summary>
		private async Task PressLineDataAfterPrint(
			List<Dictionary<string, object>> bData,
			List<Dictionary<string, object>> mData,
			ProjDcReport dcReport,
			List<BarBarcode> barcodes,
			string dataName,
			ProjBarPrintMapping mapping)
		{
			var sysReportTemplateService = App.GetService<SysReportTemplateService>(ServiceProvider);
			try
			{
				// Template names come from the materials' F_asdf_Text_ca9 field and are matched
				// against report templates registered under K3CloudPrdMoService~barcode.
				var ts = mData.Select(r => r["F_asdf_Text_ca9"]?.ToString() ?? "").ToList();
				var templates = await Rep.Change<SysReportTemplate>().AsQueryable()
					.Where(r => r.FuncKey == "K3CloudPrdMoService~barcode" && ts.Contains(r.Name))
					.ToListAsync();

				var infos = new List<ProjWeldingPrintInfo>();
				// First throws when no material equals the check report's material or no template
				// has the expected name. The catch below records that as the row error.
				var erpMoData = mData.First(r => (r["FNumber"]?.ToString() ?? "") == dcReport.MaterialNumber);
				var templateId = templates.First(r => r.Name == (erpMoData["F_asdf_Text_ca9"]?.ToString() ?? "")).Id;
				// Exactly one print entry is added, carrying every barcode id for the mapped
				// printer.
				infos.Add(new ProjWeldingPrintInfo()
				{
					MoBillNo = (bData[0]["FBillNo"]?.ToString() ?? ""),
					DeviceNo = dcReport.PdaDevice,
					MaterialNumber = dcReport.MaterialNumber,
					TemplateId = templateId,
					PrintName = mapping.PrintName,
					BarcodeIds = barcodes.Select(r => r.Id).ToList()
				});

				// Entries are grouped by template, printer and material joined with |||. The key
				// is split again below to recover the template id and printer name. With one entry
				// there is one group.
				var groups = new Dictionary<string, List<ProjWeldingPrintInfo>>();
				foreach (var info in infos)
				{
					var key = $"{info.TemplateId}|||{info.PrintName}|||{info.MaterialNumber}";
					if (!groups.ContainsKey(key))
					{
						groups.Add(key, new List<ProjWeldingPrintInfo>());
					}
					groups[key].Add(info);
				}

				var reportPrintInfos = new List<PdaReportPrintInfo>();
				foreach (var pair in groups)
				{
					var barcodeIds = new List<string>();
					foreach (var info in pair.Value)
					{
						barcodeIds.AddRange(info.BarcodeIds.Select(r => r.ToString() ?? ""));
					}

					var keys = pair.Key.Split("|||", StringSplitOptions.None);
					// The report is rendered from the template id with the barcode ids as strings
					// and a service type name given as text. Each group is printed once.
					var report = await sysReportTemplateService.GetReport(long.Parse(keys[0]), "Lanvirex.Application.BarBarcodeService, Lanvirex.Application", barcodeIds);
					reportPrintInfos.Add(new PdaReportPrintInfo
					{
						Report = report,
						PrintName = keys[1],
						Count = 1,
					});
				}
				App.GetService<PdaServerPrintService>(ServiceProvider).Prints(reportPrintInfos);

				// After the reports are handed to the print service, each barcode's PrintedQty
				// grows by one and the time and user System are saved. A failure earlier leaves
				// these counters unchanged.
				barcodes.ForEach(r =>
				{
					r.PrintedQty += 1;
					r.LastPrintTime = DateTime.Now;
					r.LastPrintUserName = "System";
				});
				await Rep.Change<BarBarcode>().UpdateRangeAsync(barcodes);
			}
			catch (Exception ex)
			{
				var reportDatas = await Rep.Change<ProjPressLineData>().AsQueryable().Where(r => r.Name == dataName).ToListAsync();
				reportDatas.ForEach(r =>
				{
					r.ErrorMsg = ex.Message;
				});
				await Rep.Change<ProjPressLineData>().UpdateRangeAsync(reportDatas);
			}
		}

		/// <summary>
		/// Creates one barcode for a press-line row. It resolves the batch and barcode rules, gets
		/// a template from the single ERP order row, sets the quantity and rule ids, and returns
		/// the build transaction id.
		/// </summary>
		private async Task<long> PressLineDataBuildBarcode(ThirdSysPressLineDataPushInput input, List<Dictionary<string, object>> bData, List<Dictionary<string, object>> mData, ProjPressLineData data)
		{
			var barcodeRuleName = mData[0]["F_asdf_Text_apv"]?.ToString() ?? "";
			var batchNoRule = await Rep.Change<BarBarcodeCodeRule>().AsQueryable()
				.LeftJoin<SysCodeRule>((t1, t2) => t1.CodeRuleId == t2.Id)
				.Where((t1, t2) => t1.FuncKey == "K3CloudPrdMoService" && t1.PropertyName == "BatchNo" && t2.Number == "SCPC")
				.Select((t1, t2) => t2)
				.FirstAsync();
			if (batchNoRule == null)
			{
				throw Oops.Bah($"没有找到[SCPC]批号规则");
			}

			var barcodeRule = await Rep.Change<BarBarcodeCodeRule>().AsQueryable()
				.LeftJoin<SysCodeRule>((t1, t2) => t1.CodeRuleId == t2.Id)
				.Where((t1, t2) => t1.FuncKey == "K3CloudPrdMoService" && t1.PropertyName == "Barcode" && t2.Name == barcodeRuleName)
				.Select((t1, t2) => t2)
				.FirstAsync();
			if (barcodeRule == null)
			{
				throw Oops.Bah($"没有找到[{barcodeRuleName}]条码规则");
			}

			var barModelService = App.GetService<BarModelController>(ServiceProvider);
			var newBarcodeJObject = JObject.Parse(JsonConvert.SerializeObject(new ErpNewBarcodeInput
			{
				ComboIds = new List<ErpComboId>
				{
					new ErpComboId
					{
						Id = bData[0]["FID"]?.ToString() ?? "",
						EntryId = bData[0]["FEntryID"]?.ToString() ?? "",
					}
				}
			}));
			var newBarcodes = await barModelService.NewBarcodeAsync("BarK3CloudPrdMoModel", newBarcodeJObject);
			if (newBarcodes.Count <= 0)
			{
				throw Oops.Bah($"创建条码失败,ERP没找到单号: {newBarcodeJObject}");
			}
			if (newBarcodes.Count > 1)
			{
				throw Oops.Bah($"找到了多个单据明细:{newBarcodeJObject}");
			}

			var newBarcode = newBarcodes[0];
			var buildItem = newBarcode.Adapt<BarBarcode>();
			// QualifiedQty is divided by 1000, so a QualifiedQty of 25000 gives a barcode Qty of
			// 25.
			buildItem.Qty = data.QualifiedQty / 1000;
			buildItem.PressLineDataId = data.Id;
			buildItem.Barcode = $"codeRuleId_{barcodeRule.Id}";
			buildItem.BatchNo = $"codeRuleId_{batchNoRule.Id}";
			var buildBars = new List<BarBarcode> { buildItem };

			// CheckBarcodeOverQty runs before BuildAsync, so if it throws, no barcode is built for
			// this row and the push fails before Commit.
			App.GetService<K3CloudPrdMoService>(ServiceProvider).CheckBarcodeOverQty(buildBars);

			return await barModelService.BuildAsync(new BarModelControllerBuildInput
			{
				Barcodes = buildBars,
			});
		}


		/// <summary>
		/// 焊接数据推送
		/// </summary>
		/// <param name="input"></param>
		[HttpPost("WeldingDataPush")]
		[Authorize]
		public async Task WeldingDataPush(ThirdSysWeldingDataPushInput input)
		{
			await CheckWeldingDataPushFieldNameEmpty(input);

			SetContext();

			var argService = App.GetService<ProjDcArgService>(ServiceProvider);
			// Order numbers are collected in input order, duplicates included.
			var moBills = new List<string>();
			foreach (var push in input.Data)
			{
				moBills.Add(push.MoBillNo);
			}

			// All orders are fetched in one ERP call, and every pushed order number must be found.
			var bills = await GetMoBills(moBills);
			if (bills.Count == 0)
			{
				throw Oops.Bah($"没有找到生产订单号[{string.Join(",", input.Data.Select(r => r.MoBillNo).ToList())}]");
			}

			// Except drops duplicates, so each missing number appears once in the error.
			var notInMoBillNos = moBills.Except(bills.Select(r => r["FBillNo"]?.ToString() ?? "").ToList()).ToList();
			if (notInMoBillNos.Count > 0)
			{
				throw Oops.Bah($"没有找到生产订单号[{string.Join(",", notInMoBillNos.ToList())}]");
			}

			// The material numbers of the found orders feed one material query with an IN filter.
			var ms = bills.Select(r => r["FMaterialIdNumber"]?.ToString() ?? "").ToList();
			var mData = await App.GetService<K3CloudInterface>(ServiceProvider).GetK3CloudClient().QueryBillData(new QueryBillParam
			{
				FormId = "BD_MATERIAL",
				FieldKeys = new List<string>
				{
					"FNumber",
					"FName",
					"F_asdf_Text_apv",
					"F_asdf_Text_ca9",
					"F_asdf_Text_uky",
					"F_asdf_Text_tzk",
					"F_asdf_Text_dvn",
					"F_asdf_Text_w5c"
				},
				Filters = new List<QueryFilter>
				{
					new QueryFilter("FDocumentStatus", QueryType.Equals, "C"),
					new QueryFilter("FMATERIALID", QueryType.Equals, "#FMasterId"),
					new QueryFilter("FNumber", QueryType.StdIn, ms),
				}
			});

			var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
			try
			{
				// One shared Name ties together all welding rows of this push, so the print error
				// callback can find them.
				var dataName = YitIdHelper.NextId().ToString() ?? "";
				foreach (var push in input.Data)
				{
					var data = push.Adapt<ProjWeldingData>();
					data.Id = YitIdHelper.NextId();
					data.TenantId = argService.租户;
					data.Number = data.Id.ToString() ?? "";
					data.Name = dataName;
					// The generated id is written back to the pushed item, so BuildBarcode can set
					// WeldingDataId on the barcode made for it.
					push.Id = data.Id;

					data.MoBillNo = push.MoBillNo;
					// Material number and name are set only when both the order and its material
					// were found; otherwise they keep whatever the input mapping gave.
					var bill = bills.FirstOrDefault(r => (r["FBillNo"]?.ToString() ?? "") == push.MoBillNo);
					if (bill != null)
					{
						var m = mData.FirstOrDefault(r => (r["FNumber"]?.ToString() ?? "") == (bill["FMaterialIdNumber"]?.ToString() ?? ""));
						if (m != null)
						{
							data.MaterialNumber = m["FNumber"]?.ToString() ?? "";
							data.MaterialName = m["FName"]?.ToString() ?? "";
						}
					}
					await Rep.Change<ProjWeldingData>().InsertAsync(data);
				}

				// Barcodes are built before Commit, so a build error leaves nothing committed.
				var buildTranIds = await BuildBarcode(bills, mData, input.Data);

				uow.Commit();

				var barcodes = await Rep.Change<BarBarcode>().AsQueryable().Where(r => buildTranIds.Contains(r.BuildTranId)).ToListAsync();
				// The callback writes the exception message into ErrorMsg of every welding row
				// saved in this push, found through the shared Name.
				await AfterPrint(moBills, ms, barcodes, ex =>
				{
					var reportDatas = Rep.Change<ProjWeldingData>().AsQueryable().Where(r => r.Name == dataName).ToList();
					reportDatas.ForEach(r =>
					{
						r.ErrorMsg = ex.Message;
					});
					Rep.Change<ProjWeldingData>().UpdateRange(reportDatas);
				});
			}
			finally
			{
				uow.Dispose();
			}
		}

		/// <summary>
		/// Builds welding barcodes with one BuildAsync call per barcode rule. Materials are grouped
		/// by rule name, orders by the rule of their material, and each pushed row becomes one
		/// barcode copied from its order's template.
		/// </summary>
		private async Task<List<long>> BuildBarcode(List<Dictionary<string, object>> bills, List<Dictionary<string, object>> mData, List<ThirdSysWeldingDataPush> inputData)
		{
			var buildTranIds = new List<long>();
			var barModelService = App.GetService<BarModelController>(ServiceProvider);

			// Maps each rule name to material numbers. For example, M1 and M2 with rule R1 and M3
			// with rule R2 give R1 -> [M1, M2] and R2 -> [M3].
			var dic = new Dictionary<string, List<string>>();
			foreach (var item in mData)
			{
				var barcodeRuleName = item["F_asdf_Text_apv"]?.ToString() ?? "";
				if (!dic.ContainsKey(barcodeRuleName))
				{
					dic.Add(barcodeRuleName, new List<string>());
				}
				dic[barcodeRuleName].Add(item["FNumber"]?.ToString() ?? "");
			}

			// Maps the same rule names to the order rows whose material is in that list. With
			// order A for M1 and B for M3, this gives R1 -> [A] and R2 -> [B], so two builds
			// follow.
			var rBills = new Dictionary<string, List<Dictionary<string, object>>>();
			foreach (var pair in dic)
			{
				if (!rBills.ContainsKey(pair.Key))
				{
					rBills.Add(pair.Key, new List<Dictionary<string, object>>());
				}

				var ruleBills = bills.Where(r => pair.Value.Contains(r["FMaterialIdNumber"]?.ToString() ?? "")).ToList();
				rBills[pair.Key].AddRange(ruleBills);
			}

			// The batch number rule is looked up once and shared by every rule group.
			var batchNoRule = await Rep.Change<BarBarcodeCodeRule>().AsQueryable()
				.LeftJoin<SysCodeRule>((t1, t2) => t1.CodeRuleId == t2.Id)
				.Where((t1, t2) => t1.FuncKey == "K3CloudPrdMoService" && t1.PropertyName == "BatchNo" && t2.Number == "SCPC")
				.Select((t1, t2) => t2)
				.FirstAsync();
			if (batchNoRule == null)
			{
				throw Oops.Bah($"没有找到[SCPC]批号规则");
			}
			foreach (var pair in rBills)
			{
				var barcodeRule = await Rep.Change<BarBarcodeCodeRule>().AsQueryable()
					.LeftJoin<SysCodeRule>((t1, t2) => t1.CodeRuleId == t2.Id)
					.Where((t1, t2) => t1.FuncKey == "K3CloudPrdMoService" && t1.PropertyName == "Barcode" && t2.Name == pair.Key)
					.Select((t1, t2) => t2)
					.FirstAsync();
				if (barcodeRule == null)
				{
					throw Oops.Bah($"没有找到[{pair.Key}]条码规则");
				}

				// All order rows of the group are sent together, and the templates that come back
				// are matched to pushed rows by SourceBillNo.
				var newBarcodeJObject = JObject.Parse(JsonConvert.SerializeObject(new ErpNewBarcodeInput
				{
					ComboIds = pair.Value.Select(r => new ErpComboId
					{
						Id = r["fId"]?.ToString() ?? "",
						EntryId = r["fEntryId"]?.ToString() ?? "",
					}).ToList()
				}));
				var newBarcodes = await barModelService.NewBarcodeAsync("BarK3CloudPrdMoModel", newBarcodeJObject);

				var buildBars = new List<BarBarcode>();
				var moBillNos = pair.Value.Select(r => r["FBillNo"]?.ToString() ?? "").ToList();
				// Each pushed row whose order is in this group gives one barcode with quantity
				// ActualQty / 1000. Rows sharing an order reuse the same template.
				foreach (var push in inputData.Where(r => moBillNos.Contains(r.MoBillNo)).ToList())
				{
					var item = newBarcodes.FirstOrDefault(r => r.SourceBillNo == push.MoBillNo);
					if (item == null)
					{
						throw Oops.Bah("没找到生产订单号[" + push.MoBillNo + "]对应的条码");
					}

					var temp = item.Adapt<BarBarcode>();
					temp.Qty = push.ActualQty / 1000;
					temp.WeldingDataId = push.Id;
					buildBars.Add(temp);
				}

				// A group that yields no barcode throws and stops the whole build, including a
				// group whose material has no order in this push.
				if (buildBars.Count == 0)
				{
					throw Oops.Bah($"根据生产订单号:[" + string.Join(",", pair.Value.Select(r => r["FBillNo"])) + $"]无法生成条码");
				}

				buildBars.ForEach(r =>
				{
					r.Barcode = $"codeRuleId_{barcodeRule.Id}";
				});
				buildBars.ForEach(r =>
				{
					r.BatchNo = $"codeRuleId_{batchNoRule.Id}";
				});

				var buildTranId = await barModelService.BuildAsync(new BarModelControllerBuildInput
				{
					Barcodes = buildBars,
				});

				buildTranIds.Add(buildTranId);
			}

			return buildTranIds;
		}

		/// <summary>
		/// Reads the given production orders from the ERP in one page of up to 999 rows, limited to
		/// status values 3 and 4. It returns order, entry, material, unit, workshop and custom
		/// fields.
		/// </summary>
		private async Task<List<Dictionary<string, object>>> GetMoBills(List<string> moBills)
		{
			var bParam = new QueryBillParam
			{
				FormId = "PRD_MO",
				FieldKeys = new List<string>
					{
						"FID",
						"FTreeEntity_FEntryID AS FEntryID",
						"FTreeEntity_FSeq AS FEntrySeq",
						"FBillNo",
						"FDate",
						"FMaterialId.FMasterId AS FMaterialId",
						"FMaterialId.FNumber AS FMaterialIdNumber",
						"FMaterialId.FName AS FMaterialIdName",
						"FMaterialId.FSpecification AS FMaterialIdSpecification",
						"FQty",
						"FQty AS SourceQty",
						"FUnitId",
						"FUnitId.FNumber AS FUnitIdNumber",
						"FUnitId.FName AS FUnitIdName",
						"FLot.FNumber AS FLot_Text",
						"FMaterialId.FIsBatchManage AS FMaterialIdIsBatchManage",
						"FMaterialId.FIsKFPeriod AS FMaterialIdIsKFPeriod",
						"FMaterialId.FIsSNManage AS FMaterialIdIsSNManage",
						"FMaterialId.FExpPeriod AS FMaterialIdExpPeriod",
						"FMaterialId.FExpUnit AS FMaterialIdExpUnit",
						"FWorkShopID",
						"FWorkShopID.FNumber AS FWorkShopIDNumber",
						"FWorkShopID.FName AS FWorkShopIDName",
						"F_asdf_Combo",
						"F_SBRV_Base",
						"F_SBRV_Base.FNumber AS F_SBRV_BaseNumber",
						"F_SBRV_Base.FName AS F_SBRV_BaseName",
						"FMaterialID.F_asdf_Text9 AS Version",
						"FNoStockInQty",
						"F_asdf_Base",
						"F_asdf_Base.FNumber AS F_asdf_BaseNumber",
						"F_asdf_Base.FName AS F_asdf_BaseName",
						"FMaterialID.FMnemonicCode AS FHelpCode",
						"FMaterialID.FNETWEIGHT AS NetWeight",
						"FMaterialID.FGROSSWEIGHT AS GrossWeight",
						"FMaterialID.F_asdf_Decimal3 AS MinPackQty"
					},
				PageNo = 0,
				PageSize = 999
			};
			bParam.Filters.Add(new QueryFilter("FBillNo", QueryType.StdIn, moBills));
			bParam.Filters.Add(new QueryFilter("FStatus", QueryType.StdIn, new[] { 3, 4 }));
			var erpClient = App.GetService<K3CloudInterface>(ServiceProvider).GetK3CloudClient();
			return await erpClient.QueryBillData(bParam);
		}

		/// <summary>
		/// 检查焊接数据推送自动是否为空
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		private Task CheckWeldingDataPushFieldNameEmpty(ThirdSysWeldingDataPushInput input)
		{
			// 检查必填的字段
			var fieldNames = new List<string>()
			{
				"MoBillNo",
				"BeginDate",
				"EndDate",
				"Status",
				"ActualQty",
				"ProduceQty",
				"ArgsBus",
				"ArgsPower",
				"ArgsAir",
				"ArgsAmplitude",
				"ArgsLineWidth"
			};

			// A null or empty list is rejected before any field is read.
			if (input.Data == null || input.Data.Count == 0)
			{
				throw Oops.Bah("推送数据不能为空");
			}
			int index = 0;
			foreach (var item in input.Data)
			{
				index++;
				foreach (var fieldName in fieldNames)
				{
					// Properties are found by name through reflection, and a name the item type
					// lacks is skipped rather than reported.
					var property = item.GetType().GetProperty(fieldName);
					if (property == null)
					{
						continue;
					}
					// IsNullOrEmpty also treats a value printed as 0 as missing, so an ActualQty
					// of 0 on the first row gives 第[1]行, 字段[ActualQty]不能为空.
					if (IsNullOrEmpty(property.GetValue(item)))
					{
						throw Oops.Bah($"第[{index}]行, 字段[{fieldName}]不能为空");
					}
				}
			}

			return Task.CompletedTask;
		}

		private Task CheckInspectionDataPushFieldNameEmpty(ThirdSysInspectionDataPushInput input)
		{
			// 检查必填的字段
			var fieldNames = new List<string>()
			{
				"Barcode",
				"ProjectName",
				"InspectionNo",
				"Date",
				"SerialNumber",
				"Status",
				"TestInfo",
			};
			if (input.Data == null || input.Data.Count == 0)
			{
				throw Oops.Bah("推送数据不能为空");
			}
			int index = 0;
			foreach (var item in input.Data)
			{
				index++;
				foreach (var fieldName in fieldNames)
				{
					// Type B rows get their barcodes generated in InspectionType2DataPush, so
					// Barcode is not required for them.
					if (item.InspectionType == "B" && fieldName == "Barcode")
					{
						continue;
					}

					var property = item.GetType().GetProperty(fieldName);
					if (property == null)
					{
						continue;
					}
					if (IsNullOrEmpty(property.GetValue(item)))
					{
						throw Oops.Bah($"第[{index}]行, 字段[{fieldName}]不能为空");
					}
				}
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// 检查冲压线数据推送自动是否为空
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		private Task CheckPressLineDataPushFieldNameEmpty(ThirdSysPressLineDataPushInput input)
		{
			// 检查必填的字段
			var fieldNames = new List<string>()
			{
				"BeginDate",
				"EndDate",
				"QualifiedQty",
				"ProduceQty",
				"DeviceNo",
			};

			if (input.Data == null || input.Data.Count == 0)
			{
				throw Oops.Bah("推送数据不能为空");
			}
			int index = 0;
			foreach (var item in input.Data)
			{
				index++;
				foreach (var fieldName in fieldNames)
				{
					// As in the other checks, rows are numbered from 1 in the message, and
					// properties missing from the type are skipped.
					var property = item.GetType().GetProperty(fieldName);
					if (property == null)
					{
						continue;
					}
					if (IsNullOrEmpty(property.GetValue(item)))
					{
						throw Oops.Bah($"第[{index}]行, 字段[{fieldName}]不能为空");
					}
				}
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// True for null, for a value whose ToString is empty, and for one whose ToString is
		/// exactly 0. Integer 0 counts as empty, but a decimal written as 0.00 does not.
		/// </summary>
		private bool IsNullOrEmpty(object obj)
		{
			return obj == null || string.IsNullOrEmpty(obj.ToString()) || obj.ToString() == "0";
		}

		// 设置上下文
		private void SetContext(string tenantName = "")
		{
			// If no organization has the fixed code, the tenant with the lowest id is used,
			// filtered by tenantName only when a name is passed. Otherwise the lowest-id tenant of
			// the organization with that code is chosen.
			if (!TenantRep.Change<SysOrg>().IsAny(r => r.Code == "湖南徕木"))
			{
				var tenant = TenantRep.AsQueryable()
					 .LeftJoin<SysOrg>((u, v) => u.OrgId == v.Id)
					 .WhereIF(!string.IsNullOrWhiteSpace(tenantName), (u, v) => v.Name == tenantName)
					 .OrderBy(u => u.Id)
					 .First();

				if (tenant == null)
				{
					// Both branches throw ES_1002 when no tenant matches.
					throw Oops.Bah(EsErrorCode.ES_1002, tenantName);
				}

				// 取租户的系统管理员替换上下文用户
				var user = UserRep.AsQueryable().Filter(null, true).First(o => o.AccountType == AccountTypeEnum.SysAdmin && o.TenantId == tenant.Id);
				// The tenant's system administrator is looked up with global filters turned off
				// and turned into a new HttpContext, so later tenant-aware queries and services
				// run as that user.
				HttpContextAccessor.HttpContext = user.ToHttpContext();
			}
			else
			{
				// 查找第三方租户
				var tenant = TenantRep.AsQueryable()
					 .LeftJoin<SysOrg>((u, v) => u.OrgId == v.Id)
					 .Where((u, v) => v.Code == "湖南徕木")
					 .OrderBy(u => u.Id)
					 .First();

				if (tenant == null)
				{
					throw Oops.Bah(EsErrorCode.ES_1002, tenantName);
				}

				// 取租户的系统管理员替换上下文用户
				var user = UserRep.AsQueryable().Filter(null, true).First(o => o.AccountType == AccountTypeEnum.SysAdmin && o.TenantId == tenant.Id);
				HttpContextAccessor.HttpContext = user.ToHttpContext();
			}
		}

		#endregion
	}
}
