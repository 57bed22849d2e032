/*
 * Seeds function-button menus for project pages when database initialisation is enabled.
 * AddProjSeedData builds a provider, stores the menu repository in a static property, and checks
 * the config flags. It then walks the button dictionary and attaches each button under its parent
 * menu, which is found by name.
 */
using Admin.NET.Core.Service;
using Admin.NET.Core;
using Furion;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application.SeedData;

/// <summary>
/// Neuz项目种子数据
/// </summary>
public static class ProjSeedDataSetup
{
    /// <summary>
    /// Only assigned in AddProjSeedData; calling AddCustomSeedData first leaves it null.
    /// </summary>
    private static SqlSugarRepository<SysMenu> Rep { get; set; }
    /// <summary>
    /// 添加项目种子数据
    /// </summary>
    /// <param name="services"></param>
    public static void AddProjSeedData(this IServiceCollection services)
    {
        var serviceProvider = services.BuildServiceProvider();
        Rep = serviceProvider.GetService<SqlSugarRepository<SysMenu>>();
        // First throws if no connection config has this id.
        var config = App.GetOptions<DbConnectionOptions>().ConnectionConfigs.First(r => r.ConfigId?.ToString()=="1300000000001");    //数据库配置改为自己的从库ID
        _ = bool.TryParse(App.Configuration["InitDbOnly"] ?? "", out bool onlyInitDb); // 仅初始化数据库
        // Seeding runs when either flag is true; a missing or unparsable InitDbOnly counts as
        // false.
        if (!config.DbSettings.EnableInitDb && !onlyInitDb) return; // 禁用自动生成数据库可手动调用此方法添加种子

        // 添加酒厂项目自定义种子数据
        AddCustomSeedData(serviceProvider);
    }


    /// <summary>
    /// 添加自定义种子数据
    /// </summary>
    /// <param name="serviceProvider"></param>
    public static void AddCustomSeedData(IServiceProvider serviceProvider)
    {
        AddFuncBtns(serviceProvider);
    }

    /// <summary>
    /// 添加功能按钮
    /// </summary>
    /// <param name="serviceProvider"></param>
    private static void AddFuncBtns(IServiceProvider serviceProvider)
    {
        foreach(var item in FuncKeyDics)
        {
            var name = item.Key;
            // Parents with no menu of that name are skipped silently.
            var menu = Rep.GetFirst(r => r.Name==name);
            if (menu is not null)
            {
                int i = 0;
                foreach (var fk in item.Value)
                {
                    i++;
                    // Keys without a slash get the parent name as prefix, e.g. page becomes
                    // opcFeedRecordReport/page; sort values rise 100, 200, 300 in enumeration
                    // order.
                    CustomSeedDataSetup.CheckAndInsertBtnMenu(fk.Key.Contains('/') ? fk.Key : name + "/" + fk.Key, menu.Id, fk.Value, i * 100);
                }
            }
        }        
    }


    /// <summary>
    /// 单据功能按钮代码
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
        ["cancel"] = "作废"
    };

    /// <summary>
    /// 功能按钮字典
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, string>> FuncKeyDics = new()
    {
        ["opcFeedRecordReport"] = new(BaseBillKeys),    //配料单
    };
}
