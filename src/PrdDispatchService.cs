/*
 * Manages dispatch bills (PrdDispatch) cut from PrdMi entries. It lists entries that still have
 * quantity to dispatch or re-dispatch, turns up to seven per-slot strings into new dispatch bills
 * that are added and audited at once, and then checks that each entry's non-cancelled dispatch
 * total stays within its OperQty. Pause, Resume and RefreshStatus move a bill between
 * WaitingIssue, Issued, Paused and Finished. RefreshStatus takes finished quantity from approved
 * reports or outsourcing receipts, then asks PrdMiService to refresh the parent bills. Outsourced
 * dispatches feed a PrdOperOutSrc bill, and that bill feeds a PrdOperOutSrcRec bill; each is
 * built, added, audited and committed in one created context.
 */
using Yitter.IdGenerator;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Extension;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Enum;
using Lanvirex.Application.Service.BaseData;

namespace Lanvirex.Application;

/// <summary>
/// 派工单服务。
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = nameof(PrdDispatch), Order = 100)]
public class PrdDispatchService : PrdBaseBillService<PrdDispatch>, IDynamicApiController, ITransient
{
	/// <summary>
	/// Resolved from ServiceProvider on every access, not cached; SaveDispatchOutSrc uses it to
	/// add, audit and reload the outsourcing send bill.
	/// </summary>
	private PrdOperOutSrcService OutSrcService => App.GetService<PrdOperOutSrcService>(ServiceProvider);

	/// <summary>
	/// Resolved on every access like OutSrcService; SaveOutSrcRec uses it to add, audit and reload
	/// the receipt bill.
	/// </summary>
	private PrdOperOutSrcRecService OutSrcRecService => App.GetService<PrdOperOutSrcRecService>(ServiceProvider);

	/// <summary>
	/// 派工单服务。
	/// </summary>
	/// <param name="serviceProvider"></param>
	/// <param name="rep"></param>
	public PrdDispatchService(IServiceProvider serviceProvider, SqlSugarRepository<PrdDispatch> rep) : base(serviceProvider, rep)
	{
	}

	#region 单据级操作

	#region 查询单据

