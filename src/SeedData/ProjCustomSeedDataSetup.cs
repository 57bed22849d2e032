/*
 * Seeds permission buttons under existing menus when database initialisation is enabled.
 * AddProjCustomSeedData builds a provider and stores a SysMenu repository in the static Rep. It
 * returns early unless the connection config's EnableInitDb or the InitDbOnly setting is true.
 * Otherwise AddFuncBtns walks FuncKeyDics and hands each button to CheckAndInsertBtnMenu. Both of
 * these rely on Rep having been set first.
 */
using Admin.NET.Core;
using Furion;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.SeedData;
// ReSharper disable once InconsistentNaming
public static class ProjCustomSeedDataSetup
{
    /// <summary>
    /// Maps a parent menu Name to its button keys and titles. Each key becomes the permission
    /// "menuName:key", for example "projStockCycle:finish".
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, string>> FuncKeyDics = new()
    {
        ["projSpecialCase"] = new Dictionary<string, string>()
        {
            {"page", "查询"},
            {"new", "新增"},
            {"edit", "编辑"},
            {"delete", "删除"},
            {"audit", "审核"},
            {"unAudit", "反审核"},
        },
        ["projStockCycle"] = new Dictionary<string, string>()
        {
            {"page", "查询"},
            {"delete", "删除"},
            {"audit", "审核"},
            {"unAudit", "反审核"},
            {"export", "导出"},
            {"cancel", "作废"},
            {"finish", "盘点结束"},
            {"unFinish", "反盘点结束"},
        },
    };

    private static SqlSugarRepository<SysMenu> Rep { get; set; }

    /// <summary>
    ///     添加自定义种子数据
    /// </summary>
    /// <param name="services"></param>
    public static void AddProjCustomSeedData(this IServiceCollection services)
    {
        var serviceProvider = services.BuildServiceProvider();
        Rep = serviceProvider.GetService<SqlSugarRepository<SysMenu>>();
        // First throws if no connection config has a ConfigId equal to this literal, so startup
        // fails instead of skipping the seed.
        var dbOptions = App.GetOptions<DbConnectionOptions>().ConnectionConfigs
                .First(r => (r.ConfigId?.ToString() ?? "") == "1300000000001");
        // A missing or unparsable InitDbOnly value leaves initDbOnly false.
        bool.TryParse(App.Configuration["InitDbOnly"] ?? "", out var initDbOnly);
        if (!dbOptions.DbSettings.EnableInitDb && !initDbOnly)
        {
            return;
        }

        #region 菜单按钮添加

        AddFuncBtns(serviceProvider);

        #endregion
    }

    private static void AddFuncBtns(IServiceProvider serviceProvider)
    {
        //插入按钮
        foreach (var funcKeyDic in FuncKeyDics)
        {
            var baseKey = funcKeyDic.Key;
            // Buttons are seeded only under a menu that already exists with this Name; if there is
            // none, the whole group is skipped.
            var menu = Rep.GetFirst(r => r.Name == baseKey);
            if (menu == null)
            {
                continue;
            }

            int index = 0;//用于排序
            foreach (var func in funcKeyDic.Value)
            {
                index++;
                // The n-th enumerated function gets order n*100, so a group of six entries gets
                // 100 through 600.
                CheckAndInsertBtnMenu($"{baseKey}:{func.Key}", menu.Id, func.Value, index * 100);
            }
        }
    }

    private static void CheckAndInsertBtnMenu(string permission, long menuId, string title, int index)
    {
        // Existence is checked by permission and button type alone. Rerunning therefore never
        // duplicates a button, and an existing button keeps its title, order and parent.
        var r = Rep.GetFirst(r => r.Permission == permission && r.Type == MenuTypeEnum.Btn);
        if (r != null)
        {
            return;
        }

        r = new SysMenu()
        {
            Pid = menuId,
            Type = MenuTypeEnum.Btn,
            Permission = permission,
            Title = title,
            IsKeepAlive = true,
            OrderNo = index,
            Status = StatusEnum.Enable
        };
        Rep.Insert(r);
    }
}
