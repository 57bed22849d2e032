/*
 * Handles one barcode scan for a bill that checks electrical-test status. It loads the cached
 * bill, resolves the barcode, and rejects it if it has no test status, has no warehouse chosen, or
 * has a pass/fail status that does not match whether the warehouse number is in the BLPCK
 * dictionary list. It is also rejected if it is already in the bill or breaks the quantity or
 * in-stock rules. A barcode from the bill's source type may first load source head and detail
 * rows. Single barcodes go to the bill model's ScanBarcode; split-reel and split-box barcodes may
 * instead fill a P101 or P103 result that carries the barcode.
 */
using Admin.NET.Core.Service;
using ErrorCode = Lanvirex.Application.ErrorCodes.PdaErrorCode;
using Furion;
using Furion.FriendlyException;
using Furion.UnifyResult;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Service;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System.Data;
using System;
using SqlSugar;
using Admin.NET.Core;
using Lanvirex.Application.Pda.Bill.Interface.Basic;

namespace Lanvirex.Application.Pda.Scan;

/// <summary>
/// 点测出入库条码扫描服务
/// </summary>
public class ProjDcPdaScanBarcodeOperation : PdaScanBarcodeOperationBase
{
    /// <inheritdoc />
    public ProjDcPdaScanBarcodeOperation(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }


