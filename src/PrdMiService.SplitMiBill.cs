/*
 * Adds print flagging, order splitting and operation closing to the production order service.
 * SplitMiBill loads one order with its lines and moves the highest-Seq lines onto a new order
 * numbered by GenerateSplitBillNo. It then rewrites the quantities of the open dispatch tasks of
 * every line and lowers the original order's totals by what moved. OperEnd marks one order line
 * finished, sets its open dispatch tasks to 完成 and deletes their start-work rows that have no
 * report, all inside one unit of work. Open dispatch tasks are those in status 下达, 工单已建 or 已重下达,
 * matched to a line when their MiEntryId equals the line's EntryId.
 */
using Yitter.IdGenerator;
using Lanvirex.Core.Enum;
using System.Runtime.CompilerServices;
using Admin.NET.Core.Service;
using Admin.NET.Core;
using Magicodes.IE.Core;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using Newtonsoft.Json;

namespace Lanvirex.Application;

/// <summary>
/// 生产制令单服务
/// </summary>
public partial class PrdMiService : PrdBaseBillService<PrdMi>
{
    /// <summary>
    /// 更新是否打印标志
    /// </summary>
    /// <param name="input">主键ID集合</param>
    /// <returns></returns>
    [HttpPost("updateIsPrinted")]
    public async Task UpdateIsPrinted(IdsInput input)
    {
        // One update sets IsPrinted on each order whose Id is in the list; ids that match no row
        // change nothing, and no order is ever set back to false here.
        await Rep.AsUpdateable()
            .SetColumns(u => new PrdMi { IsPrinted = true })
            .Where(u => input.Ids.Contains(u.Id))
            .ExecuteCommandAsync();
    }

