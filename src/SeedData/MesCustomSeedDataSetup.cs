/*
 * Seeds button permission menus for the MES pages under the same configuration check as the base
 * seeding. The extension builds a provider and stores its own SysMenu repository, then AddFuncBtns
 * walks FuncKeyDics, finds each page menu by exact Name and adds its buttons through
 * CustomSeedDataSetup.CheckAndInsertBtnMenu. That helper writes with CustomSeedDataSetup's static
 * Rep, so that class's AddCustomSeedData extension must have run first to assign it.
 */
using Admin.NET.Core;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;

namespace Lanvirex.Application.SeedData;

/// <summary>
/// 初始化MES自定义的种子处理器设置。
/// </summary>
public static class MesCustomSeedDataSetup
{
    /// <summary>
    /// Used here only to find parent menus; inserts go through the other class's repository.
    /// </summary>
    private static SqlSugarRepository<SysMenu> Rep { get; set; }
    /// <summary>
    /// 新建自定义库表种子处理器（业务自动化容器上下文，可选）。
    /// </summary>
    public static void AddMesCustomSeedData(this IServiceCollection services)
    {
        // Built from the current registrations so the repository can be resolved while services
        // are still being configured.
        var sp = services.BuildServiceProvider();
        Rep = sp.GetService<SqlSugarRepository<SysMenu>>();

        // 如果配置开启初始化库表、没有从库模式，则执行
        // If the configuration turns on the initialization table and there is no slave mode, execute
        if (Furion.App.GetOptions<DbConnectionOptions>().ConnectionConfigs.First(r => (r.ConfigId?.ToString() ?? "") == SqlSugarConst.MainConfigId).DbSettings.EnableInitDb || (bool.TryParse(App.Configuration["InitDbOnly"] ?? "", out var initDbOnly) && initDbOnly))
        {
            // Reached only when the main connection enables database initialization or InitDbOnly
            // parses as true; First throws if no config has the main ConfigId.
            AddCustomSeedData(sp);
        }
    }

    /// <summary>
    /// Skips the configuration check; can be called directly once both classes' static repositories
    /// are set.
    /// </summary>
    public static void AddCustomSeedData(IServiceProvider serviceProvider)
    {

        AddFuncBtns(serviceProvider);
    }

    /// <summary>
    /// Template copied by new(BaseBillKeys) for bill pages: the copy starts with these eleven keys,
    /// so they take OrderNo 100 to 1100 before any initializer entries. The initializer uses Add,
    /// so repeating one of these keys there would throw when the class is initialized.
    /// </summary>
    public static readonly Dictionary<string, string> BaseBillKeys = new()
    {
        ["page"] = "查询",
        ["new"] = "新增",
        ["edit"] = "编辑",
        ["delete"] = "删除",
        ["audit"] = "审核",
        ["unAudit"] = "反审核",
        ["print"] = "打印",
        ["printManage"] = "打印管理",
        ["import"] = "导入",
        ["export"] = "导出",
        ["cancel"] = "作废",
    };

