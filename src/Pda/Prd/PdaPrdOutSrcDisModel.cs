/*
 * Drives a handheld outsourced-dispatch screen, where the user picks manufacturing orders (by
 * lookup or scanned bill number), an operation, a supplier and a fetch date, and then submits them
 * as one outsourcing bill. Per-transaction working state lives in the PdaPrdOutSrcDisData returned
 * by GetPdaData(tranId), and RefreshShow copies it into the display object after each lookup
 * selection, field change or scan. Choosing an order resolves which outsourced operation and
 * dispatch to use. If exactly one dispatch fits, it becomes a detail row; if several fit, the code
 * returns a code-998 list and the client answers through the "selectDispatch" key. Choosing an
 * operation rebuilds every existing detail against it. Submit saves the details through
 * PrdDispatchService inside a unit of work, writes a save log, commits, refreshes and then removes
 * the cached bill data.
 */
using System.Reflection;
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Furion.UnifyResult;
using Mapster;
using Newtonsoft.Json;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Pda.Erp;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application.Pda.Prd
{
    /// <summary>
    /// 委外派工
    /// </summary>
    public class PdaPrdOutSrcDisModel : PdaModelBillBase<PdaPrdOutSrcDisShow, PdaPrdOutSrcDisData>
    {
        /* 委外单主仓储 */
        private SqlSugarRepository<PrdOperOutSrc> Rep => App.GetService<SqlSugarRepository<PrdOperOutSrc>>(ServiceProvider);

        /// <summary>
        /// 实例化 <see cref="PdaPrdOutSrcDisModel"/> 类的新实例。
        /// </summary>
        /// <param name="serviceProvider">服务容器</param>
        public PdaPrdOutSrcDisModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <inheritdoc />
        public override IPdaSchema BillSchema { get; } = new PdaBillSchema();

        /// <inheritdoc />
        public override string Key => nameof(PdaPrdOutSrcDisModel);

        /// <inheritdoc />
        public override void Initialization()
        {
        }

        /// <inheritdoc />
        public override void RefreshShow(long tranId)
        {
            // 获取数据
            PdaPrdOutSrcDisData pdaData = GetPdaData(tranId);
            // 获取显示数据
            PdaPrdOutSrcDisShow pdaShow = GetPdaShow(tranId);
            // 刷新显示数据
            pdaShow.HeadCells = new Dictionary<string, string>(pdaData.HeadCells);
            // HeadCells is copied into a new dictionary, but Details is assigned by reference, so
            // the show and the data share the same list until Details is replaced on either side.
            pdaShow.Details = pdaData.Details;
            pdaShow.SubmitMessage = pdaData.SubmitMessage;
        }

        /// <inheritdoc />
        public override void BillDataInitialization(IPdaData pdaData)
        {
        }

        /// <summary>
        /// 查询工序
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupValue"></param>
        /// <returns></returns>
        private async Task<List<PdaLookupOutput>> LookupQueryOper(long tranId, string lookupValue)
        {
            // The detail count picks the branch: more than one order blocks the lookup, zero lists
            // all enabled operations, and exactly one lists only the operations that order can
            // still outsource.
            PdaPrdOutSrcDisData pdaData = GetPdaData(tranId);
            // 选择了多个制令单,不能再选工序
            if (pdaData.Details.Count > 1) throw Oops.Bah("已选择了多个制令单,请重置后重选工序");

            // This repository is typed for EngOper, and the one-order branch reuses it through
            // Change<PrdDispatch>() to query dispatches on the same context.
            SqlSugarRepository<EngOper> rep = App.GetService<SqlSugarRepository<EngOper>>(ServiceProvider);
            var lookupOutputs = new List<PdaLookupOutput>();
            // With no orders chosen, the search matches lookupValue against operation number or
            // name; WhereIF drops that filter when lookupValue is empty, leaving the first 20
            // enabled operations.
            if (pdaData.Details.Count == 0)
            {
                // 没有选择制令单,查询可用工序
                List<EngOper> opers = await rep.AsQueryable()
                                               .Where(r => r.IsForbid == false)
                                               .WhereIF(!string.IsNullOrEmpty(lookupValue), r => r.Number.Contains(lookupValue) || r.Name.Contains(lookupValue))
                                               .Take(20)
                                               .ToListAsync();
                // The key is the operation id as text, which SelectLookupDataOper turns back into
                // a long with Convert.ToInt64.
                opers.ForEach(r => lookupOutputs.Add(new PdaLookupOutput
                {
                    Key = r.Id.ToString() ?? "",
                    Title = r.Number,
                    SubTitle = r.Name
                }));
            }
            else
            {
                // 选择了一个制令单,查询该制令单可执行的委外工序
                PrdOperProcess process = PrdOperProcess.GetOperProcess(ServiceProvider, pdaData.Details[0].DispatchId);
                // Walks every entry of the process loaded from the single detail's dispatch, so
                // the choices are limited to operations of that order's routing.
                for (int i = 0; i < process.MiEntries.Count; i++)
                {
                    PrdMiEntry curEntry = process.MiEntries[i].MiEntry;
                    // An entry qualifies only when it is outsourced and still has dispatched
                    // quantity not yet outsourced, e.g. DispatchQty 100 with OutSrcQty 60 leaves
                    // 40 and qualifies.
                    if (curEntry.IsOutSrc && curEntry.DispatchQty > curEntry.OutSrcQty)
                    {
                        // Takes the first non-cancelled dispatch of the entry; a qualifying entry
                        // with no such dispatch aborts the whole lookup with an error instead of
                        // being skipped.
                        PrdDispatch? dispatch = await rep.Change<PrdDispatch>().AsQueryable()
                                                         .FirstAsync(r => r.MiEntryId == curEntry.EntryId && r.IsCancel == false);
                        // 如果没有找到派工单,报错
                        if (dispatch is null) throw Oops.Bah($"[{curEntry.Oper.Number}]工序没有派工,请手动派工");

                        PrdOperProcess dispatchProcess = PrdOperProcess.GetOperProcess(ServiceProvider, dispatch.Id);
                        // The operation listed is the CurrentEntry of the dispatch's own process,
                        // and it is offered only while that process reports a positive executable
                        // quantity.
                        if (dispatchProcess.CanExecQty() > 0)
                        {
                            EngOper oper = dispatchProcess.CurrentEntry.MiEntry.Oper;
                            lookupOutputs.Add(new PdaLookupOutput
                            {
                                Key = oper.Id.ToString() ?? "",
                                Title = oper.Number,
                                SubTitle = oper.Name
                            });
                        }
                    }
                }
            }
            // The one-order branch has no Take of its own, so the list is cut to 20 here as well.
            return lookupOutputs.Take(20).ToList();
        }

        /// <summary>
        /// 查询可用供应商
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupValue"></param>
        /// <returns></returns>
        private async Task<List<PdaLookupOutput>> LookupQuerySupplier(long tranId, string lookupValue)
        {
            // Only enabled suppliers are searched, by number or name; with an empty lookupValue
            // the first 20 enabled suppliers come back.
            List<BdSupplier> suppliers = await App.GetService<SqlSugarRepository<BdSupplier>>(ServiceProvider).AsQueryable()
                                                  // 只查询可用供应商
                                                  .Where(r => r.IsForbid == false)
                                                  // 使用查询值过滤供应商编码和名称
                                                  .WhereIF(!string.IsNullOrEmpty(lookupValue), r => r.Number.Contains(lookupValue) || r.Name.Contains(lookupValue))
                                                  .Take(20)
                                                  .ToListAsync();
            var lookupOutputs = new List<PdaLookupOutput>();
            suppliers.ForEach(r => lookupOutputs.Add(new PdaLookupOutput
            {
                Key = r.Id.ToString() ?? "",
                Title = r.Number,
                SubTitle = r.Name
            }));
            // Same key convention as the operation lookup: the supplier id as text, parsed back in
            // SelectLookupDataSupplier.
            return lookupOutputs;
        }

        /// <summary>
        /// 查询制令单
        /// </summary>
        /// <param name="tranId">事务Id</param>
        /// <param name="lookupValue">查询值</param>
        /// <returns>查询数据</returns>
        private async Task<List<PdaLookupOutput>> LookupQueryMi(long tranId, string lookupValue)
        {
            // 获取单据数据
            _ = GetPdaData(tranId);
            // 获取数据库的仓储接口
            ISugarQueryable<PrdMi, PrdMiEntry, PrdDispatch> miQueryable = App.GetService<SqlSugarRepository<PrdMi>>(ServiceProvider).AsQueryable()
                                                    // 连接工序表
                                                    .LeftJoin<PrdMiEntry>((t1, t2) => t1.Id == t2.Id)
                                                    // 连接派工
                                                    .LeftJoin<PrdDispatch>((t1, t2, t3) => t2.EntryId == t3.MiEntryId);
            // 可以派工
            miQueryable = miQueryable.Where((t1, t2, t3) => t1.DocumentStatus == DocumentStatus.Approved && !SqlFunc.IsNullOrEmpty(t3.Id) && t3.IsCancel == false && t3.DispatchQty > t3.OutSrcQty);
            // 使用查询值过滤制令单编号
            miQueryable = miQueryable.Where((t1, t2, t3) => t1.BillNo.Contains(lookupValue));
            // 只查询前50
            List<PrdMi> mis = await miQueryable
                                     .OrderBy((t1, t2, t3) => t1.CreateTime, OrderByType.Desc)
                                     .Take(50)
                                     .Distinct()
                                     .ToListAsync();
            // 将制令单数据转为查询数据
            var lookupOutputs = new List<PdaLookupOutput>();
            // The query above keeps approved orders that have a non-cancelled dispatch with
            // DispatchQty above OutSrcQty and whose BillNo contains lookupValue (this filter is
            // not conditional), newest first; it takes 50 rows before Distinct. SubTitle is the
            // creation date, or null when CreateTime is null.
            mis.ForEach(item => lookupOutputs.Add(new PdaLookupOutput()
            {
                Key = item.Id.ToString() ?? "",
                Title = item.BillNo,
                SubTitle = item.CreateTime?.ToString("yyyy-MM-dd")
            }));
            // Of the up to 50 orders fetched, only the first 20 are returned to the client.
            return lookupOutputs.Take(20).ToList();
        }

        /// <summary>
        /// 选择工序
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="valueKey"></param>
        private async Task SelectLookupDataOper(long tranId,string valueKey)
        {
            SqlSugarRepository<EngOper> rep = App.GetService<SqlSugarRepository<EngOper>>(ServiceProvider);
            // valueKey is the lookup Key produced by LookupQueryOper; Convert.ToInt64 throws
            // FormatException on non-numeric text.
            long id = Convert.ToInt64(valueKey);
            EngOper? oper = await rep.AsQueryable()
                                     .Where(r => r.IsForbid == false)
                                     .Where(r => r.Id == id)
                                     .FirstAsync();
            // A forbidden operation is treated the same as a missing one, because of the IsForbid
            // filter.
            if (oper is null) throw Oops.Bah($"没有找到工序[{valueKey}]");

            PdaPrdOutSrcDisData pdaData = GetPdaData(tranId);
            // Oper is set before the rebuild, so each SelectLookupDataMi call made by
            // OperToPrdMiEntry takes its selected-operation branch.
            pdaData.Oper = oper;
            pdaData.HeadCells["oper"] = $"[{oper.Number}]{oper.Name}";
            // Rebuilds the detail rows so every order already chosen is matched again against the
            // new operation.
            await OperToPrdMiEntry(tranId);
        }

        /// <summary>
        /// 按选择的工序重新生成明细
        /// </summary>
        /// <returns></returns>
        private async Task OperToPrdMiEntry(long tranId)
        {
            PdaPrdOutSrcDisData pdaData = GetPdaData(tranId);
            // Captures the order id of each current detail before the list is cleared; these ids
            // drive the rebuild loop below.
            List<long> selectMiIds = (from r in pdaData.Details select r.MiId).ToList();

            //  转换数据 先保存备用,如果失败,恢复以前数据方便重新操作
            List<PrdDispatchSaveOutSrcDetailExInput> clone = pdaData.Details.Adapt<List<PrdDispatchSaveOutSrcDetailExInput>>();
            // Clearing first keeps the duplicate-dispatch check in SelectLookupSelectDispatch from
            // rejecting the dispatches being re-added.
            pdaData.Details.Clear();
            try
            {
                foreach (long miId in selectMiIds)
                {
                    // Each order is selected again in turn; an order with several matching
                    // dispatches fills a 998 list instead of adding a row.
                    await SelectLookupDataMi(tranId, miId.ToString() ?? "");
                }
            }
            catch (Exception)
            {
                // On any failure, the backup rows are put back and the exception is rethrown; Oper
                // and the "oper" head cell keep the newly chosen operation.
                pdaData.Details = clone;
                throw;
            }
        }

        /// <summary>
        /// 选择供应商
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="valueKey"></param>
        private async Task SelectLookupDataSupplier(long tranId,string valueKey)
        {
            SqlSugarRepository<BdSupplier> rep = App.GetService<SqlSugarRepository<BdSupplier>>(ServiceProvider);
            // valueKey is the supplier id text from LookupQuerySupplier.
            long id = Convert.ToInt64(valueKey);
            BdSupplier? supplier = await rep.AsQueryable()
                                     .Where(r => r.IsForbid == false)
                                     .Where(r => r.Id == id)
                                     .FirstAsync();
            // A forbidden supplier cannot be selected, because of the IsForbid filter.
            if (supplier is null) throw Oops.Bah($"没有找到供应商[{valueKey}]");

            PdaPrdOutSrcDisData pdaData = GetPdaData(tranId);
            // Submit requires Supplier to be set and passes its Id as SupplierId.
            pdaData.Supplier = supplier;
            pdaData.HeadCells["supplier"] = $"[{supplier.Number}]{supplier.Name}";
        }

        /// <summary>
        /// 选择制令单
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="valueKey"></param>
        private async Task SelectLookupDataMi(long tranId, string valueKey)
        {
            SqlSugarRepository<PrdMi> mir = App.GetService<SqlSugarRepository<PrdMi>>(ServiceProvider);
            PdaPrdOutSrcDisData pdaData = GetPdaData(tranId);

            // 查找制令单
            long miId = Convert.ToInt64(valueKey);
            // The Entries collection of the order, used in every branch below, comes from this
            // query.
            PrdMi? mi = await mir.AsQueryable().IncludeNavCol(false).FirstAsync(r => r.Id == miId);
            if (mi is null) throw Oops.Bah($"不存在制令单[{miId}]");

            // 查找制令单工序
            PrdMiEntryInfo? curOper = null;
            // 没有选择工序，就使用激活的第一道委外工序
            if (pdaData.Oper is null)
            {
                // Candidate operations are the outsourced entries with remaining dispatched
                // quantity, in OperNo order, so the lowest-numbered usable operation wins.
                List<PrdMiEntry> entries = mi.Entries.Where(r => r.IsOutSrc && r.DispatchQty > r.OutSrcQty).OrderBy(r => r.OperNo).ToList();

                foreach (PrdMiEntry oper in entries)
                {
                    // Every candidate needs a non-cancelled dispatch; a candidate without one
                    // aborts the selection even if a later candidate would have worked.
                    PrdDispatch? dispatch = await mir.Change<PrdDispatch>().AsQueryable()
                                                     .FirstAsync(r => r.MiEntryId == oper.EntryId && r.IsCancel == false);
                    // 如果没有找到派工单,报错
                    if (dispatch is null) throw Oops.Bah($"[{oper.Oper.Number}]工序没有派工,请手动派工");

                    PrdOperProcess process = PrdOperProcess.GetOperProcess(ServiceProvider, dispatch.Id);
                    // The first candidate whose dispatch process has executable quantity fixes the
                    // operation for the transaction; later orders then take the selected-operation
                    // branch.
                    if (process.CanExecQty() > 0)
                    {
                        pdaData.Oper = process.CurrentEntry.MiEntry.Oper;
                        pdaData.HeadCells["oper"] = $"[{pdaData.Oper.Number}]{pdaData.Oper.Name}";
                        curOper = process.CurrentEntry;
                        break;
                    }
                }
                // 没有工序,报错
                if (pdaData.Oper is null)
                    throw Oops.Bah($"没有可用的委外工序");
            }
            // 选择了工序,使用选择的工序
            else
            {
                // The chosen operation must match an outsourced entry of this order that still has
                // quantity left to outsource, otherwise the order is rejected.
                PrdMiEntry? entry = mi.Entries.FirstOrDefault(r => r.IsOutSrc && r.DispatchQty > r.OutSrcQty && r.OperId == pdaData.Oper.Id);

                // 没有工序,报错
                if (entry is null) throw Oops.Bah("没有制令单工序");

                PrdDispatch? dispatch = await mir.Change<PrdDispatch>().AsQueryable()
                                                 .FirstAsync(r => r.MiEntryId == entry.EntryId && r.IsCancel == false);

                // 如果没有找到派工单,报错
                if (dispatch is null) throw Oops.Bah($"[{entry.Oper.Number}]工序没有派工,请手动派工");
                // The dispatch process decides executability; CanExecQty of 0 or less rejects the
                // order.
                PrdOperProcess process = PrdOperProcess.GetOperProcess(ServiceProvider, dispatch.Id);

                // 判断工序是否可报工
                if (process.CanExecQty() <= 0) throw Oops.Bah($"[{entry.Oper.Number}]工序没有可执行数量");

                curOper = process.CurrentEntry;
            }

            // 没找到工序,报错
            if (curOper is null) throw Oops.Bah("没有制令单工序");
            // This second lookup matches by operation id alone, without the outsourced or quantity
            // conditions, and its OperId drives the dispatch query below.
            PrdMiEntry? curOper1 = mi.Entries.FirstOrDefault(r => r.OperId == pdaData.Oper.Id);
            if (curOper1 is null) throw Oops.Bah($"制令单[{mi.BillNo}]不存在工序[{pdaData.Oper.Name}]");

            // 查找派工单
            List<PrdDispatch> dispatchs = await mir.Change<PrdDispatch>().AsQueryable()
                                                   .Where(r => r.MiId == miId && r.OperId == curOper1.OperId && r.DispatchQty > r.OutSrcQty && r.IsCancel == false)
                                                   .ToListAsync();
            // Dispatches considered are the non-cancelled ones for this order and operation that
            // still have dispatched quantity above outsourced quantity.
            if (dispatchs.Count <= 0) throw Oops.Bah($"制令单[{mi.BillNo}]不存在工序[{pdaData.Oper.Name}]的派工单");

            // Exactly one dispatch is added directly; with several, no row is added here and the
            // client is asked to choose.
            if (dispatchs.Count is 1)
            {
                // 选择派工单
                await SelectLookupSelectDispatch(tranId, dispatchs[0].Id.ToString() ?? "");
            }
            else
            {
                // Code 998 returns the candidate dispatches to the client, which sends the chosen
                // Key back with lookup key "selectDispatch". SubTitle reads outsourced /
                // dispatched with up to four decimals, e.g. "12.5 / 40".
                UnifyContext.Fill(
                    new PdaExtrasRestfulResult<List<PdaLookupOutput>>()
                    {
                        Code = 998,
                        Data = dispatchs.Select(item => new PdaLookupOutput()
                        {
                            Key = item.Id.ToString() ?? "",
                            Title = $"{item.BillNo} {L.Text["日期:"]} {item.BeginDate:yyyy-MM-dd}",
                            SubTitle = $"{item.OutSrcQty:0.####} / {item.DispatchQty:0.####}"
                        }).ToList(),
                        Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
                    }
                );
            }
        }

        /// <summary>
        /// 选择指定派工单
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        private async Task SelectLookupSelectDispatch(long tranId, string valueKey)
        {
            // valueKey is a dispatch id, either from the single-dispatch path or from the client's
            // choice in the 998 list.
            long dispatchId = Convert.ToInt64(valueKey);

            PdaPrdOutSrcDisData pdaData = GetPdaData(tranId);
            // A dispatch can appear in the details at most once per transaction.
            if (pdaData.Details.Any(r => r.DispatchId == dispatchId)) throw Oops.Bah("派工单已选择");

            // Joins dispatch to order entry, order and material to gather display fields; the
            // dispatch must be non-cancelled and have DispatchQty above FinishQty.
            var dis = await App.GetService<SqlSugarRepository<PrdDispatch>>(ServiceProvider).AsQueryable()
                                    .LeftJoin<PrdMiEntry>((t1, t2) => t1.MiEntryId == t2.EntryId)
                                    .LeftJoin<PrdMi>((t1, t2, t3) => t2.Id == t3.Id)
                                    .LeftJoin<BdMaterial>((t1, t2, t3, t4) => t3.MaterialId == t4.Id)
                                    .Where((t1, t2, t3, t4) => t1.Id == dispatchId && t1.IsCancel == false && t1.DispatchQty > t1.FinishQty  && t1.IsCancel == false)
                                    .Select((t1, t2, t3, t4) => new
                                                                {
                                                                    MiId = t3.Id,
                                                                    MiBillNo = t3.BillNo,
                                                                    EntryId = t2.EntryId,
                                                                    ErpEntryId = t2.Seq,
                                                                    t3.EsBillNo,
                                                                    MaterialNumber = t4.Number,
                                                                    MaterialName = t4.Name,
                                                                    t4.Specification,
                                                                    t3.Qty,
                                                                    t1.DispatchQty,
                                                                    t1.OutSrcQty,
                                                                    Weight = t4.GrossWeight,
                                                                    DispatchId = t1.Id,
                                                                    DispatchBillNo = t1.BillNo
                                                                }).FirstAsync();

            // Total weight is gross weight times the quantity not yet outsourced, e.g. 2.5 × (40 −
            // 12) = 70; a null weight counts as 0.
            decimal totalWeight = (dis.Weight ?? 0) * (dis.DispatchQty - dis.OutSrcQty);
            // The process's CanExecQty is used both as the starting ExecQty and as the CanQty
            // upper bound enforced when ExecQty is edited.
            PrdOperProcess process = PrdOperProcess.GetOperProcess(ServiceProvider, dispatchId);
            // 记录数据
            pdaData.Details.Add(new PrdDispatchSaveOutSrcDetailExInput
            {
                MiId = dis.MiId,
                MiBillNo = dis.MiBillNo,
                MiEntryId = dis.EntryId,
                DispatchId = dispatchId,
                ExecQty = process.CanExecQty(),
                Weight = dis.Weight ?? 0,
                TotalWeight = totalWeight,
                TotalRealWeight = totalWeight,
                BillNo = dis.DispatchBillNo,
                CanQty = process.CanExecQty(),
                EsBillNo = dis.EsBillNo,
                MaterialNumber = dis.MaterialNumber,
                MaterialName = dis.MaterialName,
                Specification = dis.Specification,
                Qty = dis.Qty,
                DispatchQty = dis.DispatchQty,
                Price = 0,
                Amount = 0 * (dis.DispatchQty - dis.OutSrcQty)
            });
            // The "mi" head cell shows how many details are chosen, not an order number.
            pdaData.HeadCells["mi"] = $"{pdaData.Details.Count}";
        }

        /// <summary>
        /// 字段值改变
        /// <example>details.[1].execQty = 1</example>
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldKey"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        private async Task SelectFieldDataDetail(long tranId, string fieldKey, string fieldValue)
        {
            // 跳过连接的字段值改变,连接由表头编码赋值
            var fieldKeyArr = fieldKey.Split(".");
            // Only three-part keys such as details.[1].execQty are handled; any other shape
            // returns without a change.
            if (fieldKeyArr.Length != 3) return;

            // The middle part "[1]" becomes index 1 into Details; an index outside the list
            // throws.
            var idx = Convert.ToInt32(fieldKeyArr[1].Replace("[", "").Replace("]", ""));

            // 获取数据
            PdaPrdOutSrcDisData pdaData = GetPdaData(tranId);
            // 获取对应明细
            PrdDispatchSaveOutSrcDetailExInput detail = pdaData.Details[idx];
            // The property is found case-insensitively, so "execQty" matches ExecQty.
            PropertyInfo? detailFieldProp =
                typeof(PrdDispatchSaveOutSrcDetailExInput).GetProperty(fieldKeyArr[2], BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
            // The text value is converted to the property's type before it is checked and
            // assigned.
            var detailPropVal = Convert.ChangeType(fieldValue, detailFieldProp!.PropertyType);
            // 单独报工数量
            if (fieldKeyArr[2].Equals("execQty", StringComparison.OrdinalIgnoreCase) && Convert.ToDecimal(detailPropVal) > detail.CanQty)
                throw Oops.Bah("数量不能大于可派工数量");
            // Only ExecQty is bounded by CanQty above, e.g. with CanQty 28 a value of 30 is
            // rejected; other fields are assigned as given.
            detailFieldProp.SetValue(detail, detailPropVal);
            // Recalculated after any edit; Price starts at 0, so Amount stays 0 unless Price is
            // edited.
            detail.Amount = detail.Price * detail.ExecQty;
            // Unit weight is re-derived from the total, e.g. 70 / 28 = 2.5, and set to 0 when
            // ExecQty is 0 to avoid dividing by zero.
            detail.Weight = detail.ExecQty == 0 ? 0 : (detail.TotalRealWeight / detail.ExecQty);
        }

        /// <inheritdoc />
        public override async Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext)
        {
            // 查找制令单
            PrdMi? mi = await App.GetService<SqlSugarRepository<PrdMi>>(ServiceProvider).AsQueryable()
                                 .FirstAsync(r => r.BillNo == barcode);
            // The barcode must equal an order BillNo exactly.
            if (mi is null) throw Oops.Bah($"没有找到制令单号[{barcode}]");
            // A scan goes through the same path as picking the order from the "head.mi" lookup.
            await SelectLookupDataMi(tranId, mi.Id.ToString() ?? "");

            // 刷新显示
            RefreshShow(tranId);
        }

        /// <summary>
        /// 根据查询Key查询数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupKey"></param>
        /// <param name="lookupValue"></param>
        /// <returns></returns>
        public override async Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
        {
            // The keys match the LookupKey values in PdaBillSchema; any other key throws
            // NotImplementedException.
            return lookupKey switch
            {
                "head.oper" => await LookupQueryOper(tranId, lookupValue),
                "head.supplier" => await LookupQuerySupplier(tranId, lookupValue),
                "head.mi" => await LookupQueryMi(tranId, lookupValue),
                _ => throw new NotImplementedException()
            };
        }

        /// <inheritdoc />
        public override async Task SelectLookupData(long tranId, string lookupKey, string valueKey)
        {
            switch (lookupKey)
            {
                case "head.oper":
                    await SelectLookupDataOper(tranId,valueKey);
                    break;
                case "head.supplier":
                    await SelectLookupDataSupplier(tranId,valueKey);
                    break;
                case "head.mi":
                    await SelectLookupDataMi(tranId, valueKey);
                    break;
                // "selectDispatch" is not a schema field; it is the reply to the 998 dispatch list
                // filled in SelectLookupDataMi.
                case "selectDispatch":
                    await SelectLookupSelectDispatch(tranId, valueKey);
                    break;
                default:
                    throw new NotImplementedException();
            }
            // 刷新显示
            RefreshShow(tranId);
        }

        /// <inheritdoc />
        public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            // 交货日期
            if (fieldKey == "head.fetchDate")
            {
                // Only the fetch date is handled as a head field here; operation, supplier and
                // order are set through SelectLookupData.
                PdaPrdOutSrcDisData pdaData = GetPdaData(tranId);
                // Convert.ToDateTime throws FormatException on text it cannot parse, leaving the
                // data unchanged.
                pdaData.FetchDate = Convert.ToDateTime(fieldValue);
                pdaData.HeadCells["fetchDate"] = pdaData.FetchDate.Value.ToString("yyyy-MM-dd");
                RefreshShow(tranId);
                return;
            }

            // Other keys are routed by their first segment; only "details" is supported, and
            // anything else throws.
            var fieldKeyArr = fieldKey.Split(".");
            // 单据行
            if (fieldKeyArr[0].Equals("details")) await SelectFieldDataDetail(tranId, fieldKey, fieldValue);
            else throw new NotImplementedException();

            // 刷新显示
            RefreshShow(tranId);
        }


        /// <inheritdoc />
        public override Task DeleteData(long tranId, string dataKey, string valueKey)
        {
            // Deleting data is not supported on this screen; any call throws.
            throw new NotImplementedException();
        }

        /// <inheritdoc />
        public override async Task Submit(long tranId, string submitKey, object? submitData, bool isRepeat)
        {
            // 获取明细和数量
            PdaPrdOutSrcDisData billData = GetPdaData(tranId);
            // Submitting needs at least one detail row and a chosen supplier.
            if (billData.Details.Count <= 0) throw Oops.Bah($"没有提交数据");
            if (billData.Supplier is null) throw Oops.Bah($"请选择供应商");

            // 保存数据
            PrdDispatchService dispatchSrv = App.GetService<PrdDispatchService>(ServiceProvider);
            using SugarUnitOfWork uow = Rep.RootContext.CreateContext(this.Rep.Context.Ado.IsNoTran());
            // Mapster maps the extended detail rows to the base input type, so only the base
            // type's properties reach the save service.
            PrdOperOutSrc outSrc = await dispatchSrv.SaveDispatchOutSrc(new PrdDispatchSaveOutSrcInput()
            {
                SupplierId = billData.Supplier.Id,
                Details = billData.Details.Adapt<List<PrdDispatchSaveOutSrcDetailInput>>()
            });
            // 写入提交后的信息
            billData.SubmitMessage = $"外协单[{outSrc.BillNo}]保存成功";
            // The log stores the transaction id, the saved bill's id and number, and the full bill
            // data as JSON, so the submit can be traced back to its transaction.
            PdaSaveBillLog saveLog = new PdaSaveBillLog()
            {
                TranId = tranId,
                SourceKey = "1002519",
                TargetKey = "1002521",
                TargetBillId = outSrc.Id.ToString() ?? "",
                TargetBillNo = outSrc.BillNo,
                Result = JsonConvert.SerializeObject(billData),
                Extra1 = null,
                Extra2 = null,
                Extra3 = null,
            };
            // 向日志插入成功提交信息,方便数据撤回
            await Rep.Change<PdaSaveBillLog>().InsertAsync(saveLog);
            // 提交事务
            uow.Commit();
            // 刷新并清除缓存
            RefreshShow(tranId);
            // The cached bill data is deleted only after RefreshShow has copied the submit message
            // into the display.
            DataCacheService.DelBillData(tranId);
        }

        /// <inheritdoc />
        public override Task<object?> SubmitReturnData(long tranId, string submitKey, object? submitData, bool isRepeat)
        {
            // Returning data on submit is not supported on this screen; any call throws.
            throw new NotImplementedException();
        }

        #region 数据类型

        /// <summary>
        /// 委外派工界面布局
        /// </summary>
        public class PdaBillSchema : IPdaSchema
        {
            /// <summary>
            /// 获取或初始化头部布局
            /// </summary>
            public virtual List<PdaColumn> HeadCells =>
                new()
                {
                    new PdaColumn
                    {
                        // The Fieldname values match the HeadCells keys written by the model
                        // ("mi", "oper", "supplier", "fetchDate"), and the FieldDataKey/LookupKey
                        // values match the keys handled by LookupQuery, SelectLookupData and
                        // SelectFieldData.
                        Fieldname = "mi",
                        Caption = "制令单号",
                        Type = "lookup",
                        Readonly = false,
                        IsShow = true,
                        FieldDataKey = "head.mi",
                        Lookup = new PdaLookup { LookupKey = "head.mi" }
                    },
                   new PdaColumn
                    {
                        Fieldname = "oper",
                        Caption = "工序",
                        Type = "lookup",
                        Readonly = false,
                        IsShow = true,
                        FieldDataKey = "head.oper",
                        Lookup = new PdaLookup { LookupKey = "head.oper" }
                    },
                    new PdaColumn
                    {
                        Fieldname = "supplier",
                        Caption = "供应商",
                        Type = "lookup",
                        Readonly = false,
                        IsShow = true,
                        FieldDataKey = "head.supplier",
                        Lookup = new PdaLookup { LookupKey = "head.supplier" }
                    },
                    new PdaColumn
                    {
                        Fieldname = "fetchDate",
                        Caption = "交货日期",
                        Type = "date",
                        Readonly = false,
                        IsShow = true,
                        FieldDataKey = "head.fetchDate",
                        Lookup = new PdaLookup { LookupKey = "head.fetchDate" }
                    }
                };
        }

        /// <summary>
        /// 创建委外入参
        /// </summary>
        public class PrdDispatchSaveOutSrcDetailExInput : PrdDispatchSaveOutSrcDetailInput
        {
            /// <summary>
            /// 制令内码
            /// </summary>
            public long MiId { get; set; }

            /// <summary>
            /// 制令单单号
            /// </summary>
            public string MiBillNo { get; set; }

            /// <summary>
            /// 分录内码
            /// </summary>
            public long MiEntryId { get; set; }

            /// <summary>
            /// 派工单号
            /// </summary>
            public string BillNo { get; set; }

            /// <summary>
            /// 可用报工数量
            /// </summary>
            public decimal CanQty { get; set; }

            /// <summary>
            /// 制造订单
            /// </summary>
            public string EsBillNo { get; set; }

            /// <summary>
            /// 物料代码
            /// </summary>
            public string MaterialNumber { get; set; }

            /// <summary>
            /// 物料名称
            /// </summary>
            public string MaterialName { get; set; }

            /// <summary>
            /// 规格型号
            /// </summary>
            public string Specification { get; set; }

            /// <summary>
            /// 制令数量
            /// </summary>
            public decimal Qty { get; set; }

            /// <summary>
            /// 派工数量
            /// </summary>
            public decimal? DispatchQty { get; set; }

            /// <summary>
            /// 金额
            /// </summary>
            public decimal? Amount { get; set; }
        }

        #endregion
    }
}