    /// <summary>
    /// 拆分制令单
    /// </summary>
    /// <param name="input">拆分参数</param>
    /// <returns></returns>
    [HttpPost("SplitMiBill")]
    public async Task SplitMiBill(PrdMiSplitInput input)
    {

        // 获取原单数据
        var oriBill = await Rep.Change<PrdMi>().AsQueryable()
            .Includes(u => u.Entries)
            .Where(u => u.BillNo == input.BillNo)
            .FirstAsync() ?? throw Oops.Bah(BaseErrorCode.Base1008, input.BillNo);
        // 判断计划类型为认知单才能追加拆分
        if (oriBill.MiType != PrdMiType.认知单) throw Oops.Bah(PrdErrorCode.PrdMi1006, oriBill.BillNo);
        // 检查拆分数量
        var entryCount = oriBill.Entries?.Count ?? 0;
        // At least one line must move and at least one must stay. With 5 lines, SplitQty 1 to 4
        // passes while 0 or 5 is rejected, and an order with no lines always fails here.
        if (input.SplitQty <= 0 || input.SplitQty >= entryCount) throw Oops.Bah(BaseErrorCode.Base1003, input.SplitQty);
        // 不允许已关闭进行拆分
        if (oriBill.State == PrdBillState.已关闭) throw Oops.Bah(PrdErrorCode.PrdMi1005, oriBill.BillNo);

        var sortEntries = oriBill.Entries?.OrderByDescending(e => e.Seq).ToList() ?? new List<PrdMiEntry>(capacity: 0);
        var entriesToMove = oriBill.Entries?.OrderByDescending(e => e.Seq).Take(input.SplitQty).ToList() ?? new List<PrdMiEntry>(capacity: 0);
        if (!entriesToMove.Any()) throw Oops.Bah(BaseErrorCode.Base1003, input.SplitQty);
        // 生成新制令单数据
        var newBill = new PrdMi
        {
            DocumentStatus = DocumentStatus.Draft,
            State = oriBill.State,
            OperStatus = oriBill.OperStatus,
            Qty = entriesToMove.Sum(e => e.Qty),
            PlanOutQty = entriesToMove.Sum(e => e.Qty),
            StockOutQty = entriesToMove.Sum(e => e.StockOutQty),
            FinishQty = entriesToMove.Sum(e => e.FinishQty),
            BillDate = DateTimeOffset.Now,
            Id = YitIdHelper.NextId()
        };
        // 生成新单据编码
        GenerateSplitBillNo(oriBill, newBill);
        // 获取订单号
        if (!oriBill.Entries.IsAnyEmpty()) newBill.OrderNo = oriBill.Entries.First().OrderNo;
        // 重新设置分录
        var newEntries = entriesToMove.Select((e, index) =>
        {
            // Each copied line keeps its EntryId and gets a Seq from 1 in the descending order above:
            // old Seq 5 becomes 1 and old Seq 4 becomes 2.
            return new PrdMiEntry
            {
                Id = newBill.Id,
                ParentId = newBill.Id,
                MaId = e.MaId,
                MaEntryId = e.MaEntryId,
                MaEntryID = e.MaEntryID,
                OperationId = e.OperationId,
                WorkshopId = e.WorkshopId,
                MaterialId = e.MaterialId,
                MaterialNumber = e.MaterialNumber,
                MaterialName = e.MaterialName,
                MaterialSpec = e.MaterialSpec,
                OrderId = e.OrderId,
                OrderEntryId = e.OrderEntryId,
                OrderNo = e.OrderNo,
                OrderSeq = e.OrderSeq,
                PpBomId = e.PpBomId,
                Qty = e.Qty,
                StockOutQty = e.StockOutQty,
                FinishQty = e.FinishQty,
                PlanStartTime = e.PlanStartTime,
                PlanEndTime = e.PlanEndTime,
                ActualStartTime = e.ActualStartTime,
                ActualEndTime = e.ActualEndTime,
                DeliveryDate = e.DeliveryDate,
                KingMiEntryId = e.KingMiEntryId,
                KingMiEntryID = e.KingMiEntryID,
                ScanBarcodeNo = e.ScanBarcodeNo,
                GroupContactId = e.GroupContactId,
                GroupContactName = e.GroupContactName,
                GroupPhone = e.GroupPhone,
                WxGroupCode = e.WxGroupCode,
                CustomerContactId = e.CustomerContactId,
                CustomerContactName = e.CustomerContactName,
                CustomerPhone = e.CustomerPhone,
                WxCustomerCode = e.WxCustomerCode,
                VendorContactId = e.VendorContactId,
                VendorContactName = e.VendorContactName,
                VendorPhone = e.VendorPhone,
                WxVendorcode = e.WxVendorcode,
                Operator = e.Operator,
                SaleOrderId = e.SaleOrderId,
                SaleOrderEntryId = e.SaleOrderEntryId,
                SaleOrderNo = e.SaleOrderNo,
                SaleOrderSeq = e.SaleOrderSeq,
                IsPrintLabel = e.IsPrintLabel,
                ScheduleSeq = e.ScheduleSeq,
                PackageQty = e.PackageQty,
                SplitQty = e.SplitQty,
                BarcodeSplitType = e.BarcodeSplitType,
                TaskNo = e.TaskNo,
                Seq = index + 1,
                OperStatus = e.OperStatus,
                EntryId = e.EntryId
            };
        }).ToList();
        // The copies replace the moved lines: saved on the new order, removed from the original.
        await Rep.Change<PrdMiEntry>().DeleteAsync(entriesToMove);
        // The delete runs before the insert, so the old row and its copy, which share an EntryId,
        // are never stored together.
        await Rep.Change<PrdMiEntry>().InsertRangeAsync(newEntries);
        var dispatchIds = new List<long>(10);
        // Each line that stays on the original order has its open dispatch tasks reset from its
        // own Qty and FinishQty.
        foreach (var entry in sortEntries.Except(entriesToMove))
        {
            var dispatchList = await Rep.Change<PrdDispatch>().AsQueryable().Where(x => x.MiEntryId == entry.EntryId && (x.DispatchStatus == PrdDispatchStatus.下达 || x.DispatchStatus == PrdDispatchStatus.工单已建 || x.DispatchStatus == PrdDispatchStatus.已重下达)).ToListAsync();
            foreach (var prdDispatch in dispatchList)
            {
                // Only the quantities change; the status of these tasks is left as it is.
                prdDispatch.DispatchQty = entry.Qty;
                prdDispatch.DoneQty = entry.FinishQty;
            }

            await Rep.Change<PrdDispatch>().UpdateRangeAsync(dispatchList);
        }
        // 更新新分录对应的任务单
        foreach (var entry in newEntries)
        {
            // The moved lines get the same rewrite of their open dispatch tasks, matched by the
            // EntryId that the copies kept.
            var dispatchList = await Rep.Change<PrdDispatch>().AsQueryable().Where(x => x.MiEntryId == entry.EntryId && (x.DispatchStatus == PrdDispatchStatus.下达 || x.DispatchStatus == PrdDispatchStatus.工单已建 || x.DispatchStatus == PrdDispatchStatus.已重下达)).ToListAsync();
            foreach (var prdDispatch in dispatchList)
            {
                prdDispatch.DispatchQty = entry.Qty;
                prdDispatch.DoneQty = entry.FinishQty;
                dispatchIds.Add(prdDispatch.Id);
            }
            // The inserted copies carry no MiId, so it is set here by EntryId. This step relies on
            // the insert above having already run.
            await Rep.Change<PrdMiEntry>().UpdateAsync(x => new PrdMiEntry { MiId = newBill.Id }, x => x.EntryId == entry.EntryId);
            await Rep.Change<PrdDispatch>().UpdateRangeAsync(dispatchList);
        }
        // The new order header is saved only after its lines and tasks have been written.
        await Rep.InsertAsync(newBill);
        // The moved amounts come off the original order: a PlanOutQty of 100 with moved lines of
        // Qty 30 and 20 drops to 50.
        oriBill.PlanOutQty -= newBill.PlanOutQty;
        oriBill.StockOutQty -= newBill.StockOutQty;
        oriBill.FinishQty -= newBill.FinishQty;
        await Rep.UpdateAsync(oriBill);
    }

