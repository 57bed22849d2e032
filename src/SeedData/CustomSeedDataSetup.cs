/*
 * Seeds button permission menus (SysMenu rows of type Btn) under existing page menus when the main
 * connection enables database initialization or InitDbOnly is true. The extension method builds a
 * provider, stores the SysMenu repository in the static Rep, then runs the steps in a fixed order:
 * preset model bars are created first so the bar step can read them, then bar, base-data, material
 * and fixed function buttons follow. Each button step finds a parent menu, builds permission
 * strings from the key tables below and passes them to CheckAndInsertBtnMenu, which inserts only
 * buttons not yet present, so a rerun adds only what is missing.
 */
using Admin.NET.Core;
using Furion.JsonSerialization;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using SqlSugar;
using System.Reflection;

namespace Lanvirex.Application.SeedData;

/// <summary>
/// 初始化自定义的种子处理器设置。
/// </summary>
public static class CustomSeedDataSetup
{
    /// <summary>
    /// Assigned only by the IServiceCollection overload and read by AddBarFuncBtns and
    /// CheckAndInsertBtnMenu, which the MES seeding also calls, so that overload must run before
    /// any of them.
    /// </summary>
    private static SqlSugarRepository<SysMenu> Rep { get; set; }
    /// <summary>
    /// 新建自定义库表种子处理器（业务自动化容器上下文，可选）。
    /// </summary>
    public static void AddCustomSeedData(this IServiceCollection services)
    {
        // Builds a provider from the registrations made so far, so repositories and services can
        // be resolved while services are still being configured.
        var sp = services.BuildServiceProvider();
        Rep = sp.GetService<SqlSugarRepository<SysMenu>>();

        // 如果配置开启初始化库表、没有从库模式，则执行
        // If the configuration turns on the initialization table and there is no slave mode, execute
        if (Furion.App.GetOptions<DbConnectionOptions>().ConnectionConfigs.First(r => (r.ConfigId?.ToString() ?? "") == SqlSugarConst.MainConfigId).DbSettings.EnableInitDb || (bool.TryParse(App.Configuration["InitDbOnly"] ?? "", out var initDbOnly) && initDbOnly))
        {
            // ConnectionConfigs.First throws when no config has the main ConfigId; InitDbOnly
            // counts only when it parses as true, so a missing or non-boolean value leaves it
            // false.
            AddCustomSeedData(sp);
        }
    }

    /// <summary>
    /// Skips the configuration check; AddPresetsModelBar must come before AddBarBaseBtns, which
    /// reads the SysModelBar rows it creates on an empty table.
    /// </summary>
    public static void AddCustomSeedData(IServiceProvider serviceProvider)
    {
        AddPresetsModelBar(serviceProvider);

        AddBarBaseBtns(serviceProvider);

        AddBdBaseBtns(serviceProvider);
        AddBdMaterialModelBtns(serviceProvider);

        AddBarFuncBtns(serviceProvider);
    }

    /// <summary>
    /// Print buttons, placed ahead of the other key tables in each step that uses them.
    /// </summary>
    private static readonly Dictionary<string, string> ReportKeys = new()
    {
        ["print"] = "打印",
        ["printManage"] = "打印管理",
    };


    /// <summary>
    /// Bill and barcode bar actions (this and the next table), seeded only for model bars whose
    /// schema has barcode list columns.
    /// </summary>
    private static readonly Dictionary<string, string> BarBillKeys = new()
    {
        ["barcodeMake"] = "条码制作",
        ["barcodeSplitMake"] = "拆分制作",
        ["binding"] = "编码规则绑定",

    };
    private static readonly Dictionary<string, string> BarBarcodeKeys = new()
    {
        ["barcodePackage"] = "装箱",
        ["showBarcodePackageView"] = "装箱查看",
        ["disuse"] = "作废",
    };