	/// <inheritdoc/>
	protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
	{
		// Default search panel. BuildTranCode is a plain string because Dispatch stamps one shared
		// code on every bill it creates in a call, so a whole batch can be found together.
		return
		[
			new LiteSearchColumn() { FieldName = nameof(PrdDispatch.BillNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
			new LiteSearchColumn() { FieldName = nameof(PrdDispatch.MiBillNo), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
			new LiteSearchColumn() { FieldName = nameof(PrdDispatch.BeginDate), Op = DataQueryOp.Between, InputCtrl = InputCtrlType.DateRange },
			new LiteSearchColumn() { FieldName = nameof(PrdDispatch.EndDate), Op = DataQueryOp.Between, InputCtrl = InputCtrlType.DateRange },
			new LiteSearchColumn() { FieldName = nameof(PrdDispatch.IsOutSrc), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
			new LiteSearchColumn() { FieldName = nameof(PrdDispatch.IsRework), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
			new LiteSearchColumn() { FieldName = nameof(PrdDispatch.OperNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
			new LiteSearchColumn() { FieldName = nameof(PrdDispatch.OperName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
			new LiteSearchColumn() { FieldName = "BuildTranCode", Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
			new LiteSearchColumn() { FieldName = nameof(PrdDispatch.IsCancel), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
		];
	}

	/// <inheritdoc/>
	protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
	{
		// Default grid columns; the string names are joined or computed fields, not properties of
		// PrdDispatch.
		return
		[
			nameof(PrdDispatch.BillNo),
			nameof(PrdDispatch.DispatchStatus),
			nameof(PrdDispatch.BeginDate),
			nameof(PrdDispatch.EndDate),
			nameof(PrdDispatch.DispatchQty),
			nameof(PrdDispatch.FinishQty),
			nameof(PrdDispatch.OutSrcQty),
			nameof(PrdDispatch.IsCancel),
			"OperNo", "OperNumber", "OperName", nameof(PrdDispatch.IsOutSrc),
			"MiDate", "MiBillNo", "MiEsBillNo", "MaterialNumber", "MaterialName", "MaterialSpecification", nameof(PrdDispatch.Memo),
			"DepartmentName", "MiBatchNo", "UnitName",
			nameof(PrdDispatch.OperQty), "MiOrderBillNo",
			nameof(PrdDispatch.IsRework), "MiReworkMiBillNo",
			nameof(PrdDispatch.EquipmentName), "OpEmpName", "DpEmpName", "BuildTranCode"
		];
	}

	/// <inheritdoc />
	protected override void OnBeforeUnAudit(PrdDispatch entity)
	{
		base.OnBeforeUnAudit(entity);

		// Only a bill still in WaitingIssue can be un-audited; once it is Issued, Paused or
		// Finished the call fails with the bill number.
		if (entity.DispatchStatus != PrdDispatchStatus.WaitingIssue)
		{
			throw Oops.Bah(PrdErrorCode.PrdDispatch1001, entity.BillNo);
		}
	}

	#endregion

	/// <summary>
	/// 根据制令单分录ID查询派工单数据。
	/// </summary>
	/// <returns></returns>
	[HttpPost("queryDispatchData")]
	public async Task<object> QueryDispatchData(List<long> miEntryIds)
	{
		// Returns PrdMi entries of non-cancelled bills that still have undispatched quantity,
		// OperQty − DispatchQty > 0. For example, 100 and 60 give NotDispatchQty 40, while 100 and
		// 100 drop the row.
		var q = await Rep.Change<PrdMi>().AsQueryable()
			.LeftJoin<BdMaterial>((t1, t2) => t1.MaterialId == t2.Id)
			.LeftJoin<BdDepartment>((t1, t2, t3) => t1.DepartmentId == t3.Id)
			.LeftJoin<BdUnit>((t1, t2, t3, t4) => t1.UnitId == t4.Id)
			.InnerJoin<PrdMiEntry>((t1, t2, t3, t4, t5) => t1.Id == t5.Id)
			.LeftJoin<EngOper>((t1, t2, t3, t4, t5, t6) => t5.OperId == t6.Id)
			.Where((t1, t2, t3, t4, t5, t6) => miEntryIds.Contains(t5.EntryId)
											   && t1.IsCancel == false && (t5.OperQty - t5.DispatchQty > 0))
			.Select<object>((t1, t2, t3, t4, t5, t6) => new
			{
				t1.Id, t5.EntryId, t5.OperNo, OperNumber = t6.Number, OperName = t6.Name,
				DispatchDate1 = "",
				DispatchDate2 = "",
				DispatchDate3 = "",
				DispatchDate4 = "",
				DispatchDate5 = "",
				DispatchDate6 = "",
				DispatchDate7 = "",
				t5.OperQty, t5.DispatchQty, t5.TransOutQty, NotDispatchQty = t5.OperQty - t5.DispatchQty,
				t1.BillNo, t1.DocumentStatus, MaterialNumber = t2.Number, MaterialName = t2.Name, t5.QualifiedQty,
				t5.UnqualifiedQty
			})
			.ToListAsync();

		return q;
	}

	/// <summary>
	/// 根据制令单分录ID查询重派派工单数据。
	/// </summary>
	/// <returns></returns>
	[HttpPost("queryReDispatchData")]
	public async Task<object> QueryReDispatchData(List<long> miEntryIds)
	{
		// Same shape as QueryDispatchData, but the filter and NotDispatchQty use DispatchQty −
		// QualifiedQty − UnqualifiedQty. For example, 100 dispatched, 70 qualified and 10
		// unqualified leave 20 to re-dispatch.
		var q = await Rep.Change<PrdMi>().AsQueryable()
			.LeftJoin<BdMaterial>((t1, t2) => t1.MaterialId == t2.Id)
			.LeftJoin<BdDepartment>((t1, t2, t3) => t1.DepartmentId == t3.Id)
			.LeftJoin<BdUnit>((t1, t2, t3, t4) => t1.UnitId == t4.Id)
			.InnerJoin<PrdMiEntry>((t1, t2, t3, t4, t5) => t1.Id == t5.Id)
			.LeftJoin<EngOper>((t1, t2, t3, t4, t5, t6) => t5.OperId == t6.Id)
			.Where((t1, t2, t3, t4, t5, t6) => miEntryIds.Contains(t5.EntryId) && t1.IsCancel == false &&
											   (t5.DispatchQty - t5.QualifiedQty - t5.UnqualifiedQty > 0))
			.Select<object>((t1, t2, t3, t4, t5, t6) => new
			{
				t1.Id, t5.EntryId, t5.OperNo, OperNumber = t6.Number, OperName = t6.Name,
				DispatchDate1 = "",
				DispatchDate2 = "",
				DispatchDate3 = "",
				DispatchDate4 = "",
				DispatchDate5 = "",
				DispatchDate6 = "",
				DispatchDate7 = "",
				t5.OperQty, t5.DispatchQty, t5.TransOutQty, NotDispatchQty = t5.DispatchQty - t5.QualifiedQty - t5.UnqualifiedQty,
				t1.BillNo, t1.DocumentStatus, MaterialNumber = t2.Number, MaterialName = t2.Name, t5.QualifiedQty,
				t5.UnqualifiedQty
			})
			.ToListAsync();

		return q;
	}

	#endregion

	#region 派工

	/// <summary>
	/// 保存派工单。
	/// </summary>
	/// <param name="inputs"></param>
	[UnitOfWork]
	[HttpPost("dispatch")]
	public async Task Dispatch(List<PrdDispatchHandleInput> inputs)
	{
		// One id for the whole call, stored as a string in BuildTranCode on every bill created
		// below, so the batch can be grouped later.
		var buildTranCode = YitIdHelper.NextId();
		var miIds = new List<long>();
		foreach (var input in inputs)
		{
			miIds.Add(input.Id);
			// Each input row carries up to seven slots, DispatchDate1..7, and each filled slot
			// becomes its own dispatch bill.
			for (int i = 1; i <= 7; i++)
			{
				// Looked up by name through reflection; a missing property throws instead of
				// silently skipping the slot.
				var dateProperty = typeof(PrdDispatchHandleInput).GetProperty($"DispatchDate{i}");
				if (dateProperty == null)
				{
					throw Oops.Bah($"没有 DispatchDate{i} 属性");
				}

				var value = dateProperty.GetValue(input)?.ToString() ?? "";

				// An empty slot is skipped, so a row may create anywhere from zero to seven bills.
				if (string.IsNullOrEmpty(value))

				{
					continue;
				}

				const char _sep = '|';
				// A slot is "begin|end|qty|OpEmpId|DpEmpId|EquipmentId". For example,
				// "b|e|50|101||7", where b and e parse as dates, gives qty 50, OpEmpId 101,
				// DpEmpId null and EquipmentId 7.
				var segments = value.Split(_sep);
				// Fewer than six segments, or the unparsable dates or quantity below, skip the
				// slot without an error.
				if (segments.Length < 6)
				{
					continue;
				}

				if (!(DateTime.TryParse(segments[0], out var beginDate) &&
				      DateTime.TryParse(segments[1], out var endDate) &&
				      decimal.TryParse(segments[2], out var qty)))
				{
					continue;
				}

				// A zero quantity aborts the whole call here, whereas ReDispatch just skips such a
				// slot.
				if (qty == 0)
				{
					throw Oops.Bah($"派工数量不能为0");
				}

				// Blank or non-numeric ids become null rather than failing.
				var opUserId = long.TryParse(segments[3], out var tempOpUserId) ? tempOpUserId : (long?)null;
				var dpUserId = long.TryParse(segments[4], out var tempDpUserId) ? tempDpUserId : (long?)null;
				var equipmentId = long.TryParse(segments[5], out var tempEquipmentId) ? tempEquipmentId : (long?)null;


				var mi = await Rep.Change<PrdMi>().AsQueryable().FirstAsync(r => r.Id == input.Id);

				// Reads the PrdMi entry named by input.EntryId; item takes the first row of the
				// result.
				var q = await Rep.Change<PrdMiEntry>().AsQueryable()
					.LeftJoin<PrdMi>((t1, t2) => t1.Id == t2.Id)
					.Where((t1, t2) => t1.EntryId == input.EntryId)
					.Select((t1, t2) => new
					{
						t1.Memo,
						t1.EntryId, t1.OperNo, t1.OperId, t1.OperQty, t1.IsOutSrc, t1.Seq, t2.EsId
					})
					.ToListAsync();
				var item = q[0];

				var dispatch = new PrdDispatch
				{
					Id = YitIdHelper.NextId(),
					DocumentStatus = DocumentStatus.Incomplete,
					DispatchStatus = PrdDispatchStatus.WaitingIssue,
					Memo = item.Memo,

					MiId = mi.Id,
					MiEntryId = item.EntryId,
					MaterialId = mi.MaterialId,
					DepartmentId = mi.DepartmentId,
					OperNo = item.OperNo,
					OperId = item.OperId,
					OperQty = item.OperQty,
					DispatchQty = qty,
					UnitId = mi.UnitId,
					BeginDate = beginDate,
					EndDate = endDate,
					IsOutSrc = item.IsOutSrc,
					IsRework = mi.IsRework,
					CreateTime = DateTime.Now,
					OpEmpId = opUserId,
					DpEmpId = dpUserId,
					EquipmentId = equipmentId,
					BuildTranCode = buildTranCode.ToString(),
				};

				// Each bill is added and audited right away. A failed audit throws with the first
				// result's message, stopping the remaining slots and rows.
				await AddAsync(dispatch);

				var auditResults = await AuditAsync(new IdsInput()
				{
					Ids = [dispatch.Id]
				});

				if (!auditResults.First().IsSuccess)
				{
					throw Oops.Bah(auditResults.First().Message);
				}
			}
		}

		// Runs after every bill is added, so the per-entry totals include the new ones. After
		// that, the parent PrdMi bills are refreshed once per distinct id.
		await CheckMiDispatch(inputs.Select(r => r.EntryId).ToList());
		ServiceProvider.GetService<PrdMiService>().RefreshStatus(miIds.Distinct().ToList());
	}

	/// <summary>
	/// 重派派工单
	/// </summary>
	[UnitOfWork]
	[HttpPost("reDispatch")]
	public async Task ReDispatch(List<PrdDispatchHandleInput> inputs)
	{
		// Loads every dispatch bill of the listed entries, including ones already cancelled, and
		// marks all of them cancelled. CheckMiDispatch later sums only non-cancelled bills, so
		// only the bills created below count against OperQty.
		var dispatches = await Rep.Change<PrdDispatch>().AsQueryable()
			.Where(r => inputs.Select(m => m.EntryId).ToList().Contains(r.MiEntryId)).ToListAsync();

		dispatches.ForEach(r => r.IsCancel = true);

		await Rep.UpdateRangeAsync(dispatches);

		var miIds = new List<long>();
		foreach (var input in inputs)
		{
			miIds.Add(input.Id);
			for (int i = 1; i <= 7; i++)
			{
				var dateProperty = typeof(PrdDispatchHandleInput).GetProperty($"DispatchDate{i}");
				if (dateProperty == null)
				{
					throw Oops.Bah($"没有 DispatchDate{i} 属性");
				}

				var value = dateProperty.GetValue(input)?.ToString() ?? "";

				if (string.IsNullOrEmpty(value))

				{
					continue;
				}

				const char _sep = '|';
				var segments = value.Split(_sep);
				if (segments.Length < 6)
				{
					continue;
				}

				if (!(DateTime.TryParse(segments[0], out var beginDate) &&
				      DateTime.TryParse(segments[1], out var endDate) &&
				      decimal.TryParse(segments[2], out var qty)))
				{
					continue;
				}

				// Unlike Dispatch, a zero quantity only skips this slot.
				if (qty == 0)
				{
					continue;
				}

				var opUserId = long.TryParse(segments[3], out var tempOpUserId) ? tempOpUserId : (long?)null;
				var dpUserId = long.TryParse(segments[4], out var tempDpUserId) ? tempDpUserId : (long?)null;
				var equipmentId = long.TryParse(segments[5], out var tempEquipmentId) ? tempEquipmentId : (long?)null;

				// Re-dispatched bills copy fields from the PrdMi bill and entry but always set
				// IsRework to false and leave BuildTranCode unset.
				var mi = await Rep.Change<PrdMi>().AsQueryable().FirstAsync(r => r.Id == input.Id);
				var miEntry = await Rep.Change<PrdMiEntry>().AsQueryable().FirstAsync(r => r.EntryId == input.EntryId);

				var dispatch = new PrdDispatch
				{
					Id = YitIdHelper.NextId(),
					DocumentStatus = DocumentStatus.Incomplete,
					DispatchStatus = PrdDispatchStatus.WaitingIssue,
					Memo = miEntry.Memo,

					MiId = mi.Id,
					MiEntryId = miEntry.EntryId,
					MaterialId = mi.MaterialId,
					DepartmentId = mi.DepartmentId,
					OperNo = miEntry.OperNo,
					OperId = miEntry.OperId,
					OperQty = miEntry.OperQty,
					DispatchQty = qty,
					UnitId = mi.UnitId,
					BeginDate = beginDate,
					EndDate = endDate,
					IsOutSrc = miEntry.IsOutSrc,
					IsRework = false,
					CreateTime = DateTime.Now,
					OpEmpId = opUserId,
					DpEmpId = dpUserId,
					EquipmentId = equipmentId
				};

				await AddAsync(dispatch);

				var auditResults = await AuditAsync(new IdsInput()
				{
					Ids = [dispatch.Id]
				});

				if (!auditResults.First().IsSuccess)
				{
					throw Oops.Bah(auditResults.First().Message);
				}
			}
		}

		await CheckMiDispatch(inputs.Select(r => r.EntryId).ToList());

		ServiceProvider.GetService<PrdMiService>().RefreshStatus(miIds.Distinct().ToList());
	}

	/// <summary>
	/// Not exposed as an endpoint. It sums non-cancelled DispatchQty for each listed entry and
	/// throws if any sum exceeds that entry's OperQty.
	/// </summary>
	[NonAction]
	public async Task CheckMiDispatch(List<long> entryIds)
	{
		var miEntries = await Rep.Change<PrdMiEntry>().AsQueryable()
			.Where(r => entryIds.Contains(r.EntryId))
			.With(SqlWith.NoLock)
			.ToListAsync();

		// NoLock reads let the check see bills that were just added and not yet committed.
		var dispatches = await Rep.Change<PrdDispatch>().AsQueryable()
			.Where(r => entryIds.Contains(r.MiEntryId))
			.With(SqlWith.NoLock)
			.ToListAsync();

		foreach (var miEntry in miEntries)
		{
			var dispatchQty = dispatches.Where(r => r.MiEntryId == miEntry.EntryId && !r.IsCancel).ToList()
				.Sum(r => r.DispatchQty);
			// For example, OperQty 100, with 60 already dispatched and a new 50, gives 110 > 100
			// and throws with the OperNo. Exactly 100 passes.
			if (miEntry.OperQty < dispatchQty)
			{
				throw Oops.Bah($"工序[{miEntry.OperNo}]派工数量不能大于工序数量");
			}
		}
	}

	#endregion

	#region 暂停、恢复
	/// <summary>
	/// 暂停单据。
	/// </summary>
	/// <param name="input">单据Id集合。</param>
	/// <returns>Json</returns>
	[HttpPost("pause")]
	public Task<List<ExecResult>> Pause(IdsInput input)
	{
		// Each id runs through ExecActions with this callback, and a thrown error carries its
		// error code and bill number.
		return Task.FromResult(ExecActions(input.Ids, id =>
		{
			var entity = InnerGetAsync(u => u.Id == id).GetAwaiter().GetResult();

			if (entity == null)
				throw Oops.Bah(BaseErrorCode.Base1000, id);

			if (entity.IsCancel)
				throw Oops.Bah(BaseErrorCode.BaseBill1006, entity.BillNo);

			// Only an Issued, non-cancelled bill can be paused. RefreshStatus then leaves the
			// Paused status alone until Resume.
			if (entity.DispatchStatus != PrdDispatchStatus.Issued)
				throw Oops.Bah(PrdErrorCode.PrdDispatch1002, entity.BillNo);
			
			// A separate context is created and committed after the update, and it is disposed in
			// finally whether or not the update succeeds.
			var db = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
			try
			{
				entity.DispatchStatus = PrdDispatchStatus.Paused;

				Rep.Update(entity);
				db.Commit();
				return L.Text["单据: {0} 暂停成功", entity.BillNo];
			}
			finally
			{
				db?.Dispose();
			}
		}));
	}

	/// <summary>
	/// 恢复单据。
	/// </summary>
	/// <param name="input">单据Id集合。</param>
	/// <returns>Json</returns>
	[HttpPost("resume")]
	public Task<List<ExecResult>> Resume(IdsInput input)
	{
		return Task.FromResult(ExecActions(input.Ids, id =>
		{
			var entity = InnerGetAsync(u => u.Id == id).GetAwaiter().GetResult();

			if (entity == null)
				throw Oops.Bah(BaseErrorCode.Base1000, id);

			if (entity.IsCancel)
				throw Oops.Bah(BaseErrorCode.BaseBill1006, entity.BillNo);

			// Only a Paused dispatch can be resumed. It goes back to Issued, then gets the status
			// refresh that was held while it was paused.
			if (entity.DispatchStatus != PrdDispatchStatus.Paused)
				throw Oops.Bah(PrdErrorCode.PrdDispatch1003, entity.BillNo);
			
			var db = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
			try
			{
				entity.DispatchStatus = PrdDispatchStatus.Issued;

				Rep.Update(entity);
				// Runs after Rep.Update, so RefreshStatus reloads the bill as Issued and can move
				// it to WaitingIssue, Issued or Finished from its current finished quantity.
				RefreshStatus(new List<long> { entity.Id });

				db.Commit();
				return L.Text["单据: {0} 恢复成功", entity.BillNo];
			}
			finally
			{
				db?.Dispose();
			}
		}));
	}
	#endregion

	#region 外协发出

	/// <summary>
	/// 获取派工单可执行外发的明细数据。
	/// </summary>
	/// <param name="input"></param>
	/// <returns></returns>
	/// <exception cref="UserFriendlyException"></exception>
	[HttpPost("getDispatchCanOutSrc")]
	public async Task<object> GetDispatchCanOutSrc(IdsInput input)
	{
		// Navigation properties are loaded because the checks and the result read Oper, Material,
		// Mi and Unit.
		var dispatches = await Rep.AsQueryable()
			.IncludeNavCol()
			.Where(u => input.Ids.Contains(u.Id))
			.ToListAsync();

		// Every selected bill must be outsourced and share one operation number before anything is
		// returned.
		if (dispatches.Any(u => !u.IsOutSrc))
			throw Oops.Bah("非外协的派工单不能外协发出");

		if (dispatches.Select(u => u.Oper.Number).Distinct().Count() > 1)
			throw Oops.Bah("相同工序才能外协发出");

		// Fails when no bill has quantity left to send. An empty id list also lands here, because
		// All is true on an empty set.
		if (dispatches.All(u => u.DispatchQty - u.OutSrcQty <= 0))
			throw Oops.Bah("派工单已外发完成");

		var dispatch = dispatches.First();
		// Qty sums DispatchQty − OutSrcQty. For example, A 100/30 and B 50/50 give 70, and B
		// leaves the details because it has 0 left. Seq is renumbered from 1 after that filter,
		// and ExecQty defaults to the full remainder.
		return new
		{
			//供应商
			SupplierId = (long?)null,
			Supplier = (BdSupplier?)null,
			//工序
			OperNumber = dispatch.Oper.Number,
			OperName = dispatch.Oper.Name,
			//数量合计，
			Qty = dispatches.Sum(u => u.DispatchQty - u.OutSrcQty),
			//总毛重
			TotalWeight = dispatches.Sum(u => (u.DispatchQty - u.OutSrcQty) * u.Material.GrossWeight),
			//总实际重量
			TotalRealWeight = dispatches.Sum(u => (u.DispatchQty - u.OutSrcQty) * u.Material.GrossWeight),
			Details = dispatches.Where(u => u.DispatchQty - u.OutSrcQty > 0).Select((u, i) => new
			{
				Seq = i + 1,
				Id = u.Id,																			//派工单ID
				BillNo = u.BillNo,																	//派工单号
				MiBillNo = u.Mi.BillNo,																//制令单号
				u.MiId,																				//制令Id
				u.MiEntryId,																		//制令分录Id
				MaterialId = u.MaterialId,															//物料ID
				MaterialNumber = u.Material.Number,													//物料代码
				MaterialName = u.Material.Name,														//物料名称
				Specification = u.Material.Specification,											//物料规格
				u.OperNo,																			//工序
				u.OperQty,																			//账面数量
				u.DispatchQty,																		//派工数量
				u.Material.GrossWeight,																//毛重
				UnsentQty = u.DispatchQty - u.OutSrcQty,											//未外发数量
				UnitNumber = u.Unit.Number,															//单位代码
				UnitName = u.Unit.Name,																//单位名称
				//本次执行数量
				ExecQty = u.DispatchQty - u.OutSrcQty,
				//总毛重
				TotalWeight = (u.DispatchQty - u.OutSrcQty) * u.Material.GrossWeight,
				//总实重
				TotalRealWeight = (u.DispatchQty - u.OutSrcQty) * u.Material.GrossWeight,
				//价格
				Price = 0
			})
		};
	}
	/// <summary>
	/// 保存派工单外协发出单。
	/// </summary>
	/// <param name="input"></param>
	/// <returns></returns>
	/// <exception cref="UserFriendlyException"></exception>
	[HttpPost("saveDispatchOutSrc")]
	public async Task<PrdOperOutSrc> SaveDispatchOutSrc(PrdDispatchSaveOutSrcInput input)
	{
		// An empty detail list is rejected before any query runs.
		if (input.Details == null || input.Details.Count == 0)
			throw Oops.Bah("Detail 集合不能为空");

		var dispatches = await Rep.AsQueryable()
			.IncludeNavCol()
			.Where(u => input.Details.Select(p => p.DispatchId).Contains(u.Id))
			.ToListAsync();

		// All referenced bills must share one operation, because the send bill carries a single
		// OperId taken from the first.
		if (dispatches.Select(u => u.Oper.Number).Distinct().Count() > 1)
			throw Oops.Bah("相同工序才能外协发出");

		var dispatch = dispatches.First();

		var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
		try
		{
			var prdOutSrc = new PrdOperOutSrc
			{
				Id = YitIdHelper.NextId(),
				OperId = dispatch.OperId,
				SupplierId = input.SupplierId,
				Entries = []
			};

			// Seq follows the input position, so skipped details leave gaps: kept details 1 and 3
			// become Seq 1 and 3.
			for (var i = 0; i < input.Details.Count; i++)
			{
				var detail = input.Details[i];

				if (detail.ExecQty <= 0)
					continue;

				var dispatchEntry = dispatches.First(u => u.Id == detail.DispatchId);
				// The remaining quantity comes from the stored bill, not the client. For example,
				// DispatchQty 100 with OutSrcQty 30 allows at most 70.
				var ableOutQty = dispatchEntry.DispatchQty - dispatchEntry.OutSrcQty;

				if (detail.ExecQty > ableOutQty)
					throw Oops.Bah($"派工单：{dispatchEntry.BillNo} 执行数量[{detail.ExecQty}]不能超出可外发数量[{ableOutQty}]");

				prdOutSrc.Entries.Add(new PrdOperOutSrcEntry
				{
					EntryId = YitIdHelper.NextId(),
					Id = prdOutSrc.Id,
					Seq = i + 1,
					MiBillNo = dispatchEntry.Mi.BillNo,
					MiId = dispatchEntry.MiId,
					MiEntryId = dispatchEntry.MiEntryId,
					DispatchBillNo = dispatchEntry.BillNo,
					DispatchId = dispatchEntry.Id,
					MaterialId = dispatchEntry.MaterialId,
					OperNo = dispatchEntry.OperNo,
					Qty = detail.ExecQty,
					UnitId = dispatchEntry.UnitId,
					Weight = detail.Weight,
					TotalWeight = detail.TotalWeight,
					TotalRealWeight = detail.TotalRealWeight,
					Price = detail.Price,
					RecQty = 0,
					Specification = dispatchEntry.Material.Specification,
					DispatchQty = dispatchEntry.DispatchQty
				});
			}

			// Added and audited inside the created context. A failed audit throws before Commit,
			// and finally disposes the context either way.
			await OutSrcService.AddAsync(prdOutSrc);

			var auditResults = await OutSrcService.AuditAsync(new IdsInput
			{
				Ids = [prdOutSrc.Id]
			});

			if (!auditResults.First().IsSuccess)
				throw Oops.Bah(auditResults.First().Message!);

			uow.Commit();

			// Reloaded through the service after commit, so the caller gets the stored bill rather
			// than the object built here.
			return await OutSrcService.GetAsync(new IdInput { Id = prdOutSrc.Id });
		}
		finally
		{
			uow?.Dispose();
		}

    }
	#endregion

	#region 外协回收

    /// <summary>
    /// 获取外协单可执行外发的明细数据。
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    /// <exception cref="UserFriendlyException"></exception>
    [HttpPost("getCanOutSrcRec")]
	public async Task<object> GetCanOutSrcRec(IdInput input)
	{
		// Loads the send bill with entries, supplier, operation, material and unit navigation for
		// the reply.
		var outSrc = await Rep.Change<PrdOperOutSrc>().AsQueryable()
			.IncludeNavCol()
			.Where(u => u.Id == input.Id)
			.FirstAsync();

		// Fails when every entry has Qty − RecQty of zero or less, so there is nothing left to
		// receive.
		if (outSrc.Entries.All(u => u.Qty - u.RecQty <= 0))
			throw Oops.Bah("外协单已回收完成");

		// Only entries with quantity left are listed, renumbered from 1. For example, Qty 80 with
		// RecQty 30 gives UnsentQty and ExecQty 50.
		return new
		{
			outSrc.Id,
			outSrc.Supplier.Number,
			outSrc.Supplier.Name,
			OperNumber = outSrc.Oper.Number,
			OperName = outSrc.Oper.Name,
			Details = outSrc.Entries.Where(u => u.Qty - u.RecQty > 0).Select((u, i) => new
			{
				OutSrcEntryId = u.EntryId,
				Seq = i + 1,
				DispatchId = u.DispatchId,
				MiBillNo = u.MiBillNo,
				DispatchBillNo = u.DispatchBillNo,
				MiId = u.MiId,
				MiEntryId = u.MiEntryId,
				MaterialId = u.MaterialId,
				MaterialNumber = u.Material.Number,
				MaterialName = u.Material.Name,
				Specification = u.Material.Specification,
				OperNo = u.OperNo,
				OperQty = u.Qty,//账面数量
				DispatchQty = u.DispatchQty,
				UnsentQty = u.Qty - u.RecQty,
					
				UnitNumber = u.Unit.Number,
				UnitName = u.Unit.Name,
				ExecQty = u.Qty - u.RecQty,
				//总毛重
				TotalWeight = (u.Qty - u.RecQty) * u.Material.GrossWeight,
				//总实重
				TotalRealWeight = (u.Qty - u.RecQty) * u.Material.GrossWeight,
			})
		};
	}
	/// <summary>
	/// 保存外协回收单。
	/// </summary>
	/// <param name="input"></param>
	/// <returns></returns>
	/// <exception cref="UserFriendlyException"></exception>
	[HttpPost("saveOutSrcRec")]
	public async Task<PrdOperOutSrcRec> SaveOutSrcRec(PrdDispatchSaveOutSrcRecInput input)
	{
		// Loads the send bill whose OperId and SupplierId are copied onto the receipt bill.
		var outSrc = await Rep.Change<PrdOperOutSrc>().AsQueryable()
			.IncludeNavCol()
			.Where(u => u.Id == input.OutSrcId)
			.FirstAsync();

		var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
		try
		{
			var prdOutSrcRec = new PrdOperOutSrcRec
			{
				Id = YitIdHelper.NextId(),
				OperId = outSrc.OperId,
				SupplierId = outSrc.SupplierId,
				Entries = []
			};

			// Details with ExecQty ≤ 0 are skipped, and Seq keeps the input position as in
			// SaveDispatchOutSrc.
			for (var i = 0; i < input.Details.Count; i++)
			{
				var detail = input.Details[i];
				if (detail.ExecQty <= 0)
					continue;

				// For each detail, the send entry, the PrdMi entry, the PrdMi bill and its
				// material are read one by one from the database.
				var outSrcEntry = await Rep.Change<PrdOperOutSrcEntry>().GetFirstAsync(u => u.EntryId == detail.OutSrcEntryId);
				var miEntry = await Rep.Change<PrdMiEntry>().GetFirstAsync(u => u.EntryId == outSrcEntry.MiEntryId);
				var mi = await Rep.Change<PrdMi>().GetFirstAsync(u => u.Id == outSrcEntry.MiId);
				var material= await Rep.Change<BdMaterial>().GetFirstAsync(m => m.Id== mi.MaterialId);
				// The limit here is Qty − RecQualifiedQty. For example, Qty 80 with 50 received as
				// qualified allows at most 30.
				var ableQty = outSrcEntry.Qty - outSrcEntry.RecQualifiedQty;

				if (detail.ExecQty > ableQty)
					throw Oops.Bah($"制令单：{outSrcEntry.MiBillNo} 执行数量[{detail.ExecQty}]不能超出可回收数量[{ableQty}]");

				// IsFinishEqQualified is set when the PrdMi entry has no IsLastInspect flag.
				// SrcBillKey, SrcBillId and SrcBillEntryId point back to the send bill entry.
				prdOutSrcRec.Entries.Add(new PrdOperOutSrcRecEntry
				{
					EntryId = YitIdHelper.NextId(),
					Id = prdOutSrcRec.Id,
					Seq = i + 1,
					MiBillNo = outSrcEntry.MiBillNo,
					MiId = outSrcEntry.MiId,
					MiEntryId = outSrcEntry.MiEntryId,
					DispatchBillNo = outSrcEntry.DispatchBillNo,
					DispatchId = outSrcEntry.DispatchId,
					MaterialId = outSrcEntry.MaterialId,
					OperNo = outSrcEntry.OperNo,
					Qty = detail.ExecQty,
					UnitId = outSrcEntry.UnitId,
					Weight = detail.Weight,
					TotalWeight = detail.TotalWeight,
					TotalRealWeight = detail.TotalRealWeight,
					IsFinishEqQualified = !miEntry.IsLastInspect,
					SrcBillKey = "PrdOperOutSrc",
					SrcBillId = input.OutSrcId,
					SrcBillEntryId = detail.OutSrcEntryId,
					Specification = material.Specification,
					QualifiedQty = 0
				});
			}

			// Same add, audit and commit order as SaveDispatchOutSrc. A failed audit throws before
			// Commit.
			await OutSrcRecService.AddAsync(prdOutSrcRec);

			var auditResults = await OutSrcRecService.AuditAsync(new IdsInput
			{
				Ids = [prdOutSrcRec.Id]
			});

			if (!auditResults.First().IsSuccess)
				throw Oops.Bah(auditResults.First().Message!);
			uow.Commit();
			return await OutSrcRecService.GetAsync(new IdInput { Id = prdOutSrcRec.Id });
		}
		finally
		{
			uow?.Dispose();
		}
	}
	#endregion

	#region 提供方法

	/// <summary>
	/// 刷新派工单状态。
	/// </summary>
	/// <param name="billNos"></param>
	[HttpPost("refreshStatus")]
	public void RefreshStatus(List<string> billNos)
	{
		// Converts bill numbers to ids; unknown numbers simply produce no id.
		var ids = Rep.AsQueryable().Where(u=>billNos.Contains(u.BillNo)).Select(u=>u.Id).ToList();
		RefreshStatus(ids);
	}
	/// <summary>
	/// 刷新派工单状态。外部
	/// </summary>
	/// <param name="ids"></param>
	[NonAction]
	public void RefreshStatus(List<long> ids)
	{
		// Recomputes each bill, then refreshes the distinct parent PrdMi bills once at the end.
		var miIds = new List<long>();
		foreach (var entity in Rep.AsQueryable().Where(u => ids.Contains(u.Id)).ToList())
		{
			// Outsourced bills count Qty from approved receipt entries, and the rest count
			// FinishQty from approved operation reports. With no rows the sum is 0.
			var finishQty = entity.IsOutSrc
				? Rep.Change<PrdOperOutSrcRecEntry>().AsQueryable()
					.LeftJoin<PrdOperOutSrcRec>((u, p) => u.Id == p.Id)
					.Where((u, p) => u.DispatchId == entity.Id && p.DocumentStatus == DocumentStatus.Approved)
					.With(SqlWith.NoLock)
					.Sum(u => u.Qty) //外协回收单，收回数量
				: Rep.Change<PrdOperReport>().AsQueryable()
					.Where(u => u.DispatchId == entity.Id && u.DocumentStatus == DocumentStatus.Approved)
					.With(SqlWith.NoLock)
					.Sum(u => u.FinishQty);
			// Records whether any start-work record exists for this bill.
			var hasStart = Rep.Change<PrdOperStartWork>().AsQueryable()
				.With(SqlWith.NoLock)
				.Any(u => u.DispatchId == entity.Id);//是否开过工

			// FinishQty is always rewritten, even when the status below is kept.
			entity.FinishQty = finishQty;

			//挂起和暂停的情况特殊
			if (entity.DispatchStatus != PrdDispatchStatus.Suspended && entity.DispatchStatus != PrdDispatchStatus.Paused)
			{
				// Suspended and Paused bills keep their status. Otherwise, for example with
				// DispatchQty 100: 0 finished is WaitingIssue, 40 is Issued, and 100 or more is
				// Finished.
				if (entity.FinishQty == 0)
				{
					entity.DispatchStatus = PrdDispatchStatus.WaitingIssue;
					// With nothing finished, a bill is still Issued if it has been sent out
					// (outsourced) or started (in-house).
					if (entity.IsOutSrc ? entity.OutSrcQty > 0 : hasStart)
					{
						entity.DispatchStatus = PrdDispatchStatus.Issued;
					}
				}
				else if (entity.FinishQty >= entity.DispatchQty)
				{
					entity.DispatchStatus = PrdDispatchStatus.Finished;
				}
				else
				{
					entity.DispatchStatus = PrdDispatchStatus.Issued;
				}
			}
			// Each bill is saved individually, whether or not its status changed.
			Rep.Update(entity);

			miIds.Add(entity.MiId);
		}
		// Passes the distinct PrdMi ids so each parent bill is refreshed once.
		ServiceProvider.GetService<PrdMiService>().RefreshStatus(ids: miIds.Distinct().ToList());
	}

	/// <summary>
	/// 根据制令查询派工单集合。外部
	/// </summary>
	/// <returns></returns>
	[HttpPost("getIdsByMiEntryId")]
	public async Task<List<long>> GetIdsByMiEntryId(List<long> entryIds)
	{
		// Returns every dispatch id for the given entries, including cancelled bills.
		return await Rep.AsQueryable().Where(u => entryIds.Contains(u.MiEntryId))
			.Select(u => u.Id)
			.ToListAsync();
	}

	#endregion
}
