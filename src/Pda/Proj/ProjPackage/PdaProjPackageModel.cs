/*
 * Drives a PDA workflow that packs scanned barcodes into a box tied to a delivery notice. The user
 * sets a customer short name, picks or scans a notice, and enters a box code; the box code is
 * parsed into a customer material number and a per-box piece count. ExplainCurInfo resolves that
 * number to an internal material through the customer-material mapping and checks it against the
 * notice. Scanned barcodes are validated and collected in PdaProjPackageData for the transaction
 * id, and RefreshShow copies that state into PdaProjPackageShow after most changes. Submit
 * requires the scanned quantities times 1000 to equal the box count, then creates or reuses an
 * open package and binds the barcodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DynamicApiController;
using Furion.DependencyInjection;
using Furion.DataEncryption;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using Yitter.IdGenerator;
using Microsoft.AspNetCore.Http.Features;
using Mapster;
using Furion.JsonSerialization;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Entity;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using SqlSugar;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy.Dto;
using Magicodes.IE.Core;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Application.Erp.Barcode.K3Cloud;

namespace Lanvirex.Application.Pda.Proj.ProjPackage
{
    /// <summary>
    /// 数据存放区
    /// </summary>
    public class PdaProjPackageData : IPdaData
    {
        /// <summary>
        /// 模型标识
        /// </summary>
        public string ModelKey { get; set; }

        /// <summary>
        /// 唯一标识
        /// </summary>
        public long TranId { get; set; }
        /// <summary>
        /// 用户id
        /// </summary>
        public long UserId { get; set; }
        /// <summary>
        /// 数据是空的
        /// </summary>
        /// <returns></returns>
        public bool IsEmptyData()
        {
            // Emptiness depends only on the scanned barcode list; a session with a notice and a
            // box code but no barcodes still counts as empty.
            return Barcodes.Count <= 0;
        }
        /// <summary>
        /// 客户简称
        /// </summary>
        public string CustShortName { get; set; }
        /// <summary>
        /// 单据信息
        /// </summary>
        public PdaProjPackageHeadInfo HeadInfo { get; set; }
        /// <summary>
        /// 当前信息
        /// </summary>
        public PdaProjPackageCurInfo CurInfo { get; set; }

        /// <summary>
        /// 扫描类型
        /// </summary>
        public ProjBridanorScanType ScanType { get; set; }
        /// <summary>
        /// 展示信息
        /// </summary>
        public PdaShow DataShow { get; set; } = new PdaProjPackageShow();

        /// <summary>
        /// Barcode entities for the current box. ScanBarcode appends to it after CheckBarcode,
        /// SelectFieldDataPackageNo replaces it with an open package's barcodes, and OnSumbit binds
        /// every Id in it.
        /// </summary>
        public List<BarBarcode> Barcodes { get; set; } = new List<BarBarcode>();


        public ProjBoxCodeParseRule Rule { get; set; }
    }

    /// <summary>
    /// 数据存放 
    /// </summary>
    public class PdaProjPackageInfo 
    {
    }

    /// <summary>
    ///  单据信息
    /// </summary>
    public class PdaProjPackageHeadInfo
    {
        /// <summary>
        /// 单据内码
        /// </summary>
        public string FInterId { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string FBillNo { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string FDate { get; set; }
        /// <summary>
        /// 客户ID
        /// </summary>
        public string FCustId { get; set; }
        /// <summary>
        /// 客户编码
        /// </summary>
        public string FCustNumber { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string FCustName { get; set; }
        /// <summary>
        /// 客户简称
        /// </summary>
        public string FCustShortName { get; set; }

        /// <summary>
        /// 物料组
        /// </summary>
        public string FMaterialGroup { get; set; }
        /// <summary>
        /// 物料组是否全部为null
        /// </summary>
        public bool IsMaterialGroupAllNull { get; set; }
    }
    /// <summary>
    /// 客户物料信息
    /// </summary>
    public class PdaProjPackageCurInfo
    {
        /// <summary>
        /// 物料内码
        /// </summary>
        public string MaterialId { get; set; }
        /// <summary>
        /// 物理编码
        /// </summary>
        public string MaterialNumber { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }
        /// <summary>
        /// 客户物料
        /// </summary>
        public string FMapNumber { get; set; }
        /// <summary>
        /// 每箱数量
        /// </summary>
        public decimal BoxQty { get; set; }

        /// <summary>
        /// 箱条码
        /// </summary>
        public string PackageNo { get; set; }
    }




    /// <summary>
    /// 标签打印
    /// </summary>
    public class PdaProjPackageModel : PdaModelBillBase<PdaProjPackageShow, PdaProjPackageData>
    {
        /// <summary>
        /// 模型标识
        /// </summary>
        public override string Key => "PdaProjPackageModel";

        /// <summary>
        /// 数据结构
        /// </summary>
        public override IPdaSchema BillSchema { get; } = new PdaSchema();

        public PdaProjPackageModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Resolved from the service provider on each access rather than cached.
        /// </summary>
        protected K3CloudInterface K3CloudInterface => App.GetService<K3CloudInterface>(ServiceProvider);

        protected long CurUserId
        {
            get
            {
                // Reads the UserId claim of the current user. A missing claim yields 0, while a
                // non-numeric value makes long.Parse throw.
                return long.Parse(App.User.FindFirst("UserId")?.Value ?? "0");
            }
        }
        protected string CurUserName
        {
            get
            {
                // The Account claim value, or null when that claim is absent; it is stored as the
                // creator name of a new package.
                return App.User.FindFirst("Account")?.Value;
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialization()
        {
        }

        /// <summary>
        /// Copies session state into the SourceCells keys that match PdaSchema's Fieldname values;
        /// each value is null while the notice or box info is missing.
        /// </summary>
        public override void RefreshShow(long tranId)
        {
            var pdaData = GetPdaData(tranId);
            var pdaShow = GetPdaShow(tranId);
            pdaShow.SourceCells["billNo"] = pdaData.HeadInfo?.FBillNo;
            pdaShow.SourceCells["packageNo"] = pdaData.CurInfo?.PackageNo;
            pdaShow.SourceCells["material"] = pdaData.CurInfo?.MaterialNumber;
            pdaShow.SourceCells["custMaterial"] = pdaData.CurInfo?.FMapNumber;
            // Null propagation leaves pcs null when there is no box info. Otherwise "0.###" drops
            // trailing zeros, so 1000 shows as "1000" and 12.50 as "12.5".
            pdaShow.SourceCells["pcs"] = pdaData.CurInfo?.BoxQty.ToString("0.###");

            // checkBill is reset first so that it becomes true only when both a notice and a box
            // code are loaded.
            pdaShow.Properties["checkBill"] = false;
            if(pdaData.HeadInfo != null && pdaData.CurInfo != null )
            {
                pdaShow.Properties["checkBill"] = true;
            }

          

            // The display list is rebuilt from scratch so that deletions and replacements in the
            // data show up. Each cell carries the barcode Id as text, which DeleteDataDelBarcode
            // parses back.
            pdaShow.Barcodes.Clear();
            foreach (var item in pdaData.Barcodes)
            {
                pdaShow.Barcodes.Add(new PdaApiVanCell()
                {
                    Id = item.Id + "",
                    Title = item.Barcode,
                    Label = item.MaterialName,
                    Value = item.Qty + "",
                    SubLabel = item.BatchNo,
                    SubValue = item.ProduceDate?.ToString("yyyy-MM-dd"),
                    IsCheck = false
                });
            }
        }
        /// <summary>
        /// Does nothing, so no session data is reset here whatever isNotReset is.
        /// </summary>
        public override void BillDataInitialization(IPdaData pdaData, bool isNotReset)
        {
            return;
        }

        #region 事件
        private async Task SelectFieldDataSetCustShortName(long tranId, string fieldValue)
        {
            var pdaData = GetPdaData(tranId);
            // The stored short name later narrows notice searches in LookupQueryBillNo,
            // SelectLookupDataBillNo and ScanBarcode.
            pdaData.CustShortName = fieldValue;
        }

        private async Task<List<PdaLookupOutput>> LookupQueryBillNo(long tranId, string lookupValue)
        {
            var pdaData = GetPdaData(tranId);
            // An already chosen notice blocks new searches; the session must be reset before the
            // notice can change.
            if (pdaData.HeadInfo != null)
            {
                throw Oops.Bah("已存在通知单号,如需更改单号,请重置");
            }
            var noticeService = App.GetService<K3CloudSalDeliveryNoticeService>(ServiceProvider);
            // Searches notice heads using the entered text as the bill number, narrowed by the
            // stored customer short name.
            var dynamicDatas = (await noticeService.PageQueryHeadAsync(new K3CloudSalDeliveryNoticeInput()
            {
                CustShortName = pdaData.CustShortName,
                BillNo = lookupValue
            })).Items;

            // Maps each row to header info. FCustId is not read here; SelectLookupDataBillNo
            // reloads the chosen row with it.
            var datas = dynamicDatas.Select(r =>
           {
               return new PdaProjPackageHeadInfo()
               {
                   FInterId = r["FID"]?.ToString() ?? "",
                   FBillNo = r["FBillNo"]?.ToString() ?? "",
                   FDate = r["FDate"]?.ToString() ?? "",
                   FCustNumber = r["FCustomerIDNumber"]?.ToString() ?? "",
                   FCustName = r["FCustomerIDName"]?.ToString() ?? "",
                   FCustShortName = r["FCustomerIDFShortName"]?.ToString() ?? "",
               };
           }).ToList().Distinct();

            var result = new List<PdaLookupOutput>();
            foreach (var info in datas)
            {
                // The key is the notice internal id, which SelectLookupDataBillNo expects as
                // valueKey. The subtitle is the date as yyyy-MM-dd plus the customer name; with no
                // date it starts with a space, as in " CustomerA". Convert.ToDateTime parses with
                // the current culture and throws on text it cannot parse.
                result.Add(new PdaLookupOutput()
                {
                    Key = info.FInterId ?? "",
                    Title = info.FBillNo ?? "",
                    SubTitle = (string.IsNullOrEmpty(info.FDate ?? "") ? "" : Convert.ToDateTime(info.FDate).ToString("yyyy-MM-dd")) + " " + info.FCustName
                });
            }
            return result;
        }

        private async Task<List<PdaLookupOutput>> LookupQueryTemplate(long tranId, string lookupValue)
        {
            var pdaData = GetPdaData(tranId);
            // The template lookup requires a selected notice; once that check passes it returns
            // null.
            if (pdaData.HeadInfo == null)
            {
                throw Oops.Bah("请先选择收料通知单");
            }
            return null;
        }


        private async Task SelectLookupDataBillNo(long tranId, string valueKey)
        {
            var pdaData = GetPdaData(tranId);
            var noticeService = App.GetService<K3CloudSalDeliveryNoticeService>(ServiceProvider);
            // Loads the chosen notice by internal id, still filtered by the stored customer short
            // name.
            var dynamicDatas = (await noticeService.PageQueryHeadAsync(new K3CloudSalDeliveryNoticeInput()
            {
                CustShortName = pdaData.CustShortName,
                FInterID = valueKey
            }));
            // HeadInfo becomes the first matching row, or null when nothing matches. Unlike the
            // search results, this mapping includes FCustId, which ExplainCurInfo filters on.
            pdaData.HeadInfo = dynamicDatas.Items.Select(r =>
            {
                return new PdaProjPackageHeadInfo()
                {
                    FInterId = r["FID"]?.ToString() ?? "",
                    FBillNo = r["FBillNo"]?.ToString() ?? "",
                    FDate = r["FDate"]?.ToString() ?? "",
                    FCustId = r["FCustomerID"]?.ToString() ?? "",
                    FCustNumber = r["FCustomerIDNumber"]?.ToString() ?? "",
                    FCustName = r["FCustomerIDName"]?.ToString() ?? "",
                    FCustShortName = r["FCustomerIDFShortName"]?.ToString() ?? "",
                };
            }).FirstOrDefault();


            // If a box code is already loaded, its material is checked against the newly chosen
            // notice; the display is refreshed either way.
            ExplainCurInfo(tranId);
        }
        private async Task SelectFieldDataPackageNo(long tranId, string fieldValue)
        {
            var pdaData = GetPdaData(tranId);
            var rep = App.GetService<SqlSugarRepository<BarPackage>>(ServiceProvider);
            // Looks for a stored package in status 发起 with this box code, so that its saved
            // barcodes can be loaded.
            var packageInDb = await rep.AsQueryable().Where(r=>r.PackageBarcode == fieldValue &&
            r.Status == PackageStatus.发起).FirstAsync();
            // Parsing replaces CurInfo and runs before HeadInfo or Barcodes change, so a malformed
            // box code throws and leaves both of those as they were.
            ExplainBarcodeCurInfo(tranId,fieldValue);

            if (packageInDb != null)
            {
                var service = App.GetService<BarPackageService>(ServiceProvider);
                // An open package overrides the selected notice: Mapster copies the package's
                // same-named header fields, including FCustId, into a new HeadInfo.
                pdaData.HeadInfo = packageInDb.Adapt<PdaProjPackageHeadInfo>();
                ExplainCurInfo(tranId);
                // The barcodes returned for the package replace the scanned list, so scanning
                // continues from what was saved.
                var barcodes = await service.QueryPackageBarcodeNotError(fieldValue);

                pdaData.Barcodes = barcodes;
            }
            else
            {
              
                // Without a stored package, the current notice, if any, is kept and checked
                // against the new box code.
                ExplainCurInfo(tranId);
            }
        }

        /// <summary>
        /// 解析箱码
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="packageStr"></param>
        protected virtual void ExplainBarcodeCurInfo(long tranId, string packageStr)
        {
            var pdaData = GetPdaData(tranId);
            // Needs at least two hyphen-separated parts, and the first part must have at least 16
            // characters. The first 9 characters are the customer material number and the next 7
            // are the per-box piece count.
            var str = packageStr.Split("-");
            if (str.Length < 2)
            {
                throw Oops.Bah("箱码格式不正确");
            }
            if (str[0].Length < 16)
            {
                throw Oops.Bah("箱码格式不正确");
            }
            // For example, "CM0000123" + "0001000" + "-01" gives FMapNumber "CM0000123" and BoxQty
            // 1000; non-numeric count characters make Convert.ToDecimal throw. The material fields
            // stay empty until ExplainCurInfo fills them.
            var info = new PdaProjPackageCurInfo()
            {
                FMapNumber = packageStr.Substring(0, 9),
                BoxQty = Convert.ToDecimal(packageStr.Substring(9, 7)),
                PackageNo = packageStr
            };
            pdaData.CurInfo = info;
        }

        private void ExplainCurInfo(long tranId)
        {
            var pdaData = GetPdaData(tranId);
            // Needs both a notice and a box code; with either one missing, only the display is
            // refreshed.
            if (pdaData.HeadInfo != null && pdaData.CurInfo != null)
            {
                // Queries the customer-material mapping for rows that match the box's customer
                // material number and the notice's customer id, and waits synchronously on the
                // returned task.
                var queryResult = K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam()
                {
                    FormId = "SAL_CustMatMapping",
                    FieldKeys = new List<string>()
                {
                    "FMaterialId.FMasterId AS FItemId",
                    "FMaterialId.FNumber AS FNumber",
                    "FMaterialId.FName AS FName",
                    "FCustMatNo",
                    "FCustMatName",
                    "FID AS FID",
                    "FEntity_FEntryID AS FEntryID",
                    "FMaterialId.FMasterId  AS FMaterialId",
                },
                    Filters = new List<QueryFilter>()
                {
                    new QueryFilter()
                    {
                        FieldKey = "FCustMatNo",
                        Op = QueryType.Equals,
                        Value = pdaData.CurInfo.FMapNumber
                    },
                    new QueryFilter()
                    {
                        FieldKey = "FCustomerId",
                        Op = QueryType.Equals,
                        Value = pdaData.HeadInfo.FCustId
                    }
                }
                }).Result;
                // When no mapping is found, HeadInfo is cleared so the notice must be chosen
                // again. The customer number is read first because the message still needs it
                // after the clearing.
                if (queryResult.Count <= 0)
                {
                    var custNumber = pdaData.HeadInfo.FCustNumber;
                    pdaData.HeadInfo = null;
                    throw Oops.Bah($"客户物料:{pdaData.CurInfo.FMapNumber},客户:{custNumber}没有找到对应的物料");
                }

                var noticeService = App.GetService<K3CloudSalDeliveryNoticeService>(ServiceProvider);
                // Confirms that the notice contains the mapped material by querying notice rows by
                // internal id and material number.
                var noticeItems = noticeService.PageQueryHeadAsync(new K3CloudSalDeliveryNoticeInput()
                {
                    MaterialIdNumber = queryResult[0]["FNumber"]?.ToString() ?? "", 
                    FInterID = pdaData.HeadInfo.FInterId 
                }).Result.Items ;

                // A notice that lacks the material is cleared too; its bill number is captured
                // before clearing so the message can show it.
                if (!noticeItems.Any())
                {
                    var billNo = pdaData.HeadInfo.FBillNo;
                    pdaData.HeadInfo = null;
                    throw Oops.Bah($"收料通知单[{billNo}]没有物料[{queryResult[0]["FNumber"]}]");
                }

                // Only the first mapping row is used when several match.
                pdaData.CurInfo.MaterialId = queryResult[0]["FItemId"]?.ToString() ?? "";
                pdaData.CurInfo.MaterialNumber = queryResult[0]["FNumber"]?.ToString() ?? "";
                pdaData.CurInfo.MaterialName = queryResult[0]["FName"]?.ToString() ?? "";

            }
            // Reached only if no check above threw, so a failed check skips the refresh.
            RefreshShow(tranId);
        }

        private async Task DeleteDataDelBarcode(long tranId, string valueKey)
        {
            var pdaData = GetPdaData(tranId);
            // valueKey is the barcode Id as text, and Convert.ToInt64 throws on non-numeric input.
            // An unknown Id matches nothing, and removing null leaves the list unchanged.
            var data = pdaData.Barcodes.Where(r => r.Id == Convert.ToInt64(valueKey)).FirstOrDefault();
            pdaData.Barcodes.Remove(data);
        }

        private async Task OnSumbit(long tranId)
        {

            var pdaData = GetPdaData(tranId);
            var pdaShow = GetPdaShow(tranId);

            if (pdaData.Barcodes.Count <= 0)
            {
                throw Oops.Bah("没有可提交数据");
            }
            // Qty is multiplied by 1000 and compared with the piece count. For example, Qty 0.4
            // and 0.6 sum to 1.0, times 1000 gives 1000, which must exactly equal a BoxQty of
            // 1000.
            var targetQty = pdaData.Barcodes.Sum(r => r.Qty);
            if (targetQty * 1000 != pdaData.CurInfo.BoxQty)
            {
                throw Oops.Bah($"每箱数量(PCS)为[{pdaData.CurInfo.BoxQty.ToString("0.###")}],提交总数量为[{(targetQty * 1000).ToString("0.###")}]");
            }
            var packageService = App.GetService<BarPackageService>(ServiceProvider);
            var rep = App.GetService<SqlSugarRepository<BarPackage>>(ServiceProvider);
            // Reuses an open package already stored for this box code, such as one loaded in
            // SelectFieldDataPackageNo.
            var package = await rep.AsQueryable().Where(r => r.PackageBarcode == pdaData.CurInfo.PackageNo &&
                r.Status == PackageStatus.发起).FirstAsync();
            // IsNoTran is true when no transaction is open, so the unit of work starts its own
            // transaction only in that case.
            var uow = rep.Context.CreateContext(rep.Context.Ado.IsNoTran());
            try
            {
                // A new package is a root, with ParentPackageId 0 and ParentPackageIds "[0],". Its
                // header is copied from the selected notice, so HeadInfo must be set by this
                // point.
                if (package == null)
                {
                    package = new BarPackage()
                    {
                        Id = YitIdHelper.NextId(),
                        CreateTime = DateTime.Now,
                        CreateUserId = CurUserId,
                        CreateUserName = CurUserName,
                        Status = PackageStatus.发起,
                        ParentPackageId = 0,
                        ParentPackageIds = "[0],",
                        BuildTranId = tranId,
                        FInterId = pdaData.HeadInfo.FInterId,
                        FBillNo = pdaData.HeadInfo.FBillNo,
                        FDate = pdaData.HeadInfo.FDate,
                        FCustId = pdaData.HeadInfo.FCustId,
                        FCustNumber = pdaData.HeadInfo.FCustNumber,
                        FCustName = pdaData.HeadInfo.FCustName,
                        FCustShortName = pdaData.HeadInfo.FCustShortName,
                    };
                    package.PackageBarcode = pdaData.CurInfo.PackageNo;
                    await rep.InsertAsync(package);
                }
                try
                {
                    // Binds every scanned barcode Id to the package. The commit follows only if
                    // binding succeeds; otherwise the error message is logged, the exception is
                    // rethrown, and the unit of work is disposed uncommitted.
                    await packageService.BindBarcodeAsync(new BarPackageBindBarcodeInput()
                    {
                        PackageId = package.Id,
                        BarcodeIds = pdaData.Barcodes.Select(r => r.Id).ToList()
                    });
                    uow.Commit();
                    // The message names the saved box code. This method neither refreshes the
                    // display nor clears the session.
                    pdaShow.SubmitMessage = "箱号[" + package.PackageBarcode + "]保存成功";
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex.Message);
                    throw;
                }
            }
            finally
            {
                uow?.Dispose();
            }
        }

        #endregion

        public override async Task ScanBarcode(long tranId, string barcode)
        {
            var pdaData = GetPdaData(tranId);
            // Only barcodes in Normal status are matched here.
            var barInDb = await App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider)
                .GetFirstAsync(r => r.Barcode == barcode &&
                r.Status == BarcodeStatus.Normal);
            if (barInDb != null)
            {
                // CheckBarcode throws on any rule break, so a rejected barcode is never added.
                CheckBarcode(tranId, barInDb);
                pdaData.Barcodes.Add(barInDb);
                RefreshShow(tranId);
            }
            else
            {
                var noticeService = App.GetService<K3CloudSalDeliveryNoticeService>(ServiceProvider);
                // Text that matches no barcode is tried as a notice bill number, narrowed by the
                // stored customer short name.
                var dynamicDatas = await noticeService.PageQueryHeadAsync(new K3CloudSalDeliveryNoticeInput()
                {
                    CustShortName = pdaData.CustShortName,
                    BillNo = barcode
                });
                if (dynamicDatas.Items.Any())
                {
                    // The same guard as in LookupQueryBillNo: an existing notice must be reset
                    // before a new one is scanned.
                    if (pdaData.HeadInfo != null)
                    {
                        throw Oops.Bah("已存在通知单号,如需更改单号,请重置");
                    }
                    // Selects the first matching notice by its FID; the ExplainCurInfo call inside
                    // refreshes the display.
                    await SelectLookupDataBillNo(tranId, dynamicDatas.Items.First()["FID"]?.ToString() ?? "");

                }
                else
                {
                    throw Oops.Bah("找不到条码[" + barcode + "]");
                }
            }
        }


        /// <summary>
        /// Checks run in this order: not already scanned, not already packed (a null
        /// ParentPackageId counts as 0), box code loaded, notice selected, same material, and
        /// quantity cap. Overrides can change these rules.
        /// </summary>
        protected virtual void CheckBarcode(long tranId, BarBarcode bar)
        {
            var pdaData = GetPdaData(tranId);
            if (pdaData.Barcodes.Any(r => r.Id == bar.Id))
            {
                throw Oops.Bah("条码[" + bar.Barcode + "]已扫描");
            }
            if ((bar.ParentPackageId ?? 0) != 0)
            {
                throw Oops.Bah("条码[" + bar.Barcode + "]已装箱");
            }
            if (pdaData.CurInfo == null)
            {
                throw Oops.Bah("请先扫描箱号");
            }
            if (pdaData.HeadInfo == null)
            {
                throw Oops.Bah("请先扫描收料通知单");
            }
            // The material number comparison is an exact, case-sensitive match.
            if (!pdaData.CurInfo.MaterialNumber.Equals(bar.MaterialNumber))
            {
                throw Oops.Bah($"条码[{bar.Barcode}]物料为{bar.MaterialNumber}与箱物料:{pdaData.CurInfo.MaterialNumber}不匹配");
            }

            // Rejects a barcode that would push the total past the box count. With 0.6 already
            // scanned and BoxQty 1000, a 0.5 barcode gives 1.1 × 1000 = 1100 > 1000. Reaching the
            // count exactly is allowed, and OnSumbit requires it.
            if ((pdaData.Barcodes.Sum(r => r.Qty) + bar.Qty) * 1000 > pdaData.CurInfo.BoxQty)
            {
                throw Oops.Bah("条码总数量已超每箱数量(pcs)");
            }
        }
        #region 接口实现 
        public override async Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
        {
            // The keys match the LookupKey values declared in PdaSchema; any other key throws
            // NotImplementedException.
            switch (lookupKey)
            {
                //收料通知单查询
                case "sources.billNo":
                    return await LookupQueryBillNo(tranId, lookupValue);

                case "sources.template":
                    return await LookupQueryTemplate(tranId, lookupValue);

                default: throw new NotImplementedException();
            }
        }

        public override async Task SelectLookupData(long tranId, string lookupKey, string valueKey)
        {
            // Only the bill number lookup can be selected; the display is refreshed after it.
            switch (lookupKey)
            {
                //收料通知单
                case "sources.billNo":
                    await SelectLookupDataBillNo(tranId, valueKey);
                    break;
                default:
                    throw new NotImplementedException();
            }
            RefreshShow(tranId);
        }

        public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            // SetCustShortName has no schema column, while sources.packageNo matches the
            // FieldDataKey of the box code column.
            switch (fieldKey)
            {
                case "SetCustShortName":
                    await SelectFieldDataSetCustShortName(tranId, fieldValue);
                    break;
                case "sources.packageNo":
                    await SelectFieldDataPackageNo(tranId, fieldValue);
                    break;

                default:
                    throw new NotImplementedException();
            }
            RefreshShow(tranId);
        }

        public override async Task DeleteData(long tranId, string dataKey, string valueKey)
        {
            // delBarcode removes one scanned barcode by its Id.
            switch (dataKey)
            {
                case "delBarcode":
                    await DeleteDataDelBarcode(tranId, valueKey);
                    break;
                default:
                    throw new NotImplementedException();
            }
            RefreshShow(tranId);
        }

        public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            // submitKey, submitData and isRepeat are not used; each submit packs the current
            // session.
            await OnSumbit(tranId);
        }

        public override Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            throw new NotImplementedException();
        }

        #endregion
        /// <summary>
        /// 数据结构
        /// </summary>
        public class PdaSchema : IPdaSchema
        {
            // 来源单据字段
            public List<PdaColumn> SourceCells { get; } = new()

            {
                new PdaColumn()
                {
                    // Each Fieldname matches a key that RefreshShow writes into SourceCells. Only
                    // billNo, a lookup, and packageNo are editable.
                    Fieldname = "billNo",
                    Caption = "发货通知单",
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "sources.billNo",
                    Lookup = new PdaLookup(){
                        LookupKey = "sources.billNo",
                        LookupDataKey = "sources.billNo",
                        LookupMappings = null
                    },
                },
               new PdaColumn()
                {
                    Fieldname = "packageNo",
                    Caption = "箱码",
                    Type = "string",
                    Readonly = false,
                    IsShow = true,
                     FieldDataKey = "sources.packageNo",
                },
               new PdaColumn()
                {
                    Fieldname = "custMaterial",
                    Caption = "客户物料编码",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                     FieldDataKey = "sources.custMaterial",
                },
               new PdaColumn()
                {
                    Fieldname = "material",
                    Caption = "LM物料编码",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                     FieldDataKey = "sources.material",
                },
               new PdaColumn()
                {
                    Fieldname = "pcs",
                    Caption = "每箱数量(PCS)",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                     FieldDataKey = "sources.pcs",
                }

            };
        }
    }

    /// <summary>
    /// The display state for the PDA client: RefreshShow fills SourceCells and Barcodes, and
    /// OnSumbit sets SubmitMessage.
    /// </summary>
    public class PdaProjPackageShow : PdaShow
    {
        /// <summary>
        /// 扫描类型
        /// </summary>
        public ProjBridanorScanType ScanType { get; set; }

        /// <summary>
        /// Keyed by the Fieldname values of PdaSchema.
        /// </summary>
        public Dictionary<string, string> SourceCells = new Dictionary<string, string>();

        public List<PdaApiVanCell> Barcodes = new List<PdaApiVanCell>();

        public string SubmitMessage { get; set; }
    }
}