    private static readonly Dictionary<string, string> BdKeys = new()
    {
        ["page"] = "查询",
        ["new"] = "新增",
        ["edit"] = "编辑",
        ["delete"] = "删除",
        ["forbid"] = "禁用",
        ["enable"] = "启用",
        ["import"] = "导入",
        ["export"] = "导出",
    };
    /// <summary>
    /// Maps a menu Name, matched exactly, to its buttons; a key containing '/' is a full permission
    /// stored as is, any other key gets the Name and '/' prefixed.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, string>> FuncKeyDics = new()
    {
         ["barPackage"] = new()
        {
            ["page"] = "查询",
            ["new"] = "新增",
            ["print"] = "打印",
            ["printManage"] = "打印管理",
            ["disuse"] = "作废",
        },
        ["barBarcodeLogQuery"] = new()
        {
            ["page"] = "查询",
            ["export"] = "导出"
        },
        ["barPackageLogQuery"] = new()
        {
            ["page"] = "查询",
            ["export"] = "导出"
        },
        ["barAdjust"] = new()
        {
            ["page"] = "查询",
            ["adjust"] = "确认调整"
        },
        ["sysCodeRule"] = new()
        {
            ["page"] = "查询",
            ["new"] = "新增",
            ["edit"] = "编辑",
            ["delete"] = "删除",
            ["forbid"] = "禁用",
            ["enable"] = "启用",
        },
        ["sysCodeRuleBarcode"] = new()
        {
            ["sysCodeRuleBarcode|sysCodeRule/page"] = "查询",
            ["sysCodeRuleBarcode|sysCodeRule/new"] = "新增",
            ["sysCodeRuleBarcode|sysCodeRule/edit"] = "编辑",
            ["sysCodeRuleBarcode|sysCodeRule/delete"] = "删除",
            ["sysCodeRuleBarcode|sysCodeRule/forbid"] = "禁用",
            ["sysCodeRuleBarcode|sysCodeRule/enable"] = "启用",
        },
        ["esSyncPullSetting"] = new()
        {
            ["page"] = "查询",
            ["new"] = "新增",
            ["edit"] = "编辑",
            ["delete"] = "删除",
        },
        ["esSyncPushSetting"] = new()
        {
            ["page"] = "查询",
            ["new"] = "新增",
            ["edit"] = "编辑",
            ["delete"] = "删除",
        },
    };

    /// <summary>
    /// One running index spans the report, CRUD and function groups, so print buttons get OrderNo
    /// 100 and 200, BdKeys 3000 to 10000 and the eight function buttons 11000 to 18000.
    /// </summary>
    private static void AddBdMaterialModelBtns(IServiceProvider serviceProvider)
    {
        var rep = serviceProvider.GetService<SqlSugarRepository<SysMenu>>();
        string currentModelKey = "BdMaterialModel";
        string path = "/bd/bdMaterial";
        // Substring match: the first menu whose Path contains this text becomes the parent; with
        // none, nothing is seeded.
        var menu = rep.GetFirst(r => r.Path.Contains(path));
        if (null == menu)
        {
            return;
        }
        int index = 0;
        // 报表按钮
        foreach (var keyValue in ReportKeys)
        {
            index++;
            CheckAndInsertBtnMenu($"{currentModelKey}/{keyValue.Key}", menu.Id, keyValue.Value, index * 100);
        }

        // 增删改按钮
        foreach (var keyValue in BdKeys)
        {
            index++;
            CheckAndInsertBtnMenu($"{currentModelKey}/{keyValue.Key}", menu.Id, keyValue.Value, index * 1000);
        }

        // 功能按钮
        var funcKeyValues = new Dictionary<string, string>
        {
            ["barcodeMake"] = "条码制作",
            ["barcodeQuery"] = "条码查询",

            [$"{currentModelKey}|bdBarcode/print"] = "条码打印",
            [$"{currentModelKey}|bdBarcode/printManage"] = "条码打印管理",
            [$"{currentModelKey}|bdBarcode/disuse"] = "条码作废",
            [$"{currentModelKey}|bdBarcode/export"] = "条码导出",

             ["bindLine"] = "绑定产线",
             ["batchBindLine"] = "批量绑定产线"
        };
        foreach (var keyValue in funcKeyValues)
        {
            index++;
            // "BdMaterialModel|bdBarcode/print" already holds '/' and is kept whole; "bindLine"
            // becomes "BdMaterialModel/bindLine".
            CheckAndInsertBtnMenu(keyValue.Key.Contains('/') ? keyValue.Key : $"{currentModelKey}/{keyValue.Key}", menu.Id, keyValue.Value, index * 1000);
        }
    }

    /// <summary>
    /// Each concrete class in this assembly implementing IBdModel is resolved from the provider,
    /// and its runtime type name serves as both path segment and permission prefix.
    /// </summary>
    private static void AddBdBaseBtns(IServiceProvider serviceProvider)
    {
        var rep = serviceProvider.GetService<SqlSugarRepository<SysMenu>>();

        // 自动反射所有实现了IBdModel的实现类，为其添加增删改查按钮
        var allBdTypes = typeof(CustomSeedDataSetup).Assembly.GetTypes().Where(t => typeof(IBdModel).IsAssignableFrom(t)).Where(t => !t.IsAbstract && t.IsClass).Select(t => serviceProvider.GetService(t) as IBdModel).ToList();
        foreach (var bdModel in allBdTypes)
        {
            string currentModelKey = bdModel.GetType().Name;
            // The trailing slash keeps a longer type name that begins with this one from matching.
            string path = $"/bd/bdModel/{currentModelKey}/";
            var menu = rep.GetFirst(r => r.Path.Contains(path));
            if (null != menu)
            {
                // 增删改按钮
                int index = 0;
                // 报表按钮
                foreach (var keyValue in ReportKeys)
                {
                    index++;
                    CheckAndInsertBtnMenu($"{bdModel.GetType().Name}/{keyValue.Key}", menu.Id, keyValue.Value, index * 100);
                }
                foreach (var keyValue in BdKeys)
                {
                    index++;
                    CheckAndInsertBtnMenu($"{bdModel.GetType().Name}/{keyValue.Key}", menu.Id, keyValue.Value, index * 1000);
                }

            }
        }
    }


