/*
 * Handles a barcode scanned against a locally cached bill. It loads the cached bill data and its
 * model, looks the barcode up with its material and units, and for the "StkInNotice_StkReceive"
 * key builds and saves a barcode record from the scanned string when none is found. After the
 * duplicate and status checks, the barcode either goes straight to the model's ScanBarcode, or on
 * a first scan is mapped to a ProjBdBarcode with ES ids and auxiliary-unit quantities and returned
 * through UnifyResult.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Mapster;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnifyResult = Furion.UnifyResult.UnifyContext;

namespace Lanvirex.Application.Pda.Scan.LocalBill.Proj
{
    public class ProjPdaLocalBillScanBarcodeOperation : PdaScanBarcodeOperationBase
    {
        public ProjPdaLocalBillScanBarcodeOperation(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// args.Key and args.TranId select the cached bill. The casts assume the cache holds
        /// local-bill data and a local-bill model; any other type makes them throw.
        /// </summary>
        public override void Operation(PdaLocalBillScanBarcodeArgs args)
        {
            PdaDataCacheService pdaDataCacheService = App.GetService<PdaDataCacheService>(ServiceProvider);
            var billData = (PdaLocalBillData)pdaDataCacheService.GetBillData(args.Key, args.TranId);
            var model = (IPdaLocalBillModel)pdaDataCacheService.GetPdaModel(billData.ModelKey);


            // 查找条码对象
            var repository = App.GetService<SqlSugarRepository<BdBarcode>>(ServiceProvider);
            // Loads the material together with both its base unit and its auxiliary unit, because
            // later steps read EsId and Name from each. SqlSugar's First yields null when nothing
            // matches.
            var barcode = repository.AsQueryable().IncludeNavCol().Includes<BdMaterial, BdUnit>(r =>r.Material, r => r.Unit).
                Includes<BdMaterial, BdUnit>(r => r.Material,r => r.AuxUnit).
                First(r=>r.Barcode == args.BarcodeString);


            if (barcode == null)
            {
                // Only this key can create a barcode on the fly. For every other key an unknown
                // barcode ends the call silently with no result.
                if (new string[] { "StkInNotice_StkReceive" }.Contains(args.Key))
                {
                    // The string must have at least five semicolon-separated fields: 1 is the
                    // contract number, 2 the material ES number, 3 the batch and 4 the quantity.
                    // Field 0 is not read. For example, "x;C01;M05;B7;12.5" gives contract C01,
                    // material M05, batch B7 and quantity 12.5. A shorter string returns without a
                    // result.
                    var split = args.BarcodeString.Split(";");
                    if (split.Length < 5)
                        return;
                    string 合同号 = split[1];
                    string 物料编码 = split[2];
                    var 批号 = split[3];
                    decimal qty;
                    if (!decimal.TryParse(split[4],out qty))
                    {
                        throw Oops.Bah($"条码数量不能解释,请确认条码[{args.BarcodeString}]");
                    }
                    // Joins notice headers to their entries on Id and to materials on MaterialId.
                    // Exactly one row matching the contract and material is accepted; zero rows or
                    // several rows both throw.
                    var info = repository.Change<StkInNotice>().AsQueryable().LeftJoin<StkInNoticeEntry>((t1, t2) => t1.Id == t2.Id)
                        .LeftJoin<BdMaterial>((t1, t2, t3) => t2.MaterialId == t3.Id)
                        .Where((t1, t2, t3) => t1.ProjectNumber == 合同号 && t3.EsNumber == 物料编码).Select((t1, t2, t3) => new {
                            t1.Id,
                            t2.EntryId
                        }).ToList();
                    if (info.Count == 0)
                    {
                        throw Oops.Bah($"WMS没有找到合同号[{合同号}],物料[{物料编码}],批号[{批号}]的单据");
                    }
                    if (info.Count > 1)
                    {
                        throw Oops.Bah($"WMS找到多个合同号[{合同号}],物料[{物料编码}],批号[{批号}]的单据");
                    }
                    var barcodeService = App.GetService<BdBarcodeService>(ServiceProvider);

                    // Asks the barcode service for barcodes on the single matched entry, with
                    // PerQty and TotalQty left at 0. Result blocks until the task completes, and
                    // exactly one generated barcode is required.
                    var barcodelist = barcodeService.NewBarcode("stkInNotice", new NewBarcodeInput()
                    {
                        ComboIds = new List<ComboId>() {
                            new ComboId(){
                                 EntryId= info[0].EntryId,
                                 Id=info[0].Id
                            }
                        },
                        PerQty = 0,
                        TotalQty = 0
                    }).Result;
                    if (barcodelist.Count == 0)
                    {
                        throw Oops.Bah($"没有找到相关单据生成条码");
                    }
                    if (barcodelist.Count > 1)
                    {
                        throw Oops.Bah($"找到相关多个单据生成条码");
                    }
                    // Replaces the generated text, quantity and batch with the scanned values.
                    // This lets the saved record carry the scanned string, so a later scan of the
                    // same string finds it through the first lookup.
                    barcodelist.ForEach(r=> {
                        r.Barcode = args.BarcodeString;
                        r.Qty = qty;
                        r.BatchNo = 批号;
                    });
                    // BuildAsync returns a build transaction id. The saved barcode is reloaded by
                    // that id with the same navigations as the first lookup.
                    long buildTranId = barcodeService.BuildAsync(new BdBarcodeBuildInput() {
                        Barcodes = barcodelist
                    }).Result;
                    barcode = repository.AsQueryable().IncludeNavCol().Includes<BdMaterial, BdUnit>(r => r.Material, r => r.Unit).
                        Includes<BdMaterial, BdUnit>(r => r.Material, r => r.AuxUnit).
                        First(r => r.BuildTranId == buildTranId);
                }
                else
                {
                    return;
                }
            }
            // The reload can still return null, and in that case the call ends without a result.
            if(barcode == null)
            {
                return;
            }
            // 判断是否重复扫描
            if (billData.BarcodeList.Exists(b => b.Barcode.Id == barcode.Id))
            {
                throw Oops.Bah(PdaErrorCode.Pda1015, barcode.Barcode);
            }

            // 检查条码状态 
            var checkStatusService = App.GetService<PdaLocalBillCheckStatusService>(ServiceProvider);
            checkStatusService.CheckBarcodeStatus(args.TranId, args, barcode);

            // 选择条码后直接判断使用入库
            List<string> list = new List<string>() { "StkReceive_StkInStock", "_StkTransfer" };
            // For these model keys the barcode is handed to the model with a null quantity. Unit
            // conversion and the result payload are both skipped.
            if (list.Contains(billData.ModelKey))
            {
                model.ScanBarcode(args.TranId, barcode, null);
                args.Barcodes.Add(barcode);
                args.IsResult = true;
                return;
            }

            // On a repeat call the client supplies the quantity in Ext["qty"]. When the material
            // has an auxiliary unit, Ext must also hold "auxQty" and "auxUnitId". Both are passed
            // to the model as extras, with the unit id carried as a decimal.
            if (args.IsRepeat)
            {
                decimal itemQty = Convert.ToDecimal(args.Ext["qty"]);

                if (barcode.Material.AuxUnitId == null || barcode.Material.AuxUnitId == 0)
                {
                    model.ScanBarcode(args.TranId, barcode, itemQty);
                }
                else
                {

                    decimal auxQty = Convert.ToDecimal(args.Ext["auxQty"]);
                    decimal auxUnitId = Convert.ToDecimal(args.Ext["auxUnitId"]);
                    model.ScanBarcode(args.TranId, barcode, itemQty, new Dictionary<string, object>()
                    {
                        { "AuxQty",auxQty},
                        { "AuxUnitId",auxUnitId}
                    });
                }
               
            }
            else
            {
               // The ES ids must be present and parse as long, otherwise long.Parse throws. A unit
               // EsId of "0" counts as missing.
               var barcodeModel = barcode.Adapt<ProjBdBarcode>();
                if (barcodeModel.Material.EsId == null)
                {
                    throw Oops.Bah($"物料[{barcodeModel.Material.Name}]EsId为空转换失败");
                }
                if (barcodeModel.Material.Unit == null || barcodeModel.Material.Unit.EsId == null || barcodeModel.Material.Unit.EsId == "0")
                {
                    throw Oops.Bah($"物料[{barcodeModel.Material.Name}]单位为空或EsId为空转换失败");
                }
                barcodeModel.EsMaterialId = long.Parse(barcodeModel.Material.EsId);
                barcodeModel.EsUnitId = long.Parse(barcodeModel.Material.Unit.EsId);
               
                // The K3Cloud client converts the barcode's base-unit quantity into the auxiliary
                // unit. EsAuxUnitId is always taken from the material's auxiliary unit.
                if (barcode.Material.AuxUnitId != null && barcode.Material.AuxUnitId != 0)
                {
                    //辅单位,单独计算辅单位转换
                    var client = App.GetService<K3CloudInterface>(ServiceProvider).GetK3CloudClient();
                    //根据单位转换接口 箱  片  包  之间的转换
                    decimal auxQty = client.DoUnitConvert(long.Parse(barcodeModel.Material.EsId), //物料编码
                        long.Parse(barcodeModel.Material.Unit.EsId),                               //基本计量单位
                        long.Parse(barcodeModel.Material.AuxUnit.EsId),                            //辅助计量单位ID
                        barcodeModel.Qty);                                                         //基本计量单位对应的数量
                    long auxUnitId = barcodeModel.Material.AuxUnitId ?? 0;
                    string auxUnitName = barcodeModel.Material.AuxUnit.Name;
                    long  EsAuxUnitId = long.Parse( barcodeModel.Material.AuxUnit.EsId);
                    //销售出库 销售出库(分布式) 备货 采购入库自动过去 苍穹的数量
                    if (new string[] { "StkInNotice_StkReceive", "StkTask_StkOutStock" }.Contains(billData.ModelKey))
                    {
                        auxQty = barcodeModel.AuxQty;
                        auxUnitId = barcodeModel.AuxUnitId;
                        auxUnitName = barcodeModel.AuxUnitName;
                    }

                    //采购入库 产品入库自动过去 条码单据的数量
                    decimal newQty = barcodeModel.Qty;
                    // For outbound stock, the quantity becomes the total the model matches for
                    // this barcode; for example, two infos of 3 and 4 give 7. IsOverSourceQty is
                    // forced to false only during that check, and the finally block restores it
                    // even if the check throws. The auxiliary quantity is then converted again
                    // from the matched total, overriding the value set above.
                    if (new string[] { "StkTask_StkOutStock" }.Contains(billData.ModelKey))
                    {
                        #region 过帐模式设置
                        bool isOverSourceQty = model.Config.BillParams.IsOverSourceQty;
                        model.Config.BillParams.IsOverSourceQty = false;
                        #endregion

                        try
                        {
                            #region 过帐设置原有数量
                            newQty = model.CheckMatchingQty(args.TranId, new PdaLocalBillBarcode(barcode, barcode.Qty, null, null)).Infos.Sum(r => r.Qty);
                            if (barcodeModel.Material.AuxUnit != null)
                            {
                                auxQty = client.DoUnitConvert(long.Parse(barcodeModel.Material.EsId), //物料编码
                            long.Parse(barcodeModel.Material.Unit.EsId),                               //基本计量单位
                            long.Parse(barcodeModel.Material.AuxUnit.EsId),                            //辅助计量单位ID
                            newQty);
                            }
                            #endregion
                        }
                        finally
                        {
                            #region 恢复过帐模式
                            model.Config.BillParams.IsOverSourceQty = isOverSourceQty;
                            #endregion
                        }
                    }
                    

                    //辅单位数量
                    barcodeModel.Qty = newQty;
                    barcodeModel.AuxQty = auxQty;
                    barcodeModel.AuxUnitName = auxUnitName;
                    barcodeModel.AuxUnitId = auxUnitId;
                    barcodeModel.EsAuxUnitId= EsAuxUnitId;
                   
                    barcodeModel.Specification  = barcodeModel.Material.Specification;
                    
                }

                // Code P105 carries the prepared barcode to the client through the unified result,
                // and no model scan happens on this path.
                var restfulResult = new PdaExtrasRestfulResult<ProjBdBarcode>()
                {
                    Code = (int)PdaRestfulCode.P105,
                    Message =null,
                    Data = barcodeModel,
                    Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
                };

                UnifyResult.Fill(restfulResult);
            }

            // Both the repeat and the first-scan paths finish here by recording the original
            // barcode entity and flagging a result.
            args.Barcodes.Add(barcode);
            args.IsResult = true;
            return;
        }
    }
}
