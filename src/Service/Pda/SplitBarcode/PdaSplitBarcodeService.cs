/*
 * Splits a source barcode's stock-entry records onto a newly split barcode. BindBarcodeEntry
 * builds an entity type name from the source barcode's last executed bill key, finds that type by
 * reflection, and returns silently if either the type or the bill id is missing. From there
 * everything runs through that runtime type: Rep's generic Change method supplies a repository, an
 * expression-tree lambda selects the matching records, and each match is cloned through JSON and
 * pointed at the new barcode with its quantity, then inserted while the original's quantity is
 * reduced and updated.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

namespace Lanvirex.Application.Service.Pda.SplitBarcode
{
    public class PdaSplitBarcodeService : ITransient
    {
        private IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// Resolved from the stored service provider on every access rather than cached;
        /// GetRepositoryAsync uses it as the base for switching entity types.
        /// </summary>
        private SqlSugarRepository<BdBarcode> Rep => App.GetService<SqlSugarRepository<BdBarcode>>(ServiceProvider);

        /// <summary>
        /// 初始化服务
        /// </summary>
        public PdaSplitBarcodeService(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }

        /// <summary>
        /// 绑定分码条码入库记录
        /// </summary>
        public async Task BindBarcodeEntry(BdBarcode sourceBarcode, BdBarcode descBarcode)
        {
            // 确定入库记录类名
            string entryClassName = $"{sourceBarcode.LastExecBillKey}BarcodeEntry";
            // For a bill key "X" the name searched is "XBarcodeEntry"; when no type matches there
            // is nothing to bind, and the method returns without error.
            Type entryType = FindTypeByClassName(entryClassName);
            if (entryType == null) return;

            // 验证关联单据ID
            var relBaseId = sourceBarcode.LastExecBillId;
            if (!relBaseId.HasValue) return;

            await AddBindBarcodeEntry(entryType, relBaseId.Value, sourceBarcode, descBarcode);
        }

        /// <summary>
        /// 根据类名查找类型
        /// </summary>
        private Type FindTypeByClassName(string className)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // An assembly whose types cannot all be loaded is skipped entirely, including the
                // types in it that could load.
                try
                {
                    // Assemblies are scanned in AppDomain order and the first case-insensitive
                    // match on the simple name wins, so types with the same name in different
                    // namespaces resolve to whichever is found first.
                    Type type = assembly.GetTypes()
                        .FirstOrDefault(t => t.Name.Equals(className, StringComparison.OrdinalIgnoreCase));
                    if (type != null) return type;
                }
                catch (ReflectionTypeLoadException) { } // 忽略无法加载的程序集
            }
            return null;
        }

        /// <summary>
        /// 动态处理分码条码入库记录
        /// </summary>
        private async Task AddBindBarcodeEntry(Type type, long relBillId, BdBarcode sourceBarcode, BdBarcode descBarcode)
        {
            // 动态查询入库记录
            var records = await QueryAsync(type, relBillId, sourceBarcode);
            // An empty result means the source barcode has no entry record under this bill, so
            // nothing is split.
            if (records == null || records.Count == 0) return;

            // 动态获取Rep实例
            var rep = await GetRepositoryAsync(type);

            // 处理记录
            foreach (var record in records)
            {
                // The clone is a Json.NET round trip of the record as queried, so it is taken
                // before the original's Qty is reduced below; only what Json.NET serializes is
                // carried over.
                try
                {
                    // 克隆记录避免修改原对象
                    var newRecord = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(record), type);

                    // 构建新条码
                    var barcodeProp = type.GetProperty("BarcodeId");
                    // Missing or read-only properties are skipped rather than reported, and the
                    // copy is still inserted.
                    if (barcodeProp != null && barcodeProp.CanWrite)
                        barcodeProp.SetValue(newRecord, descBarcode.Id);

                    var qtyProp = type.GetProperty("Qty");
                    if (qtyProp != null && qtyProp.CanWrite)
                        qtyProp.SetValue(newRecord, descBarcode.Qty); // descBarcode.Qty直接是decimal类型

                    // 提取扣减后剩余数量(根据分码明细的数量，然后再减去生成的条码的数量,这样结果才是准确的)
                    if (qtyProp != null && qtyProp.CanWrite)
                    {
                        // Example: an original Qty of 10 and a new barcode Qty of 4 give a copy
                        // with Qty 4 and an original reduced to 6.
                        var targetQty = qtyProp.GetValue(record);
                        qtyProp.SetValue(record, Convert.ToDecimal(targetQty) - descBarcode.Qty); // descBarcode.Qty直接是decimal类型
                    }

                    // 清空主键
                    var keyProp = type.GetProperty("EntryId");
                    if (keyProp != null && keyProp.CanWrite)
                    {
                        // Only long or int keys are reset to 0; a key of any other type keeps the
                        // value copied from the original.
                        if (keyProp.PropertyType == typeof(long) || keyProp.PropertyType == typeof(int))
                        {
                            keyProp.SetValue(newRecord, 0);
                        }
                    }

                    // 插入新记录（适配Rep异步方法）
                    await ((dynamic)rep).InsertAsync((dynamic)newRecord);

                    // 更新原记录
                    await ((dynamic)rep).UpdateAsync((dynamic)record);
                }
                catch (Exception ex)
                {
                    // Each record is inserted and then updated through separate calls; on failure
                    // the message is logged and the exception rethrown, so records handled earlier
                    // in the loop remain written by these calls and later records are not
                    // processed.
                    Console.WriteLine($"处理实体失败: {ex.Message}");
                    throw;
                }
            }
        }

        /// <summary>
        /// 动态获取Rep实例
        /// </summary>
        private Task<object> GetRepositoryAsync(Type entityType)
        {
            // Takes the first public generic Change method with one type parameter, closes it over
            // the entity type and invokes it with no arguments to get a repository for that
            // entity. The result is wrapped in a completed task, and no asynchronous work happens.
            var changeMethod = Rep.GetType().GetMethods()
               .FirstOrDefault(m => m.Name == "Change"
                                 && m.IsGenericMethod
                                 && m.GetGenericArguments().Length == 1);

            if (changeMethod == null)
                throw new InvalidOperationException("找不到 Change 方法");

            MethodInfo genericMethod = changeMethod.MakeGenericMethod(entityType);

            return Task.FromResult(genericMethod.Invoke(Rep, null));
        }

        /// <summary>
        /// 动态查询记录
        /// </summary>
        private async Task<List<object>> QueryAsync(Type entityType, long relBillId, object sourceBarcode)
        {
            try
            {
                // 获取Rep
                var rep = await GetRepositoryAsync(entityType);
                if (rep == null)
                    throw Oops.Bah("初始化Repository失败");

                // 构建查询条件（反射获取属性）
                var predicate = BuildPredicate(entityType, relBillId, sourceBarcode);

                // 执行异步查询
                dynamic result = await ((dynamic)rep).GetListAsync((dynamic)predicate);

                // 转换为object列表
                return ((IEnumerable<object>)result).ToList();
            }
            catch (Exception ex)
            {
                // Every failure, including a missing Change method or a predicate error, reaches
                // the caller as InvalidOperationException with the original as its inner
                // exception.
                throw new InvalidOperationException($"动态查询失败: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// 构建查询条件
        /// </summary>
        private object BuildPredicate(Type entityType, long relBillId, object sourceBarcode)
        {
            try
            {
                var parameter = Expression.Parameter(entityType, "r");

                // 获取属性
                var relBaseIdProp = entityType.GetProperty("Id");
                var barcodeIdProp = entityType.GetProperty("BarcodeId");
                // Read from the runtime type of sourceBarcode, so any object with an Id property
                // is accepted.
                var sourceIdProp = sourceBarcode.GetType().GetProperty("Id");

                // 检查属性是否存在
                if (relBaseIdProp == null)
                    throw new InvalidOperationException($"实体类型 {entityType.Name} 缺少 Id 属性");
                if (barcodeIdProp == null)
                    throw new InvalidOperationException($"实体类型 {entityType.Name} 缺少 BarcodeId 属性");
                if (sourceIdProp == null)
                    throw new InvalidOperationException("sourceBarcode 对象缺少 Id 属性");

                // 构建条件：r.Id == relBillId
                var member1 = Expression.Property(parameter, relBaseIdProp);
                // The constant is typed long, so Expression.Equal throws if the entity's Id has
                // another type; the catch below wraps that error.
                var constant1 = Expression.Constant(relBillId, typeof(long));
                var condition1 = Expression.Equal(member1, constant1);

                // 构建条件：r.BarcodeId == sourceBarcode.Id
                var member2 = Expression.Property(parameter, barcodeIdProp);
                // The source Id is typed as BarcodeId's declared type, and Expression.Constant
                // throws if the value is not assignable to it.
                var constant2 = Expression.Constant(
                    sourceIdProp.GetValue(sourceBarcode),
                    barcodeIdProp.PropertyType
                );
                var condition2 = Expression.Equal(member2, constant2);

                // 组合条件
                var andExpression = Expression.AndAlso(condition1, condition2);
                // Passing an explicit Func<entity,bool> type yields a runtime-typed
                // Expression<Func<T,bool>>, namely r => r.Id == relBillId && r.BarcodeId == source
                // Id.
                return Expression.Lambda(
                    typeof(Func<,>).MakeGenericType(entityType, typeof(bool)),
                    andExpression,
                    parameter
                );
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"构建查询条件失败: {ex.Message}", ex);
            }
        }
    }
}
