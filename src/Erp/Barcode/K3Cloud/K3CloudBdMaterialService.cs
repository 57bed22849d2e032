/*
 * Pages material master data from the ERP through a QueryBillParam on form BD_MATERIAL and maps a
 * chosen material row onto a new barcode. PageAsync either fetches the rows named by ComboIds, or
 * builds contains-filters and a sort from the input. It then hands the parameter to the base class
 * paging helpers. NewBarcodeMapping reads the aliased field keys from a returned row. The class is
 * marked NonController and Obsolete.
 */
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud;

/// <summary>
/// BaseData 物料服务（旧架构，已废弃）
/// </summary>
[ApiDescriptionSettings(new[] { "Erp K3 Cloud" }, Name = "BdMaterial", Module = "erp/k3Cloud", Order = 100)]
[NonController]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3CloudBdMaterialService(IServiceProvider serviceProvider) : K3CloudBaseService<K3CloudBdMaterialInput>(serviceProvider), ITransient
{
    /// <summary>
    /// 分页查询金蝶 基础资料 物料；选中的物料(ComboIds 的 Id 为物料内码)不分页
    /// </summary>
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3CloudBdMaterialInput input)
    {
        // The field keys decide the keys of each returned row. The AS aliases give the unit number
        // and name their own keys, which NewBarcodeMapping reads by the same names.
        var queryParam = new QueryBillParam
        {
            FormId = "BD_MATERIAL", // 表单ID
            // 查询字段
            FieldKeys =
            [
                "FMATERIALID", // 主键
                "FNumber", // 物料编码
                "FName", // 物料名称
                "FSpecification", // 规格型号
                "FStoreUnitID", // 库存单位ID
                "FStoreUnitID.FNumber AS FStoreUnitIDNumber", // 库存单位编码
                "FStoreUnitID.FName AS FStoreUnitIDName", // 库存单位名称
                "FIsBatchManage", // 启用批号管理
                "FIsKFPeriod", // 启用保质期管理
                "FIsSNManage", // 启用序列号
                "FExpPeriod", // 保质期
                "FExpUnit", // 保质期单位
                "F_asdf_Text9 AS Version", // 版本号
            ],
            PageNo = input.Page, PageSize = input.PageSize
        };
        // Selected materials are fetched by FMATERIALID alone. The number, name and spec filters
        // and the sort below are not applied to them.
        if (input.ComboIds.Count > 0)
        {
            return await ComboIdsQuery(queryParam, input.ComboIds, "FMATERIALID");
        }
        // 查询条件
        if (!string.IsNullOrWhiteSpace(input.MaterialIdNumber))
            queryParam.Filters.Add(new QueryFilter("FNumber", QueryType.Contains, input.MaterialIdNumber));
        if (!string.IsNullOrWhiteSpace(input.MaterialIdName))
            queryParam.Filters.Add(new QueryFilter("FName", QueryType.Contains, input.MaterialIdName));
        if (!string.IsNullOrWhiteSpace(input.MaterialIdSpecification))
            queryParam.Filters.Add(new QueryFilter("FSpecification", QueryType.Contains, input.MaterialIdSpecification));

        // 查询排序
        queryParam.Orders.Add(GetOrderBy(input, queryParam.FieldKeys) ?? new QueryOrder("FNumber"));
        // 服务器执行查询返回
        return await PageQuery(queryParam, "FMATERIALID");
    }

    /// <summary>
    /// 物料映射到条码：物料没有数量，条码数量为生成时给的总数量、每个条码数量
    /// </summary>
    protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        base.NewBarcodeMapping(billRow, barcode);
        barcode.MaterialId = billRow["FMATERIALID"]?.ToString() ?? "";
        barcode.MaterialNumber = billRow["FNumber"]?.ToString() ?? "";
        barcode.MaterialName = billRow["FName"]?.ToString() ?? "";
        barcode.MaterialShortNumber = "";
        barcode.MaterialSpec = billRow["FSpecification"]?.ToString() ?? "";
        barcode.UnitId = billRow["FStoreUnitID"]?.ToString() ?? "";
        barcode.UnitNumber = billRow["FStoreUnitIDNumber"]?.ToString() ?? "";
        barcode.UnitName = billRow["FStoreUnitIDName"]?.ToString() ?? "";
        // The three flags are converted straight from the row values with Convert.ToBoolean.
        barcode.IsBatchManage = Convert.ToBoolean(billRow["FIsBatchManage"]);
        barcode.IsSnManage = Convert.ToBoolean(billRow["FIsSNManage"]);
        barcode.IsKfPeriod = Convert.ToBoolean(billRow["FIsKFPeriod"]);
        // A missing FExpPeriod counts as 0 and a missing FExpUnit as an empty string before
        // CalcExpPeriod combines them.
        barcode.ExpPeriod = K3CloudClient.CalcExpPeriod(Convert.ToInt32(billRow["FExpPeriod"] ?? 0), billRow["FExpUnit"]?.ToString() ?? "");
    }
}
