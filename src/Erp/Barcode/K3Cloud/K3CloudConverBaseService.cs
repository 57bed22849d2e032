/*
 * Serves as the base for ERP-sourced barcode services. Its Build resolves each barcode's
 * placeholder text, validates and normalises the barcode, fills its date conversion codes and
 * stores it. GetBarcode resolves a barcode text of the form codeRuleId_<n>. For ids -1 to -3 it
 * reads a rule name from a material field in ERP and swaps in the id of the matching local
 * SysCodeRule. For production-order barcodes on the template held in the class constant, it swaps
 * in an external inner-box UID. Build loads an optional C# script once, then takes each barcode
 * through GetBarcode, BeforeBarcodeGenericEx (script or mapping-table conversion via
 * GetConverValue), number generation and insert, all under one build transaction id.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Microsoft.CodeAnalysis.Scripting;
using Yitter.IdGenerator;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.Dto;
using Lanvirex.Application.Proj.Dto;
using Lanvirex.Application.Service.Proj;
using Lanvirex.Core.Entity;
using System.Collections.Generic;
using Lanvirex.Core.Enum.Proj;
using System.IO;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using SqlSugar;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud
{
    /// <summary>
    /// 转换码条码基类服务
    /// </summary>
    public abstract class K3CloudConverBaseService<TPageInputDto> : K3CloudBaseService<TPageInputDto>, IReportData
        where TPageInputDto : ErpPageInput, new()
    {
        /// <summary>
        /// 代表这单的打包条码由我们自己生成，不是去K3获取
        /// </summary>
        const string 华勤模板 = "HN_HQ一码到底_内";

        /// <summary>
        /// Derived services return the rows for the given ids and the captions for their columns;
        /// no default is provided here.
        /// </summary>
        public abstract List<object> GetReportData(StringIdsInput input);

        public abstract IDictionary<string, object> GetReportDataColAlias();

        protected K3CloudConverBaseService(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        /// <summary>
        /// 从Erp获取自增码规则后还要进一步处理得到条码
        /// </summary>
        /// <param name="maps">条码缓存</param>
        /// <param name="barcode">条码条目</param>
        /// <param name="client">Erp客户端</param>
        /// <returns></returns>
        protected virtual async Task<string> GetBarcode(Dictionary<string, string> maps
            , BarBarcode barcode
            , K3CloudClient client)
        {
            // A text that does not start with codeRuleId_ is returned unchanged.
            var bStr = barcode.Barcode;
            if (bStr.StartsWith("codeRuleId_"))
            {
                // Convert.ToInt64 throws if the suffix is not a number.
                var codeRuleId = Convert.ToInt64(bStr.Replace("codeRuleId_", ""));

                // The code maps each of these three ids to one material field in ERP: -1 reads the
                // field commented as template, -2 the length rule field, and -3 the field
                // commented as deficit-ton rule.
                if (codeRuleId == -1 || codeRuleId == -2 || codeRuleId == -3)
                {
                    // A value already stored in maps for this material is picked up here, but the
                    // ERP lookup below still runs and overwrites bStr.
                    if (maps.TryGetValue(barcode.MaterialNumber, out var s))
                    {
                        bStr = s;
                    }

                    // Filters materials by document status C and by material number; only the
                    // first returned row is used.
                    var ress = await client.QueryBillData(new QueryBillParam()
                    {
                        FormId = "BD_MATERIAL",
                        FieldKeys = new List<string>()
                        {
                            "F_asdf_Text_apv",//模板
                            "F_asdf_Text_ca9",//Wms条码外部维护
                            "F_asdf_Text_uky",//长度码规则
                            "F_asdf_Text_tzk",//重量码规则
                            "F_asdf_Text_dvn",//亏吨码规则
                            "F_asdf_Text_w5c",//项目类别
                        },
                        Filters = new List<QueryFilter>()
							{
								new QueryFilter("FDocumentStatus", QueryType.Equals, "C"),
								new QueryFilter("FMATERIALID", QueryType.Equals, "#FMasterId"),
								new QueryFilter("FNumber", QueryType.Equals, barcode.MaterialNumber)
							},
                        CustomFilter = null,
                        Orders = new List<QueryOrder>(),
                        PageNo = 0,
                        PageSize = 0
                    });
                    if (ress.Count == 0)
                    {
                        throw Oops.Bah($"Erp没找到物料[{barcode.MaterialNumber}]");
                    }
                    var ruleNumber = "";
                    switch (codeRuleId)
                    {
                        case -1:
                            ruleNumber = ress[0]["F_asdf_Text_apv"]?.ToString() ?? "";

                            break;
                        case -2:
                            ruleNumber = ress[0]["F_asdf_Text_uky"]?.ToString() ?? "";

                            break;
                        case -3:

                            ruleNumber = ress[0]["F_asdf_Text_dvn"]?.ToString() ?? "";
                            break;

                        default:
                            break;
                    }
                    // A null or empty field value in ERP stops the whole build.
                    if (string.IsNullOrEmpty(ruleNumber))
                    {
                        throw Oops.Bah($"Erp规则不能为空");
                    }

                    // Finds a local rule bound to this FuncKey and to the Barcode property whose
                    // SysCodeRule name equals the ERP value, and returns the SysCodeRule row
                    // itself.
                    var codeRule = await Rep.Change<BarBarcodeCodeRule>().AsQueryable()
                        .LeftJoin<SysCodeRule>((t1, t2) => t1.CodeRuleId == t2.Id)
                        .Where((t1, t2) => t1.FuncKey == barcode.FuncKey && t1.PropertyName == nameof(barcode.Barcode) && t2.Name == ruleNumber)
                        .Select((t1, t2) => t2)//这一步选择了t2即SysCodeRule表中的所有字段
                        .FirstAsync();

                    if (codeRule == null)
                    {
                        throw Oops.Bah($"Erp规则[{ruleNumber}]在系统找不到对应规则");
                    }
                    // Example: codeRuleId_-2 for a material whose length field holds L1, with a
                    // local rule L1 of Id 42, becomes codeRuleId_42. The result is also recorded
                    // in maps under the material number.
                    maps[barcode.MaterialNumber] = $"codeRuleId_{codeRule.Id}";

                    bStr = maps[barcode.MaterialNumber];
                }
                else if (barcode.FuncKey == "K3CloudPrdMoService")
                {
                    // Only production-order barcodes with a rule id outside -1 to -3 reach this
                    // branch. The material's template field then decides whether an external UID
                    // replaces the text.
                    var ress = await client.QueryBillData(new QueryBillParam()
                    {
                        FormId = "BD_MATERIAL",
                        FieldKeys = new List<string>()
                        {
                            "F_asdf_Text_apv",//模板
                            "F_asdf_Text_ca9",//Wms条码外部维护
                            "F_asdf_Text_uky",//长度码规则
                            "F_asdf_Text_tzk",//重量码规则
                            "F_asdf_Text_dvn",//亏吨码规则
                            "F_asdf_Text_w5c",//项目类别
                        },
                        Filters = new List<QueryFilter>()
							{
								new QueryFilter("FDocumentStatus", QueryType.Equals, "C"),
								new QueryFilter("FMATERIALID", QueryType.Equals, "#FMasterId"),
								new QueryFilter("FNumber", QueryType.Equals, barcode.MaterialNumber)
							},
                        CustomFilter = null,
                        Orders = new List<QueryOrder>(),
                        PageNo = 0,
                        PageSize = 0
                    });
                    if (ress.Count == 0)
                    {
                        throw Oops.Bah($"Erp没找到物料[{barcode.MaterialNumber}]");
                    }
                    var tpl = ress[0]["F_asdf_Text_apv"]?.ToString() ?? "";
                    // For the template in the class constant, one inner-box UID is requested
                    // through ProjAlnedorApiService and becomes the barcode text. For any other
                    // template, the codeRuleId_ text is kept.
                    if (tpl == 华勤模板)
                    {
                        var guidGenerator = App.GetService<ProjAlnedorApiService>(ServiceProvider);

                        var res = guidGenerator.RequestUrl<ProjAlnedorQueryHqUidDto>("queryHqUid", new { BoxType = "内箱", Qty = 1 });
                        // An empty UID list aborts the build.
                        if (res.Result.HQUIDLIST.Count <= 0)
                        {
                            throw Oops.Bah($"调用华勤接口获取内箱条码失败");
                        }
                        bStr = res.Result.HQUIDLIST[0].HQUID;
                    }
                }
            }
            return bStr;
        }

        /// <summary>
        /// 继承类可基于此实现生码规则不一样的逻辑
        /// </summary>
        protected override async Task<long> Build(List<BarBarcode> barcodes)
        {
            // The script is loaded before anything else and shared by every barcode in this call;
            // it is null when no script file exists.
            var script = CheckBuildScript();
            // An empty list is rejected before a transaction id is drawn.
            if (barcodes.Count == 0)
            {
                throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1000, nameof(barcodes));
            }
            // This single id covers the whole batch. It is stamped on each row and later passed to
            // SyncBuildBarcodeAsync.
            long buildTranId = YitIdHelper.NextId();

            // Quantity limits are checked for the full list before any barcode is resolved or
            // inserted.
            CheckBarcodeOverQty(barcodes);

            // This map is shared across the loop so GetBarcode can record the resolved rule per
            // material number.
            var maps = new Dictionary<string, string>();

            var k3CloudInterface = App.GetService<K3CloudInterface>(ServiceProvider);

            var client = k3CloudInterface.GetK3CloudClient();

            foreach (var barcode in barcodes)
            {
                // Placeholders are resolved against ERP one barcode at a time, and an empty result
                // fails with BARCODE_1004.
                barcode.Barcode = await GetBarcode(maps, barcode, client);

                if (string.IsNullOrEmpty(barcode.Barcode))
                {
                    throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1004);
                }
                // A preset non-zero Id is kept, and only zero gets a newly generated id.
                barcode.Id = barcode.Id == 0 ? YitIdHelper.NextId() : barcode.Id;

                // The batch number is forced to empty for materials without batch management and
                // is required otherwise (BARCODE_1001).
                barcode.BatchNo ??= "";
                if (!barcode.IsBatchManage)
                {
                    barcode.BatchNo = "";
                }
                else if (string.IsNullOrEmpty(barcode.BatchNo))
                {
                    throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1001, barcode.MaterialNumber);
                }
                // Without shelf-life control, all date and period fields are cleared. With it, a
                // produce date is required (BARCODE_1002).
                if (!barcode.IsKfPeriod)
                {
                    barcode.ExpPeriod = 0; barcode.ProduceDate = barcode.ExpiryDate = null;
                }
                else
                {
                    if (barcode.ProduceDate == null)
                    {
                        throw Oops.Bah(BarBarcodeErrorCode.BARCODE_1002, barcode.MaterialNumber);
                    }
                    // A missing expiry is derived from the produce date plus ExpPeriod days before
                    // both are cut to midnight. So a produce time of 14:00 with ExpPeriod 30 gives
                    // an expiry 30 days later at 00:00.
                    barcode.ExpiryDate ??= barcode.ProduceDate.Value.AddDays(barcode.ExpPeriod);
                    barcode.ProduceDate = barcode.ProduceDate.Value.Date;
                    barcode.ExpiryDate = barcode.ExpiryDate.Value.Date;
                }

                barcode.CreateTime = DateTime.Now;
                barcode.CreateUserId = CurUserId;
                barcode.CreateUserName = CurUserName;
                barcode.BuildTranId = buildTranId;

                // Conversion codes are filled before GenericNoAsync, and rows are inserted one by
                // one inside the loop.
                BeforeBarcodeGenericEx(barcode, script);

                await BarcodeService.GenericNoAsync(barcode);

                AfterBarcodeGeneric(barcode);

                await Rep.InsertAsync(barcode);
            }

            // After the loop, made quantities are updated for all rows, and then the batch is
            // synced by its transaction id.
            await BarcodeService.CreateOrUpdateMadeQtyAsync(barcodes, true);
            await BarcodeService.SyncBuildBarcodeAsync(buildTranId);
            return buildTranId;
        }

        /// <summary>
        /// Looks for Script/K3CloudConverBaseServiceBarcodeGeneric.ns under the application base
        /// directory and returns null when the file is absent. Because nameof drops the type
        /// argument, every derived service uses the same file.
        /// </summary>
        protected virtual Script<object> CheckBuildScript()
        {
            Script<object> script = null;
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Script", $"{nameof(K3CloudConverBaseService<TPageInputDto>)}BarcodeGeneric.ns");
            if (File.Exists(path))
            {
                var options = ScriptOptions.Default;
                // 添加当前应用程序域（AppDomain）中加载的所有程序集作为引用
                var refs = new List<Microsoft.CodeAnalysis.MetadataReference>();
                // Dynamic assemblies and assemblies without a file location are skipped. A
                // reference that cannot be created is written to the console and left out.
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (!assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location))
                    {
                        try
                        {
                            refs.Add(Microsoft.CodeAnalysis.MetadataReference.CreateFromFile(assembly.Location));
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);

                        }
                    }
                }
                options = options.WithReferences(refs);
                // The script sees the members of ConverMappingInfo as its globals.
                script = CSharpScript.Create(File.ReadAllText(path), options, typeof(ConverMappingInfo<TPageInputDto>));
            }
            return script;
        }

        /// <summary>
        /// 执行脚本前准备数据
        /// </summary>
        /// <param name="barcode"></param>
        /// <param name="script"></param>
        protected void BeforeBarcodeGenericEx(BarBarcode barcode, Script<object> script)
        {
            // All conversion mappings are read from the database on each call, so once per barcode
            // in Build.
            List<BdConverMapping> mappings = Rep.Change<BdConverMapping>().GetList();

            // When a script exists, it receives the derived service's type name, the barcode, the
            // mappings and this service. It runs to completion synchronously and replaces the
            // built-in conversion entirely.
            if (script != null)
            {

                var convers = new ConverMappingInfo<TPageInputDto>()
                {
                    FuncKey = GetType().Name,
                    Barcode = barcode,
                    Mappings = mappings,
                    Self = this,
                };
                _ = script.RunAsync(convers).Result;
                return;
            }

            // The production date yields two codes from the same month and day: ConverProductDate1
            // uses Production mappings and ConverProductDate2 uses Visit mappings. CyDate and
            // DdDate use Visit only. Each code is the two-digit year followed by the mapped month
            // name and day name.
            if (barcode.ProduceDate != null)
            {
                barcode.ConverProductDate1 = $"{barcode.ProduceDate.Value:yy}" +
                GetConverValue(mappings, barcode, nameof(barcode.ProduceDate), MonthDay.Month, ConverType.Production) +
                GetConverValue(mappings, barcode, nameof(barcode.ProduceDate), MonthDay.Day, ConverType.Production);

                barcode.ConverProductDate2 = $"{barcode.ProduceDate.Value:yy}" +
                GetConverValue(mappings, barcode, nameof(barcode.ProduceDate), MonthDay.Month, ConverType.Visit) +
                GetConverValue(mappings, barcode, nameof(barcode.ProduceDate), MonthDay.Day, ConverType.Visit);
            }

            if (barcode.CyDate != null)
            {
                barcode.ConverCyDate = $"{barcode.CyDate.Value:yy}" +
                GetConverValue(mappings, barcode, nameof(barcode.CyDate), MonthDay.Month, ConverType.Visit) +
                GetConverValue(mappings, barcode, nameof(barcode.CyDate), MonthDay.Day, ConverType.Visit);
            }

            if (barcode.DdDate != null)
            {
                barcode.ConverDdDate = $"{barcode.DdDate.Value:yy}" +
                GetConverValue(mappings, barcode, nameof(barcode.DdDate), MonthDay.Month, ConverType.Visit) +
                GetConverValue(mappings, barcode, nameof(barcode.DdDate), MonthDay.Day, ConverType.Visit);
            }

        }

        /// <summary>
        /// 转换规则
        /// </summary>
        /// <param name="mappings"></param>
        /// <param name="barcode"></param>
        /// <param name="sourceFiled"></param>
        /// <param name="monthDay"></param>
        /// <param name="converType"></param>
        /// <returns></returns>
        public string GetConverValue(List<BdConverMapping> mappings, BarBarcode barcode, string sourceFiled, MonthDay monthDay, ConverType converType)
        {
            // Reads the named property by reflection and returns null if the property does not
            // exist, its value is null, or it is not a date.
            var pi = barcode.GetType().GetProperty(sourceFiled);
            if (pi == null)
            {
                return null;
            }
            var obj = pi.GetValue(barcode, null);
            if (obj == null)
            {
                return null;
            }
            if (obj.GetType() != typeof(DateTime) && obj.GetType() != typeof(DateTime?))
            {
                return null;
            }
            var value = ((DateTime?)obj);
            if (monthDay == MonthDay.Month)
            {
                // The month or day is compared as text without a leading zero, so March matches
                // Number 3, not 03. The first matching row wins, and a missing row throws.
                var res = mappings.FirstOrDefault(r => r.Number == $"{value.Value.Month}" && r.MonthDay == MonthDay.Month && r.ConverType == converType);
                if (res == null)
                {
                    throw Oops.Bah($"没有找到[{converType}]类型,[{value.Value.Month}]月份的映射关系 ");
                }
                return res.Name;
            }
            else
            {
                var res = mappings.FirstOrDefault(r => r.Number == $"{value.Value.Day}" && r.MonthDay == MonthDay.Day && r.ConverType == converType);
                if (res == null)
                {
                    throw Oops.Bah($"没有找到[{converType}]类型,[{value.Value.Day}]日的映射关系 ");
                }
                return res.Name;
            }
        }
    }
}