    /// <inheritdoc />
    public override void Operation(PdaScanBarcodeArgs args)
    {
        var barService = App.GetService<BarBarcodeService>(_serviceProvider);
        var cacheService = App.GetService<PdaCacheService>();
        // 单据数据
        var billData = cacheService.GetBillData(args.TranId);

        // Blocks on the async lookup. An unknown barcode returns quietly, without adding it to
        // args.Barcodes and without setting IsResult.
        var barcode = barService.GetBarcodeAsync(args.BarcodeString).Result;
        if (barcode == null) return;
        // The cast is needed because CheckMatchingQty, GetBarcodeFindSourceInfo and SetSourceInfo
        // are called on the base type.
        var pdaBillService = (PdaBillModelBase)cacheService.GetPdaBillModel(billData.BillModelKey);

        // 判断入库类型
        // 点测出入库
        if(string.IsNullOrEmpty(barcode.InspectionDataStatus)) throw Oops.Bah("条码未电测");

        // 获取源单行数量
        var barItemInfo = pdaBillService.CheckMatchingQty(args.TranId, new(barcode, barcode.Qty));

        // 扫描自动跳转
        PdaFindSourceInfo pdaFindSourceInfo = null;
        // 不是自制的数据,条码是SD格式的自动跳转
        if (!string.IsNullOrEmpty(barcode.SourceBillId) && !barcode.SourceBillId.Equals("0"))
        {
            // The ?? "" makes a null SourceBillKey compare unequal instead of throwing. A source
            // lookup runs only when the key matches the bill's source key and the model has
            // scan-find-source turned on.
            if ((barcode.SourceBillKey ?? "").Equals(pdaBillService.BillSchema.BillLink.SourceKey) &&
                pdaBillService.IsScanBarcodeFindSource)
            {
                pdaFindSourceInfo = pdaBillService.GetBarcodeFindSourceInfo(args.TranId, barcode);
                // Source info is applied only when both the head table and the detail table have
                // at least one row.
                if (pdaFindSourceInfo != null && pdaFindSourceInfo.HeadTable != null &&
                    pdaFindSourceInfo.HeadTable.Rows.Count > 0 &&
                    pdaFindSourceInfo.DetailTable != null &&
                    pdaFindSourceInfo.DetailTable.Rows.Count > 0)
                {
                    pdaBillService.SetSourceInfo(args.TranId, pdaFindSourceInfo.HeadTable,
                        pdaFindSourceInfo.DetailTable, barcode);
                }
            }
        }

        // 检查是否选择仓库: 库存更新集合为0个或不存在
        if (string.IsNullOrEmpty(barItemInfo.StockInfo.StockId) ||
            (barItemInfo.StockInfo.StockId ?? "") == "0") throw Oops.Bah("请先选择仓库");

        var dictDataService = App.GetService<SysDictDataService>(_serviceProvider);
        // The codes in the BLPCK dictionary are the warehouse numbers treated as the
        // defective-goods warehouse. The sequence is lazy, so each Contains below reads it again.
        var opStockType = dictDataService.GetDataList("BLPCK").Result.Select(r => r.Code);

        // The status is trimmed and upper-cased, and only "不合格" counts as failed. Any other
        // non-empty status is treated as passed; for example, a passed barcode must not go to a
        // warehouse whose number is in the BLPCK list.
        if (barcode.InspectionDataStatus.Trim().ToUpper() == "不合格")
        {
            if (!opStockType.Contains(barItemInfo.StockInfo.StockNumber))
                throw Oops.Bah("条码不合格, 仓库非不良品仓库,不允许扫描");
        }
        else
        {
            if (opStockType.Contains(barItemInfo.StockInfo.StockNumber))
                throw Oops.Bah("条码合格, 仓库不能是不良品仓库,不允许扫描");
        }

        PdaRestfulCode pdaRestfulCode;

        // 条码重复判断
        var flag2 = billData.BarcodeList.Exists(b => b.Barcode.Id == barcode.Id);
        // Duplicates are matched by barcode Id against the bill's cached barcode list, not by the
        // barcode text.
        if (flag2)
        {
            throw Oops.Bah(ErrorCode.PDA_1015, barcode.Barcode);
        }

        // 判断条码数量是否为0
        if (barcode.BarcodeType == BarcodeType.分盘 && barcode.Qty <= 0)
        {
            // A split-reel barcode with zero or negative quantity is always rejected.
            throw Oops.Bah(ErrorCode.PDA_1033, barcode.Barcode);
        }

        if (barcode.BarcodeType == BarcodeType.分箱 && barcode.Qty <= 0)
        {
            // A split-box barcode with zero quantity is rejected only for outbound or stocktake
            // bills, so an inbound bill lets it through.
            if (pdaBillService.OpType == BarOpType.出库 || pdaBillService.OpType == BarOpType.盘点)
                throw Oops.Bah(ErrorCode.PDA_1035, barcode.Barcode);
        }

        // 判断是否在/不在库
        if (pdaBillService.IsBarcodeOpTypeInOutLimit)
        {
            // These in-stock checks run only when the model enables IsBarcodeOpTypeInOutLimit.
            // They cover inbound and outbound bills only, so other operation types skip them.
            if (pdaBillService.OpType == BarOpType.入库 && barcode.IsInStock)
            {
                throw Oops.Bah("条码[" + barcode.Barcode + "]已在库,不能入库");
            }

            if (pdaBillService.OpType == BarOpType.出库 && !barcode.IsInStock)
            {
                throw Oops.Bah("条码[" + barcode.Barcode + "]不在库,不能出库");
            }
        }

        // 单码
        if (barcode.BarcodeType == BarcodeType.单码)
        {
            pdaBillService.ScanBarcode(args.TranId, barcode);
        }
        // 盘码
        else if (barcode.BarcodeType == BarcodeType.分盘) 
        {
            // 判断是否需要扣减
            // 出库,报废 需要扣减
            // 入库,盘点 不需要扣减
            if (!pdaBillService.IsDeductShowModifyQty)
            {
                // When deduction is off, inbound and stocktake bills scan the whole reel. Other
                // operation types return a P101 result carrying the barcode and scan nothing here.
                if (pdaBillService.OpType == BarOpType.入库 || pdaBillService.OpType == BarOpType.盘点)
                    pdaBillService.ScanBarcode(args.TranId, barcode);
                else
                {
                    pdaRestfulCode = PdaRestfulCode.P101;
                    var result1 =
                        new PdaExtrasRestfulResult<BarBarcode>
                        {
                            Code = (int)pdaRestfulCode,
                            Message = null,
                            Data = barcode,
                            Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
                        };
                    UnifyContext.Fill(result1);
                }
            }
            else
            {
                // When IsDeductShowModifyQty is on, every split-reel barcode returns a P101
                // result, whatever the operation type.
                pdaRestfulCode = PdaRestfulCode.P101;
                var result =
                    new PdaExtrasRestfulResult<BarBarcode>
                    {
                        Code = (int)pdaRestfulCode,
                        Message = null,
                        Data = barcode,
                        Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
                    };
                UnifyContext.Fill(result);
            }
        }
        else if (barcode.BarcodeType == BarcodeType.分箱)
        {
            // A split-box barcode always returns a P103 result here and is not passed to
            // ScanBarcode.
            pdaRestfulCode = PdaRestfulCode.P103;
            var result = new PdaExtrasRestfulResult<BarBarcode>
            {
                Code = (int)pdaRestfulCode,
                Message = null,
                Data = barcode,
                Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
            UnifyContext.Fill(result);
        }
        else
        {
            pdaBillService.ScanBarcode(args.TranId, barcode);
        }


        // 添加到集合
        args.Barcodes.Add(barcode);
        // Reached on every path that does not throw, including the P101 and P103 ones, so the
        // barcode is added to args.Barcodes even when the bill model did not scan it.
        args.IsResult = true;
    }
}
