/*
 * Seeds permission buttons under the business menus at startup. The extension method builds a
 * provider, stores the SysMenu repository in a static property and checks whether seeding may run.
 * Seeding runs when database init is on for the main connection, or when InitDbOnly is true. For
 * each menu named in FuncKeyDics it finds the menu row by Name, skipping names with no row. It
 * then hands each button to CheckAndInsertBtnMenu with a full path, the menu's Id as parent, the
 * display text and a sort value of 100, 200, 300 and so on. AddFuncBtns reads the static Rep and
 * not its provider argument, so AddCustomSeedData works only after AddStkCustomSeedData has set
 * Rep.
 */
using System.Collections.Generic;
using Admin.NET.Core.Service;
using Admin.NET.Core;
using Furion;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application.SeedData;

/// <summary>
/// Stk 定制业务菜单按钮种子数据。
/// </summary>
public static class StkCustomSeedDataSetup
{
    /// <summary>
    /// Static and set only in AddStkCustomSeedData; until then it is null and AddFuncBtns cannot
    /// query menus.
    /// </summary>
    private static SqlSugarRepository<SysMenu> Rep { get; set; }

    /// <summary>注册定制业务按钮种子数据。</summary>
    public static void AddStkCustomSeedData(this IServiceCollection services)
    {
        // Builds a separate provider from the registrations made so far, so the repository can be
        // used during service registration.
        var provider = services.BuildServiceProvider();
        Rep = provider.GetService<SqlSugarRepository<SysMenu>>();

        // Takes the connection config whose ConfigId text equals this fixed id; First throws if no
        // config has that id, which stops registration.
        var mainConnConfig = App.GetOptions<DbConnectionOptions>().ConnectionConfigs.First(r => r.ConfigId?.ToString() == "1300000000001");
        if (!mainConnConfig.DbSettings.EnableInitDb)
        {
            //只去手动的添加表数据
            var b = bool.TryParse(App.Configuration["InitDbOnly"], out var initDbOnly);
            // With database init off, seeding goes ahead only if InitDbOnly parses as a boolean
            // and is true. A value of "True" continues, while a missing value, "false" or "yes"
            // returns without writing.
            if (!b || !initDbOnly)
                return;
        }
        AddCustomSeedData(provider);
    }

    /// <summary>写入定制业务按钮。</summary>
    public static void AddCustomSeedData(IServiceProvider serviceProvider)
    {
        // The provider argument is passed along, but the button lookup itself goes through the
        // static Rep.
        AddFuncBtns(serviceProvider);
    }

    /// <summary>
    /// 按 <see cref="FuncKeyDics"/> 为各业务菜单插入/同步子级按钮（权限按钮）。
    /// </summary>
    private static void AddFuncBtns(IServiceProvider serviceProvider)
    {
        foreach (var menuKeyDic in FuncKeyDics)
        {
            var menuName = menuKeyDic.Key;
            // Matches menus by their Name field against the outer dictionary key; a menu that was
            // never seeded is skipped, along with all its buttons.
            var menuInfo = Rep.GetFirst(r => r.Name == menuName);
            if (menuInfo == null)
                continue;
            // The counter restarts for each menu, so sort values are relative to siblings under
            // one parent.
            var sortIndex = 0;
            foreach (var subKeyDic in menuKeyDic.Value)
            {
                // Incremented before use, so the first button gets 100, the second 200 and so on,
                // in the inner dictionary's enumeration order.
                sortIndex++;
                var path = subKeyDic.Key;
                // Keys without a slash are relative and get the menu name prefixed: "page" under
                // "bdBarcode" becomes "bdBarcode/page". Keys that already hold a slash, such as
                // "stkInNotice|bdBarcode/print", are used unchanged as the full path.
                if (!path.Contains('/'))
                    path = $"{menuName}/{path}";
                // The parent is the found menu's Id, and the dictionary value is the button's
                // display text.
                CustomSeedDataSetup.CheckAndInsertBtnMenu(path, menuInfo.Id, subKeyDic.Value, sortIndex * 100);
            }
        }
    }

