/*
 * Adds bill-action buttons under each quality menu that exists. AddQmCustomSeedData stores the
 * menu repository in the static Rep before calling AddCustomSeedData, so AddCustomSeedData depends
 * on that call having run first.
 */
using Admin.NET.Core;
using Furion;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application.SeedData;

/// <summary>
/// Seeds the permission buttons under the quality menus (the bill actions of the quality bill services);
/// runs only when the main database is being initialised, like the other CustomSeedDataSetup classes.
/// </summary>
public static class QmCustomSeedDataSetup
{
    private static SqlSugarRepository<SysMenu> Rep { get; set; }

    private static readonly string[] BillMenuNames =
    [
        "qmInspectBill", "qmIQCInspect", "qmInspectPlan", "qmInspectionReport", "qmMbrWorkFlow", "qmBarcodeBatchRelease", "qmBarcodeRepair",
    ];

    public static void AddQmCustomSeedData(this IServiceCollection services)
    {
        var provider = services.BuildServiceProvider();
        Rep = provider.GetService<SqlSugarRepository<SysMenu>>();
        // First throws if no connection config carries the main config id; a null ConfigId is
        // compared as an empty string.
        var mainDatabase = App.GetOptions<DbConnectionOptions>().ConnectionConfigs.First(r => (r.ConfigId?.ToString() ?? "") == SqlSugarConst.MainConfigId);
        // InitDbOnly counts only when it parses as true, so a missing or unparsable value means
        // false.
        var initDbOnly = bool.TryParse(App.Configuration["InitDbOnly"] ?? "", out var b) && b;
        if (!mainDatabase.DbSettings.EnableInitDb && !initDbOnly) return;
        AddCustomSeedData(provider);
    }

    public static void AddCustomSeedData(IServiceProvider serviceProvider)
    {
        foreach (var menuName in BillMenuNames)
        {
            var parentMenu = Rep.GetFirst(r => r.Name == menuName);
            // Menu names not yet in the database are skipped without error.
            if (parentMenu is null) continue;
            var order = 0;
            foreach (var keyValue in MesCustomSeedDataSetup.BaseBillKeys)
            {
                order++;
                // The button name is the menu name, "/" and the key, and the sort order steps by
                // 100, so the third key gets 300.
                CustomSeedDataSetup.CheckAndInsertBtnMenu(menuName + "/" + keyValue.Key, parentMenu.Id, keyValue.Value, order * 100);
            }
        }
    }
}