    /// <summary>
    /// Maps each menu Name to its buttons; a key with '/' is a full permission stored as is, others
    /// get the Name and '/' prefixed. engUpkeep has no entries, so its menu is found but gets no
    /// buttons.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, string>> FuncKeyDics = new()
    {
        ["engOper"] = new()
        {
            ["page"] = "查询",
            ["new"] = "新增",
            ["edit"] = "编辑",
            ["delete"] = "删除",
            ["forbid"] = "禁用",
            ["enable"] = "启用",
            ["print"] = "打印",
            ["printManage"] = "打印管理",
            ["import"] = "导入",
            ["export"] = "导出",
        },
        ["engRoute"] = new()
        {
            ["page"] = "查询",
            ["new"] = "新增",
            ["edit"] = "编辑",
            ["delete"] = "删除",
            ["forbid"] = "禁用",
            ["enable"] = "启用",
            ["print"] = "打印",
            ["printManage"] = "打印管理",
            ["import"] = "导入",
            ["export"] = "导出",
        },
        ["engBom"] = new()
        {
            ["page"] = "查询",
            ["new"] = "新增",
            ["edit"] = "编辑",
            ["delete"] = "删除",
            ["forbid"] = "禁用",
            ["enable"] = "启用",
            ["print"] = "打印",
            ["printManage"] = "打印管理",
            ["import"] = "导入",
            ["export"] = "导出",
        },
        ["engEquipment"] = new()
        {
            ["page"] = "查询",
            ["new"] = "新增",
            ["edit"] = "编辑",
            ["delete"] = "删除",
            ["forbid"] = "禁用",
            ["enable"] = "启用",
            ["print"] = "打印",
            ["printManage"] = "打印管理",
            ["import"] = "导入",
            ["export"] = "导出",
        },
        ["prdLine"] = new()
        {
            ["page"] = "查询",
            ["new"] = "新增",
            ["edit"] = "编辑",
            ["delete"] = "删除",
            ["forbid"] = "禁用",
            ["enable"] = "启用",
            ["print"] = "打印",
            ["printManage"] = "打印管理",
            ["import"] = "导入",
            ["export"] = "导出",
        },

        ["engUpkeep"] = new()
        {
        },
        ["engUpkeepItem"] = new()
        {
            ["page"] = "查询",
            ["new"] = "新增",
            ["edit"] = "编辑",
            ["delete"] = "删除",
            ["print"] = "打印",
            ["printManage"] = "打印管理",
        },
        ["engDocument"] = new()
        {
            ["page"] = "查询",
            ["edit"] = "编辑",
            ["delete"] = "删除",
            ["audit"] = "审核",
            ["unAudit"] = "反审核",
            ["upload"] = "上传",
            ["preview"] = "预览",
            ["download"] = "下载",
        },
       
        ["prdMi"] = new(BaseBillKeys)
        {
           ["operClose"] = "工序完结",
           ["barcodeMake"] = "条码制作",
           ["barcodeQuery"] = "条码查询",
            ["prdMi|bdBarcode/print"] = "条码打印",
            ["prdMi|bdBarcode/printManage"] = "条码打印管理",
            ["prdMi|bdBarcode/disuse"] = "条码作废",
            ["prdMi|bdBarcode/export"] = "条码导出",
        },

         ["prdMiDispatch"] = new()
        {
             ["page"] = "查询",
             ["dispatch"] = "派工",
             ["reDispatch"] = "重新派工",
             ["print"] = "打印",
             ["printManage"] = "打印管理",
             ["dispatchPrint"] = "派工打印",
             ["dispatchPrintManage"] = "派工打印管理",
             ["operClose"] = "工序完结",
        },
        ["prdDispatch"] = new()
        {
            ["page"] = "查询",
            ["print"] = "打印",
            ["printManage"] = "打印管理",
        },
        ["prdOperProcess"] = new()
        {
            ["page"] = "查询",
            ["startWork"] = "开工",
            ["finishWork"] = "完工",
            ["outSrc"] = "外协发出",
            ["print"] = "打印",
            ["printManage"] = "打印管理",
        },
         ["prdOperReport"] = new()
        {
             ["page"] = "查询",
             ["delete"] = "删除",
             ["audit"] = "审核",
             ["unAudit"] = "反审核",
             ["print"] = "打印",
             ["printManage"] = "打印管理",
             ["export"] = "导出",
        },
         ["prdOperStartWork"] = new()
        {
             ["page"] = "查询",
             ["delete"] = "删除",
        },

         ["prdOperOutSrc"] = new()
        {
             ["page"] = "查询",
             ["outSrcRec"] = "外协回收",
             ["print"] = "打印",
             ["printManage"] = "打印管理",
        },
         ["prdOperOutSrcRec"] = new()
        {
             ["page"] = "查询",
             ["audit"] = "审核",
             ["unAudit"] = "反审核",
             ["print"] = "打印",
             ["printManage"] = "打印管理",
        },
         ["prdCutterIn"] = new(BaseBillKeys),
         ["prdCutterOut"] = new(BaseBillKeys),
         ["prdCutterTransfer"] = new(BaseBillKeys),
         ["prdMaterialKit"] = new()
         {
             ["page"] = "查询",
             ["calculate"] = "计算齐套",
             ["editPurchaseInfo"] = "编辑采购信息",
             ["print"] = "打印",
             ["printManage"] = "打印管理",
         },

    };
    /// <summary>
    /// A page whose menu is not found by exact Name is skipped without error.
    /// </summary>
    private static void AddFuncBtns(IServiceProvider serviceProvider)
    {
        // 系统功能按钮
        foreach (var funcKeyDicItem in FuncKeyDics)
        {
            string name = funcKeyDicItem.Key;
            // Rep is this class's own field, null until AddMesCustomSeedData assigns it.
            var menu = Rep.GetFirst(r => r.Name == name);
            if (null != menu)
            {
                int index = 0;
                foreach (var keyValue in funcKeyDicItem.Value)
                {
                    index++;
                    // For prdMi the copied base keys become prdMi/page at 100 through prdMi/cancel
                    // at 1100, operClose takes 1200 and the whole key prdMi|bdBarcode/export 1800;
                    // numbering restarts for each page.
                    CustomSeedDataSetup.CheckAndInsertBtnMenu(keyValue.Key.Contains('/') ? keyValue.Key : $"{name}/{keyValue.Key}", menu.Id, keyValue.Value, index * 100);
                }
            }

        }
    }


}
