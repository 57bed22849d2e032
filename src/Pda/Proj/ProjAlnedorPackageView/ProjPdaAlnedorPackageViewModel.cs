/*
 * Drives a handheld packing screen that fills one outer box with inner boxes against a sales
 * delivery notice read from K3Cloud, each inner box taking one scanned barcode. ScanBarcode routes
 * each scan by what is still missing: first the bill number, then the outer box code, then an
 * inner box code, then the barcode for that inner box, after which the next scan is read as
 * another inner box. All per-transaction state sits in the data object from GetPdaData(tranId),
 * and RefreshShow copies it into the show object after each change. Box codes are decoded by the
 * customer's box-code parse rule, and quantities are checked against the notice quantity and
 * against barcodes already packed for the bill. Submitting writes the package, logs and barcode
 * updates in a unit of work, binds the barcodes, and saves the data as user config so
 * BillDataInitialization can reload the header.
 */
using Admin.NET.Core;
using Magicodes.ExporterAndImporter.Core.Extension;
using Mapster;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.PackageEx;
using Lanvirex.Application.Pda.Proj.ProjPackage;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Application.Pda.ProjThreeinone.ProjPackage;
using Lanvirex.Application.Proj.BoxCodeParseRule;
using Lanvirex.Application.Proj.BoxCodeParseRule.Dto;
using Lanvirex.Application.Proj.ProjEmpCard;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Enum.Proj;
using Lanvirex.Core.Enum.XKingdee;
using Lanvirex.Core.Extension;
using static Admin.NET.Core.CommonUtil;

namespace Lanvirex.Application.Pda.Proj.ProjAlnedorPackageView
{
    /// <summary>
    /// 玻纤收料卷外箱
    /// </summary>
    public class ProjPdaAlnedorPackageViewModel : PdaModelBillBase<ProjPdaAlnedorPackageViewShow, ProjPdaAlnedorPackageViewData>
    {
        /// <summary>
        /// k3服务
        /// </summary>
        protected K3CloudInterface K3CloudInterface => ServiceProvider.GetService<K3CloudInterface>();


        /// <summary>
        /// 键.
        /// </summary>
        public override string Key => "ProjPdaAlnedorPackageViewModel";

        /// <summary>
        /// Bill模式
        /// </summary>
        public override IPdaSchema BillSchema { get; } = new PdaSchema();

        /// <summary>
        /// Header column layout. Fieldname is the key RefreshShow writes into show.SourceCells. The
        /// editable columns' FieldDataKey or LookupKey values are the keys that LookupQuery,
        /// SelectLookupData and SelectFieldData switch on.
        /// </summary>
        public class PdaSchema : IPdaSchema
        {
            /// <summary>
            /// 源单据头布局.
            /// </summary>
            public List<PdaColumn> SourceCells { get; } = new()
            {
                new PdaColumn
                {
                    // Only this column is a lookup. Its text goes through LookupQuery to
                    // LookupQueryBillNo. A picked row's Key, the notice FID, comes back through
                    // SelectLookupData under the same key.
                    Fieldname = "billNo",
                    Caption = "发货通知单",
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "sources.billNo",
                    Lookup = new PdaLookup()
                    {
                        LookupKey = "sources.billNo",
                        LookupDataKey = "sources.billNo"
                    }
                },
                new PdaColumn
                {
                    Fieldname = "ruleName",
                    Caption = "解释规则",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    FieldDataKey = "sources.ruleName",
                },
                new PdaColumn
                {
                    Fieldname = "outerPackageNo",
                    Caption = "外箱箱码",
                    Type = "string",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "sources.outerPackageNo",
                },
                new PdaColumn
                {
                    Fieldname = "innerPackageNo",
                    Caption = "内箱箱码",
                    Type = "string",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "sources.innerPackageNo",
                },
                new PdaColumn
                {
                    Fieldname = "custMaterial",
                    Caption = "客户物料编码",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    FieldDataKey = "sources.custMaterial",
                },
                new PdaColumn
                {
                    Fieldname = "material",
                    Caption = "LM物料编码",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    FieldDataKey = "sources.material",
                },
                new PdaColumn
                {
                    Fieldname = "pcs",
                    Caption = "每箱数量(PCS)",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    FieldDataKey = "sources.pcs",
                },
            };
        }

