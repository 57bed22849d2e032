/*
 * Registered under a named key, this builder turns inventory rows into barcode records.
 * CreateNewBarcodes loads the StkInventory rows whose Ids appear in the given ComboIds. It then
 * copies each row's material, batch, dates, quantity, unit, owner, auxiliary property and
 * warehouse location into a new BdBarcode tagged with the model key. No source document is linked
 * to these barcodes. GetCanMakeQty always returns an empty list, and ReCalcMadeQty does nothing.
 */
using Furion.DependencyInjection;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application
{
    /// <summary>
    /// 条码构造器服务 - BdBarcode 对应表数据 - 库存条码构造器
    /// </summary>
    [Injection(Named = "BdBarcodeFuncKey:stkInventory")]
    public class StkInventoryBarcodeBuildService : BdBaseBarcodeBuildService, ITransient
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        public StkInventoryBarcodeBuildService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// 创建单据关联条码
        /// </summary>
        /// <param name="modelKey"></param>
        /// <param name="comboIds"></param>
        /// <returns></returns>
        public override List<BdBarcode> CreateNewBarcodes(string modelKey, List<ComboId> comboIds)
        {
            var result = new List<BdBarcode>();
            // Only the Id of each ComboId is used. Ids with no matching row are skipped without
            // error, and a duplicated Id still yields one row. An empty comboIds list yields an
            // empty result. Rows come back in query order, not in comboIds order.
            var stkInventorys = BarcodeCodeRuleRep.Context.Queryable<StkInventory>()
                .IncludeNavCol().Where(u => comboIds.Select(v => v.Id).Contains(u.Id)).ToList();
            foreach (var item in stkInventorys)
            {
                // Barcodes start as Confirmed, and all SrcBill fields are null because they come
                // from stock on hand, not from a document line. The quantity is the full inventory
                // quantity, so a row holding 50 units gives one barcode for 50. Container, batch
                // file and container Id stay unset.
                var newBarcode = new BdBarcode
                {
                    FuncKey = modelKey,
                    //条码单据信息
                    SrcBillKey = null,
                    SrcBillNo = null,
                    SrcBillType = null,
                    SrcBillEntrySeq = null,
                    SrcBillId = null,
                    SrcBillEntryId = null,

                    //条码标签基本属性
                    Status = BdBarcodeStatus.Confirmed,
                    MaterialId = item.MaterialId,
                    Material = item.Material,
                    BatchNo = item.BatchNo,
                    BatchFile = null,
                    ProduceDate = item.ProduceDate,
                    ExpiryDate = item.ExpiryDate,
                    Qty = item.Qty,
                    UnitId = item.UnitId,
                    Unit = item.Unit,
                    ContainerId = null,
                    Container = null,
                    OwnerId = item.OwnerId,
                    Owner = item.Owner,
                    AuxPropValueId = item.AuxPropValueId,
                    AuxPropValue = item.AuxPropValue,
                    WarehouseId = item.WarehouseId,
                    Warehouse = item.Warehouse,
                    WhAreaId = item.WhAreaId,
                    WhArea = item.WhArea,
                    WhLocId = item.WhLocId,
                    WhLoc = item.WhLoc,
                };
                result.Add(newBarcode);
            }
            return result;
        }

        /// <summary>
        /// 重算bdbarcode已生成数量,会产生在生成时
        /// </summary>
        public override void ReCalcMadeQty(string modelKey, List<ComboId> comboIds)
        {
        }

        /// <summary>
        /// 获取原始单据已生成条码数据
        /// </summary>
        /// <param name="modelKey"></param>
        /// <param name="comboIds"></param>
        /// <returns></returns>
        public override List<(ComboId, decimal)> GetCanMakeQty(string modelKey, List<ComboId> comboIds)
        {
            // Callers always get an empty list, so no ComboId is reported with a makeable
            // quantity.
            return new List<(ComboId, decimal)>();
        }

    }
}