    /// <summary>
    /// Runs only when the SysModelBar table has no rows at all; each async add is blocked on, so
    /// all presets exist before the bar buttons are seeded.
    /// </summary>
    private static void AddPresetsModelBar(IServiceProvider serviceProvider)
    {
        var rep = serviceProvider.GetService<SqlSugarRepository<SysModelBar>>();
        if (!rep.IsAny(u => true))
        {
            var s = serviceProvider.GetService<SysModelBarService>();
            var list = s.GetPresetsList().GetAwaiter().GetResult();
            foreach (var item in list)
            {
                s.AddByPresets(new SysModelBarAddByPresetsInput() { ModelKey = item.ModelKey }).GetAwaiter().GetResult();
            }
        }
    }

    private static void AddBarBaseBtns(IServiceProvider serviceProvider)
    {
        var rep = serviceProvider.GetService<SqlSugarRepository<SysMenu>>();

        var rep1 = serviceProvider.GetService<SqlSugarRepository<SysModelBar>>();

        var list = rep1.GetList();
        foreach (var item in list)
        {
            string path = item.ModelKey == "BarBarcodeQuery" ? "/bar/barBarcodeQuery" : $"/bar/barModel/{item.ModelKey}";
            var menu = rep.GetFirst(r => r.Path.Contains(path));
            if (null != menu)
            {
                int index = 0;

                var barModel = JSON.Deserialize<Lanvirex.Application.Model.BarModel>(item.ModelContent);
                // Bill print buttons use the "~bill" suffix and titles prefixed 单据, only when a
                // bill report type is set.
                if (!string.IsNullOrEmpty(barModel.ModelParams.BillTypeofIReportData))
                {
                    // 报表按钮
                    foreach (var keyValue in ReportKeys)
                    {
                        index++;
                        CheckAndInsertBtnMenu($"bar_{item.ModelKey}~bill/{keyValue.Key}", menu.Id, $"单据{keyValue.Value}", index * 100);
                    }
                }
                // One index runs through all four loops: with a bill report type and barcode
                // columns, bill prints get 100 and 200, barcode prints 300 and 400, BarBillKeys
                // 500 to 700 and BarBarcodeKeys 800 to 1000.
                if (barModel.ModelSchema.BarcodeListColumns.Count > 0)
                {
                    // 报表按钮
                    foreach (var keyValue in ReportKeys)
                    {
                        index++;
                        CheckAndInsertBtnMenu($"bar_{item.ModelKey}~barcode/{keyValue.Key}", menu.Id, $"条码{keyValue.Value}", index * 100);
                    }
                    // 增删改按钮
                    foreach (var keyValue in BarBillKeys)
                    {
                        index++;
                        CheckAndInsertBtnMenu($"bar_{item.ModelKey}/{keyValue.Key}", menu.Id, $"{keyValue.Value}", index * 100);
                    }
                    foreach (var keyValue in BarBarcodeKeys)
                    {
                        index++;
                        CheckAndInsertBtnMenu($"bar_{item.ModelKey}/{keyValue.Key}", menu.Id, $"{keyValue.Value}", index * 100);
                    }
                }
            }

        }

    }

    private static void AddBarFuncBtns(IServiceProvider serviceProvider)
    {
        // 系统功能按钮
        foreach (var funcKeyDicItem in FuncKeyDics)
        {
            string name = funcKeyDicItem.Key;
            var menu = Rep.GetFirst(r => r.Name == name);
            if (null != menu)
            {
                int index = 0;
                foreach (var keyValue in funcKeyDicItem.Value)
                {
                    index++;
                    // For example barPackage/page gets 100, while
                    // sysCodeRuleBarcode|sysCodeRule/page is kept whole under the
                    // sysCodeRuleBarcode menu.
                    CheckAndInsertBtnMenu(keyValue.Key.Contains('/') ? keyValue.Key : $"{name}/{keyValue.Key}", menu.Id, keyValue.Value, index * 100);
                }
            }

        }
    }


    /// <summary>
    /// A button with the same parent and permission counts as existing regardless of title, so an
    /// existing button keeps its old title and order; otherwise an enabled, kept-alive button is
    /// inserted with index as OrderNo.
    /// </summary>
    public static void CheckAndInsertBtnMenu(string permission, long menuId, string title, int index)
    {

        var b0 = Rep.GetFirst(r => r.Pid == menuId && r.Permission == permission && r.Type == MenuTypeEnum.Btn);
        if (null != b0)
        {
            return;
        }
        var b1 = new SysMenu
        {
            Pid = menuId,
            Type = MenuTypeEnum.Btn,
            Permission = permission,
            Title = title,
            IsKeepAlive = true,
            OrderNo = index,
            Status = StatusEnum.Enable
        };
        Rep.Insert(b1);
    }
}
