/*
 * Runs a PDA tray-packing session for one transaction id, keeping its state in the per-transaction
 * package data that GetPdaData returns. Each scan goes through ScanBarcode. Before a tray is
 * attached, ScanPackage either reopens an existing tray with its cartons, or collects four face
 * codes and a verification code and builds a new tray once all five are present and consistent.
 * After that, ScanBox adds cartons whose customer material number matches the tray. RefreshShow
 * copies this state into the display data, and Submit binds the cartons to the tray and then drops
 * the cached bill data.
 */
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Magicodes.IE.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using NewLife.Security;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Adapter.K3Wise;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json;
using SqlSugar;
using SqlSugar.Extensions;
using Stimulsoft.Base;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yitter.IdGenerator;
using static Lanvirex.Application.Pda.Package.Data.PdaPackageData;

namespace Lanvirex.Application.Pda.Package.Data
{
    /// <summary>
    /// 特斯拉托盘处理器
    /// </summary>
    public class ProjPrivibexTrayPackageModel : PdaPackageModel
    {
        /// <summary>
        /// Resolved once in the constructor; ScanPackage uses it to look up customer material
        /// mappings in the ERP.
        /// </summary>
        protected Lanvirex.Application.Adapter.K3Cloud.K3CloudInterface K3CloudInterface { get; }

        protected long CurUserId
        {
            // A missing UserId claim gives 0, while a non-numeric value makes long.Parse throw.
            get { return long.Parse(App.User.FindFirst("UserId")?.Value ?? "0"); }
        }

        protected string CurUserName
        {
            // Null when the current user has no Account claim.
            get { return App.User.FindFirst("Account")?.Value; }
        }

        /// <summary>
        /// Names this handler, and RefreshShow passes it to SaveRedis together with the transaction
        /// id.
        /// </summary>
        public override string Key { get; } = "projPrivibexTrayPackage";

        public ProjPrivibexTrayPackageModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        #region 特斯拉TRAY逻辑
        public override void RefreshShow(long tranId)
        {
            // The base refresh runs first, so the tray-specific entries below overwrite or add to
            // what it filled in.
            base.RefreshShow(tranId);

            var pdaData = GetPdaData(tranId);  //单据信息

            var pdaShow = GetPdaShow(tranId);  //单据显示的内容

            // Codes that have not been scanned yet show as empty strings, because
            // GetPropertiesValue maps missing or null entries to "".
            pdaShow.Properties["A面码"] = GetPropertiesValue(pdaData, "A面码");
            pdaShow.Properties["B面码"] = GetPropertiesValue(pdaData, "B面码");
            pdaShow.Properties["C面码"] = GetPropertiesValue(pdaData, "C面码");
            pdaShow.Properties["D面码"] = GetPropertiesValue(pdaData, "D面码");
            pdaShow.Properties["校验码"] = GetPropertiesValue(pdaData, "校验码");
            // Both stay null until a tray is loaded or created.
            pdaShow.Properties["客户编码"] = pdaData.Package?.FMapNumber;
            pdaShow.PackageNo = pdaData.Package?.PackageBarcode;

            //条码列表
            pdaShow.Barcodes.Clear();

            // Each carton row shows its barcode, material number, name and quantity.
            pdaData.Packages.ForEach(r => pdaShow.Barcodes.Add(new PdaPackageDataBarcodeInfo()
            {
                BarcodeId = r.Id,
                Title = r.PackageBarcode,
                Label = r.MaterialNumber,
                Value = r.MaterialName,
                Qty = r.Qty,
            }));

            //数据信息
            DataCacheService.SaveRedis(Key, tranId);
        }

