/*
 * Sets up the import columns for outbound notice rows. After the base setup, each field whose name
 * is in the fixed list becomes required and takes a column position from its place in that list.
 * Every other field is made optional and ignored. Names are matched exactly and are
 * case-sensitive.
 */
using System.Collections.Generic;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 出库通知单导入标记字段类
/// </summary>
public class StkOutNoticeImportModel : DefaultImportModel
{
    /// <summary>
    /// 必填项字段
    /// </summary>
    private static readonly List<string> MustInputFields = new()
    {
        // 单据号
        "BillNo",
        // 出库日期
        "Date",
        // 通知类型
        "BillType",
        // 仓库
        "WarehouseNumber",
        // 客户
        "CustomerNumber",
        // 收货地址
        "ReceiveAddress",
        // 货主
        "Entries_OwnerNumber",
        // 分录行号
        "Entries_Seq",
        // 应发数量
        "Entries_Qty",
        // 物料
        "Entries_MaterialNumber",
    };

    protected override void BeforeBuildType(EntityInfo entityInfo, List<ImportField> importFields)
    {
        // Base setup runs first, so the required, column and ignore settings below are applied
        // after it.
        base.BeforeBuildType(entityInfo, importFields);
        foreach (var item in importFields)
        {
            if (MustInputFields.Contains(item.FieldName))
            {
                // Column numbers are one-based list positions. For example, WarehouseNumber sits
                // at index 3, so it maps to column 4.
                item.SetRequired(true)
                    .SetColumnIndex(MustInputFields.IndexOf(item.FieldName) + 1);
            }
            else
            {
                // A field missing from the list is not required and is flagged as ignored for the
                // import.
                item.SetRequired(false)
                    .SetIsIgnore(true);
            }
        }
    }
}
