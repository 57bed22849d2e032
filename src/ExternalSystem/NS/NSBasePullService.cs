/*
 * Pulls records from the NS system through NSInterface and maps their reference fields onto local
 * base-data entities. OnEsQuery builds a string parameter map from the pull setting, an optional
 * single bill number and a date range, and lets subclasses adjust it in BeforeEsQuery. It then
 * calls GetData, logs the raw response, and parses and flattens the "data" array before handing it
 * to AfterEsQuery. During mapping, fields whose setting entry has a RefPullSettingNumber go
 * through SetRefFieldValue, which parses a small JSON object and dispatches by method name to one
 * of the GetBd* lookups. Those lookups share the inherited MemoryCache with 30-second entries, and
 * most of them find, create or back-fill local records with the NS id and number.
 */
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.NS;
using Lanvirex.Core.Extension;
using Admin.NET.Core;
using Furion.FriendlyException;
using Yitter.IdGenerator;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application.ExternalSystem.NS
{
    /// <summary>
    /// Generic base for NS pull services. TLocalObject must derive from EntityBase and have a
    /// parameterless constructor, and its saved bill-number field is resolved by
    /// GetLocalObjectSavedBillNoField.
    /// </summary>
    public abstract class NSBasePullService<TLocalObject, TLocalObjectDetail> : BaseEsSyncPullService<TLocalObject, TLocalObjectDetail>
        where TLocalObject : EntityBase, new()
        where TLocalObjectDetail : class, new()
    {
        /// <summary>
        /// Resolved once in the constructor. NSInterface must be registered, because GetService
        /// returns null otherwise and OnEsQuery calls it unconditionally.
        /// </summary>
        protected Lanvirex.Application.Adapter.NS.NSInterface NSInterface { get; }
        /// <summary>
        /// Sent as the "deploy" query parameter and stored as DeployId in the call log. Subclasses
        /// override it to send another value.
        /// </summary>
        protected virtual string Deploy => "1";

        protected NSBasePullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
        {
            NSInterface = serviceProvider.GetService<Adapter.NS.NSInterface>();
        }

        protected override async Task<EsSyncPullResult> OnEsQuery(EsSyncPullSetting pullSetting, DateTime? queryBeginTime = null, DateTime? queryEndTime = null,
            IList<string> queryBillNos = null)
        {
            var queryParams = new Dictionary<string, string>();
            // Bill-number filtering accepts exactly one number: two or more raise the user-facing
            // error, and null or an empty list skips the filter. A single empty entry is accepted
            // but adds no "tranid".
            if (queryBillNos?.Count > 0)
            {
                if (queryBillNos?.Count != 1)
                    throw Oops.Bah("只能选择一个单号");
                if (!string.IsNullOrEmpty(queryBillNos.First()))
                    queryParams.Add("tranid", queryBillNos.First());
            }

            // The setting's EsBizKey is sent as the script value and also becomes the result's
            // BizKey and the log's ScriptId.
            queryParams.Add("script", pullSetting.EsBizKey);
            queryParams.Add("deploy", Deploy);

            // Dates are formatted with the invariant culture as month/day/year without leading
            // zeros, so the output does not depend on the server culture. Only the date part is
            // sent; the time of day is dropped.
            if (queryBeginTime != null)
                queryParams.Add("from", queryBeginTime.Value.ToString("M/d/yyyy", CultureInfo.InvariantCulture));
            if (queryEndTime != null)
                queryParams.Add("to", queryEndTime.Value.ToString("M/d/yyyy", CultureInfo.InvariantCulture));

            // Runs after all standard parameters are added, so an override can replace or remove
            // any of them. The final map is both what is sent and what is serialized into Param.
            BeforeEsQuery(pullSetting, queryParams);

            // beginTime is wall-clock time for the log, while the stopwatch supplies the elapsed
            // milliseconds stored as UseTime.
            var beginTime = DateTime.Now;
            var sw = Stopwatch.StartNew();
            var result = await NSInterface.GetData(queryParams);
            sw.Stop();
            var userTime = sw.ElapsedMilliseconds;

            var logData = new ErpNSApiCallLog()
            {
                Id = YitIdHelper.NextId(),
                RelateTranId = 0,
                BeginTime = beginTime,
                EndTime = DateTime.Now,
                UseTime = userTime,
                ActionName = pullSetting.Name,
                Content = "",
                Result = result,
                ScriptId = pullSetting.EsBizKey,
                DeployId = Deploy,
            };
            // The log is written before the response is parsed, so a response carrying an error or
            // malformed JSON is still recorded.
            await WriteSapReceiveLog(logData);

            // JObject.Parse throws if the response is not a JSON object. An "error" property of
            // any value aborts the pull, using its text as the message.
            var jsonObj = JObject.Parse(result);
            
            if (jsonObj.TryGetValue("error", out var error))
                throw new Exception(error.ToString());
            // A missing "data" property passes an empty string to the flattener.
            var res = JsonFlattener.FlattenJsonArray(jsonObj["data"]?.ToString() ?? "");
            // Called only after a successful parse. An override may modify the flattened list in
            // place before it is returned as Result.
            AfterEsQuery(pullSetting, queryParams, res);

            return new EsSyncPullResult()
            {
                BizKey = pullSetting.EsBizKey,
                Param = queryParams.ToJson(),
                Result = res
            };
        }

        /// <summary>
        /// Stores one call-log row through a repository resolved from the service provider and
        /// copied with CopyNew.
        /// </summary>
        public Task WriteSapReceiveLog(ErpNSApiCallLog log)
        {
            ServiceProvider.GetService<SqlSugarRepository<ErpNSApiCallLog>>().CopyNew().InsertAsync(log);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Hook with no default behavior, where subclasses add or change request parameters.
        /// </summary>
        protected virtual void BeforeEsQuery(EsSyncPullSetting pullSetting, Dictionary<string, string> queryBillParam)
        {
            
        }

        protected virtual void AfterEsQuery(EsSyncPullSetting pullSetting, Dictionary<string, string> queryBillParam, List<Dictionary<string, object>> result)
        {
            
        }

        /// <summary>
        /// Chooses the property that holds the bill number by base class, checking BdEntityBase
        /// first. IsSubclassOf is false for the base type itself, and a type derived from neither
        /// base throws, so subclasses using other entities must override this method.
        /// </summary>
        protected override string GetLocalObjectSavedBillNoField()
        {
            if (typeof(TLocalObject).IsSubclassOf(typeof(BdEntityBase)))
                return "Number";
            if (typeof(TLocalObject).IsSubclassOf(typeof(BillEntityBase)))
                return "BillNo";
            throw new NotImplementedException("Please implement the method of GetLocalObjectSavedBillNoField.");
        }

        /// <summary>
        /// An entry without RefPullSettingNumber keeps the base mapping. An entry with one treats
        /// the row value as a reference and stores the resolved local Id instead.
        /// </summary>
        protected override async Task OnSetLocalObjectPropValue(EsSyncPullSetting pullSetting, EsSyncPullSettingEntry settingEntry, Dictionary<string, object> esBillFirstRow,
            PropertyInfo propertyInfo, string esFieldNameOnResult, TLocalObject localObject)
        {
            if (string.IsNullOrEmpty(settingEntry.RefPullSettingNumber))
                await base.OnSetLocalObjectPropValue(pullSetting, settingEntry, esBillFirstRow, propertyInfo, esFieldNameOnResult, localObject);
            else
                await SetRefFieldValue(settingEntry.RefPullSettingNumber, esBillFirstRow, esFieldNameOnResult, propertyInfo, localObject);
        }

        /// <summary>
        /// Applies the same split as the header mapping, once for each detail row.
        /// </summary>
        protected override async Task OnSetLocalDetailObjectPropValue(EsSyncPullSetting pullSetting, EsSyncPullSettingEntry settingEntry, Dictionary<string, object> esBillRow,
            PropertyInfo propertyInfo, string esFieldNameOnResult, TLocalObjectDetail localDetailObject)
        {
            if (string.IsNullOrEmpty(settingEntry.RefPullSettingNumber))
                await base.OnSetLocalDetailObjectPropValue(pullSetting, settingEntry, esBillRow, propertyInfo, esFieldNameOnResult, localDetailObject);
            else
                await SetRefFieldValue(settingEntry.RefPullSettingNumber, esBillRow, esFieldNameOnResult, propertyInfo, localDetailObject);
        }

        /// <summary>
        /// Sets the property to the local Id of the referenced record. It sets null when the value
        /// is missing, empty or not parseable JSON, lacks an id or number, names an unknown lookup,
        /// or the lookup returns nothing. Exceptions thrown inside the lookups themselves, such as
        /// a missing material, are not caught here.
        /// </summary>
        private async Task SetRefFieldValue(string refPullSettingNumber, Dictionary<string, object> esBillRow,
            string esFieldNameOnResult, PropertyInfo propertyInfo, object localObject)
        {
            // The Dictionary indexer throws KeyNotFoundException when the field name is absent
            // from the row, whereas a null value is handled just below.
            var refEsFieldValue = esBillRow[esFieldNameOnResult];
            if (refEsFieldValue == null || refEsFieldValue == DBNull.Value)
            {
                localObject.SetPropertyValue(propertyInfo.Name, null, true);
                return;
            }

            var refKdJsonObj = refEsFieldValue.ToString();
            if (string.IsNullOrEmpty(refKdJsonObj))
            {
                localObject.SetPropertyValue(propertyInfo.Name, null, true);
                return;
            }

            string kdId = null;
            string kdNumber = null;
            string kdName = null;
            try
            {
                // The number falls back from "number" to "code" to "name"; for example
                // {"id":"7","name":"Main"} gives kdNumber "Main" and kdName "Main". A property
                // present with a JSON null still counts as present and yields an empty string,
                // which is rejected below.
                var jsonObj = JObject.Parse(refKdJsonObj);
                kdId = jsonObj["id"]?.ToString();
                kdNumber = "";
                if (jsonObj["number"] != null)
                {
                    kdNumber = jsonObj["number"]?.ToString();
                }
                else if (jsonObj["code"] != null)
                {
                    kdNumber = jsonObj["code"]?.ToString();
                }
                else
                {
                    kdNumber = jsonObj["name"]?.ToString();
                }

                kdName = jsonObj["name"]?.ToString();
            }
            catch
            {
                // Any parse failure, including a plain non-JSON string, clears the property
                // instead of failing the pull.
                localObject.SetPropertyValue(propertyInfo.Name, null, true);
                return;
            }

            // Id and number are both required because the lookups build their cache keys and
            // queries from them. A missing name is allowed.
            if (string.IsNullOrEmpty(kdId) || string.IsNullOrEmpty(kdNumber))
            {
                localObject.SetPropertyValue(propertyInfo.Name, null, true);
                return;
            }

            // Dispatch compares the setting value with the lookup method names, so
            // RefPullSettingNumber must match one exactly, such as GetBdCustomer. Any other value
            // resolves to null.
            var refObj = refPullSettingNumber switch
            {
                nameof(GetBdMaterial) => await GetBdMaterial(kdId, kdNumber),
                nameof(GetBdWarehouse) => await GetBdWarehouse(kdId, kdNumber, kdName),
                nameof(GetBdCustomer) => await GetBdCustomer(kdId, kdNumber, kdName),
                nameof(GetBdWhArea) => await GetBdWhArea(kdId, kdNumber, kdName),
                nameof(GetBdOwner) => await GetBdOwner(kdId, kdNumber, kdName),
                nameof(GetBdNSWarehouse) => await GetBdNSWarehouse(kdId, kdNumber, kdName),
                nameof(GetBdSupplier) => await GetBdSupplier(kdId, kdNumber, kdName),
                nameof(GetBdNSWarehouseNew) => await GetBdNSWarehouseNew(kdId, kdNumber, kdName),
                _ => (object)null
            };
            if (refObj != null)
            {
                // The Id is read by reflection because the lookups return different entity types.
                // A type without an Id property yields null.
                var erpDefaultIdField = refObj.GetType().GetProperty("Id")?.GetValue(refObj);
                localObject.SetPropertyValue(propertyInfo.Name,
                    erpDefaultIdField, true);
            }
            else
            {
                localObject.SetPropertyValue(propertyInfo.Name, null, true);
            }
        }
        /// <summary>
        /// Materials are never created here: a number that matches neither Number nor NsNumber
        /// throws, and because the factory threw, nothing is cached and the next call queries
        /// again. An existing record lacking NsId or NsNumber is back-filled and saved; one with
        /// both set is returned unchanged.
        /// </summary>
        public async Task<BdMaterial> GetBdMaterial(string id, string number)
        {
            // The key includes both id and number, so the same number arriving with a different id
            // gets its own entry. Each entry lasts 30 seconds from creation.
            var cacheKey = $"NSBasePullService_{nameof(GetBdMaterial)}_{id}_{number}";
            var material = await MemoryCache.GetOrCreateAsync(cacheKey, async cacheEntry =>
            {
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(30);

                var rep = ServiceProvider.GetService<SqlSugarRepository<BdMaterial>>();
                var item = await rep.AsQueryable().Where(r => r.Number == number || r.NsNumber == number).FirstAsync();
                if (item == null)
                    throw new Exception($"未找到物料");
                if (!string.IsNullOrEmpty(item.NsNumber) && !string.IsNullOrEmpty(item.NsId))
                    return item;
                item.NsId = id;
                item.NsNumber = number;
                await rep.UpdateAsync(item);
                return item;
            });
            return material;
        }
        /// <summary>
        /// Caches per id and number for 30 seconds, but the query filters on the literal number
        /// shown rather than on the arguments. A null result is cached like any other value.
        /// </summary>
        public async Task<BdWarehouse> GetBdWarehouse(string id, string number, string name)
        {
            var cacheKey = $"NSBasePullService_{nameof(GetBdWarehouse)}_{id}_{number}";
            return await MemoryCache.GetOrCreateAsync(cacheKey, async cacheEntry =>
            {
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(30);

                var rep = ServiceProvider.GetService<SqlSugarRepository<BdWarehouse>>();
                return await rep.AsQueryable().Where(r => r.Number == "100").FirstAsync();
            });
        }
        /// <summary>
        /// Finds an owner by Number or NsNumber and creates one, with both numbers set to the given
        /// number, when none exists. Its cache key uses the type name rather than the method name.
        /// </summary>
        public async Task<BdOwner> GetBdOwner(string id, string number, string name)
        {
            var cacheKey = $"NSBasePullService_{nameof(BdOwner)}_{id}_{number}";
            return await MemoryCache.GetOrCreateAsync(cacheKey, async cacheEntry =>
            {
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(30);

                var rep = ServiceProvider.GetService<SqlSugarRepository<BdOwner>>();
                // FirstAsync yields null when no row matches, which leads to the insert branch.
                var item = await rep.AsQueryable().Where(r => r.Number == number || r.NsNumber == number).FirstAsync();
                if (item == null)
                {
                    var newItem = new BdOwner()
                    {
                        Id = YitIdHelper.NextId(),
                        Name = name,
                        Number = number,
                        NsId = id,
                        NsNumber = number,
                        IsForbid = false,
                    };
                    await rep.InsertAsync(newItem);
                    return newItem;
                }
                // Back-fill happens only when either value is empty, so an existing link is never
                // overwritten by a later id for the same number.
                if (!string.IsNullOrEmpty(item.NsNumber) && !string.IsNullOrEmpty(item.NsId))
                    return item;
                item.NsId = id;
                item.NsNumber = number;
                await rep.UpdateAsync(item);
                return item;
            });
        }
        /// <summary>
        /// Applies the same find, create or back-fill rule as GetBdOwner to suppliers, with the
        /// cache key also built from the type name.
        /// </summary>
        public async Task<BdSupplier> GetBdSupplier(string id, string number, string name)
        {
            var cacheKey = $"NSBasePullService_{nameof(BdSupplier)}_{id}_{number}";
            return await MemoryCache.GetOrCreateAsync(cacheKey, async cacheEntry =>
            {
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(30);

                var rep = ServiceProvider.GetService<SqlSugarRepository<BdSupplier>>();
                var item = await rep.AsQueryable().Where(r => r.Number == number || r.NsNumber == number).FirstAsync();
                if (item == null)
                {
                    var newItem = new BdSupplier()
                    {
                        Id = YitIdHelper.NextId(),
                        Name = name,
                        Number = number,
                        NsId = id,
                        NsNumber = number,
                        IsForbid = false,
                    };
                    await rep.InsertAsync(newItem);
                    return newItem;
                }
                if (!string.IsNullOrEmpty(item.NsNumber) && !string.IsNullOrEmpty(item.NsId))
                    return item;
                item.NsId = id;
                item.NsNumber = number;
                await rep.UpdateAsync(item);
                return item;
            });
        }
        /// <summary>
        /// Not cached itself: each call queries BdNSWarehouse and inserts a row when none matches.
        /// It then returns GetBdWarehouse's BdWarehouse, so the Id the dispatcher assigns comes
        /// from that warehouse and not from the NS warehouse row.
        /// </summary>
        public async Task<BdWarehouse> GetBdNSWarehouse(string id, string number, string name)
        {
            var rep = ServiceProvider.GetService<SqlSugarRepository<BdNSWarehouse>>();
            var bdNSWarehouse = await rep.AsQueryable().Where(r => r.Number == number || r.NsNumber == number).FirstAsync();
            if (bdNSWarehouse == null)
            {
                var newItem = new BdNSWarehouse()
                {
                    Id = YitIdHelper.NextId(),
                    Name = name,
                    Number = number,
                    NsId = id,
                    NsNumber = number,
                    IsForbid = false,
                };
                await rep.InsertAsync(newItem);
            }
            return await GetBdWarehouse(id,number,name);
        }
        /// <summary>
        /// Returns the BdNSWarehouse row itself and creates it when missing. Unlike the other
        /// lookups, it never back-fills NsId or NsNumber on an existing row.
        /// </summary>
        public async Task<BdNSWarehouse> GetBdNSWarehouseNew(string id, string number, string name)
        {
            var cacheKey = $"NSBasePullService_{nameof(GetBdNSWarehouseNew)}_{id}_{number}";
            return await MemoryCache.GetOrCreateAsync(cacheKey, async cacheEntry =>
            {
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(30);

                var rep = ServiceProvider.GetService<SqlSugarRepository<BdNSWarehouse>>();
                var item = await rep.AsQueryable().Where(r => r.Number == number || r.NsNumber == number).FirstAsync();
                if (item == null)
                {
                    var newItem = new BdNSWarehouse()
                    {
                        Id = YitIdHelper.NextId(),
                        Name = name,
                        Number = number,
                        NsId = id,
                        NsNumber = number,
                        IsForbid = false,
                    };
                    await rep.InsertAsync(newItem);
                    return newItem;
                }
                return item;
            });
        }
        /// <summary>
        /// Applies the same find, create or back-fill rule as GetBdOwner to customers, cached under
        /// the method name.
        /// </summary>
        public async Task<BdCustomer> GetBdCustomer(string id, string number, string name)
        {
            var cacheKey = $"NSBasePullService_{nameof(GetBdCustomer)}_{id}_{number}";
            return await MemoryCache.GetOrCreateAsync(cacheKey, async cacheEntry =>
            {
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(30);

                var rep = ServiceProvider.GetService<SqlSugarRepository<BdCustomer>>();
                var item = await rep.AsQueryable().Where(r => r.Number == number || r.NsNumber == number).FirstAsync();
                if (item == null)
                {
                    var newItem = new BdCustomer()
                    {
                        Id = YitIdHelper.NextId(),
                        Name = name,
                        Number = number,
                        NsId = id,
                        NsNumber = number,
                        IsForbid = false,
                    };
                    await rep.InsertAsync(newItem);
                    return newItem;
                }
                if (!string.IsNullOrEmpty(item.NsNumber) && !string.IsNullOrEmpty(item.NsId))
                    return item;
                item.NsId = id;
                item.NsNumber = number;
                await rep.UpdateAsync(item);
                return item;
            });
        }
        /// <summary>
        /// Applies the same find, create or back-fill rule to warehouse areas, cached under the
        /// method name for 30 seconds.
        /// </summary>
        public async Task<BdWhArea> GetBdWhArea(string id, string number, string name)
        {
            var cacheKey = $"NSBasePullService_{nameof(GetBdWhArea)}_{id}_{number}";
            return await MemoryCache.GetOrCreateAsync(cacheKey, async cacheEntry =>
            {
                cacheEntry.AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(30);

                var rep = ServiceProvider.GetService<SqlSugarRepository<BdWhArea>>();
                var item = await rep.AsQueryable().Where(r => r.Number == number || r.NsNumber == number).FirstAsync();
                if (item == null)
                {
                    var newItem = new BdWhArea()
                    {
                        Id = YitIdHelper.NextId(),
                        Name = name,
                        Number = number,
                        NsId = id,
                        NsNumber = number,
                        IsForbid = false,
                    };
                    await rep.InsertAsync(newItem);
                    return newItem;
                }
                if (!string.IsNullOrEmpty(item.NsNumber) && !string.IsNullOrEmpty(item.NsId))
                    return item;
                item.NsId = id;
                item.NsNumber = number;
                await rep.UpdateAsync(item);
                return item;
            });
        }
    }
}