        /// <summary>
        /// 检查4个箱码及校验码，是否已经扫描完
        /// </summary>
        /// <param name="tranId"></param>
        /// <returns></returns>
        bool CheckBoxCodeScanFinish(long tranId)
        {
            var pdaData = GetPdaData(tranId);  //单据信息

            // Any empty code means scanning is incomplete, so ScanPackage waits for more scans
            // instead of building a tray.
            if (string.IsNullOrEmpty(GetPropertiesValue(pdaData, "A面码")))
            {
                return false;
            }
            if (string.IsNullOrEmpty(GetPropertiesValue(pdaData, "B面码")))
            {
                return false;
            }
            if (string.IsNullOrEmpty(GetPropertiesValue(pdaData, "C面码")))
            {
                return false;
            }
            if (string.IsNullOrEmpty(GetPropertiesValue(pdaData, "D面码")))
            {
                return false;
            }
            if (string.IsNullOrEmpty(GetPropertiesValue(pdaData, "校验码")))
            {
                return false;
            }

            var validCode = GetPropertiesValue(pdaData, "校验码");
            var aCode = GetPropertiesValue(pdaData, "A面码");

            // The second colon-separated segment of the verification code must equal the first
            // segment of the A face code. Example: A code "T1:07A" and verification code
            // "x:T1:P123:Q10" both yield "T1", so the check passes.
            if (validCode.Split(":")[1] != aCode.Split(":")[0])
            {
                // Only the verification code is cleared before throwing, so the face codes are
                // kept and the next scan can supply a new verification code.
                pdaData.Properties["校验码"] = "";
                throw Oops.Bah($"校验码与托码不符:托盘[{aCode.Split(":")[0]}],校验码[{validCode.Split(":")[1]}]");
            }

            return true;
        }

        /// <summary>
        /// 收集一个托盘的4个面码，这里要验证，这4个箱码是否属于同一个料
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="barcode"></param>
        void CheckBoxCodeQualified(long tranId, string barcode)
        {
            // Compares the first colon-separated segment of one stored face code with that of the
            // new barcode. Empty slots are skipped, so the first face scanned always passes.
            var action = (string a) =>
            {
                if (string.IsNullOrEmpty(a))
                {
                    return;
                }
                var code = a.Split(":")[0];
                var code2 = barcode.Split(":")[0];
                if (code != code2)
                {
                    throw Oops.Bah("扫描的条码,与已扫的托盘码的不符");
                }
            };

            var pdaData = GetPdaData(tranId);

            // Every face already stored must share the new code's prefix, which keeps all four
            // faces on one tray. Rescanning a face that is already stored also passes.
            action(GetPropertiesValue(pdaData, "A面码"));
            action(GetPropertiesValue(pdaData, "B面码"));
            action(GetPropertiesValue(pdaData, "C面码"));
            action(GetPropertiesValue(pdaData, "D面码"));
        }

        string GetPropertiesValue(PdaPackageData pdaData, string field)
        {
            // A missing key and a null value both read as "", and the completeness checks rely on
            // that.
            if (!pdaData.Properties.ContainsKey(field))
            {
                return "";
            }
            return pdaData.Properties[field]?.ToString() ?? "";
        }

        /// <summary>
        /// 扫描条码
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="barcode"></param>
        public override async Task ScanBarcode(long tranId, string barcode)
        {
            var package = GetPdaData(tranId).Package;
            // The branch depends on whether the session already has a tray. With none, the scan is
            // a tray barcode, a face code or a verification code; otherwise it is a carton.
            if (package == null)
            {
                await ScanPackage(tranId, barcode);
            }
            else
            {
                await ScanBox(tranId, barcode);
            }
            // Runs only after the chosen branch succeeds, because an exception from a scan skips
            // the refresh.
            RefreshShow(tranId);
        }

