using Admin.NET.Core;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Model;
using Lanvirex.Application.Model.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Entity.Qm;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System.Data;
using System.Linq.Expressions;

namespace Lanvirex.Application;

public static class LanvirexExtension
{
    public static void AddNewtonsoftJson(this IMvcBuilder source, Action<object> arg1) => throw new NotImplementedException();
    public static object WhereIF(this List<StkInventoryLog> source, object hasValue, Func<object, bool> arg2) => throw new NotImplementedException();
    public static Task<long> AddAsync(this StkOutStockService source, StkOutStock stkOutStockEntity) => throw new NotImplementedException();
    public static Task<object> AuditAsync(this StkOutStockService source, IdsInput arg1) => throw new NotImplementedException();
    public static Task<StkOutStock> GetAsync(this StkOutStockService source, IdInput arg1) => throw new NotImplementedException();
    public static Task<long> AddAsync(this StkInStockService source, StkInStock stkInStockEntity) => throw new NotImplementedException();
    public static Task<object> AuditAsync(this StkInStockService source, IdsInput arg1) => throw new NotImplementedException();
    public static Task<StkInStock> GetAsync(this StkInStockService source, IdInput arg1) => throw new NotImplementedException();
    public static IDisposable UseStoredProcedure(this SqlSugarClient source) => throw new NotImplementedException();
    public static Task UnAuditAsync(this StkInNoticeService source, IdsInput arg1) => throw new NotImplementedException();
    /// <summary>The text in the current language (Text), as L.Text gives it</summary>
    public static LocalizedText Localize(this string source) => new(L.Text[source]);

    public sealed record LocalizedText(string Text);
    public static Task<long> AddAsync(this StkBatchAdjustService source, StkBatchAdjust bill) => throw new NotImplementedException();
    public static Task<object> AuditAsync(this StkBatchAdjustService source, IdsInput arg1) => throw new NotImplementedException();
    public static IEnumerable<object> LeftJoin(this IQueryable<char> source, Func<object, object, bool> arg1) => throw new NotImplementedException();
    public static Task<IEnumerable<object>> ToChildListAsync(this IQueryable<char> source, Func<object, object> arg1, long pid) => throw new NotImplementedException();
    public static IEnumerable<object> Includes(this IQueryable<char> source, Func<object, object> arg1) => throw new NotImplementedException();
    public static void ForEach(this IEnumerable<object> source, Func<object, object> arg1) => throw new NotImplementedException();
    public static void QueryByStoredProcedure(this IDisposable source, Action<object> arg1) => throw new NotImplementedException();
    public static object ToObject(this object source, Type modelType) => throw new NotImplementedException();
    public static Task<object> ToPageListAsync(this IQueryable<char> source, int page, int pageSize) => throw new NotImplementedException();
    public static object IncludesAllFirstLayer(this IQueryable<char> source, object navigations) => throw new NotImplementedException();
    public static IEnumerable<object> InnerJoin(this IQueryable<char> source, Func<object, object, bool> arg1) => throw new NotImplementedException();
}
