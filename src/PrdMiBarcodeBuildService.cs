/*
 * Builds barcode records for production work orders (PrdMi) and keeps each order's made quantity
 * in step with the barcodes already generated. CreateNewBarcodes has two modes. One mode makes a
 * single barcode per order holding the whole remaining quantity. The other makes one barcode of
 * quantity 1 for each remaining unit. GetCanMakeQty reports the remaining quantity as Qty minus
 * MadeQty, and ReCalcMadeQty rewrites MadeQty from the totals returned by the base class's
 * GetBarcodeMadeQty. Both creation paths reject the request if an order has no route or no route
 * entries, and every new barcode starts at the entry with the lowest OperNo.
 */
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Newtonsoft.Json;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application
{
    /// <summary>
    /// 描述：生产工单生成条码的构造函数
    /// </summary>
    [Injection(Named = "BdBarcodeFuncKey:prdMi")]
    public class PrdMiBarcodeBuildService : BdBaseBarcodeBuildService, ITransient
    {
        /// <summary>
        /// Passes the service provider to the base builder and adds no state of its own.
        /// </summary>
        public PrdMiBarcodeBuildService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// 新建条码(一条记录自动由剩余量新建相应的条码(按工单数量/制单批量 新建条码)
        /// </summary>
        /// <param name="modelKey"></param>
        /// <param name="comboIds"></param>
        /// <param name="isMultiQty"></param>
        /// <returns></returns>
        public override List<BdBarcode> CreateNewBarcodes(string modelKey, List<ComboId> comboIds,bool? isMultiQty)
        {
            List<BdBarcode> barcodes = new();

            //获取工单工艺路线的消息，带出表头
            var prdMis = BarcodeCodeRuleRep.Context.Queryable<PrdMi>().IncludesAllFirstLayer()
                .Where(u => comboIds.Select(v => v.Id).Contains(u.Id)).ToList().DistinctBy(x => x.Id);

            // One order without a RouteId or without entries fails the whole request, so no
            // barcodes are built for any of the other orders either.
            if (prdMis.Any(x => !x.RouteId.HasValue)|| prdMis.Any(x => x.Entries.Count == 0)) //如果没有工艺路线或工艺路线没有工序
            {
                throw Oops.Bah("请维护工艺路线");
            }

            //一个工单行，自动生成一个条码
            if (isMultiQty == true)
            {
                // The query filters with Contains, so an id repeated in comboIds still produces
                // only one barcode for that order.
                foreach (var prdMi in prdMis)
                {
                    var entry = prdMi.Entries.OrderBy(u => u.OperNo).FirstOrDefault();//默认第一笔工艺路线，当前工序
                    var newBarcode = new BdBarcode
                    {
                        FuncKey = modelKey,
                        SrcBillKey = nameof(PrdMi),
                        SrcBillNo = prdMi.BillNo,
                        SrcBillType = null,
                        SrcBillEntrySeq = null,
                        SrcBillId = prdMi.Id,
                        SrcBillEntryId = null,
                        Status = BdBarcodeStatus.Ready,
                        MaterialId = prdMi.MaterialId,
                        Material = prdMi.Material,
                        BatchNo = prdMi.BatchNo,
                        BatchFile = null,
                        ProduceDate = null,
                        ExpiryDate = null,
                        Qty = prdMi.Qty - prdMi.MadeQty,
                        UnitId = prdMi.UnitId,
                        Unit = prdMi.Unit,
                        ContainerId = null,
                        Container = null,
                        OwnerId = 0,
                        Owner = null,
                        AuxPropValueId = null,
                        AuxPropValue = null,
                        WarehouseId = null,
                        Warehouse = null,
                        WhAreaId = null,
                        WhArea = null,
                        WhLocId = null,
                        WhLoc = null,
                        CurOperNo = entry?.OperNo,
                        CurOperId = entry?.OperId,
                        OperReportMiEntryId = entry == null ? null : entry.EntryId, //工艺路线
                        CurOper = entry?.Oper,
                        CurMiEntryId = entry == null ? null : entry.EntryId,

                    };
                    // Orders with nothing left are skipped (Qty 50, MadeQty 50 gives 0), as are
                    // orders whose MadeQty exceeds Qty.
                    if (newBarcode.Qty > 0)
                    {
                        barcodes.Add(newBarcode);
                    }

                }
            }
            else
            {
                // Any value other than true, including null and false, falls through to the
                // one-unit-per-barcode overload.
                barcodes = CreateNewBarcodes(modelKey, comboIds);
            }

            return barcodes;
        }


        /// <summary>
        /// 重算所有单据已生成条码的数量并回写制单单据上
        /// </summary>
        /// <param name="modelKey"></param>
        /// <param name="comboIds"></param>
        /// <returns></returns>
        public override void ReCalcMadeQty(string modelKey, List<ComboId> comboIds)
        {
            var prdMis = BarcodeCodeRuleRep.Context.Queryable<PrdMi>()
                .Where(u => comboIds.Select(p => p.Id).Contains(u.Id)).ToList();

            //当初已生成的完工数量
            var barcodes = GetBarcodeMadeQty(modelKey, comboIds);

            foreach (var prdMi in prdMis)
            {
                var barcode = barcodes.FirstOrDefault(u => u.SrcBillId == prdMi.Id);
                // An order with no matching barcode total is reset to 0 rather than keeping its
                // old value.
                prdMi.MadeQty = barcode?.MadeQty ?? 0;
            }

            // Writes back only the MadeQty column, so other fields on the loaded rows are not
            // updated.
            BarcodeCodeRuleRep.Context.Updateable(prdMis).UpdateColumns(u => new { u.MadeQty }).ExecuteCommand();
        }

        /// <summary>
        /// 获取当前还可以新建条码的数量
        /// </summary>
        /// <param name="modelKey"></param>
        /// <param name="comboIds"></param>
        /// <returns></returns>
        public override List<(ComboId ComboId, decimal CanMakeQty)> GetCanMakeQty(string modelKey, List<ComboId> comboIds)
        {
            var prdMis = BarcodeCodeRuleRep.Context.Queryable<PrdMi>()
               .Where(u => comboIds.Select(p => p.Id).Contains(u.Id)).ToList();

            List<(ComboId comboId, decimal canMadeQty)> resultList = new();

            // The loop runs over comboIds rather than the loaded rows, so results follow the
            // caller's order, a repeated id gives a repeated entry, and ids with no matching order
            // are dropped.
            foreach (var item in comboIds)
            {
                var prdMi = prdMis.FirstOrDefault(u => u.Id == item.Id);

                if (prdMi != null)
                {
                    // No clamping is applied, so the value is negative when MadeQty exceeds Qty.
                    resultList.Add((comboId: item, canMadeQty: prdMi.Qty - prdMi.MadeQty));
                }
            }

            return resultList;
        }

        /// <summary>
        /// 新建条码(有多少制单数量就生成多少笔条码)
        /// </summary>
        /// <param name="modelKey"></param>
        /// <param name="comboIds"></param>
        /// <returns></returns>
        public override List<BdBarcode> CreateNewBarcodes(string modelKey, List<ComboId> comboIds)
        {
            List<BdBarcode> barcodes = new();

            //获取工单工艺路线的消息，带出表头
            var prdMis = BarcodeCodeRuleRep.Context.Queryable<PrdMi>()
                .IncludeNavCol(false)
                .Where(u => comboIds.Select(v => v.Id).Contains(u.Id)).ToList();

            // Same rule as the multi-quantity path: the batch is refused if any order lacks a
            // route or route entries.
            if (prdMis.Any(x => !x.RouteId.HasValue) || prdMis.Any(x => x.Entries.Count == 0)) //如果没有工艺路线或工艺路线没有工序
            {
                throw Oops.Bah("请维护工艺路线");
            }

            foreach (var prdMi in prdMis)
            {
                // The int counter is compared with the decimal remainder, so a fractional
                // remainder rounds up; for example, Qty 3.5 with MadeQty 1 leaves 2.5, the loop
                // runs for i = 0, 1, 2, and three barcodes result.
                for (int i = 0; i < prdMi.Qty - prdMi.MadeQty; i++)
                {
                    // This is recomputed on every pass but gives the same entry each time, so all
                    // barcodes from one order start at the same operation.
                    var entry = prdMi.Entries.OrderBy(u => u.OperNo).FirstOrDefault();//默认第一笔工艺路线，当前工序
                    var newBarcode = new BdBarcode
                    {
                        FuncKey = modelKey,
                        SrcBillKey = nameof(PrdMi),
                        SrcBillNo = prdMi.BillNo,
                        SrcBillType = null,
                        SrcBillEntrySeq = null,
                        SrcBillId = prdMi.Id,
                        SrcBillEntryId = null,
                        Status = BdBarcodeStatus.Ready,
                        MaterialId = prdMi.MaterialId,
                        Material = prdMi.Material,
                        BatchNo = prdMi.BatchNo,
                        BatchFile = null,
                        ProduceDate = null,
                        ExpiryDate = null,
                        Qty = 1,
                        UnitId = prdMi.UnitId,
                        Unit = prdMi.Unit,
                        ContainerId = null,
                        Container = null,
                        OwnerId = 0,
                        Owner = null,
                        AuxPropValueId = null,
                        AuxPropValue = null,
                        WarehouseId = null,
                        Warehouse = null,
                        WhAreaId = null,
                        WhArea = null,
                        WhLocId = null,
                        WhLoc = null,
                        CurOperNo = entry?.OperNo,
                        CurOperId = entry?.OperId,
                        OperReportMiEntryId = entry.EntryId, //工艺路线
                        CurOper = entry?.Oper,
                        CurMiEntryId = entry == null ? null : entry.EntryId,
                    };
                    // Each unit becomes its own barcode of quantity 1, and nothing is skipped
                    // inside the loop.
                    barcodes.Add(newBarcode);
                }
            }

            // The barcodes are only built in memory here; this method neither saves them nor
            // updates MadeQty.
            return barcodes;
        }
    }
}