        async Task ScanPackage(long tranId, string barcode)
        {
            var pdaData = GetPdaData(tranId);

            var packageService = App.GetService<BarPackageService>(ServiceProvider);
            var rep = App.GetService<SqlSugarRepository<BarPackage>>(ServiceProvider);
            var erpInterface = App.GetService<ErpInterface>(ServiceProvider);

            // The scanned text is first tried as an existing package barcode, and a hit reopens a
            // tray that was built earlier.
            var package = await packageService.GetPackageByPackageBarcode(new GetPackageByPackageBarcodeInput()
            {
                PackageBarcode = barcode,
            });

            if (package != null)  //扫到托盘时的判断
            {
                // Loading a tray also restores its stored face and verification codes, so the
                // display matches the saved record.
                pdaData.Package = package;

                pdaData.Properties["A面码"] = package.PackageBarcode1;
                pdaData.Properties["B面码"] = package.PackageBarcode2;
                pdaData.Properties["C面码"] = package.PackageBarcode3;
                pdaData.Properties["D面码"] = package.PackageBarcode4;
                pdaData.Properties["校验码"] = package.PackageVerifyBarcode;

                //查询托下面的箱
                var packages = await rep.GetListAsync(r => r.ParentPackageId == package.Id && r.Status != (int)BarPackageStatus.已作废 && !r.IsDelete);
                // The query keeps only cartons of this tray that are neither voided nor deleted,
                // and each one is appended to the session's carton list.
                foreach (var p in packages)
                {
                    pdaData.Packages.Add(p);
                }
            }
            else //扫到箱时判断
            {
                // An unknown barcode is classified by its colon segments: two mean a face code,
                // more than three mean a verification code, and anything else is rejected.
                var codes = barcode.Split(':', StringSplitOptions.None);

                //---------处理面码-----------------
                if (codes.Length == 2)
                {
                    //先验证这个箱码，是否属于同一个料
                    CheckBoxCodeQualified(tranId, barcode);

                    // The last character of the second segment picks the face. Example: "T1:0042C"
                    // has codes[1] = "0042C", so it fills the C face.
                    switch (codes[1].Substring(codes[1].Length - 1, 1))
                    {
                        case "A":
                            pdaData.Properties["A面码"] = barcode;
                            break;

                        case "B":
                            pdaData.Properties["B面码"] = barcode;
                            break;

                        case "C":
                            pdaData.Properties["C面码"] = barcode;
                            break;

                        case "D":
                            pdaData.Properties["D面码"] = barcode;
                            break;

                        default:
                            throw Oops.Bah($"不能识别的箱码[{barcode}]");
                    }
                }
                //---------处理内部码+物料编码-----------------
                else if (codes.Length > 3)
                {
                    // The third segment is the customer material number with any leading P
                    // stripped. Example: "P123-45" becomes "123-45".
                    var mapNumber = codes[2];
                    if (mapNumber.StartsWith("P"))
                    {
                        mapNumber = mapNumber.Substring(1, mapNumber.Length - 1);
                    }

                    // The mapping is checked now, so an unknown material number is rejected before
                    // it is stored. The filter ignores hyphens on both sides and doubles single
                    // quotes inside the literal.
                    var bills = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
                    {
                        FormId = "SAL_CustMatMapping",
                        FieldKeys = new List<string> { "FCustMatNo AS FMapNumber", "FCustMatName AS FMapName", "FID AS FID", "FEntity_FEntryID AS FEntryID", "FMaterialId.FMasterId AS FMaterialId",
                            "FMaterialId.FNumber AS FMaterialNumber", "FMaterialId.FName AS FMaterialName"},
                        Filters = new List<QueryFilter> { },
                        CustomFilter = $"REPLACE(FCustMatNo, '-', '') = REPLACE('{mapNumber.Replace("'", "''")}', '-', '')",
                        Orders = new List<QueryOrder> { },
                        PageNo = 0,
                        PageSize = 0,
                    });
                    if (bills.Count <= 0)
                    {
                        throw Oops.Bah($"没有找到客户物料号[{mapNumber}]");
                    }

                    // Stored only after the lookup succeeds, so a failed lookup leaves any earlier
                    // verification code in place.
                    pdaData.Properties["校验码"] = barcode;
                }
                else
                {
                    throw Oops.Bah($"不能识别的箱码[{barcode}]");
                }


                //判断是否
                if (CheckBoxCodeScanFinish(tranId))
                {
                    // Once all five codes are present and consistent, the verification code is
                    // parsed again: segment 2 is the material number and segment 3 is the quantity
                    // with every Q removed. Example: "x:T1:P123:Q10" gives material "123" and
                    // quantity "10".
                    var mapNumber = (pdaData.Properties["校验码"]?.ToString() ?? "").Split(":")[2];
                    if (mapNumber.StartsWith("P"))
                    {
                        mapNumber = mapNumber.Substring(1, mapNumber.Length - 1);
                    }
                    var qtyStr = ((pdaData.Properties["校验码"]?.ToString() ?? "").Split(":")[3]).Replace("Q", "");

                    // The lookup is repeated because the scan that completes the set may be a face
                    // code, which skips the earlier lookup. The first matching row supplies the
                    // tray's material fields.
                    var bills = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
                    {
                        FormId = "SAL_CustMatMapping",
                        FieldKeys = new List<string> { "FCustMatNo AS FMapNumber", "FCustMatName AS FMapName", "FID AS FID", "FEntity_FEntryID AS FEntryID", "FMaterialId.FMasterId AS FMaterialId",
                            "FMaterialId.FNumber AS FMaterialNumber", "FMaterialId.FName AS FMaterialName"},
                        Filters = new List<QueryFilter> { },
                        CustomFilter = $"REPLACE(FCustMatNo, '-', '') = REPLACE('{mapNumber.Replace("'", "''")}', '-', '')",
                        Orders = new List<QueryOrder> { },
                        PageNo = 0,
                        PageSize = 0,
                    });
                    if (bills.Count <= 0)
                    {
                        throw Oops.Bah($"没有找到客户物料号[{mapNumber}]");
                    }

