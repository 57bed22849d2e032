/*
 * Builds barcode entities for material models and is registered as a named transient injection.
 * For each requested material it creates one unused barcode with quantity one and the material's
 * unit. The barcode has no source bill, batch, container, owner or location, and its owner id is
 * 0. Made-quantity recalculation does nothing and the can-make query returns an empty list, so
 * this builder supplies no quantities.
 */
using Furion.DependencyInjection;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using System.Collections.Generic;

namespace Lanvirex.Application;


/// <summary>
/// 物料型号条码建单服务
/// </summary>
[Injection(Named = "BdBarcodeFuncKey:BdMaterialModel")]
public class BdMaterialBarcodeBuildService: BdBaseBarcodeBuildService, ITransient, IPrivateDependency
{
    public BdMaterialBarcodeBuildService(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
    public override List<BdBarcode> CreateNewBarcodes(string modelKey, List<ComboId> comboIds)
    {
        var result = new List<BdBarcode>();
        // Loads the materials whose ids appear in comboIds, with navigation properties, in one
        // query. Ids that are not found produce no barcode, and a repeated id still yields only
        // one barcode.
        var logUserPerms = BarcodeCodeRuleRep.Context.Queryable<BdMaterial>().IncludeNavCol().Where(u => comboIds.Select(v => v.Id).Contains(u.Id)).ToList();
        foreach (var item in logUserPerms)
        {
            result.Add(new Lanvirex.Core.Entity.BdBarcode()
            {
                FuncKey = modelKey,
                SrcBillKey = null,
                SrcBillNo = null,
                SrcBillType = null,
                SrcBillEntrySeq = null,
                SrcBillId = null,
                SrcBillEntryId = null,
                Status = BdBarcodeStatus.NoUse,
                MaterialId = item.Id, Material = item,
                BatchNo = null, BatchFile = null,
                ProduceDate = null, ExpiryDate = null,
                Qty = decimal.One,
                UnitId = item.UnitId, Unit = item.Unit,
                ContainerId = null, Container=null,
                OwnerId = 0, Owner=null,
                AuxPropValueId = null, AuxPropValue = null,
                WarehouseId = null, Warehouse = null,
                WhAreaId = null, WhArea = null,
                WhLocId = null, WhLoc = null
            });
        }

        return result;
    }

    public override void ReCalcMadeQty(string modelKey,List<ComboId> comboIds)
    {
    }

    public override List<(ComboId, Decimal)> GetCanMakeQty(string modelKey, List<ComboId> comboIds)
    {
        return new List<(ComboId, decimal)>();
    }


}