    /// <summary>
    /// 获取新的制令单编号
    /// </summary>
    private void GenerateSplitBillNo(PrdMi oriBill, PrdMi newBill)
    {
        // Only the part before the first underscore is kept, so splitting MO1_2 again numbers from
        // MO1 and not from MO1_2.
        string baseBillNo = oriBill.BillNo.Contains("_")
            ? oriBill.BillNo.Split('_')[0]
            : oriBill.BillNo;
        // Collects the base number and every number that starts with the base plus an underscore,
        // read synchronously.
        var existingBillNos = Rep.Change<PrdMi>().AsQueryable()
            .Where(x => x.BillNo == baseBillNo || x.BillNo.StartsWith(baseBillNo + "_"))
            .Select(x => x.BillNo)
            .ToList();
        int suffixNumber = 0;
        foreach (var billNo in existingBillNos)
        {
            // The bare base number counts as suffix 0, so the first split of MO1 becomes MO1_1.
            if (billNo == baseBillNo) // 不带序号的制令单号
            {
                suffixNumber = Math.Max(suffixNumber, 0);
                continue;
            }

            var suffix = billNo.Substring(baseBillNo.Length + 1);
            // A suffix that holds another underscore or is not a whole number is ignored. With
            // MO1, MO1_1, MO1_3 and MO1_2_1 on file, the highest suffix is 3 and the new number is
            // MO1_4.
            if (!suffix.Contains("_") && int.TryParse(suffix, out int seqNo))
            {
                suffixNumber = Math.Max(suffixNumber, seqNo);
            }
        }
        newBill.BillNo = $"{baseBillNo}_{suffixNumber + 1}";
    }

    /// <summary>
    /// 制令单工序完结
    /// </summary>
    /// <param name="entryId"></param>
    /// <returns></returns>
    public async Task<string> OperEnd(long entryId)
    {
        // 获取制令单工序信息
        var miEntryInfo = await Rep.Context.Queryable<PrdMiEntry>()
                                            .InnerJoin<PrdMi>((me, m) => me.Id == m.Id)
                                            .Where((me, m) => me.EntryId == entryId)
                                            .Select((me, m) => new { Entry = me, MiId = m.Id, m.BillNo })
                                            .FirstAsync() ??
                               throw Oops.Bah(BaseErrorCode.Base1002, entryId);

        // The join matches the line's Id to the order's Id, the same link SplitMiBill sets when it
        // copies lines to a new order.
        var entry = miEntryInfo.Entry;
        // A line that is already finished or cancelled cannot be finished again, so no task or
        // start-work row is touched for it.
        if (entry.OperStatus is PrdOperStatus.已完结 or PrdOperStatus.已取消)
            throw Oops.Bah(PrdErrorCode.PrdMi1007, miEntryInfo.BillNo, entry.Seq);

        // The unit of work opens a transaction only when the context is not already in one. Its
        // commit comes after the line update, the task updates and the start-work delete.
        using var tenant = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
        // 更新制令单工序状态为已完结
        entry.OperStatus = PrdOperStatus.已完结;
        await Rep.Change<PrdMiEntry>().UpdateAsync(entry);

        // 将任务单状态更新为完成
        var dispatchList = await Rep.Change<PrdDispatch>().AsQueryable()
                            .Where(u => u.MiEntryId == entry.EntryId
                                     && (u.DispatchStatus == PrdDispatchStatus.下达 ||
                                         u.DispatchStatus == PrdDispatchStatus.工单已建 ||
                                         u.DispatchStatus == PrdDispatchStatus.已重下达))
                            .ToListAsync();
        var dispatchIds = new List<long>(10);
        var miIds = new List<long>(10);
        foreach (var prdDispatch in dispatchList)
        {
            // Every open task of the line becomes 完成; tasks in any other status are not loaded and
            // stay as they are.
            prdDispatch.DispatchStatus = PrdDispatchStatus.完成;
            if (!dispatchIds.Contains(prdDispatch.Id)) dispatchIds.Add(prdDispatch.Id);
        }
        if (dispatchList.Count == 0)
        {
            miIds.Add(miEntryInfo.MiId);
        }

        // 修改任务单状态
        await Rep.Change<PrdDispatch>().UpdateRangeAsync(dispatchList);
        // 清除计时计件表中未报工的数据
        await Rep.Change<PrdOperStartWork>().AsDeleteable().Where(u => dispatchList.Select(p => p.Id).Contains(u.DispatchId) && u.OperReportId == null).ExecuteCommandAsync();
        tenant.Commit();
        // The returned message is localized with the order number and the line's Seq.
        return L.Text["生产制令单：{0} 行：{1} 工序完结成功", miEntryInfo.BillNo, entry.Seq];
    }
}