    /// <summary>
    /// Holds the 11 standard bill buttons that several entries of FuncKeyDics copy as their
    /// starting set. Static field initializers run in text order, so this must stay above
    /// FuncKeyDics; otherwise the copy constructors there would receive null and type
    /// initialization would fail.
    /// </summary>
    public static readonly Dictionary<string, string> BaseBillKeys = new()
    {
        { "page", "查询" },
        { "new", "新增" },
        { "edit", "编辑" },
        { "delete", "删除" },
        { "audit", "审核" },
        { "unAudit", "反审核" },
        { "print", "打印" },
        { "printManage", "打印管理" },
        { "import", "导入" },
        { "export", "导出" },
        { "cancel", "作废" },
    };

    /// <summary>
    /// The outer key is the menu Name to look up, and each inner dictionary maps a relative or full
    /// button path to its display text. Entries built with new Dictionary(BaseBillKeys) get their
    /// own copy of the 11 base buttons and then add extras through Add. Because of that, an extra
    /// key that repeats a base key, such as a second "print", would throw ArgumentException during
    /// type initialization. Entries such as stkBatchAdjust have exactly the base set. Menus like
    /// stkTask and stkStockCount list their buttons by hand instead of copying the base set.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, string>> FuncKeyDics = new()
    {
        { "bdBarcode", new Dictionary<string, string>()
            {
                { "page", "查询" },
                { "print", "打印" },
                { "printManage", "打印管理" },
                { "disuse", "作废" },
                { "export", "导出" },
            }
        },
        { "bdBarcodeLog", new Dictionary<string, string>()
            {
                { "page", "查询" },
                { "export", "导出" },
            }
        },
        { "bdBatchFile", new Dictionary<string, string>()
            {
                { "page", "查询" },
                { "new", "新增" },
                { "print", "打印" },
                { "printManage", "打印管理" },
                { "import", "导入" },
                { "export", "导出" },
            }
        },
        { "qmInspectBill", new Dictionary<string, string>()
            {
                { "page", "查询" },
                { "new", "新增" },
                { "print", "打印" },
                { "printManage", "打印管理" },
                { "import", "导入" },
                { "export", "导出" },
                { "audit", "审核" },
                { "unAudit", "反审核" },
            }
        },
        { "bdContainer", new Dictionary<string, string>()
            {
                { "page", "查询" },
                { "new", "新增" },
                { "print", "打印" },
                { "printManage", "打印管理" },
                { "disuse", "作废" },
                { "import", "导入" },
                { "export", "导出" },
                { "manualUpdateStatus", "手动更新状态" },
            }
        },
        { "bdContainerLog", new Dictionary<string, string>()
            {
                { "page", "查询" },
                { "export", "导出" },
            }
        },
        { "stkInNotice", new Dictionary<string, string>(BaseBillKeys)
            {
                {"barcodeMake", "条码制作"},
                {"barcodeQuery", "条码查询"},
                {"stkInNotice|bdBarcode/print", "条码打印"},
                {"stkInNotice|bdBarcode/printManage", "条码打印管理"},
                {"stkInNotice|bdBarcode/disuse", "条码作废"},
                {"stkInNotice|bdBarcode/export", "条码导出"},
                {"pull", "拉取"},
                {"complete", "上架完结"},
                {"receiveComplete", "收货完结"},
                {"qmComplete", "质检"},
            }
        },
        { "stkReceive", new Dictionary<string, string>(BaseBillKeys)
            {
                {"allocate", "分配"},
                {"cancelAllocate", "取消分配"},
                {"push", "推送"},
                {"resetPush", "重置推送"},
            }
        },
        { "stkInStock", new Dictionary<string, string>(BaseBillKeys)
            {
                {"return", "退货退料"},
                {"push", "推送"},
                {"resetPush", "重置推送"},
            }
        },
        { "stkOutNotice", new Dictionary<string, string>(BaseBillKeys)
            {
                {"allocate", "分配"},
                {"cancelAllocate", "取消分配"},
                {"entryAllocate", "按明细行分配"},
                {"entryCancelAllocate", "按明细行取消分配"},
                {"manualClose", "手动关闭"},
                {"barcodeMake", "条码制作"},
                {"barcodeQuery", "条码查询"},
                {"stkOutNotice|bdBarcode/print", "条码打印"},
                {"stkOutNotice|bdBarcode/printManage", "条码打印管理"},
                {"stkOutNotice|bdBarcode/disuse", "条码作废"},
                {"stkOutNotice|bdBarcode/export", "条码导出"},
                {"pull", "拉取"},
                {"complete", "完结"},
            }
        },
        { "stkOutStock", new Dictionary<string, string>(BaseBillKeys)
            {
                {"ship", "发运"},
                {"cancelShip", "取消发运"},
                {"return", "退货退料"},
                {"push", "推送"},
                {"resetPush", "重置推送"},
                {"modifyRemarks", "修改备注"},
            }
        },
        { "stkAssembledApp", new Dictionary<string, string>(BaseBillKeys)
            {
                {"push", "推送"},
                {"resetPush", "重置推送"},
            }
        },
        { "stkTransferNotice", new Dictionary<string, string>(BaseBillKeys)
            {
                {"allocate", "分配"},
                {"cancelAllocate", "取消分配"},
                {"pull", "拉取"},
            }
        },
        { "stkTransfer", new Dictionary<string, string>(BaseBillKeys)
            {
                {"push", "推送"},
                {"resetPush", "重置推送"},
            }
        },
        { "stkAdjustment", new Dictionary<string, string>(BaseBillKeys)
            {
                {"push", "推送"},
                {"resetPush", "重置推送"},
                {"initImport", "期初导入"},
            }
        },
        { "stkBatchAdjust", new Dictionary<string, string>(BaseBillKeys)
        },
        { "stkOwnerTransfer", new Dictionary<string, string>(BaseBillKeys)
        },
        { "stkFreeze", new Dictionary<string, string>(BaseBillKeys)
            {
                {"unFreeze", "库存解冻"},
            }
        },
        { "stkTask", new Dictionary<string, string>()
            {
                { "page", "查询" },
                { "print", "打印" },
                { "printManage", "打印管理" },
                { "export", "导出" },
                { "setBatchNoReplace", "设置为允许更换批号" },
                { "manualClose", "手动关闭" },
                { "cancelAllocate", "取消分配" },
                { "taskHandle", "任务处理" },
            }
        },
        { "stkStockCount", new Dictionary<string, string>()
            {
                { "page", "查询" },
                { "new", "新增" },
                { "edit", "编辑" },
                { "delete", "删除" },
                { "audit", "审核" },
                { "unAudit", "反审核" },
                { "print", "打印" },
                { "printManage", "打印管理" },
                { "export", "导出" },
                { "countInput", "盘点录入" },
                { "finish", "盘点结束" },
                { "unFinish", "反盘点结束" },
            }
        },
        { "stkAllocatePolicy", new Dictionary<string, string>()
            {
                { "page", "查询" },
                { "new", "新增" },
                { "edit", "编辑" },
                { "delete", "删除" },
                { "forbid", "禁用" },
                { "enable", "启用" },
            }
        },
        { "stkAllocateRule", new Dictionary<string, string>()
            {
                { "page", "查询" },
                { "new", "新增" },
                { "edit", "编辑" },
                { "delete", "删除" },
                { "forbid", "禁用" },
                { "enable", "启用" },
            }
        },
        { "stkBillType", new Dictionary<string, string>()
            {
                { "page", "查询" },
                { "new", "新增" },
                { "edit", "编辑" },
                { "delete", "删除" },
                { "forbid", "禁用" },
                { "enable", "启用" },
                { "import", "导入" },
            }
        },
        { "stkInventory", new Dictionary<string, string>()
            {
                { "page", "查询" },
                { "export", "导出" },
                { "barcodeMake", "条码制作" },
                { "barcodeQuery", "条码查询" },
                { "stkInventory|bdBarcode/print", "条码打印" },
                { "stkInventory|bdBarcode/printManage", "条码打印管理" },
                { "stkInventory|bdBarcode/disuse", "条码作废" },
                { "stkInventory|bdBarcode/export", "条码导出" },
                { "freeze", "库存冻结" },
            }
        },
        { "stkInventoryLockLog", new Dictionary<string, string>()
            {
                { "page", "查询" },
                { "export", "导出" },
            }
        },
        { "stkInventoryLog", new Dictionary<string, string>()
            {
                { "page", "查询" },
                { "export", "导出" },
            }
        },
        { "stkInventoryPreInLog", new Dictionary<string, string>()
            {
                { "page", "查询" },
                { "export", "导出" },
            }
        },
        { "stkInventoryFreezeLog", new Dictionary<string, string>()
            {
                { "page", "查询" },
                { "export", "导出" },
            }
        },
    };
}
