/*
 * Declares the operations of a barcode model service, each keyed by model, plus a static helper
 * that turns a generic bill page input into a typed ErpPageInput. The helper copies paging,
 * sorting and ComboIds, then writes each condition that has a value onto T's property of the same
 * name, with Begin/End suffixes for ranges.
 */
using Admin.NET.Core;
using Lanvirex.Application;
using Lanvirex.Application.Erp.Barcode.Dto;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;
using System.Reflection;

namespace Lanvirex.Application.Model;

public interface IBarModelService
{
    Task<SqlSugarPagedList<Dictionary<string, object>>> BillPage(string modelKey, BarModelBillPageInput input);
    Task<SqlSugarPagedList<Dictionary<string, object>>> BarcodePage(string modelKey, BarModelBarcodePageInput input);
    Task<List<BarBarcode>> NewBarcode(string modelKey, ErpNewBarcodeInput input);
    Task<long> Build(string modelKey, BarModelBuildInput input);
    Task UpdatePrintedQty(BarModelUpdatePrintedQtyInput input);
    Task Disuse(BarModelDisuseInput input);

    /// <summary>
    /// 条码模型单据分页的查询输入：每个查询条件写入 T 的同名属性，日期范围写入 xxxBegin、xxxEnd
    /// </summary>
    static T PageInput<T>(BarModelBillPageInput input) where T : ErpPageInput, new()
    {
        var pageInput = new T { ComboIds = input.ComboIds, Page = input.Page, PageSize = input.PageSize, Field = input.Field, Order = input.Order, DescStr = input.DescStr };
        foreach (var condition in input.Conditions.Where(u => u.Value != null))
        {
            // A Between value must be a JSON array of strings, such as ["10","20"]; any other op
            // uses the value's text as the only element.
            var values = condition.Op == DataQueryOp.Between ? JsonConvert.DeserializeObject<List<string>>(condition.Value.ToString()) : [condition.Value.ToString()];
            var suffixes = condition.Op switch
            {
                DataQueryOp.Between => new[] { "Begin", "End" },
                DataQueryOp.GreaterThan or DataQueryOp.GreaterThanOrEquals => ["Begin"],
                DataQueryOp.LessThan or DataQueryOp.LessThanOrEquals => ["End"],
                _ => [""],
            };
            // Zip stops at the shorter list, so Qty Between ["10","20"] sets QtyBegin=10 and
            // QtyEnd=20, while a one-element array sets only QtyBegin.
            foreach (var (suffix, value) in suffixes.Zip(values))
            {
                var property = typeof(T).GetProperty(condition.FieldName + suffix, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // A condition with no matching property, matched case-insensitively, or with empty
                // text is skipped.
                if (property == null || string.IsNullOrEmpty(value)) continue;
                // The text is converted to the property's type, with Nullable<> unwrapped first;
                // text that does not convert throws.
                property.SetValue(pageInput, Convert.ChangeType(value, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType));
            }
        }
        return pageInput;
    }
}
