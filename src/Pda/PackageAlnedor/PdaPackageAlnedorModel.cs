/*
 * Runs a handheld packing session for one box. Each transaction id (tranId) has its own
 * PdaPackageAlnedorData: the scan, select and submit handlers change it, and RefreshShow copies it
 * into the PdaPackageAlnedorShow sent to the device. In In status, the first scanned barcode
 * triggers an ERP material query that sets the box quantity, the check flags, the code rule and
 * the print template; every later barcode must match that first one. Submit either creates a
 * package or reuses a scanned one, then binds the barcodes to it. SubmitReturnData renders the
 * package label as PNG images or sends it to a server printer.
 */
using Admin.NET.Core;
using Furion;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Furion.UnifyResult;
using Mapster;
using Microsoft.AspNetCore.Http;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Barcode;
using Lanvirex.Application.Pda.Barcode.Dto;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.Package.Data;
using Lanvirex.Application.Pda.PackageEx.Dto;
using Lanvirex.Application.Proj.Dto;
using Lanvirex.Application.Service;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Service.Pda.SplitBarcode.Dto;
using Lanvirex.Application.Service.Proj;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Pda.PackageAlnedor
{
    public class PdaPackageAlnedorModel : PdaModelBillBase<PdaPackageAlnedorShow, PdaPackageAlnedorData>
    {
        /// <summary>
        /// Rule key compared with the ERP rule field. On a match, Submit takes the package number
        /// from the queryHqUid call instead of a SysCodeRule, and this text itself is stored as the
        /// codeRule cell.
        /// </summary>
        private const string 华勤模板 = "HN_HQ一码到底_外";
        public override string Key { get; } = "PackageAlnedor";
        public override IPdaSchema BillSchema { get; } = new PdaPackageAlnedorSchema();
        /// <summary>
        /// Each access calls App.GetService again, so the instance depends on how the service is
        /// registered.
        /// </summary>
        private BarPackageService PackageService => App.GetService<BarPackageService>(ServiceProvider);
        private BarBarcodeService BarcodeService => App.GetService<BarBarcodeService>(ServiceProvider);
        private SqlSugarRepository<BarBarcode> BarcodeRep => App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);
        private K3CloudInterface K3CloudInterface => App.GetService<K3CloudInterface>(ServiceProvider);

        public PdaPackageAlnedorModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Fills the shared schema's two select columns with enabled BarPackage code rules and with
        /// the report templates under the fixed FuncKey. Each option is keyed by the id as text and
        /// shows the name. Clear runs first so that a repeated call does not add the same keys
        /// again.
        /// </summary>
        public override void Initialization()
        {
            var schema = (PdaPackageAlnedorSchema)BillSchema;

            // 生成规则选项初始化
            var rules = BarcodeRep.Change<SysCodeRule>().GetList(u => u.EntityName == "BarPackage" && u.IsForbid == false);
            var codeRuleCell = schema.BillCells.Find(r => r.Fieldname == "codeRule");
            codeRuleCell.Options.Clear();
            rules.ForEach(r =>
            {
                codeRuleCell.Options.Add(r.Id.ToString() ?? "", r.Name);
            });

            // 模板选项初始化
            var templates = BarcodeRep.Change<SysReportTemplate>().GetList(u => u.FuncKey == "/proj/ProjAlnedorBarPackage/一码到底/一码到底");
            var templateCell = schema.BillCells.Find(r => r.Fieldname == "template");
            templateCell.Options.Clear();
            templates.ForEach(r =>
            {
                templateCell.Options.Add(r.Id.ToString() ?? "", r.Name);
            });
        }

        /// <summary>
        /// Rebuilds the show object from the session data on every call, so the handlers only
        /// change data and then call this. The barcode list and the bill cells are cleared and
        /// copied again rather than merged, so a barcode removed from data also disappears from the
        /// display.
        /// </summary>
        public override void RefreshShow(long tranId)
        {
            var data = this.GetPdaData(tranId);
            var show = this.GetPdaShow(tranId);
            show.IsNew = data.IsNew;
            // In maps to "1", Out to "2" and any other status to "0"; SelectFieldDataStatus parses
            // "1" and "2" back.
            show.Status = data.Status == PdaPackageExStatus.In ? "1" : (data.Status == PdaPackageExStatus.Out ? "2" : "0");
            show.PackageNo = data.Package?.PackageBarcode;
            show.Barcodes.Clear();
            data.Barcodes.ForEach(r =>
            {
                show.Barcodes.Add(new PdaPackageData.PdaPackageDataBarcodeInfo
                {
                    BarcodeId = r.Id,
                    Title = r.Barcode,
                    Label = $"{r.MaterialNumber}, 数量: {r.Qty:0.###}",
                    Value = r.MaterialName,
                    Qty = r.Qty,
                });
            });
            show.BillCells.Clear();
            foreach (var item in data.BillCells)
                show.BillCells.Add(item.Key, item.Value);

            // 计算整箱数量
            if (data.Check != null)
            {
                // Written after the cell copy, so it overrides any boxQty taken from
                // data.BillCells; this happens only once a material check has been set.
                show.BillCells["boxQty"] = data.Check.BoxQty.ToString("0.###");
            }
        }

        /// <summary>
        /// The option lists are rebuilt for each session and copied into SchemaOptions.
        /// SetPdaPackageAlnedorMaterialCheck matches the ERP names against these copies, not
        /// against the shared schema.
        /// </summary>
        public override void BillDataInitialization(IPdaData pdaData, bool isNotReset)
        {
            var data = this.GetPdaData(pdaData.TranId);
            var schema = (PdaPackageAlnedorSchema)BillSchema;

            // 生成规则选项初始化
            var rules = BarcodeRep.Change<SysCodeRule>().GetList(u => u.EntityName == "BarPackage" && u.IsForbid == false);
            var codeRuleCell = schema.BillCells.Find(r => r.Fieldname == "codeRule");
            // A new dictionary is built for each session. Assigning by index replaces any earlier
            // options for this field instead of adding to them.
            var codeRuleOptions = new Dictionary<string, string>();
            rules.ForEach(r =>
            {
                codeRuleOptions.Add(r.Id.ToString() ?? "", r.Name);
            });
            data.SchemaOptions[codeRuleCell.Fieldname] = codeRuleOptions;

            // 模板选项初始化
            var templates = BarcodeRep.Change<SysReportTemplate>().GetList(u => u.FuncKey == "/proj/ProjAlnedorBarPackage/一码到底/一码到底");
            var templateCell = schema.BillCells.Find(r => r.Fieldname == "template");
            var templateOptions = new Dictionary<string, string>();
            templates.ForEach(r =>
            {
                templateOptions.Add(r.Id.ToString() ?? "", r.Name);
            });
            data.SchemaOptions[templateCell.Fieldname] = templateOptions;

            // IsNew always starts true here; the saved config below restores bill cells only,
            // never IsNew.
            data.IsNew = true;
            // 初始化数据
            var config = GetUserConfig<PdaPackageAlnedorModelUserConfig>().Result;
            if (config != null)
            {
                // When a config exists, its cells replace the current ones entirely; with no
                // config the cells stay as they were.
                data.BillCells.Clear();
                foreach (var item in config.Data.BillCells)
                    data.BillCells.Add(item.Key, item.Value);
            }

            RefreshShow(pdaData.TranId);
        }

        private Task SelectFieldDataStatus(long tranId, string fieldValue)
        {
            var data = GetPdaData(tranId);
            // Only "1" and "2" are accepted; any other value throws ArgumentOutOfRangeException
            // and leaves Status unchanged.
            data.Status = fieldValue switch
            {
                "1" => PdaPackageExStatus.In,
                "2" => PdaPackageExStatus.Out,
                _ => throw new ArgumentOutOfRangeException(nameof(fieldValue))
            };
            return Task.CompletedTask;
        }

        private Task SelectFieldDataIsNew(long tranId, string fieldValue)
        {
            var data = GetPdaData(tranId);
            // The new-box choice can change only while the session is empty, with no barcodes and
            // no package, because that choice decides how the next scan is read.
            if (data.Barcodes.Count > 0)
            {
                throw Oops.Bah("已有条码明细,不能更改是否生成新箱");
            }
            if (data.Package != null)
            {
                throw Oops.Bah("已有箱码,不能更改是否生成新箱");
            }
            // bool.TryParse accepts "true" or "false" in any letter case; any other text is
            // rejected.
            if (!bool.TryParse(fieldValue, out var isNew))
            {
                throw Oops.Bah("转换bool类型出错");
            }
            data.IsNew = isNew;
            return Task.CompletedTask;
        }

        private Task SelectFieldDataDelBarcode(long tranId, string fieldValue)
        {
            var data = GetPdaData(tranId);
            // fieldValue is the barcode Id as text, and long.Parse throws on non-numeric input.
            // Only the in-memory list changes; nothing is written to the database.
            var barcodeId = long.Parse(fieldValue);
            var myBarcode = data.Barcodes.FirstOrDefault(r => r.Id == barcodeId);
            if (myBarcode == null)
                throw Oops.Bah("箱内没找到条码");
            data.Barcodes.Remove(myBarcode);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reads the scanned text according to session state. In existing-box mode with no package
        /// yet, it is a package barcode; otherwise it is an item barcode, added in In status or
        /// removed in Out status. When no branch applies, the scan only refreshes the display.
        /// </summary>
        public override async Task ScanBarcode(long tranId, string barcode)
        {
            var pdaData = GetPdaData(tranId);
            if (!pdaData.IsNew && pdaData.Package == null)
            {
                var package = await PackageService.GetPackageByPackageBarcode(new GetPackageByPackageBarcodeInput { PackageBarcode = barcode });
                if (package == null)
                {
                    throw Oops.Bah("未找到箱码");
                }
                pdaData.Package = package;
                // Loads the package's current contents, leaving out barcodes with status 出库 and
                // soft-deleted ones.
                var barcodes = await BarcodeRep.GetListAsync(r => r.ParentPackageId == package.Id && r.Status != BarcodeStatus.出库 && !r.IsDelete);
                if (barcodes.Count > 0)
                {
                    foreach (var item in barcodes)
                        pdaData.Barcodes.Add(item);

                    // The first loaded barcode decides the material check; an empty package leaves
                    // Check unchanged.
                    await SetPdaPackageAlnedorMaterialCheck(tranId, barcodes[0]);
                }
            }
            else if (pdaData.Status == PdaPackageExStatus.In)
            {
                // 找条码信息
                var barBarcode = await BarcodeService.GetBarcodeAsync(barcode);
                if (barBarcode == null)
                {
                    throw Oops.Bah("没找到条码: " + barcode);
                }
                if (pdaData.Barcodes.Exists(r => r.Id == barBarcode.Id))
                {
                    throw Oops.Bah("条码已在箱");
                }
                // A barcode already bound to a package is refused; both null and 0 count as
                // unbound.
                if (barBarcode.ParentPackageId != null && barBarcode.ParentPackageId != 0)
                {
                    var pk = await PackageService.GetAsync(new IdInput { Id = barBarcode.ParentPackageId });
                    throw Oops.Bah("条码已在其它箱: " + pk.PackageBarcode);
                }

                // Only the first barcode of a box loads the ERP check. It runs before the checks
                // below so that pdaData.Check holds this material's limits. If it throws, the
                // barcode is not added and Check stays a fresh default object.
                if (pdaData.Barcodes.Count <= 0)
                {
                    // 设置物料装箱规则
                    await SetPdaPackageAlnedorMaterialCheck(tranId, barBarcode);
                }

                // 检测物料编码是否一样
                if (pdaData.Barcodes.Count > 0)
                {
                    // Each later barcode is compared with the first one in the box: same material
                    // number, same produce date when that check is on, and the same in-stock
                    // state.
                    var materialNo = pdaData.Barcodes.First().MaterialNumber;
                    if (materialNo != barBarcode.MaterialNumber)
                    {
                        throw Oops.Bah($"扫描条码与已扫物料不一致, 条码[{barcode}], 已扫物料[{materialNo}], 条码物料[{barBarcode.MaterialNumber}]");
                    }

                    // 检测生产日期
                    if (pdaData.Check.IsCheckProductData)
                    {
                        if (pdaData.Barcodes[0].ProduceDate != barBarcode.ProduceDate)
                        {
                            throw Oops.Bah("物料[" + barBarcode.MaterialNumber + "]开启了生产日期校验控制, 扫描条码的生产日期与已扫条码生产日期不一致");
                        }
                    }

                    // 入库校验
                    if (pdaData.Barcodes[0].IsInStock != barBarcode.IsInStock)
                    {
                        throw Oops.Bah($"条码[{barcode}],入库状态为[{(barBarcode.IsInStock ? "已入库" : "未入库")}]与已扫描条码入库状态不一致");
                    }
                }

                // 装箱数量校验
                if (pdaData.Barcodes.Sum(r => r.Qty * 1000) + barBarcode.Qty * 1000 > pdaData.Check.BoxQty)
                {
                    // Quantities are multiplied by 1000 before the comparison with BoxQty. With
                    // BoxQty 3000, 2 already scanned and a new barcode of 1.5, the total is 3500,
                    // which is over 3000, so the barcode is rejected. The message shows the
                    // unscaled sums.
                    throw Oops.Bah($"物料[{barBarcode.MaterialNumber}]每箱零件数pcs是[{pdaData.Check.BoxQty}], 已扫描数量[{pdaData.Barcodes.Sum(r => r.Qty)}], 扫描条码数量[{barBarcode.Qty}]");
                }

                // 检查 有设备测试
                if (pdaData.Check.IsCheckDevice && barBarcode.InspectionDataStatus != "合格")
                {
                    // Only the exact text 合格 passes; null or any other result fails when device
                    // checking is on.
                    throw Oops.Bah("条码[" + barcode + "],开启了设备检测, 但条码电测检验结果不通过或未检验");
                }

                // 要求先装箱后入库
                if (pdaData.Check.IsFirstBox && barBarcode.IsInStock)
                {
                    throw Oops.Bah("物料[" + barBarcode.MaterialNumber + "]开启了先装箱后入库校验, 扫描条码的已入库");
                }

                // Added only after every check passes, so a rejected scan leaves the list
                // unchanged.
                pdaData.Barcodes.Add(barBarcode);

                // 装满整箱自动提交
                if (pdaData.Barcodes.Sum(r => r.Qty * 1000) == pdaData.Check.BoxQty)
                {
                    // The scaled sum equals BoxQty exactly, so Submit runs with isRepeat false and
                    // its short-box prompt cannot trigger. If Submit throws, this barcode stays in
                    // the list.
                    UnifyContext.Fill(new PdaExtrasRestfulResult<object>() { Code = 999, Data = null });
                    await Submit(tranId, "", null, false);
                }
            }
            else if (pdaData.Status == PdaPackageExStatus.Out)
            {
                // 找条码信息
                var barBarcode = pdaData.Barcodes.FirstOrDefault(r => r.Barcode == barcode);
                if (barBarcode == null)
                {
                    throw Oops.Bah("没找到条码: " + barcode);
                }
                // Removal goes through the id-based handler, using the id of the row matched by
                // text.
                await SelectFieldDataDelBarcode(tranId, barBarcode.Id.ToString() ?? "");
            }

            // Reached only when nothing above threw.
            RefreshShow(tranId);
        }

        /// <summary>
        /// Queries the ERP material form for exactly one material with FDocumentStatus "C" and the
        /// barcode's material number. It then builds the session Check and maps the ERP rule and
        /// template names to option ids; the rule is mapped only for new boxes.
        /// </summary>
        private async Task SetPdaPackageAlnedorMaterialCheck(long tranId, BarBarcode barBarcode)
        {
            var pdaData = GetPdaData(tranId);
            // Check is reset first, so a failed lookup does not keep the limits of a previous
            // material.
            pdaData.Check = new PdaPackageAlnedorMaterialCheck();

            // 根据物料检验装箱明细
            var list = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
            {
                FormId = "BD_MATERIAL",
                FieldKeys = new List<string> { "FNumber", "F_asdf_Integer1", "F_asdf_Text_dvn", "F_asdf_Text_w5c", "F_asdf_Combo_apv", "F_asdf_Combo_qtr1", "F_asdf_Combo_qtr2" },
                Filters = new List<QueryFilter>
                {
                    new QueryFilter("FDocumentStatus", QueryType.Equals, "C"),
                    new QueryFilter("FMATERIALID", QueryType.Equals, "#FMasterId"),
                    new QueryFilter("FNumber", QueryType.Equals, barBarcode.MaterialNumber)
                }
            });
            // Both zero matches and several matches stop the scan.
            if (list.Count <= 0)
            {
                throw Oops.Bah("物料编码[" + barBarcode.MaterialNumber + "]在Erp没找到对应的物料");
            }
            if (list.Count > 1)
            {
                throw Oops.Bah("物料编码[" + barBarcode.MaterialNumber + "]在Erp找到了多个物料");
            }
            // 取规则
            var ruleKey = list[0]["F_asdf_Text_dvn"]?.ToString() ?? "";
            if (string.IsNullOrEmpty(ruleKey))
            {
                throw Oops.Bah("Erp物料[" + barBarcode.MaterialNumber + "]没有维护客户外箱条码规则");
            }

            var templateKey = list[0]["F_asdf_Text_w5c"]?.ToString() ?? "";
            if (string.IsNullOrEmpty(templateKey))
            {
                throw Oops.Bah("Erp物料[" + barBarcode.MaterialNumber + "]没有维护客户外箱条码模板");
            }

            // A missing value converts to 0, which the next check rejects; non-numeric text makes
            // Convert.ToDecimal throw.
            var boxQty = Convert.ToDecimal(list[0]["F_asdf_Integer1"]);
            if (boxQty <= 0)
            {
                throw Oops.Bah("Erp物料[" + barBarcode.MaterialNumber + "]没有维护每箱零件数量pcs");
            }

            // Each flag is on only when its ERP field text is exactly "1"; a missing field or any
            // other value turns it off.
            pdaData.Check = new PdaPackageAlnedorMaterialCheck
            {
                BoxQty = boxQty,
                IsCheckProductData = (list[0]["F_asdf_Combo_apv"]?.ToString() ?? "") == "1",
                IsCheckDevice = (list[0]["F_asdf_Combo_qtr1"]?.ToString() ?? "") == "1",
                IsFirstBox = (list[0]["F_asdf_Combo_qtr2"]?.ToString() ?? "") == "1",
            };

            // 仅在生成新箱时转换规则
            var schema = (PdaPackageAlnedorSchema)BillSchema;
            // An existing package already has its number, so only the template is mapped for it.
            if (pdaData.IsNew)
            {
                // 条码规则检测
                var codeRuleCell = schema.BillCells.Find(r => r.Fieldname == "codeRule");
                // The 华勤模板 key skips the option lookup and is stored as is, which is the value
                // Submit tests for.
                if (ruleKey == 华勤模板)
                {
                    pdaData.BillCells["codeRule"] = 华勤模板;
                }
                else
                {
                    // When no name matches, FirstOrDefault over the pairs returns a default pair
                    // with a null Key, which is what the next check tests. If names repeat, the
                    // first entry wins.
                    var nameKv = pdaData.SchemaOptions[codeRuleCell.Fieldname].FirstOrDefault(r => r.Value == ruleKey);
                    if (nameKv.Key == null)
                    {
                        throw Oops.Bah("Erp配置的规则[" + ruleKey + "], 在系统没有找到");
                    }
                    pdaData.BillCells["codeRule"] = nameKv.Key;
                }
            }

            // 模板检测
            var templateCell = schema.BillCells.Find(r => r.Fieldname == "template");
            var tempNameKv = pdaData.SchemaOptions[templateCell.Fieldname].FirstOrDefault(r => r.Value == templateKey);
            if (tempNameKv.Key == null)
            {
                throw Oops.Bah("Erp配置的模板[" + templateKey + "], 在系统没有找到");
            }
            // Stored as the template id in text form; SubmitReturnData turns it back into a number
            // with Convert.ToInt64.
            pdaData.BillCells["template"] = tempNameKv.Key;
        }

        /// <summary>
        /// Dispatches field edits from the device. codeRule and template are stored as given,
        /// without checking them against the options, and unknown keys change nothing. The display
        /// is refreshed only if the handler does not throw.
        /// </summary>
        public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            switch (fieldKey)
            {
                case "Status":
                    await SelectFieldDataStatus(tranId, fieldValue);
                    break;
                case "IsNew":
                    await SelectFieldDataIsNew(tranId, fieldValue);
                    break;
                case "DelBarcode":
                    await SelectFieldDataDelBarcode(tranId, fieldValue);
                    break;
                case "codeRule":
                case "template":
                    GetPdaData(tranId).BillCells[fieldKey] = fieldValue;
                    break;
                default:
                    break;
            }
            RefreshShow(tranId);
        }

        /// <summary>
        /// Validates the box, creates a package in new-box mode, binds the scanned barcodes inside
        /// a unit of work, then saves the session as user config. With isRepeat false a short box
        /// only returns a 999 prompt and saves nothing; a call with isRepeat true skips that
        /// prompt.
        /// </summary>
        public override async Task Submit(long tranId, string submitKey, object? submitData, bool isRepeat)
        {
            var pdaData = this.GetPdaData(tranId);
            var packageService = App.GetService<BarPackageService>(ServiceProvider);

            // The empty-box rule applies only in In status.
            if (pdaData.Status == PdaPackageExStatus.In)
            {
                if (pdaData.Barcodes.Count <= 0)
                    throw Oops.Bah("请扫描数据进行提交");
            }

            if (!pdaData.IsNew && pdaData.Package == null)
            {
                throw Oops.Bah("请先扫描箱码, 或选择生成新箱");
            }

            // 整箱结合检验
            if (pdaData.Barcodes.Sum(r => r.Qty * 1000) > pdaData.Check.BoxQty)
            {
                throw Oops.Bah("条码总数量超过每箱零件数PCS");
            }
            if (!isRepeat)
            {
                // Example: with BoxQty 3000 and barcodes totalling 2.5, the scaled sum is 2500,
                // below 3000, so a first submit stops here with the prompt.
                if (pdaData.Barcodes.Sum(r => r.Qty * 1000) < pdaData.Check.BoxQty)
                {
                    UnifyContext.Fill(new PdaExtrasRestfulResult<string>() { Code = 999, Data = "装箱不足整箱，请确认是否为尾数箱" });
                    return;
                }
            }

            // Package creation and binding happen after this context is created. Commit is reached
            // only when the bind succeeds.
            using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

            if (pdaData.Package == null && pdaData.IsNew)
            {
                // 补充完善
                var ruleKey = GetDictionaryValue("codeRule", pdaData.BillCells);
                // Mapster fills the new package from the first barcode's fields; the lines below
                // then overwrite the key fields.
                var newPackage = pdaData.Barcodes[0].Adapt<BarPackage>();
                newPackage.CreateTime = DateTime.Now;

                if (ruleKey == 华勤模板)
                {
                    // 调用规则生成
                    var queryHqUidTask = App.GetService<ProjAlnedorApiService>(ServiceProvider).RequestUrl<ProjAlnedorQueryHqUidDto>("queryHqUid", new ProjAlnedorQueryHqUidInput { BarcodeType = "外箱", BarcodeNumber = 1 });
                    // Requests one outer-box UID and uses the first entry returned; an empty list
                    // is refused. .Result blocks until the request completes.
                    if (queryHqUidTask.Result.HQUIDLIST.Count <= 0)
                    {
                        throw Oops.Bah("调用华勤接口获取内箱条码失败");
                    }
                    newPackage.PackageBarcode = queryHqUidTask.Result.HQUIDLIST[0].HQUID;
                }
                else
                {
                    var sysCodeRuleService = App.GetService<SysCodeRuleService>(ServiceProvider);
                    // ruleKey holds a SysCodeRule id as text; an empty or non-numeric value makes
                    // Convert.ToInt64 throw.
                    var item = await sysCodeRuleService.GetAsync(new IdInput { Id = Convert.ToInt64(ruleKey) });

                    // 生成单码
                    newPackage.PackageBarcode = await sysCodeRuleService.GenerateNoAsync(item, newPackage);
                }

                // These fields are set after GenerateNoAsync received newPackage, so the generator
                // sees the values mapped from the barcode for them. Qty is the plain unscaled sum,
                // for example 1.5 + 1.5 = 3.
                newPackage.Id = Yitter.IdGenerator.YitIdHelper.NextId();
                newPackage.Memo = "三码合一装箱";
                newPackage.PackageType = PackageType.正常箱;
                newPackage.Qty = pdaData.Barcodes.Sum(r => r.Qty);
                // The package is created through the build service, then read back by the returned
                // BuildTranId so that the session holds the stored row.
                var buildTranId = await PackageService.AlnedorBuildPackageEmpty(new BuildPackageEmptyInput
                {
                    PackageCount = 1,
                    Package = newPackage,
                });
                var package = await Rep.Change<BarPackage>().GetFirstAsync(r => r.BuildTranId == buildTranId);
                pdaData.Package = package;

                // 更新生产日期
                var productData = pdaData.Check.IsCheckProductData ? pdaData.Barcodes[0].ProduceDate : DateTime.Now.Date;
                await Rep.Change<BarPackage>().Context.Updateable<BarPackage>()
                    .SetColumns(r => r.ProduceDate == productData)
                    .Where(r => r.Id == package.Id)
                    .ExecuteCommandAsync();
            }

            try
            {
                // Placed inside the try so that a missing package also goes through the reset and
                // refresh below.
                if (pdaData.Package == null)
                    throw Oops.Bah("请先扫描箱码, 或选择生成新箱");
                await packageService.BindBarcodeAsync(new BarPackageBindBarcodeInput
                {
                    BarcodeIds = pdaData.Barcodes.Select(r => r.Id).ToList(),
                    PackageId = pdaData.Package.Id
                });
                // Marked as submitted before Commit; if Commit throws, the catch still runs.
                pdaData.IsSubmit = true;
                uow.Commit();
            }
            catch (Exception)
            {
                // In new-box mode the package reference is dropped on failure, so the next submit
                // creates a package again; a scanned existing package is kept.
                if (pdaData.IsNew)
                {
                    pdaData.Package = null;
                }
                throw;
            }
            finally
            {
                // The display refreshes on both success and failure. The short-box return above
                // happens before this block and does not refresh.
                RefreshShow(tranId);
            }

            // Saved only after a successful bind; BillDataInitialization reads it back to prefill
            // the next session's cells.
            await SetUserConfig(new PdaPackageAlnedorModelUserConfig { Data = pdaData });
        }

        private string GetDictionaryValue(string key, Dictionary<string, string> dictionary)
        {
            // Returns "" when the key is missing or its value is null, and never returns null.
            if (!dictionary.TryGetValue(key, out var value))
            {
                return "";
            }
            return value ?? "";
        }

        /// <summary>
        /// Only submitKey "print" does work; other keys return an empty list. pdaData.Package must
        /// already be set by scanning a box or by a completed Submit, and submitData must be JSON
        /// text for PdaPrintInfo.
        /// </summary>
        public override async Task<object> SubmitReturnData(long tranId, string submitKey, object? submitData, bool isRepeat)
        {
            if (submitKey != "print")
            {
                return new List<string>();
            }
            var pdaData = this.GetPdaData(tranId);
            var reportTemplateService = App.GetService<SysReportTemplateService>(ServiceProvider);

            var template = GetDictionaryValue("template", pdaData.BillCells);

            if (string.IsNullOrEmpty(template))
                throw Oops.Bah(L.Text["请先选择模板"]);

            var printInfo = JsonConvert.DeserializeObject<PdaPrintInfo>(submitData?.ToString() ?? "");
            // The report is built for this one package id. The print counter below is updated
            // before any rendering or sending, whatever the print type.
            var report = await reportTemplateService.GetReport(Convert.ToInt64(template), typeof(BarPackageService).AssemblyQualifiedName, new List<string> { pdaData.Package.Id.ToString() ?? "" });

            // 增加打印次数
            await Rep.Change<BarPackage>().Context.Updateable<BarPackage>()
                .SetColumns(r => new BarPackage
                {
                    PrintedQty = r.PrintedQty + 1,
                    LastPrintTime = DateTime.Now,
                    LastPrintUserId = CurUserId,
                    LastPrintUserName = CurUserName,
                })
                .Where(r => r.Id == pdaData.Package.Id)
                .ExecuteCommandAsync();

            // Ble returns images to the device. Server sends the report to a server printer, then
            // jumps to the PrintService case to return its success text; PrintService alone
            // returns that text without printing here. Any other type throws.
            switch (printInfo.PrintType)
            {
                case PdaPrintType.Ble:
                    return await PrintBle(tranId, report, printInfo);
                case PdaPrintType.Server:
                    await PrintService(tranId, report, printInfo);
                    goto case PdaPrintType.PrintService;
                case PdaPrintType.PrintService:
                    return L.Text["打印成功"];
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Renders the report, then exports each rendered page separately as PNG at printInfo.Dpi,
        /// or 0 when Dpi is null. Each image goes through PdaHelper.GetBitmapData and is
        /// base64-encoded, giving one string per page in page order.
        /// </summary>
        private async Task<object> PrintBle(long tranId, StiReport report, PdaPrintInfo printInfo)
        {
            await report.RenderAsync();
            var list = new List<string>();

            var service = new StiPngExportService();
            for (var i = 0; i < report.RenderedPages.Count; ++i)
            {
                var stream = new MemoryStream();
                // StiPagesRange takes 1-based page numbers, which is why the index is i + 1.
                var settings = new StiPngExportSettings { PageRange = new StiPagesRange(i + 1), ImageResolution = printInfo.Dpi ?? 0 };
                service.ExportImage(report, stream, settings);

                stream.Seek(0, SeekOrigin.Begin);
                var dataImg = Convert.ToBase64String(PdaHelper.GetBitmapData(stream.ToArray()));

                list.Add(dataImg);
            }
            return list;
        }

        private Task PrintService(long tranId, StiReport report, PdaPrintInfo printInfo)
        {
            // Sends one copy to the printer named in printInfo, calls Prints directly, and returns
            // a completed task.
            var printService = App.GetService<PdaServerPrintService>(ServiceProvider);
            printService.Prints(new List<PdaReportPrintInfo>
            {
                new PdaReportPrintInfo
                {
                    Report = report,
                    PrintName = printInfo.PrintName,
                    Count = 1,
                },
            });

            return Task.CompletedTask;
        }

        /// <summary>
        /// Three columns in a fixed order: two editable selects whose options are filled at
        /// runtime, and a read-only boxQty cell that RefreshShow writes.
        /// </summary>
        public class PdaPackageAlnedorSchema : IPdaSchema
        {
            public List<PdaColumn> BillCells { get; } = new List<PdaColumn>()
            {
                new PdaColumn { Fieldname = "codeRule", Caption = L.Text["箱码生成规则"], Type = "select", Readonly = false, IsShow = true, Options = new(), FieldDataKey="codeRule" },
                new PdaColumn { Fieldname = "template", Caption = L.Text["选择打印模板"], Type = "select", Readonly = false, IsShow = true, Options = new(), FieldDataKey="template" },
                new PdaColumn { Fieldname = "boxQty", Caption = L.Text["整箱数量"], Type = "string", Readonly = true, IsShow = true, Options = new(), FieldDataKey="boxQty" },
            };
        }

        public class PdaPackageAlnedorModelUserConfig : IModelUserConfig
        {
            /// <summary>
            /// Holds the whole session data; Submit stores it, and BillDataInitialization copies
            /// back only its BillCells.
            /// </summary>
            public PdaPackageAlnedorData Data = new PdaPackageAlnedorData();
        }
    }
}