                    // The new tray is a root (parent 0) tied to this transaction and carries the
                    // ERP material, the parsed quantity and all five scanned codes. A non-numeric
                    // quantity makes Convert.ToDecimal throw before anything is inserted.
                    var package2 = new BarPackage()
                    {
                        CreateTime = DateTime.Now,
                        CreateUserId = CurUserId,
                        CreateUserName = CurUserName,
                        Status = PackageStatus.Create,
                        ParentPackageId = 0,
                        ParentPackageIds = packageService.CreateNewParentPackageIds(0).Result,  //插入父节点字段
                        BuildTranId = tranId,
                        FMapNumber = bills[0]["FMapNumber"]?.ToString() ?? "",
                        FMapName = bills[0]["FMapName"]?.ToString() ?? "",
                        MaterialId = bills[0]["FMaterialId"]?.ToString() ?? "",
                        MaterialNumber = bills[0]["FMaterialNumber"]?.ToString() ?? "",
                        MaterialName = bills[0]["FMaterialName"]?.ToString() ?? "",
                        Qty = Convert.ToDecimal(qtyStr),
                        PackageBarcode1 = pdaData.Properties["A面码"]?.ToString() ?? "",  //面码
                        PackageBarcode2 = pdaData.Properties["B面码"]?.ToString() ?? "",  //面码
                        PackageBarcode3 = pdaData.Properties["C面码"]?.ToString() ?? "",  //面码
                        PackageBarcode4 = pdaData.Properties["D面码"]?.ToString() ?? "",  //面码
                        PackageVerifyBarcode = pdaData.Properties["校验码"]?.ToString() ?? "",//校验码
                    };

                    package = package2;
                    package.PackageBarcode = YitIdHelper.NextId().ToString() ?? "";   //内部码
                    // The tray's package barcode is a newly generated id. Once the tray is
                    // inserted and attached, later scans in this session go to ScanBox.
                    await packageService.Rep.InsertAsync(package);   //插入数据库中

                    pdaData.Package = package;
                }
            }
        }

        async Task ScanBox(long tranId, string barcode)
        {
            var pdaData = GetPdaData(tranId);

            var packageService = App.GetService<BarPackageService>(ServiceProvider);
            var rep = App.GetService<SqlSugarRepository<BarPackage>>(ServiceProvider);
            var erpInterface = App.GetService<ErpInterface>(ServiceProvider);

            // A carton must already exist, so the scan has to match a stored package barcode.
            var package = await packageService.GetPackageByPackageBarcode(new GetPackageByPackageBarcodeInput()
            {
                PackageBarcode = barcode,
            });
            if (package == null)
            {
                throw Oops.Bah($"找不到箱[{barcode}]");
            }

            // A carton must carry the same customer material number as the tray.
            if (package.FMapNumber != pdaData.Package.FMapNumber)
            {
                throw Oops.Bah($"托的客户料号为[{pdaData.Package.FMapNumber}],扫描箱客户料号为[{package.FMapNumber}]");
            }
            // Added to the session only; nothing is linked in the database until Submit.
            pdaData.Packages.Add(package);
        }
        #endregion

        /// <summary>
        /// 删除条码
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="barcodeId"></param>
        public override void DeleteBarcode(long tranId, long barcodeId)
        {
            var pdaData = GetPdaData(tranId);

            // barcodeId is compared with the package Id that RefreshShow exposes as BarcodeId, and
            // the match is removed from the session list, not from the database.
            var barcode = pdaData.Packages.FirstOrDefault(r => r.Id == barcodeId);
            if (barcode == null)
            {
                throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1008);
            }

            pdaData.Packages.Remove(barcode);
            // The refresh rebuilds the visible carton list from the remaining entries.
            RefreshShow(tranId);
        }

        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="tranId"></param>
        public override async Task Submit(long tranId)
        {
            var d = GetPdaData(tranId);
            var packageService = App.GetService<BarPackageService>(ServiceProvider);
            // All cartons collected in the session are bound in one call to the tray that
            // ScanPackage loaded or built.
            await packageService.BindPackageAndBarcodeAsync(new BarPackageBindBarcodeInput()
            {
                BarcodeIds = d.Packages.Select(r => r.Id).ToList(),
                PackageId = d.Package.Id
            });

            // The cache is removed only after binding completes, so a failed bind keeps the scans
            // for a retry.
            DataCacheService.DelBillData(tranId);
        }

    }
}
