/*
 * Drives a handheld packing screen that ties a sales delivery notice, an outer box label, inner
 * box labels and item barcodes together, then saves them as one outer package. The state for each
 * transaction id lives in the data object from GetPdaData, and every action reads and changes it.
 * RefreshShow copies that state into the screen object from GetPdaShow. Scans must come in order:
 * the notice, then the outer box, then for each inner box its label followed by one item barcode.
 * ExplainCurInfo checks boxes against the ERP customer material mapping and the notice lines, and
 * OnSumbit writes the package, its log rows and barcode updates once the piece totals match the
 * outer box.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.Proj.ProjThreeinonePackage
{
    /// <summary>
    /// 三码合一装箱模型
    /// </summary>
    public class PdaProjThreeinonePackageModel : PdaModelBillBase<ProjThreeinone.ProjPackage.PdaProjThreeinonePackageShow, ProjThreeinone.ProjPackage.PdaProjThreeinonePackageData>
    {
        /// <summary>
        /// 金蝶客户端
        /// </summary>
        protected Lanvirex.Application.Adapter.K3Cloud.K3CloudInterface K3CloudInterface => App.GetService<Lanvirex.Application.Adapter.K3Cloud.K3CloudInterface>(ServiceProvider);
        /// <summary>
        /// 当前登录用户Id
        /// </summary>
        protected long CurUserId => long.Parse(App.User.FindFirst(ClaimConst.UserId)?.Value ?? "0");

        /// <summary>
        /// 当前登录用户名
        /// </summary>
        protected string CurUserName => App.User.FindFirst(ClaimConst.Account)?.Value;
        /// <summary>
        /// 模型Key
        /// </summary>
        public override string Key { get; } = "PdaProjThreeinonePackageModel";
        /// <summary>
        /// 单据描述
        /// </summary>
        public override IPdaSchema BillSchema { get; } = new PdaSchema();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        public PdaProjThreeinonePackageModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
        /// <summary>
        /// 单据描述
        /// </summary>
        public class PdaSchema : IPdaSchema
        {
            /// <summary>
            /// 初始化单据描述
            /// </summary>
            public List<PdaColumn> SourceCells { get; } = new()
            {
                    new PdaColumn
                    {
                        // The lookup column's key "sources.billNo" is the same key that
                        // LookupQuery and SelectLookupData test for, and the outer and inner box
                        // FieldDataKeys match cases in SelectFieldData; the material, customer
                        // material and pcs columns are read-only and only filled by RefreshShow.
                        Fieldname="billNo", Caption="发货通知单", Type="lookup", Readonly=false, IsShow=true, FieldDataKey="sources.billNo", Lookup=new PdaLookup{LookupKey="sources.billNo",LookupDataKey="sources.billNo" }
                    },
                    new PdaColumn
                    {
                        Fieldname="outerPackageNo", Caption="外箱箱码", Type="string", Readonly=false, IsShow=true, FieldDataKey="sources.outerPackageNo",
                    },
                    new PdaColumn
                    {
                        Fieldname="innerPackageNo", Caption="内箱箱码", Type="string", Readonly=false, IsShow=true, FieldDataKey="sources.innerPackageNo",
                    },
                    new PdaColumn
                    {
                        Fieldname="custMaterial", Caption="客户物料编码", Type="string", Readonly=true, IsShow=true, FieldDataKey="sources.custMaterial",
                    },
                    new PdaColumn
                    {
                        Fieldname="material", Caption="LM物料编码", Type="string", Readonly=true, IsShow=true, FieldDataKey="sources.material",
                    },
                    new PdaColumn
                    {
                        Fieldname="pcs", Caption="每箱数量(PCS)", Type="string", Readonly=true, IsShow=true, FieldDataKey="sources.pcs",
                    }
            };
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialization()
        {
        }
        /// <summary>
        /// 刷新界面UI数据
        /// </summary>
        /// <param name="tranId"></param>
        public override void RefreshShow(long tranId)
        {
            // Rebuilds the screen from the transaction's data after each change, rewriting every
            // cell, flag and list row, so repeated calls give the same result. Cells taken from
            // the outer box stay null until that box is scanned, and pcs keeps up to three
            // decimals, e.g. 24.500 shows as 24.5.
            var pdaData = GetPdaData(tranId);
            var pdaShow = GetPdaShow(tranId);
            //UI界面Cells
            pdaShow.SourceCells["billNo"] = pdaData.HeadInfo?.FBillNo;
            pdaShow.SourceCells["outerPackageNo"] = pdaData.CurOuterBoxInfo?.PackageNo;
            pdaShow.SourceCells["innerPackageNo"] = pdaData.CurInnerBoxInfo?.PackageNo;
            pdaShow.SourceCells["material"] = pdaData.CurOuterBoxInfo?.MaterialNumber;
            pdaShow.SourceCells["custMaterial"] = pdaData.CurOuterBoxInfo?.FMapNumber;
            pdaShow.SourceCells["pcs"] = pdaData.CurOuterBoxInfo?.BoxQty.ToString("0.###");
            //UI界面Properties
            pdaShow.Properties["checkBill"] = false; //表头UI是否可用
            // The header flag becomes true only once both a notice and an outer box are held.
            if (pdaData.HeadInfo != null && pdaData.CurOuterBoxInfo != null)
            {
                pdaShow.Properties["checkBill"] = true;
            }
            //UI界面Barcode列表
            pdaShow.Barcodes.Clear();
            // The list is cleared and refilled, so rows mirror pdaData.Barcodes in scan order;
            // each row Id is the barcode Id as text, the form DeleteDataDelBarcode parses back
            // with Convert.ToInt64.
            foreach (var item in pdaData.Barcodes)
            {
                // ProduceDate shows as yyyy-MM-dd, or null when absent, and IsCheck starts false
                // on every refresh.
                pdaShow.Barcodes.Add(new Pda.Proxy.Dto.PdaApiVanCell
                {
                    Id = item.Id.ToString() ?? "",
                    Title = item.Barcode,
                    Label = item.MaterialName,
                    Value = item.Qty.ToString() ?? "",
                    SubLabel = item.BatchNo,
                    SubValue = item.ProduceDate?.ToString("yyyy-MM-dd"),
                    IsCheck = false
                });
            }
        }

        /// <summary>
        /// 单据数据初始化
        /// </summary>
        /// <param name="pdaData"></param>
        /// <param name="isNotReset"></param>
        public override void BillDataInitialization(IPdaData pdaData, bool isNotReset)
        {
        }
        #region ***动作_界面数据相关操作***
        /// <summary>
        /// 外调用赋值客户简称
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        private async Task SelectFieldDataSetCustShortName(long tranId, string fieldValue)
        {
            // Stores the value exactly as given, with no lookup or check; SelectFieldData
            // refreshes the screen afterwards.
            var pdaData = GetPdaData(tranId);
            pdaData.CustShortName = fieldValue;
        }
        /// <summary>
        /// 外调通知单检索查询
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupValue"></param>
        /// <returns></returns>
        private async Task<List<PdaLookupOutput>> LookupQueryBillNo(long tranId, string lookupValue)
        {
            // Searches delivery notices by bill number for the lookup list. Once a notice is held
            // the search is refused, so the notice can only change after the transaction is reset.
            var pdaData = GetPdaData(tranId);
            if (pdaData.HeadInfo != null)
            {
                throw Oops.Bah("已存在通知单号,如需更改单号,请重置");
            }

            var k3SalDeliveryNoticeService = App.GetService<Lanvirex.Application.Erp.Barcode.K3Cloud.K3CloudSalDeliveryNoticeService>(ServiceProvider);
            var queryNoticeHead =
                   await k3SalDeliveryNoticeService.PageQueryHeadAsync(new
                       Lanvirex.Application.Erp.Barcode.K3Cloud.Dto.K3CloudSalDeliveryNoticeInput
                   {
                       BillNo = lookupValue
                   });
            // Each ERP row is mapped field by field, and missing fields become empty strings;
            // FDate keeps the raw text so it can be formatted below.
            var queryNoticeHeads = queryNoticeHead.Items
                .Select(r => new Lanvirex.Application.Pda.Proj.ProjPackage.PdaProjPackageHeadInfo
                {
                    FInterId = r["FID"]?.ToString() ?? "",
                    FBillNo = r["FBillNo"]?.ToString() ?? "",
                    FDate = r["FDate"]?.ToString() ?? "",
                    FCustNumber = r["FCustomerIDNumber"]?.ToString() ?? "",
                    FCustName = r["FCustomerIDName"]?.ToString() ?? "",
                    FCustShortName = r["FCustomerIDFShortName"]?.ToString() ?? ""
                })
                .ToList().Distinct();

            var lookup = new List<PdaLookupOutput>();
            foreach (var item in queryNoticeHeads)
            {
                // Key carries the notice's FID, which SelectLookupDataBillNo queries as FInterID
                // when a row is picked. SubTitle is the date as yyyy-MM-dd, a space, and the
                // customer name. An empty date leaves only the space and name, while a non-empty
                // date that Convert.ToDateTime cannot parse throws a FormatException.
                lookup.Add(new PdaLookupOutput
                {
                    Key = item.FInterId ?? "",
                    Title = item.FBillNo ?? "",
                    SubTitle = (string.IsNullOrEmpty(item.FDate ?? "") ? "" : Convert.ToDateTime(item.FDate).ToString("yyyy-MM-dd")) + " " + item.FCustName
                });
            }
            return lookup;
        }
        /// <summary>
        /// 选中单据编号数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        private async Task SelectLookupDataBillNo(long tranId, string valueKey)
        {
            // Loads the chosen notice by its FID and keeps the first matching row as HeadInfo, or
            // null if none come back. Unlike the lookup list, this mapping also keeps FCustomerID,
            // which ExplainCurInfo uses to filter the customer material mapping.
            var pdaData = GetPdaData(tranId);
            var k3NoticeHeadService = App.GetService<Lanvirex.Application.Erp.Barcode.K3Cloud.K3CloudSalDeliveryNoticeService>(ServiceProvider);
            var queryNoticeHead =
               await k3NoticeHeadService.PageQueryHeadAsync(new
                   Lanvirex.Application.Erp.Barcode.K3Cloud.Dto.K3CloudSalDeliveryNoticeInput
               {
                   FInterID = valueKey
               });
            pdaData.HeadInfo = queryNoticeHead.Items
                .Select(r => new Lanvirex.Application.Pda.ProjThreeinone.ProjPackage.PdaProjThreeinonePackageHeadInfo
                {
                    FInterId = r["FID"]?.ToString() ?? "",
                    FBillNo = r["FBillNo"]?.ToString() ?? "",
                    FDate = r["FDate"]?.ToString() ?? "",
                    FCustId = r["FCustomerID"]?.ToString() ?? "",
                    FCustNumber = r["FCustomerIDNumber"]?.ToString() ?? "",
                    FCustName = r["FCustomerIDName"]?.ToString() ?? "",
                    FCustShortName = r["FCustomerIDFShortName"]?.ToString() ?? ""
                })
                .FirstOrDefault();
            // If an outer box was scanned before the notice, it is now checked against this
            // notice; with no outer box, ExplainCurInfo only refreshes the screen.
            ExplainCurInfo(tranId, pdaData.CurOuterBoxInfo);
        }
        /// <summary>
        /// 外箱资料解析,扫描箱号
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        private async Task SelectFieldDataOuterPackageNo(long tranId, string fieldValue)
        {
            // Outer box labels are '@'-separated. For a label like "a@b@c@d", arr[1] ("b") is the
            // customer material number and arr[3] ("d") is the box quantity in pieces. A label
            // with fewer than four parts throws IndexOutOfRangeException, and a non-numeric
            // quantity throws from Convert.ToDecimal.
            var pdaData = GetPdaData(tranId);
            var arr = fieldValue.Split('@');
            var mapNumber = arr[1];
            var boxQty = arr[3];
            // The full label is kept as PackageNo, which becomes the outer package's barcode on
            // submit.
            pdaData.CurOuterBoxInfo = new Lanvirex.Application.Pda.ProjThreeinone.ProjPackage.PdaProjThreeinonePackageCurInfo
            {
                FMapNumber = mapNumber,
                BoxQty = Convert.ToDecimal(boxQty),
                PackageNo = fieldValue
            };
            // When a notice is held, this fills MaterialId, MaterialNumber and MaterialName from
            // the ERP.
            ExplainCurInfo(tranId, pdaData.CurOuterBoxInfo);
        }

        /// <summary>
        /// 内箱资料解析,扫描箱号
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        private async Task SelectFieldDataInnerPackageNo(long tranId, string fieldValue)
        {
            // Validates and registers an inner box label, making it the box that the next item
            // barcode goes into.
            var pdaData = GetPdaData(tranId);
            // Labels are compared as whole strings, so the same inner box cannot be added twice in
            // one transaction.
            if (pdaData.InnerBoxes.Any(x => x.PackageNo == fieldValue))
            {
                throw Oops.Bah("内箱已扫描，禁止重复扫描");
            }
            // Checks the quantity before accepting a new inner box. Barcodes in unit "Pcs" count
            // as their Qty, and any other unit counts as Qty × 1000. With BoxQty 1000 and barcodes
            // of 600 Pcs plus 0.4 in another unit (400), the total of 1000 already fills the box,
            // so this label is refused.
            if (Convert.ToDecimal(pdaData.Barcodes.Sum(r => r.UnitName == "Pcs" ? r.Qty : r.Qty * 1000)) >= pdaData.CurOuterBoxInfo.BoxQty)
            {
                throw Oops.Bah("条码总数量已等于或超出每箱数量(pcs)");
            }
            // Inner labels carry one more leading part than outer ones: arr[2] is the customer
            // material number and arr[4] the quantity, so a label needs at least five
            // '@'-separated parts.
            var arr = fieldValue.Split('@');
            var mapNumber = arr[2];
            var boxQty = arr[4];
            // The inner box must carry the same customer material as the outer box; this also
            // makes ExplainCurInfo's lookup by the outer box's number valid for the inner box.
            if (mapNumber != pdaData.CurOuterBoxInfo.FMapNumber)
            {
                throw Oops.Bah("内箱客户物料编码与外箱客户物料编码不一致");
            }

            var innerBoxInfo = new Lanvirex.Application.Pda.ProjThreeinone.ProjPackage.PdaProjThreeinonePackageCurInfo
            {
                FMapNumber = mapNumber,
                BoxQty = Convert.ToDecimal(boxQty),
                PackageNo = fieldValue
            };
            // Validation runs before the box is stored, so a failed ERP check leaves InnerBoxes
            // and CurInnerBoxInfo unchanged.
            ExplainCurInfo(tranId, innerBoxInfo);
            pdaData.CurInnerBoxInfo = innerBoxInfo;
            pdaData.InnerBoxes.Add(pdaData.CurInnerBoxInfo);
            // The index points at the entry just added, and ScanBarcode writes the scanned item
            // barcode into InnerBoxes at this index.
            pdaData.CurInnerBoxInfoIndex = pdaData.InnerBoxes.Count - 1;
            RefreshShow(tranId);
        }

        /// <summary>
        /// 解析当前箱子
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="PInfo"></param>
        private void ExplainCurInfo(long tranId, Lanvirex.Application.Pda.ProjThreeinone.ProjPackage.PdaProjThreeinonePackageCurInfo PInfo)
        {
            //解析箱子
            var pdaData = GetPdaData(tranId);
            // Resolves a box's customer material number to an ERP material, confirms the delivery
            // notice contains that material, and writes the result into PInfo. Both ERP calls run
            // synchronously through .Result. Nothing is queried unless both a notice and a box are
            // present, and the screen is refreshed at the end unless a check throws.
            if (pdaData.HeadInfo != null && PInfo != null)
            {
                //获取物料外码对应内码及物料资料
                var materials = K3CloudInterface.GetK3CloudClient().QueryBillData(new Lanvirex.Application.Adapter.K3Cloud.QueryBillParam
                {
                    FormId = "SAL_CustMatMapping", //销售客户物料对应表
                    FieldKeys = new List<string> { "FMaterialId.FMasterId AS FItemId", "FMaterialId.FNumber AS FNumber", "FMaterialId.FName AS FName", "FCustMatNo", "FCustMatName", "FID AS FID", "FEntity_FEntryID AS FEntryID", "FMaterialId.FMasterId  AS FMaterialId" },
                    Filters = new List<Lanvirex.Application.Adapter.K3Cloud.QueryFilter>
                                     {
                                         new Lanvirex.Application.Adapter.K3Cloud.QueryFilter
                                         {
                                             // The mapping is searched by the outer box's customer
                                             // material number and the notice's customer id; for
                                             // inner boxes this number is the same, because
                                             // SelectFieldDataInnerPackageNo compared them first.
                                             FieldKey="FCustMatNo",
                                             Op=Lanvirex.Application.Adapter.K3Cloud.QueryType.Equals,
                                             Value=pdaData.CurOuterBoxInfo.FMapNumber
                                         },
                                         new Lanvirex.Application.Adapter.K3Cloud.QueryFilter
                                         {
                                              FieldKey="FCustomerId",
                                              Op=Lanvirex.Application.Adapter.K3Cloud.QueryType.Equals,
                                              Value=pdaData.HeadInfo.FCustId
                                         }
                                     }
                }).Result;
                // If no mapping exists for this customer and customer material, the scan stops
                // with an error naming both.
                if (materials.Count <= 0)
                {
                    throw Oops.Bah($"客户物料:{PInfo.FMapNumber},客户:{pdaData.HeadInfo.FCustNumber}没有找到对应的物料");
                }
                //核对指令单物料,不是指令单物料不能扫入
                var k3NoticeHeadService = App.GetService<Lanvirex.Application.Erp.Barcode.K3Cloud.K3CloudSalDeliveryNoticeService>(ServiceProvider);
                // Only the first mapping row is used. The notice is queried by its FID together
                // with that row's material number, so an empty result means the notice has no line
                // for this material.
                var queryNoticeHead =
                   k3NoticeHeadService.PageQueryHeadAsync(new
                       Lanvirex.Application.Erp.Barcode.K3Cloud.Dto.K3CloudSalDeliveryNoticeInput
                   {
                       MaterialIdNumber = materials[0]["FNumber"]?.ToString() ?? "",
                       FInterID = pdaData.HeadInfo.FInterId,
                   }).Result;
                if (!queryNoticeHead.Items.Any())
                {
                    // HeadInfo is cleared before throwing, so after this error the notice must be
                    // chosen again before any further scan.
                    var billNo = pdaData.HeadInfo.FBillNo;
                    pdaData.HeadInfo = null;
                    throw Oops.Bah($"收料通知单[{billNo}]没有物料[{materials[0]["FNumber"]}]");
                }
                // On success the material fields are set on the passed box object; CheckBarcode
                // later compares item barcodes against the MaterialNumber set here.
                PInfo.MaterialId = materials[0]["FItemId"]?.ToString() ?? "";
                PInfo.MaterialNumber = materials[0]["FNumber"]?.ToString() ?? "";
                PInfo.MaterialName = materials[0]["FName"]?.ToString() ?? "";
            }
            RefreshShow(tranId);
        }
        #endregion
        #region ***动作_界面其他操作***

        /// <summary>
        /// 移除条码
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        private async Task DeleteDataDelBarcode(long tranId, string valueKey)
        {
            // valueKey must parse as Int64, or Convert.ToInt64 throws. An unknown Id yields null,
            // in which case Remove does nothing and RemoveAll's condition matches no entry.
            var pdaData = GetPdaData(tranId);
            // The barcode is removed from the list together with the inner box entry holding it.
            var delCell = pdaData.Barcodes.FirstOrDefault(r => r.Id == Convert.ToInt64(valueKey));
            pdaData.Barcodes.Remove(delCell); //移除条码
            pdaData.InnerBoxes.RemoveAll(x => delCell != null && x.Barcode != null && x.Barcode.Id == delCell.Id);
            // Recomputes the current inner box's position after removal. IndexOf returns -1 when
            // CurInnerBoxInfo is null or no longer in the list, for example after its barcode was
            // scanned and CurInnerBoxInfo was cleared.
            pdaData.CurInnerBoxInfoIndex = pdaData.InnerBoxes.IndexOf(pdaData.CurInnerBoxInfo);
        }
        #endregion


        #region ***动作_提交及过账获取返回数据***
        /// <summary>
        /// 提交
        /// </summary>
        private async Task OnSumbit(long tranId)
        {
            // Saves the scanned work as one outer package. The checks run first, so nothing is
            // written unless at least one barcode exists and the piece total matches the outer
            // box.
            var pdaData = GetPdaData(tranId);
            var pdaShow = GetPdaShow(tranId);
            if (pdaData.Barcodes.Count <= 0)
            {
                throw Oops.Bah("没有可提交数据");
            }
            // Uses the same unit rule as elsewhere: "Pcs" counts as is, and other units count
            // ×1000. The total must equal BoxQty exactly; e.g. BoxQty 1000 with 500 Pcs plus 0.5
            // in another unit passes, while a total of 999 or 1001 is refused with both figures in
            // the message.
            decimal qty = pdaData.Barcodes.Sum(r => r.UnitName == "Pcs" ? r.Qty : r.Qty * 1000);
            if (qty != pdaData.CurOuterBoxInfo.BoxQty)
            {
                throw Oops.Bah($"每箱数量(PCS)为[{(pdaData.CurOuterBoxInfo.BoxQty.ToString("0.###"))}],提交总数量为[{qty.ToString("0.###")}]");
            }
            var packageService = App.GetService<BarPackageService>(ServiceProvider);
            var rep = App.GetService<SqlSugarRepository<BarPackage>>(ServiceProvider);
            // The unit of work wraps the inserts and updates below; if an exception skips Commit,
            // Dispose in the finally block ends it without a commit.
            var uow = rep.RootContext.CreateContext(rep.Context.Ado.IsNoTran());
            try
            {
                // The outer box becomes a top-level package (parent id 0), stamped with the notice
                // header, the current user, this transaction id, the outer label as PackageBarcode
                // and the box quantity.
                var outerPackage = new BarPackage
                {
                    Id = YitIdHelper.NextId(),
                    CreateTime = DateTime.Now,
                    CreateUserId = CurUserId,
                    CreateUserName = CurUserName,
                    Status = PackageStatus.Enabled,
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
                    Memo = "三码合一装箱",
                    PackageBarQty = pdaData.CurOuterBoxInfo.BoxQty,
                    PackageBarcode = pdaData.CurOuterBoxInfo.PackageNo
                };
                await rep.InsertAsync(outerPackage);
                var ls = new List<BarPackageLog>();
                // Each inner box's item barcode is logged under the outer package, which serves as
                // both its package and its parent here.
                foreach (var item in pdaData.InnerBoxes)
                {
                    ls.Add(new BarPackageLog
                    {
                        OpTranId = tranId,
                        PackageBarcode = outerPackage.PackageBarcode, //外箱码
                        PackageId = outerPackage.Id, //外箱Id
                        ParentPackage = outerPackage.PackageBarcode, //上级箱码
                        ParentPackageId = outerPackage.Id, //上级箱Id
                        Barcode = item.Barcode.Barcode, //内箱条码
                        BarcodeId = item.Barcode.Id,
                        LogType = PackageLogType.Barcode,
                    });
                    // Tags the barcode object with its inner box label in Ex3; the
                    // UpdateRangeAsync below writes this back to the barcode table.
                    item.Barcode.Ex3 = item.PackageNo;

                }
                //更新条码表中Ex3字段
                await rep.Change<BarPackageLog>().InsertRangeAsync(ls);
                await rep.Change<BarBarcode>().UpdateRangeAsync(pdaData.InnerBoxes.Select(x => x.Barcode).ToList());
                uow.Commit();
                // Binds pdaData.Barcodes, the same barcodes the inner boxes hold, to the new
                // package id.
                await packageService.BindBarcodeAsync(new BarPackageBindBarcodeInput()
                {
                    PackageId = outerPackage.Id,
                    BarcodeIds = pdaData.Barcodes.Select(X => X.Id).ToList()
                });
                pdaShow.SubmitMessage = "箱号[" + outerPackage.PackageBarcode + "]保存成功";
            }
            catch (System.Exception ex)
            {
                // Errors are logged by message and rethrown unchanged to the caller.
                Logger.LogError(ex.Message);
                throw;
            }
            finally
            {
                uow?.Dispose();
            }
        }
        #endregion

        #region ***动作_界面数据源及动作事件***

        /// <summary>
        /// 扫描条码
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public override async Task ScanBarcode(long tranId, string barcode)
        {
            // A single scan entry serves every step. The step a scan fills is the first of
            // HeadInfo, CurOuterBoxInfo and CurInnerBoxInfo that is still null, so the order is
            // notice, outer box, inner box, then one item barcode.
            var pdaData = GetPdaData(tranId);
            //未扫描发货通知单
            if (pdaData.HeadInfo == null)
            {
                // With no notice held, the scan is passed to the notice search by bill number, and
                // the method returns.
                await LookupQueryBillNo(tranId, barcode);
                return;
            }
            //未扫描外箱箱号
            if (pdaData.CurOuterBoxInfo == null)
            {
                await SelectFieldDataOuterPackageNo(tranId, barcode);
                return;
            }
            //未扫描内箱箱号
            if (pdaData.CurInnerBoxInfo == null)
            {
                await SelectFieldDataInnerPackageNo(tranId, barcode);
                return;
            }
            //扫描条码
            var rep = App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);
            // Only barcodes with status Normal are found; any other barcode falls into the
            // not-found error.
            var curBar = await rep.GetFirstAsync(r => r.Barcode == barcode && r.Status == BarcodeStatus.Normal);
            if (curBar != null)
            {
                CheckBarcode(tranId, curBar);
                // After an item barcode is accepted, the inner box slot is cleared, so the next
                // scan is read as a new inner box label; each inner box therefore holds one item
                // barcode.
                pdaData.CurInnerBoxInfo = null;
                // CurInnerBoxInfoIndex was set when the inner box was added, so this writes the
                // barcode into that entry.
                pdaData.InnerBoxes[pdaData.CurInnerBoxInfoIndex].Barcode = curBar;
                pdaData.Barcodes.Add(curBar);
                RefreshShow(tranId);
            }
            else
            {
                throw Oops.Bah("找不到条码[" + barcode + "]");
            }

        }
        /// <summary>
        /// 条码检查
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="bar"></param>
        /// <exception cref="FriendlyException"></exception>
        protected virtual void CheckBarcode(long tranId, BarBarcode bar)
        {
            // The checks run in a fixed order, and the first failure throws: duplicate in this
            // transaction, already packed (non-zero ParentPackageId), not in stock, missing
            // notice, missing outer box or inner box, material mismatch, then quantity. Because
            // the method is virtual, a subclass can replace these rules.
            var pdaData = GetPdaData(tranId);
            if (pdaData.Barcodes.Any(r => r.Id == bar.Id))
            {
                throw Oops.Bah("条码[" + bar.Barcode + "]已扫描");
            }
            if (bar.ParentPackageId != null && bar.ParentPackageId != 0)
            {
                throw Oops.Bah("条码[" + bar.Barcode + "]已装箱");
            }
            if (!bar.IsInStock)
            {
                throw Oops.Bah("条码[" + bar.Barcode + "]未入库");
            }
            if (pdaData.HeadInfo == null)
            {
                throw Oops.Bah("请先扫描收料通知单");
            }
            if (pdaData.CurOuterBoxInfo == null)
            {
                throw Oops.Bah("请先扫描外箱箱号");
            }
            if (pdaData.CurInnerBoxInfo == null)
            {
                throw Oops.Bah("请先扫描内箱箱号");
            }
            //非同品,检查物料
            if (!pdaData.CurInnerBoxInfo.MaterialNumber.Equals(bar.MaterialNumber))
            {
                // Reached when the item's material differs from the inner box's MaterialNumber,
                // which ExplainCurInfo filled in; string Equals compares ordinally and is
                // case-sensitive.
                throw Oops.Bah($"条码[{bar.Barcode}]物料为{bar.MaterialNumber}与箱物料:{pdaData.CurInnerBoxInfo.MaterialNumber}不匹配");
            }
            //检查数量
            if ((Convert.ToDecimal(pdaData.Barcodes.Sum(r => r.UnitName == "Pcs" ? r.Qty : r.Qty * 1000)) + Convert.ToDecimal(bar.UnitName == "Pcs" ? bar.Qty : bar.Qty * 1000)) > pdaData.CurOuterBoxInfo.BoxQty)
            {
                // Reached when the pieces already scanned plus this barcode exceed BoxQty;
                // reaching exactly BoxQty is allowed. For example, with BoxQty 1000 and 900
                // scanned, a 100 Pcs barcode passes, while 0.2 in another unit (200) is refused.
                throw Oops.Bah($"条码总数量已超每箱数量(pcs)");
            }
        }

        /// <summary>
        /// 外调检索查询
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupKey"></param>
        /// <param name="lookupValue"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override async Task<List<Pda.Contract.PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
        {
            // Only the notice column has a lookup; any other key throws NotImplementedException.
            if (lookupKey == "sources.billNo")
            {
                return await LookupQueryBillNo(tranId, lookupValue);
            }
            throw new NotImplementedException();
        }
        /// <summary>
        /// 选中外调检索数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupKey"></param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override async Task SelectLookupData(long tranId, string lookupKey, string valueKey)
        {
            // Selecting a notice loads it and then refreshes; an unknown key throws before the
            // refresh.
            if (lookupKey == "sources.billNo")
            {
                await SelectLookupDataBillNo(tranId, valueKey);
            }
            else
            {
                throw new NotImplementedException();
            }
            RefreshShow(tranId);
        }
        /// <summary>
        /// 表头录入字段数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldKey"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            // Field keys match the schema's FieldDataKeys plus SetCustShortName. Each handler is
            // followed by one refresh, and an unknown key throws without refreshing.
            switch (fieldKey)
            {
                case "SetCustShortName": //外调查询，赋值客户简称
                    {
                        await SelectFieldDataSetCustShortName(tranId, fieldValue);
                        break;
                    }
                case "sources.outerPackageNo": //外箱箱码
                    {
                        await SelectFieldDataOuterPackageNo(tranId, fieldValue);
                        break;
                    }
                case "sources.innerPackageNo": //内箱箱码
                    {
                        await SelectFieldDataInnerPackageNo(tranId, fieldValue);
                        break;
                    }
                default: throw new NotImplementedException();
            }
            RefreshShow(tranId);
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="dataKey"></param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override async Task DeleteData(long tranId, string dataKey, string valueKey)
        {
            // Only "delBarcode" is handled, and the refresh runs after the removal.
            switch (dataKey)
            {
                case "delBarcode": //删除条码
                    {
                        await DeleteDataDelBarcode(tranId, valueKey);
                        break;
                    }
                default: throw new NotImplementedException();
            }
            RefreshShow(tranId);
        }
        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="submitKey"></param>
        /// <param name="submitData"></param>
        /// <param name="isRepeat"></param>
        /// <returns></returns>
        public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            // submitKey, submitData and isRepeat are not used; every submit runs the same package
            // save.
            await OnSumbit(tranId);
        }

        /// <summary>
        /// 提交返回数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="submitKey"></param>
        /// <param name="submitData"></param>
        /// <param name="isRepeat"></param>
        public override Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            // This model produces no return data, so this call always throws.
            throw new NotImplementedException();
        }
        #endregion
    }
}