        /// <summary>
        /// 构造函数.
        /// </summary>
        /// <param name="serviceProvider"></param>
        public ProjPdaAlnedorPackageViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {

        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialization()
        {
        }


        /// <summary>
        /// 刷新显示数据
        /// </summary>
        /// <param name="tranId"></param>
        public override void RefreshShow(long tranId)
        {
            // Rebuilds every cell from the data, so it can run after any change. A missing header
            // or box leaves its cells null instead of failing.
            var data = GetPdaData(tranId);
            var show = GetPdaShow(tranId);

            show.SourceCells["billNo"] = data.HeadInfo?.FBillNo;
            show.SourceCells["outerPackageNo"] = data.CurOuterBoxInfo?.PackageNo;
            show.SourceCells["innerPackageNo"] = data.CurInnerBoxInfo?.PackageNo;
            show.SourceCells["material"] = data.CurOuterBoxInfo?.MaterialNumber;
            show.SourceCells["custMaterial"] = data.CurOuterBoxInfo?.FMapNumber;
            // Through the null-conditional chain, no outer box gives null. A BoxQty of 1200.000
            // shows as "1200" and 12.5 as "12.5".
            show.SourceCells["pcs"] = data.CurOuterBoxInfo?.BoxQty.ToString("0.###");
            // checkBill is reset to false on each refresh and turns true only once both the notice
            // header and an outer box are present.
            show.Properties["checkBill"] = false;
            if (data.HeadInfo != null && data.CurOuterBoxInfo != null)
            {
                show.Properties["checkBill"] = true;
            }

            // The list is cleared before it is refilled, so repeated refreshes do not duplicate
            // rows.
            show.Barcodes.Clear();
            foreach (var item in data.Barcodes)
            {
                // Id carries the barcode id as text. DeleteDataDelBarcode parses its valueKey back
                // with Convert.ToInt64 and compares it to this id.
                show.Barcodes.Add(new PdaApiVanCell()
                {
                    Id = item.Id.ToString() ?? "",
                    Title = item.Barcode,
                    Label = item.MaterialName,
                    Value = item.Qty.ToString() ?? "",
                    SubLabel = item.BatchNo,
                    SubValue = item.ProduceDate?.ToString("yyyy-MM-dd"),
                    IsCheck = false,
                });
            }

            // Shows the name of the parse rule in use. It stays null until a rule has been chosen.
            show.SourceCells["ruleName"] = data.Rule?.Name;
        }

        /// <summary>
        /// 单据数据初始化
        /// </summary>
        /// <param name="pdaData">返回的数据</param>
        /// <param name="isNotReset">true保留表头重置, false重置</param>
        public override void BillDataInitialization(IPdaData pdaData, bool isNotReset)
        {
            // When isNotReset is false (a new or reset bill), the saved config is wiped first, so
            // the reload below finds no header and the screen starts empty.
            if (!isNotReset)
            {
                // The override is synchronous, so each async config call here is blocked on with
                // GetAwaiter().GetResult() or Result.
                SetUserConfig(new PdaPackageExModel.PdaPackageExModelUserConfig() { Data = null }).GetAwaiter().GetResult();
            }

            var userConfig = this.GetUserConfig<ProjPdaAlnedorPackageViewDataConfig>().Result;
            if (userConfig != null)
            {
                //加载源单头
                if (userConfig.Data is { HeadInfo: not null })
                {
                    // The header is read again from K3Cloud by its stored FInterId instead of
                    // being copied from config. That query also re-picks a rule by customer short
                    // name, and the next line then puts back the saved rule. Any throw there, such
                    // as a missing notice or no rule, leaves initialization.
                    SelectLookupDataBillNo(pdaData.TranId, userConfig.Data.HeadInfo.FInterId).GetAwaiter().GetResult();
                    GetPdaData(pdaData.TranId).Rule = userConfig.Data.Rule;
                    RefreshShow(pdaData.TranId);
                }
            }
        }
        /// <summary>
        /// 选择字段数据: 客户简称
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        private async Task SelectFieldDataSetCustShortName(long tranId, string fieldValue)
        {
            // Only records the value on the data. No query runs here, and SelectFieldData
            // refreshes the show afterwards.
            GetPdaData(tranId).CustShortName = fieldValue;
        }

        /// <summary>
        /// 查表查询: 单号
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupValue"></param>
        /// <returns></returns>
        private async Task<List<PdaLookupOutput>> LookupQueryBillNo(long tranId, string lookupValue)
        {
            var data = GetPdaData(tranId);
            // Once a header is set, lookups are refused, so the bill cannot change in the middle
            // of a box without a reset.
            if (data.HeadInfo != null)
            {
                throw Oops.Bah("已存在通知单号,如需更改单号,请重置");
            }

            // Queries delivery notice heads by the typed bill number. Each returned row is a
            // dictionary keyed by K3Cloud field names.
            var list = (await ServiceProvider.GetService<K3CloudSalDeliveryNoticeService>()
                .PageQueryHeadAsync(new K3CloudSalDeliveryNoticeInput()
                {
                    BillNo = lookupValue,
                })).Items;

            var Sources = list.Select(r =>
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
            foreach (var item in Sources)
            {
                // Key is the notice FID that SelectLookupDataBillNo later takes as valueKey.
                // SubTitle is the FDate formatted as yyyy-MM-dd, then a space, then the customer
                // name. An empty FDate gives just " name", and a non-date FDate makes
                // Convert.ToDateTime throw.
                result.Add(new PdaLookupOutput()
                {
                    Key = item.FInterId ?? "",
                    Title = item.FBillNo ?? "",
                    SubTitle = (string.IsNullOrEmpty(item.FDate ?? "") ? "" : Convert.ToDateTime(item.FDate).ToString("yyyy-MM-dd")) + " " + item.FCustName,
                });
            }

            return result;
        }

        /// <summary>
        /// 选择查表数据: 单号
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        private async Task SelectLookupDataBillNo(long tranId, string valueKey)
        {
            // Loads the notice header by FID, reads its material group, re-checks any current
            // outer box, then picks the customer's box-code parse rule.
            var pdaData = GetPdaData(tranId);
            var page = await ServiceProvider.GetService<K3CloudSalDeliveryNoticeService>()
                .PageQueryHeadAsync(new K3CloudSalDeliveryNoticeInput()
                {
                    FInterID = valueKey,
                });
            // Only the first matching head row is used. FMaterialGroup and IsMaterialGroupAllNull
            // start empty and false and are filled from the second query below.
            pdaData.HeadInfo = page.Items.Select(r =>
            {
                return new PdaProjThreeinonePackageHeadInfo()
                {
                    FInterId = r["FID"]?.ToString() ?? "",
                    FBillNo = r["FBillNo"]?.ToString() ?? "",
                    FDate = r["FDate"]?.ToString() ?? "",
                    FCustId = r["FCustomerID"]?.ToString() ?? "",
                    FCustNumber = r["FCustomerIDNumber"]?.ToString() ?? "",
                    FCustName = r["FCustomerIDName"]?.ToString() ?? "",
                    FCustShortName = r["FCustomerIDFShortName"]?.ToString() ?? "",
                    FMaterialGroup = "",
                    IsMaterialGroupAllNull = false,
                };
            }).FirstOrDefault();

            if (pdaData.HeadInfo is null)
            {
                throw Oops.Bah("没有找到源单");
            }

            // Reads the notice's F_asdf_BaseProperty_qtr values. The filter already drops empty
            // ones, so rows come back only where the field is set.
            var saleOrders = await ServiceProvider.GetService<K3CloudInterface>().GetK3CloudClient().QueryBillData(new()
            {
                FormId = "SAL_DELIVERYNOTICE",
                FieldKeys = new List<string>() { "F_asdf_BaseProperty_qtr" },
                Filters = new List<QueryFilter>()
                {
                    new("FID", QueryType.Equals,pdaData.HeadInfo.FInterId),
                    new("F_asdf_BaseProperty_qtr", QueryType.NotEquals,""),
                },
            });
            // All() on an empty list is true. So a notice with no such values gets
            // IsMaterialGroupAllNull = true, and ExplainCurInfo then adds no
            // F_asdf_BaseProperty_83g filter.
            var isMaterialGroupAllNull = saleOrders.All(r => string.IsNullOrEmpty(r["F_asdf_BaseProperty_qtr"]?.ToString() ?? ""));
            if (!isMaterialGroupAllNull && saleOrders.Count > 0)
            {
                // When several rows carry a value, only the first row's value becomes
                // FMaterialGroup.
                var r = saleOrders[0];
                pdaData.HeadInfo.FMaterialGroup = r["F_asdf_BaseProperty_qtr"]?.ToString() ?? "";
            }
            pdaData.HeadInfo.IsMaterialGroupAllNull = isMaterialGroupAllNull;

            // On a fresh bill CurOuterBoxInfo is null, so this only refreshes the show. With an
            // outer box already scanned, it re-checks that box's material and quantity against the
            // new header.
            ExplainCurInfo(tranId, pdaData.CurOuterBoxInfo);

            var customerName = pdaData.HeadInfo.FCustShortName;
            // Rules are matched to the notice's customer by exact equality on the customer short
            // name.
            var rules = await Rep.Change<ProjBoxCodeParseRule>().AsQueryable()
                .Where(r => r.CustomerShortName == customerName)
                .ToListAsync();
            if (rules.Count <= 0)
            {
                throw Oops.Bah($"源单[{pdaData.HeadInfo.FBillNo}], 客户简称[{pdaData.HeadInfo.FCustShortName}], 找不到箱码规则配置");
            }
            else if (rules.Count == 1)
            {
                // With exactly one matching rule, it is loaded at once with its navigation
                // collections.
                await SelectLookupDataBillNoRepeat(tranId, rules[0].Id.ToString() ?? "");
            }
            else if (rules.Count > 1)
            {
                // With several matching rules, none is chosen here. The id, number and name of
                // each rule are put into the response under code 999. These ids are what
                // SelectLookupDataBillNoRepeat accepts through the sources.billNoRepeat lookup
                // key.
                var infos = rules.Select(r =>
                {
                    return new IdNumberNameInfo()
                    {
                        Id = r.Id,
                        Number = r.Number,
                        Name = r.Name,
                    };
                }).ToList();

                UnifyContext.Fill(new PdaExtrasRestfulResult<List<IdNumberNameInfo>>()
                {
                    Code = 999,
                    Message = null,
                    Data = infos,
                    Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
                });
            }
        }
        /// <summary>
        /// Loads one parse rule, with its navigation collections, as the current rule. long.Parse
        /// throws on a valueKey that is not a whole number.
        /// </summary>
        private async Task SelectLookupDataBillNoRepeat(long tranId, string valueKey)
        {
            var pdaData = GetPdaData(tranId);
            var id = long.Parse(valueKey);
            var info = await Rep.Change<ProjBoxCodeParseRule>().AsQueryable()
                .IncludeNavCol()
                .FirstAsync(r => r.Id == id);
            pdaData.Rule = info;
        }

        /// <summary>
        /// 选择字段数据: 外箱箱码
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        private async Task SelectFieldDataOuterPackageNo(long tranId, string fieldValue)
        {
            // Decodes the scanned outer box code with the current rule and sets it as the current
            // outer box. It rejects a box that already has packed barcodes.
            var pdaData = GetPdaData(tranId);

            var explanation = await ServiceProvider.GetService<ProjBoxCodeParseRuleService>().ExplanationBoxCode(new ProjBoxCodeParseRuleExplanationBoxCodeInput()
            {
                Id = 0,
                Code = fieldValue,
                Rule = pdaData.Rule,
                BoxCodeType = BoxCodeType.OutBox,
            });

            // A package that is still in Create status with this code may be reused only if no
            // barcode points to it as parent. OnSumbit finds the same package by code and packs
            // into it instead of inserting a new one.
            var pack = await Rep.Change<BarPackage>()
                .GetFirstAsync(r => r.PackageBarcode == explanation.OutBox.Code && r.Status == PackageStatus.Create);
            if (pack != null)
            {
                if (await Rep.Change<BarBarcode>().IsAnyAsync(r => r.ParentPackageId == pack.Id))
                {
                    throw Oops.Bah($"外箱[{explanation.OutBox.Code}]已有装箱记录, 请先拆箱");
                }
            }

            // The box is stored before ExplainCurInfo runs, because ExplainCurInfo reads the
            // customer material number from CurOuterBoxInfo. PackageNo is the decoded code, not
            // the raw scan.
            pdaData.CurOuterBoxInfo = new()
            {
                FMapNumber = explanation.OutBox.CustomMaterialNumber,
                BoxQty = explanation.OutBox.Qty,
                PackageNo = explanation.OutBox.Code,
            };
            try
            {
                ExplainCurInfo(tranId, pdaData.CurOuterBoxInfo);
            }
            catch (Exception ex)
            {
                // Clearing the box on failure makes ScanBarcode read the next scan as an outer box
                // again.
                pdaData.CurOuterBoxInfo = null;
                throw;
            }
        }



        /// <summary>
        /// 选择字段数据: 内箱箱码
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        private async Task SelectFieldDataInnerPackageNo(long tranId, string fieldValue)
        {
            // Decodes an inner box code and adds it to InnerBoxes as the current inner box, which
            // is the slot the next barcode scan fills.
            var pdaData = GetPdaData(tranId);

            var explanation = await ServiceProvider.GetService<ProjBoxCodeParseRuleService>().ExplanationBoxCode(new ProjBoxCodeParseRuleExplanationBoxCodeInput()
            {
                Id = 0,
                Code = fieldValue,
                Rule = pdaData.Rule,
                BoxCodeType = BoxCodeType.InnerBox,
            });

            // The inner box must carry the same customer material number as the outer box. This
            // also keeps the outer-box material filter in ExplainCurInfo valid for the inner box.
            if (explanation.InnerBox.CustomMaterialNumber != pdaData.CurOuterBoxInfo!.FMapNumber)
            {
                throw Oops.Bah("内箱客户物料编码与外箱客户物料编码不一致");
            }

            // Unlike the outer box, PackageNo keeps the raw scanned text. That text is later
            // written to each barcode's Ex3 on submit.
            pdaData.CurInnerBoxInfo = new()
            {
                FMapNumber = explanation.InnerBox.CustomMaterialNumber,
                BoxQty = explanation.InnerBox.Qty,
                PackageNo = fieldValue,
            };
            try
            {
                // ExplainCurInfo checks this box's BoxQty against the notice quantity and fills
                // its material number. CheckBarcode later compares that material number with each
                // barcode.
                ExplainCurInfo(tranId, pdaData.CurInnerBoxInfo);
            }
            catch (Exception ex)
            {
                // Clearing the inner box on failure makes the next scan an inner box again, and
                // the box is never added to InnerBoxes.
                pdaData.CurInnerBoxInfo = null;
                throw;
            }

            // CurInnerBoxInfoIndex points at the entry just appended. ScanBarcode uses that index
            // to attach the barcode after CurInnerBoxInfo has been cleared.
            pdaData.InnerBoxes.Add(pdaData.CurInnerBoxInfo);
            pdaData.CurInnerBoxInfoIndex = pdaData.InnerBoxes.Count - 1;

            RefreshShow(tranId);
        }

        /// <summary>
        /// 解释当前信息
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="PInfo"></param>
        private void ExplainCurInfo(long tranId, PdaProjThreeinonePackageCurInfo PInfo)
        {
            // Resolves the box's K3Cloud material from the customer material mapping and checks
            // quantities against the notice. It writes material and bill quantity into the box
            // object passed in, which is the same object held as the current outer or inner box.
            var pdaData = GetPdaData(tranId);

            try
            {
                // With no header or no box, nothing is checked and only the show is refreshed.
                if (pdaData.HeadInfo != null && PInfo != null)
                {
                    var client = K3CloudInterface.GetK3CloudClient();

                    // 通过客户物料查物料
                    var filters = new List<QueryFilter>(){
                        new QueryFilter{ FieldKey = "FCustMatNo", Op = QueryType.Equals, Value = pdaData.CurOuterBoxInfo!.FMapNumber},
                        new QueryFilter{ FieldKey = "FCustomerId", Op = QueryType.Equals, Value = pdaData.HeadInfo.FCustId},
                        new QueryFilter{ FieldKey = "FEffective", Op = QueryType.Equals, Value = true},
                    };
                    // The group filter is added only when the notice carries a material group.
                    // Otherwise any effective mapping for this customer material and customer can
                    // match.
                    if (!pdaData.HeadInfo.IsMaterialGroupAllNull)
                    {
                        filters.Add(new QueryFilter
                        {
                            FieldKey = "F_asdf_BaseProperty_83g",
                            Op = QueryType.Equals,
                            Value = pdaData.HeadInfo.FMaterialGroup,
                        });
                    }
                    var queryBillData = new QueryBillParam()
                    {
                        FormId = "SAL_CustMatMapping",

                        FieldKeys = new List<string>(){
                            "FMaterialId.FMasterId AS FItemId",
                            "FMaterialId.FNumber AS FNumber",
                            "FMaterialId.FName AS FName",
                            "FCustMatNo",
                            "FCustMatName",
                            "FID AS FID",
                            "FEntity_FEntryID AS FEntryID",
                            "FMaterialId.FMasterId  AS FMaterialId",
                            "F_asdf_BaseProperty_83g",
                        },

                        Filters = filters
                    };
                    // The async query is blocked on with Result, because this method is
                    // synchronous.
                    var rets = client.QueryBillData(queryBillData).Result;
                    if (rets.Count <= 0)
                    {
                        // No effective mapping for this customer material and customer stops the
                        // scan.
                        throw Oops.Bah($"客户物料:{PInfo.FMapNumber},客户:{pdaData.HeadInfo.FCustNumber}没有找到对应的物料");
                    }

                    // 查源单数量
                    var saleOrderPage = ServiceProvider.GetService<K3CloudSalDeliveryNoticeService>()
                        .PageAsync(new()
                        {
                            MaterialIdNumber = rets[0]["FNumber"]?.ToString() ?? "",
                            BillNo = pdaData.HeadInfo.FBillNo,
                        }).Result;
                    // If the notice has no line for the mapped material, the header is cleared
                    // before the throw. ScanBarcode then reads the next scan as a bill number
                    // again.
                    if (!saleOrderPage.Items.Any())
                    {
                        var billNo = pdaData.HeadInfo.FBillNo;
                        pdaData.HeadInfo = null;
                        throw Oops.Bah($"发货通知单[{billNo}]没有物料[{rets[0]["FNumber"]}]");
                    }
                    // BillQty is the sum of SourceQty over the notice lines for this material. For
                    // example, lines of 600 and 400 give 1000.
                    decimal BillQty = saleOrderPage.Items.Sum(r => Convert.ToDecimal(r["SourceQty"]));

                    // 计算已扫描数量
                    var materialNumber = rets[0]["FNumber"]?.ToString() ?? "";
                    // Counts what is already packed for this bill and material: Normal barcodes
                    // whose parent package is still in Create status. Barcodes with no parent find
                    // no package in the join and fail the FBillNo filter, so they are not counted.
                    var boxByBills = Rep.Change<BarBarcode>().AsQueryable()
                    .LeftJoin<BarPackage>((t1, t2) => t1.ParentPackageId == t2.Id)
                    .Where((t1, t2) => t2.FBillNo == pdaData.HeadInfo.FBillNo)
                    .Where((t1, t2) => t1.MaterialNumber == materialNumber)
                    .Where((t1, t2) => t2.Status == PackageStatus.Create)
                    .Where((t1, t2) => t1.Status == BarcodeStatus.Normal);
                    // A barcode in unit "K" counts as Qty × 1000, and any other unit counts as
                    // Qty. For example, 0.5 K plus 200 of another unit gives 700.
                    var _boxByBillsQty = boxByBills.Sum((t1, t2) => t1.UnitName == "K" ? t1.Qty * 1000 : t1.Qty);

                    // 扫描数量 + 新增箱码的数量 <= 总数
                    if (_boxByBillsQty + PInfo.BoxQty > BillQty)
                    {
                        throw Oops.Bah($"装箱数量大于源单数量, 已装数量[{_boxByBillsQty}], 装箱数量[{PInfo.BoxQty}]");
                    }

                    PInfo.MaterialId = rets[0]["FItemId"]?.ToString() ?? "";
                    PInfo.MaterialNumber = rets[0]["FNumber"]?.ToString() ?? "";
                    PInfo.MaterialName = rets[0]["FName"]?.ToString() ?? "";
                    // BillQty is kept on the box. CheckBarcode uses the outer box's BillQty as its
                    // bill-level limit.
                    PInfo.BillQty = BillQty;
                }
            }
            catch (Exception ex)
            {
                PInfo = null;
                throw;
            }

            // Reached only when no exception was thrown. SelectFieldData and SelectLookupData
            // refresh once more after this.
            RefreshShow(tranId);
        }

        /// <summary>
        /// 删除条码
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        private async Task DeleteDataDelBarcode(long tranId, string valueKey)
        {
            var pdaData = GetPdaData(tranId);
            // An id that is not in the list gives null, and removing null leaves the list
            // unchanged. The inner box entry that holds this barcode is removed with it.
            var bar = pdaData.Barcodes.FirstOrDefault(r => r.Id == Convert.ToInt64(valueKey));
            pdaData.Barcodes.Remove(bar);
            pdaData.InnerBoxes.RemoveAll(x => bar != null && x.Barcode != null && x.Barcode.Id == bar.Id);
            // The current inner box's position is found again after removals. When no inner box is
            // current, IndexOf returns -1, and the index is set again when the next inner box is
            // scanned.
            pdaData.CurInnerBoxInfoIndex = pdaData.InnerBoxes.IndexOf(pdaData.CurInnerBoxInfo);
        }

        /// <summary>
        /// 确认提交保存
        /// </summary>
        /// <returns></returns>
        private async Task OnSumbit(long tranId)
        {
            var pdaData = GetPdaData(tranId);
            var pdaShow = GetPdaShow(tranId);

            // Persists the filled outer box. The barcode total must equal the box quantity
            // exactly, so a partly filled box cannot be submitted.
            if (pdaData.Barcodes.Count <= 0)
            {
                throw Oops.Bah($"没有可提交数据");
            }

            // Here "Pcs" counts as Qty and any other unit as Qty × 1000. For example, three "Pcs"
            // barcodes of 400 give 1200, which must equal a BoxQty of 1200.
            var totoalBarcodeQty = pdaData.Barcodes.Sum(r => r.UnitName == "Pcs" ? r.Qty : r.Qty * 1000);
            if (totoalBarcodeQty != pdaData.CurOuterBoxInfo!.BoxQty)
            {
                throw Oops.Bah($"每箱数量(PCS)为[{pdaData.CurOuterBoxInfo.BoxQty.ToString("0.###")}],提交总数量为[{totoalBarcodeQty.ToString("0.###")}]");
            }


            var packageService = ServiceProvider.GetService<BarPackageService>();
            var rep = ServiceProvider.GetService<SqlSugarRepository<BarPackage>>();

            // The package insert, log inserts and barcode updates below run in this unit of work
            // up to Commit. The finally block disposes it.
            var uow = rep.RootContext.CreateContext(rep.Context.Ado.IsNoTran());
            try
            {
                // 如果包装不存在, 则新建
                var outerPackage = await Rep.Change<BarPackage>()
                    .GetFirstAsync(r => r.PackageBarcode == pdaData.CurOuterBoxInfo.PackageNo && r.Status == PackageStatus.Create);
                if (outerPackage == null)
                {
                    // The new package is top level, with ParentPackageId 0 and ParentPackageIds
                    // "[0],". Its id comes from YitIdHelper, and its notice and customer fields
                    // are copied from the header.
                    outerPackage = new BarPackage()
                    {
                        Id = YitIdHelper.NextId(),
                        CreateTime = DateTime.Now,
                        CreateUserId = CurUserId,
                        CreateUserName = CurUserName,

                        Status = PackageStatus.Create,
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

                        PackageType = PackageType.OutBox,
                        PackageBarQty = pdaData.CurOuterBoxInfo.BoxQty,
                        PackageBarcode = pdaData.CurOuterBoxInfo.PackageNo,
                    };
                    await rep.InsertAsync(outerPackage);
                }

                // 装箱记录
                var logs = new List<BarPackageLog>();
                // One log is written per inner box that received a barcode. Inner boxes scanned
                // without a barcode are skipped.
                foreach (var inner in pdaData.InnerBoxes.Where(x => x.Barcode != null))
                {
                    logs.Add(new()
                    {
                        OpTranId = tranId,
                        PackageBarcode = outerPackage.PackageBarcode!,
                        PackageId = outerPackage.Id,
                        ParentPackage = outerPackage.PackageBarcode,
                        ParentPackageId = outerPackage.Id,
                        Barcode = inner.Barcode!.Barcode,
                        BarcodeId = inner.Barcode.Id,
                        LogType = PackageLogType.Create,
                    });

                    // Each barcode's Ex3 is set to its inner box number, so the inner box code is
                    // kept on the barcode record by the update below.
                    inner.Barcode.Ex3 = inner.PackageNo;
                }
                await rep.Change<BarPackageLog>().InsertRangeAsync(logs);

                await rep.Change<BarBarcode>().UpdateRangeAsync(pdaData.InnerBoxes.Where(x => x.Barcode != null).Select(x => x.Barcode!).ToList());


                // Commit comes before binding, so the package and logs are stored before
                // BindBarcodeAsync runs. The binding call is outside the unit of work.
                uow.Commit();

                // 绑定条码
                await packageService.BindBarcodeAsync(new()
                {
                    PackageId = outerPackage.Id,
                    BarcodeIds = pdaData.Barcodes.Select(X => X.Id).ToList(),
                });

                pdaShow.SubmitMessage = $"箱号[{outerPackage.PackageBarcode}]保存成功";

                // 保存用户配置
                await SetUserConfig(new ProjPdaAlnedorPackageViewDataConfig()
                {
                    Data = pdaData
                });
            }
            catch (Exception ex)
            {
                // Only the message is logged before the exception is rethrown unchanged.
                Logger.LogError(ex.Message);
                throw;
            }
            finally
            {
                uow?.Dispose();
            }
        }
        public override async Task ScanBarcode(long tranId, string barcode)
        {
            // Single entry point for scans. Each scan fills the first missing step and returns, so
            // one scan never advances more than one step.
            var pdaData = GetPdaData(tranId);

            // 加载通知单
            if (pdaData.HeadInfo is null)
            {
                // While no header is set, the scan is used as a bill number. A notice is selected
                // only when exactly one matches; with none or several, nothing changes.
                var list = await LookupQueryBillNo(tranId, barcode);
                if (list.Count == 1)
                {
                    await SelectLookupDataBillNo(tranId, list[0].Key!);
                }

                return;
            }

            // 获取外箱
            if (pdaData.CurOuterBoxInfo is null)
            {
                await SelectFieldDataOuterPackageNo(tranId, barcode);
                return;
            }

            // 获取内箱
            if (pdaData.CurInnerBoxInfo is null)
            {
                await SelectFieldDataInnerPackageNo(tranId, barcode);
                return;
            }

            // 获取条码
            var bar = await ServiceProvider.GetService<SqlSugarRepository<BarBarcode>>()
                .GetFirstAsync(r => r.Barcode == barcode && r.Status == BarcodeStatus.Normal);
            if (bar != null)
            {
                // 检查条码是否合法
                CheckBarcode(tranId, bar);

                // Clearing the current inner box makes the next scan an inner box. The barcode is
                // stored through the saved index, which still points at that box.
                pdaData.CurInnerBoxInfo = null;
                pdaData.InnerBoxes[pdaData.CurInnerBoxInfoIndex].Barcode = bar;

                pdaData.Barcodes.Add(bar);

                // Here "K" counts as Qty × 1000. For example, with BoxQty 1200, three 400-piece
                // barcodes reach 1200 and trigger the full-box message.
                decimal totoalBarcodeQty = pdaData.Barcodes.Sum(r => r.UnitName == "K" ? r.Qty * 1000 : r.Qty);
                if (totoalBarcodeQty >= pdaData.CurOuterBoxInfo.BoxQty)
                {
                    // A full box puts code 801 and the message into the response. Nothing is
                    // submitted here.
                    UnifyContext.Fill(new PdaExtrasRestfulResult<string>()
                    {
                        Code = 801,
                        Message = $"每箱数量[{pdaData.CurOuterBoxInfo.BoxQty}]已满箱",
                        Data = $"每箱数量[{pdaData.CurOuterBoxInfo.BoxQty}]已满箱",
                        Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
                    });
                }
            }
            else
            {
                throw Oops.Bah($"找不到条码[{barcode}]");
            }

            RefreshShow(tranId);
        }
        /// <summary>
        /// Validates one barcode against the session, the current boxes and the bill. It is
        /// virtual, so a derived model can replace the checks.
        /// </summary>
        protected virtual void CheckBarcode(long tranId, BarBarcode bar)
        {
            var pdaData = GetPdaData(tranId);

            if (pdaData.Barcodes.Any(r => r.Id == bar.Id))
            {
                throw Oops.Bah($"条码[{bar.Barcode}]已扫描");
            }

            // A barcode whose ParentPackageId is null or 0 is not in any package. Any other value
            // refuses it.
            if (!(bar.ParentPackageId == null || bar.ParentPackageId == 0))
            {
                throw Oops.Bah($"条码[{bar.Barcode}]已装箱");
            }

            if (!bar.IsInStock)
            {
                throw Oops.Bah($"条码[{bar.Barcode}]未入库");
            }

            if (pdaData.HeadInfo is null)
            {
                throw Oops.Bah("请先扫描收料通知单");
            }

            if (pdaData.CurOuterBoxInfo is null)
            {
                throw Oops.Bah("请先扫描外箱箱号");
            }

            if (pdaData.CurInnerBoxInfo is null)
            {
                throw Oops.Bah("请先扫描内箱箱号");
            }

            // MaterialNumber on the inner box is filled by ExplainCurInfo from the customer
            // material mapping.
            if (!pdaData.CurInnerBoxInfo.MaterialNumber.Equals(bar.MaterialNumber))
            {
                throw Oops.Bah($"条码[{bar.Barcode}]物料为{bar.MaterialNumber}与箱物料:{pdaData.CurInnerBoxInfo.MaterialNumber}不匹配");
            }

            // Each barcode must hold exactly one inner box's quantity in pieces. For example, 0.4
            // in a non-"Pcs" unit is 400, which must equal an inner BoxQty of 400.
            if (Convert.ToDecimal(bar.UnitName == "Pcs" ? bar.Qty : bar.Qty * 1000) != pdaData.CurInnerBoxInfo.BoxQty)
            {
                throw Oops.Bah($"条码数量与内箱数量不符(pcs): 每箱数量[{pdaData.CurInnerBoxInfo.BoxQty:0.####}], 条码数量[{Convert.ToDecimal(bar.UnitName == "Pcs" ? bar.Qty : bar.Qty * 1000):0.####}]");
            }

            // The session total plus this barcode must not pass the outer box quantity. For
            // example, 800 + 400 against 1200 is allowed, but 1200 + 400 is refused.
            if (Convert.ToDecimal(pdaData.Barcodes.Sum(r => r.UnitName == "Pcs" ? r.Qty : r.Qty * 1000)) + Convert.ToDecimal(bar.UnitName == "Pcs" ? bar.Qty : bar.Qty * 1000) > pdaData.CurOuterBoxInfo.BoxQty)
            {
                throw Oops.Bah($"条码总数量已超每箱数量(pcs)");
            }

            var materialNumber = pdaData.CurOuterBoxInfo.MaterialNumber;

            // 获取当前发货通知单物料的数量, 已扫描数量
            var boxByBills = Rep.Change<BarBarcode>().AsQueryable()
                    .LeftJoin<BarPackage>((t1, t2) => t1.ParentPackageId == t2.Id)
                    .Where((t1, t2) => t2.FBillNo == pdaData.HeadInfo.FBillNo)
                    .Where((t1, t2) => t1.MaterialNumber == materialNumber)
                    .Where((t1, t2) => t2.Status == PackageStatus.Create)
                    .Where((t1, t2) => t1.Status == BarcodeStatus.Normal);
            var _boxByBillsQty = boxByBills.Sum((t1, t2) => t1.UnitName == "K" ? t1.Qty * 1000 : t1.Qty);

            var _scanedQty = pdaData.Barcodes.Sum(r => r.UnitName == "K" ? r.Qty * 1000 : r.Qty);
            var _barQty = bar.UnitName == "K" ? bar.Qty * 1000 : bar.Qty;
            // 扫描数量 + 新增箱码的数量 <= 总数
            if (_boxByBillsQty + _scanedQty + _barQty > pdaData.CurOuterBoxInfo.BillQty)
            {
                throw Oops.Bah($"扫描数量数大于源单数量, 已扫描[{_boxByBillsQty + _scanedQty}], 条码数量[{_barQty}], 源单数量[{pdaData.CurOuterBoxInfo.BillQty}]");
            }
        }

        /// <summary>
        /// 查表查询
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupKey"></param>
        /// <param name="lookupValue"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override async Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
        {
            // Only the bill number field supports lookup. Any other key throws
            // NotImplementedException.
            if (lookupKey == "sources.billNo")
            {
                return await LookupQueryBillNo(tranId, lookupValue);
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// 选择查表数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupKey">Key</param>
        /// <param name="valueKey">选择的Key</param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override async Task SelectLookupData(long tranId, string lookupKey, string valueKey)
        {
            // sources.billNo selects a notice by FID. sources.billNoRepeat selects one of several
            // matching parse rules by rule id.
            switch (lookupKey)
            {
                case "sources.billNoRepeat":
                    await SelectLookupDataBillNoRepeat(tranId, valueKey);
                    break;
                case "sources.billNo":
                    await SelectLookupDataBillNo(tranId, valueKey);
                    break;

                default:
                    throw new NotImplementedException();
            }

            RefreshShow(tranId);
        }

        /// <summary>
        /// 选择字段数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldKey">Key</param>
        /// <param name="fieldValue">值</param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            // Routes typed field values. The outer and inner box keys run the same handlers as
            // scanning; SetCustShortName is not one of the schema columns.
            switch (fieldKey)
            {
                case "SetCustShortName":
                    await SelectFieldDataSetCustShortName(tranId, fieldValue);
                    break;
                case "sources.outerPackageNo":
                    await SelectFieldDataOuterPackageNo(tranId, fieldValue);
                    break;
                case "sources.innerPackageNo":
                    await SelectFieldDataInnerPackageNo(tranId, fieldValue);
                    break;
                default:
                    throw new NotImplementedException();
            }

            RefreshShow(tranId);
        }

        /// <summary>
        /// 删除单据数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="dataKey">数据Key</param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override async Task DeleteData(long tranId, string dataKey, string valueKey)
        {
            switch (dataKey)
            {
                // Removes one scanned barcode by its id, together with the inner box entry that
                // holds it.
                case "delBarcode":
                    await DeleteDataDelBarcode(tranId, valueKey);
                    break;
                default:
                    throw new NotImplementedException();
            }

            RefreshShow(tranId);
        }

        /// <summary>
        /// 提交数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="submitKey">提交的key</param>
        /// <param name="submitData"></param>
        /// <param name="isRepeat"></param>
        /// <returns></returns>
        public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            // Every submit goes to OnSumbit; submitKey, submitData and isRepeat are not read.
            await OnSumbit(tranId);
        }

        /// <summary>
        /// 提交数据返回数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="submitKey"></param>
        /// <param name="submitData"></param>
        /// <param name="isRepeat"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            // This model supports only Submit, not submissions that return data.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Holds the whole data object for saving as user config. OnSumbit writes it, and
        /// BillDataInitialization reads it back.
        /// </summary>
        public class ProjPdaAlnedorPackageViewDataConfig : IModelUserConfig
        {
            public ProjPdaAlnedorPackageViewData Data { get; set; }
        }
    }
}
