/*
 * Seeds the permission buttons for the scheduling menus when database initialization is switched
 * on. AddApsCustomSeedData resolves a SysMenu repository into the static Rep and checks the main
 * connection's init flag or the InitDbOnly setting. It then calls AddCustomSeedData, which runs
 * AddFuncBtns. For each menu key in FuncKeyDics, AddFuncBtns finds the parent menu by name and
 * passes every button entry to CustomSeedDataSetup.CheckAndInsertBtnMenu with an increasing sort
 * order.
 */
using Admin.NET.Core;
using Furion;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application.SeedData;

public static class ApsCustomSeedDataSetup
{
    /// <summary>
    /// Set only by AddApsCustomSeedData, so AddCustomSeedData depends on that method having run
    /// first.
    /// </summary>
    private static SqlSugarRepository<SysMenu> Rep { get; set; }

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
        ["cancel"] = "作废"
    };

    /// <summary>
    /// Outer keys are matched against SysMenu.Name; inner entries map a button key to its display
    /// name, and their order sets the sort order.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, string>> FuncKeyDics = new()
    {
        ["apsIndex"] = new()
        {
            ["page"] = "查询",
            ["orderSchedule"] = "制令单排程",
            ["descOrderSchedule"] = "倒序排程",
            ["delSchedule"] = "取消排程",
            ["insertOrder"] = "插单调整",
            ["tempOrderSchedule"] = "预排程单",
            ["apsSetting"] = "排程基础设置"
        },
        ["apsMiEntryReport"] = new()
        {
            ["page"] = "查询",
            ["exportByQuery"] = "按条件导出",
            ["print"] = "打印",
            ["printManage"] = "打印管理",
        },
    };

    /// <summary>
    /// 权限点设置
    /// </summary>
    /// <param name="services"></param>
    public static void AddApsCustomSeedData(this IServiceCollection services)
    {
        var app = services.BuildServiceProvider();
        Rep = app.GetService<SqlSugarRepository<SysMenu>>();
        var options = App.GetOptions<DbConnectionOptions>();
        // A missing or unparsable InitDbOnly value counts as false.
        var initDbOnlyBool = bool.TryParse(App.Configuration["InitDbOnly"] ?? "", out var initDbOnlyBool2) ? initDbOnlyBool2 : false;
        // First throws if no connection config has this ConfigId.
        var mainDatabase = options.ConnectionConfigs.First(r => (r.ConfigId?.ToString() ?? "") == "1300000000001");
        if (!mainDatabase.DbSettings.EnableInitDb && !initDbOnlyBool) return;
        AddCustomSeedData(app);
    }

    public static void AddCustomSeedData(IServiceProvider serviceProvider)
    {
        AddFuncBtns(serviceProvider);
    }

    /// <summary>
    /// 添加按钮项
    /// </summary>
    /// <param name="serviceProvider"></param>
    private static void AddFuncBtns(IServiceProvider serviceProvider)
    {
        foreach (var funcKeyDic in FuncKeyDics)
        {
            var menuName = funcKeyDic.Key;
            var parentMenu = Rep.GetFirst(r => r.Name == menuName);
            // A menu with no matching row gets no buttons.
            if (parentMenu is null) continue;
            var order = 0;
            foreach (var keyValue in funcKeyDic.Value)
            {
                order++;
                // For example, "orderSchedule" under "apsIndex" becomes "apsIndex/orderSchedule"
                // with order 2, giving sort value 200.
                var permission = keyValue.Key.Contains('/') ? keyValue.Key : menuName + "/" + keyValue.Key;
                CustomSeedDataSetup.CheckAndInsertBtnMenu(permission, parentMenu.Id, keyValue.Value, order * 100);
            }
        }
    }
}
