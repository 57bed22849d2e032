/*
 * Creates package records when picking and packing against sales delivery notices, and takes its
 * print data from a package report data service. Build runs the over-quantity and build-script
 * checks first. For each checked barcode it then fetches the barcode string through the K3Cloud
 * client, normalizes the batch and shelf-life fields, numbers the barcode and inserts a
 * BarPackage. Every package from one call shares a build transaction id, which Build returns after
 * updating made quantities.
 */
using Furion;
using Mapster;
using Furion.DataEncryption;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanvirex.Core.Entity;
using System;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Lanvirex.Application.Adapter.K3Cloud;
using Furion.FriendlyException;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Newtonsoft.Json;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud
{
    /// <summary>
    /// 销售出库通知单PDA检货包装
    /// </summary>
    public abstract class PackageK3CloudSalDeliveryNoticeBase : K3CloudConverBaseService<K3CloudSalDeliveryNoticeInput>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        protected PackageK3CloudSalDeliveryNoticeBase(IServiceProvider serviceProvider) : base(serviceProvider) { }

        /// <summary>
        /// 装箱：已制作数量为已装箱数量
        /// </summary>
        protected override bool IsPackageBuild => true;

        /// <summary>
        /// 打印数据：装箱生成的包装
        /// </summary>
        [NonAction]
        public override List<object> GetReportData(StringIdsInput input) => App.GetService<Erp.IReports.PackageK3CloudSalDeliveryNoticeIReportData>(ServiceProvider).GetReportData(input);

        [NonAction]
        public override IDictionary<string, object> GetReportDataColAlias() => App.GetService<Erp.IReports.PackageK3CloudSalDeliveryNoticeIReportData>(ServiceProvider).GetReportDataColAlias();
        /// <summary>
        /// 构建条码(实现符合本单据包装业务的条码生成逻辑)
        /// </summary>
        /// <param name="barcodes"></param>
        /// <returns></returns>
        protected override async Task<long> Build(List<BarBarcode> barcodes)
        {
            // The loop iterates this returned list, while the made-quantity update at the end
            // receives the original barcodes list.
            var checkBarcodes = CheckPackageOverQty(barcodes);
            var script = CheckBuildScript();

            // An empty input raises BARCODE_1000 before any service is resolved or any package is
            // inserted.
            if (barcodes.Count == 0) throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1000, "barcodes");
            var packageService = App.GetService<BarPackageService>(ServiceProvider);
            var codeRuleService = App.GetService<SysCodeRuleService>(ServiceProvider);
            List<BarPackage> Packages = new();
            // One id for the whole call: every package gets it as BuildTranId, and it is the
            // method's result.
            var buildTranId = Yitter.IdGenerator.YitIdHelper.NextId();

            Dictionary<string, string> maps = new Dictionary<string, string>();
            var k3Service = App.GetService<K3CloudInterface>(ServiceProvider);
            var k3Client = k3Service.GetK3CloudClient();
            // 包装单基类专用处理
            foreach (var barcode in checkBarcodes)
            {

                var b = barcode;
                var barcodeStr = await GetBarcode(maps, barcode, k3Client);
                b.Barcode = barcodeStr;
                // A zero Id is replaced with a generated one; the package later copies this Id, so
                // barcode and package share it.
                barcode.Id = barcode.Id == 0 ? Yitter.IdGenerator.YitIdHelper.NextId() : barcode.Id;

                barcode.BatchNo = barcode.BatchNo ?? (barcodeStr = "");
                // A null batch number is empty by now, so a batch-managed material without one
                // raises BARCODE_1001 with its material number; other materials get the batch
                // cleared.
                if (barcode.IsBatchManage == false)
                {
                    barcode.BatchNo = "";
                }
                else if (string.IsNullOrEmpty(barcode.BatchNo))
                {
                    throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1001, barcode.MaterialNumber);
                }

                // Without shelf-life control the period and both dates are cleared; with it, a
                // missing production date raises BARCODE_1002.
                if (barcode.IsKfPeriod == false)
                {
                    barcode.ExpPeriod = 0;
                    barcode.ProduceDate = null;
                    barcode.ExpiryDate = null;
                }
                else
                {
                    if (barcode.ProduceDate == null)
                    {
                        throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1002, barcode.MaterialNumber);
                    }
                    // A given expiry is kept; otherwise production at 15:30 with ExpPeriod 30
                    // gives 30 days later at 15:30, and both dates are then cut to midnight.
                    barcode.ExpiryDate ??= barcode.ProduceDate.Value.AddDays(barcode.ExpPeriod);
                    barcode.ProduceDate = barcode.ProduceDate.Value.Date;
                    barcode.ExpiryDate = barcode.ExpiryDate.Value.Date;
                }
                barcode.CreateTime = DateTime.Now;
                barcode.CreateUserId = CurUserId;
                barcode.CreateUserName = CurUserName;
                // The script hook runs before GenericNoAsync, so whatever it sets on the barcode
                // is in place when the number is generated.
                BeforeBarcodeGenericEx(barcode, script);
                await BarcodeService.GenericNoAsync(barcode);
                // Mapster copies matching barcode fields into a new package; the lines after it
                // override the audit fields, clear the update fields and take the barcode's Id and
                // string.
                var package = barcode.Adapt<BarPackage>();
                package.CreateTime = DateTime.Now;
                package.CreateUserId = CurUserId;
                package.CreateUserName = CurUserName;
                package.UpdateTime = null;
                package.UpdateUserId = null;
                package.UpdateUserName = null;
                package.Id = barcode.Id;

                package.BuildTranId = buildTranId;
                package.ParentPackageIds = packageService.CreateNewParentPackageIds(0).Result;
                package.PackageBarcode = barcode.Barcode;
     
                await Rep.Change<BarPackage>().InsertAsync(package);
                Packages.Add(package);
            }
            // Runs once, after every package is inserted, and passes the full input list rather
            // than the checked one.
            await BarcodeService.CreateOrUpdateMadeQtyAsync(barcodes, true);
            return buildTranId;
        }
    }
}
