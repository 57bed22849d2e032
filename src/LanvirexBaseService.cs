/*
 * Exposes generic HTTP endpoints for one SqlSugar entity type: create, update, delete, detail,
 * report data, and Excel template, import and export. Add and update run in two passes.
 * EntityAndEntryHandle first stamps ids and parent keys onto the one-to-many entry lists.
 * EntityEntrySave then writes the root row and diffs each entry list against the stored one by
 * EntryId, inserting, updating and deleting children level by level. Import turns flat Excel rows
 * into a generated model type, resolves foreign-key text to ids, regroups rows into nested objects
 * by GroupFieldLevel, then adds each root through AddAsync. Export flattens entities back into one
 * row per leaf child. Virtual hooks and the import/export model factories let derived services
 * change each step.
 */
using Admin.NET.Core;
using Furion.JsonSerialization;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Entity;
using Lanvirex.Core.EqualityComparers;
using Lanvirex.Core.Extension;
using SqlSugar;
using System.Collections;
using System.Linq.Expressions;
using System.Security.Claims;
using Yitter.IdGenerator;

namespace Lanvirex.Application
{
    public abstract class LanvirexBaseService<TEntity> : LanvirexBaseQueryService<TEntity>, ILanvirexService<TEntity>, ILanvirexService, IReportData
        where TEntity : EntityBase, new()
    {
        /// <summary>
        /// A missing UserId claim falls back to "0", giving 0. A claim value that is not numeric
        /// makes long.Parse throw a FormatException.
        /// </summary>
        protected long CurUserId => long.Parse(App.User.FindFirst(ClaimConst.UserId)?.Value ?? "0");
        /// <summary>
        /// Null when the RealName claim is absent. AddAsync's ??= then leaves CreateUserName null
        /// as well.
        /// </summary>
        protected string CurUserName => App.User.FindFirst(ClaimConst.RealName)?.Value;
        protected ILogger Logger { get; }
        protected IMemoryCache MemoryCache { get; }

        public LanvirexBaseService(IServiceProvider serviceProvider, SqlSugarRepository<TEntity> rep) : base(serviceProvider, rep)
        {
            MemoryCache = App.GetRequiredService<IMemoryCache>(serviceProvider);
            // Builds ILogger<T> for the concrete derived type at runtime, so log categories name
            // the actual service rather than this base class. The `as` cast leaves Logger null if
            // the resolved object is not an ILogger.
            Logger = App.GetService(typeof(ILogger<>).MakeGenericType(GetType()), serviceProvider) as ILogger;
        }

        #region 添加

        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("add")]
        [UnitOfWork]
        public virtual async Task<long> AddAsync(TEntity input)
        {
            // An Id of 0 marks a new record and gets a generated id. A caller-supplied Id is
            // accepted only if no stored row has it; otherwise error Base1001 is raised with that
            // id.
            if (input.Id == 0) input.Id = YitIdHelper.NextId();
            else if (await Rep.GetFirstAsync(u => u.Id == input.Id) != null) throw Oops.Bah(BaseErrorCode.Base1001, input.Id);

            // 创建时间为空则赋默认值
            if (input.CreateTime == DateTime.MinValue) input.CreateTime = DateTime.Now;
            // ??= keeps creator fields already set on the input, for example by import hooks, and
            // fills them from the current claims only when null.
            input.CreateUserId ??= CurUserId;
            input.CreateUserName ??= CurUserName;
            // Runs before child ids are stamped, so a hook may still add or change entries in the
            // navigation lists.
            OnBeforeAdd(input);
            var entityInfo = Rep.Context.EntityMaintenance.GetEntityInfo<TEntity>();
            // Must run before any write: it gives each new entry an EntryId, sets its foreign key
            // to the parent's key and its Id to the root id, so the child inserts in
            // EntityEntrySave carry those values.
            await EntityAndEntryHandle(Rep.Context, input, entityInfo, input.Id);
            // Writes only the root row; one-to-many entries are written by the next call.
            await Rep.Context.Insertable(input).ExecuteCommandAsync();
            // Passing null as the stored side makes EntityEntrySave compare against an empty list,
            // so every entry on the input, at every nesting level, is inserted.
            await EntityEntrySave(Rep.Context, null, input, entityInfo);
            // Re-reads the saved record so the after-add hook sees stored state rather than the
            // input object. The result is null only if no row matches.
            var dbEntity = await InnerGetAsync(u => u.Id == input.Id);
            OnAfterAdd(dbEntity);
            return input.Id;
        }

        [NonAction]
        public Task<long> AddAsync(object input)
        {
            // Non-generic entry point. A non-TEntity argument throws InvalidCastException here.
            return AddAsync((TEntity)input);
        }
        #endregion

        #region 删除

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("delete")]
        public virtual Task<List<ExecResult>> DeleteAsync(IdsInput input)
        {
            // Looked up once and shared by every id processed in the delegate below.
            var entityInfo = Rep.Context.EntityMaintenance.GetEntityInfo<TEntity>();
            // Each id is handled independently. A failure is turned into a failed ExecResult by
            // ExecActions and does not stop the remaining ids.
            var execResults = ExecActions(input.Ids, (id) =>
            {
                // Loads the record with its entries, because EntityEntrySave needs the stored
                // child lists to know which child rows to delete. A missing id throws Base1000,
                // which becomes that id's failure message.
                var entity = Rep.AsQueryable().IncludeNavCol(includeEntry: true).First(u => u.Id == id) ?? throw Oops.Bah(BaseErrorCode.Base1000, id);

                // Opens a transaction only when the connection has none open, so the root delete
                // and its child deletes for this id are committed together at rows.Commit. An
                // exception before Commit skips the commit.
                using var rows = Rep.RootContext.CreateContext((Rep.Context.Ado.IsNoTran()));
                OnBeforeDelete(entity);
                Rep.Context.Deleteable(entity).ExecuteCommand();
                // With the incoming side null, every stored entry lands in the remove set and is
                // deleted recursively. The delegate is synchronous, so the async call is blocked
                // on.
                EntityEntrySave(Rep.Context, entity, null, entityInfo).GetAwaiter().GetResult();
                OnAfterDelete(entity);
                rows.Commit();
                // The returned text becomes the successful ExecResult's Message.
                return GetDeleteSuccessMsg(entity);
            });
            // All deletes have already run synchronously; this only wraps the collected results.
            return Task.FromResult(execResults);
        }

        [NonAction]
        public Task UpdateAsync(object input)
        {
            return UpdateAsync((TEntity)input);
        }

        [NonAction]
        async Task<object> ILanvirexService.GetAsync(IdInput input)
        {
            return (await GetAsync(input));
        }

        #endregion

        protected virtual string GetDeleteSuccessMsg(TEntity entity)
        {
            // Localized text with the deleted record's Id filled into the {0} placeholder.
            // Override to change the per-id success message.
            return L.Text["Id: {0} 删除成功", entity.Id];
        }

        #region 编辑

        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("update")]
        [UnitOfWork]
        public virtual async Task UpdateAsync(TEntity input)
        {
            var entityInfo = Rep.Context.EntityMaintenance.GetEntityInfo<TEntity>();
            var config = new TypeAdapterConfig();
            // Ignoring every navigation property makes Adapt copy only plain columns onto the
            // loaded record. If the lists were copied too, the loaded record would hold the
            // input's lists, and the later diff would compare the input with itself and delete
            // nothing.
            config.NewConfig(input.GetType(), typeof(TEntity)).Ignore(entityInfo.Columns.Where(u => u.Navigat != null).Select(u => u.PropertyName).ToArray());
            // The loaded record, including its entries, is the stored "before" state that the diff
            // runs against. A missing Id throws Base1000.
            var entity = await Rep.AsQueryable().IncludeNavCol(includeEntry: true).FirstAsync(u => u.Id == input.Id) ?? throw Oops.Bah(BaseErrorCode.Base1000, input.Id);
            // Audit fields are set on the input so the Adapt below carries them onto the loaded
            // record.
            input.UpdateTime = DateTime.Now;
            input.UpdateUserId = CurUserId;
            input.UpdateUserName = CurUserName;
            OnBeforeUpdate(input);
            // Stamps ids only on entries whose EntryId is 0. Existing entries keep their EntryId,
            // so the diff can match them to their stored rows.
            await EntityAndEntryHandle(Rep.Context, input, entityInfo, input.Id);
            // Copies scalar values from the input onto the tracked record, which is the object
            // actually written by Updateable.
            input.Adapt(entity, config);
            // Updates the root row only; the child lists are reconciled by the next call.
            await Rep.Context.Updateable(entity).ExecuteCommandAsync();
            await EntityEntrySave(Rep.Context, entity, input, entityInfo);
            var dbEntity = await InnerGetAsync(u => u.Id == input.Id);
            OnAfterUpdate(dbEntity);
        }

        /// <summary>
        /// 处理带导航实体的实体和带导航实体-对标实体，添加、更新、删除
        /// </summary>
        /// <param name="context"></param>
        /// <param name="entity"></param>
        /// <param name="entityInfo"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        protected async Task EntityAndEntryHandle(ISqlSugarClient context, object entity, EntityInfo entityInfo, long id)
        {
            // suagr 在 Insert 时不会「级联保存」SetNavigateValueUpdateNavigateConfig 不管用，所以要手动处理
            var pkCol = entityInfo.Columns.First(u => u.IsPrimarykey);
            // Clears every one-to-one navigation on the passed object, leaving only the
            // one-to-many entry lists to be carried into the entry handling below.
            foreach (var ignoreCol in entityInfo.Columns.Where(u => u.Navigat != null && u.Navigat.GetNavigateType() == NavigateType.OneToOne))
            {
                // 将 一对一 导航属性设为 null
                entity.SetPropertyValue(ignoreCol.PropertyName, null, true);
            }
            // Only one-to-many lists whose value is a non-null sequence of EntryEntityBase are
            // processed; any other navigation value is left untouched.
            foreach (var navCol in entityInfo.Columns.Where(u => u.Navigat != null && u.Navigat.GetNavigateType() == NavigateType.OneToMany))
            {
                // 将 一对多导航 非空
                var navValue = entity.GetPropertyValue(navCol.PropertyName);
                // 非空的话需要给相关属性赋值
                if (navValue != null && navValue is IEnumerable<EntryEntityBase> navs)
                {
                    // Assumes the navigation property type is generic with the entry type as its
                    // first type argument, for example List<Entry>.
                    var navType = navCol.UnderType.GenericTypeArguments[0];
                    var navEntityInfo = context.EntityMaintenance.GetEntityInfo(navType);
                    foreach (var nav in navs)
                    {
                        // An EntryId of 0 marks a new entry and gets a generated id. Non-zero ids
                        // are left as they are so they match stored rows.
                        if (nav.EntryId == 0) nav.EntryId = YitIdHelper.NextId();
                        // Writes the owner's primary key into the entry's foreign-key property
                        // named by the navigation. For example, a parent whose key is 500 gets 500
                        // written into each child's foreign key.
                        nav.SetPropertyValue(navCol.Navigat.GetName(), entity.GetPropertyValue<long>(pkCol.PropertyName), true);
                        // The root id is passed down unchanged through the recursion, so entries
                        // at every depth carry the root record's Id. For example, a root of 100
                        // gives Id 100 to children and grandchildren alike.
                        nav.Id = id;
                        // Recursion repeats the one-to-one clearing and stamping for the entry's
                        // own nested lists.
                        await EntityAndEntryHandle(context, nav, navEntityInfo, id);
                    }
                }
            }
        }

        /// <summary>
        /// 处理带导航实体-对标实体，添加、更新、删除
        /// </summary>
        /// <param name="context"></param>
        /// <param name="dbEntity"></param>
        /// <param name="sourceEntity"></param>
        /// <param name="entityInfo"></param>
        /// <returns></returns>
        protected async Task EntityEntrySave(ISqlSugarClient context, object? dbEntity, object? sourceEntity, EntityInfo entityInfo)
        {
            // Reconciles each one-to-many entry list between a stored object and an incoming
            // object. Either side may be null: null stored means insert everything, and null
            // incoming means delete everything.
            foreach (var navCol in entityInfo.Columns.Where(u => u.Navigat != null && u.Navigat.GetNavigateType() == NavigateType.OneToMany))
            {
                // 将 一对多导航 非空
                var dbEntityNavValue = dbEntity != null ? dbEntity.GetPropertyValue(navCol.PropertyName) : Activator.CreateInstance(navCol.UnderType);
                var sourceEntityNavValue = sourceEntity != null ? sourceEntity.GetPropertyValue(navCol.PropertyName) : Activator.CreateInstance(navCol.UnderType);
                // 非空的话需要给相关属性赋值
                if (dbEntityNavValue != null && dbEntityNavValue is IEnumerable<EntryEntityBase> dbEntries)
                {
                    if (sourceEntityNavValue != null && sourceEntityNavValue is IEnumerable<EntryEntityBase> sourceEntries)
                    {
                        var navType = navCol.UnderType.GenericTypeArguments[0];
                        var navEntityInfo = context.EntityMaintenance.GetEntityInfo(navType);
                        var config = new TypeAdapterConfig();
                        // Ignores the entry type's own navigation properties, so Adapt copies only
                        // columns; nested lists are handled by the recursive calls below.
                        config.NewConfig(navType, navType).Ignore(navEntityInfo.Columns.Where(u => u.Navigat != null).Select(u => u.PropertyName).ToArray());
                        // Entries are compared with EntryEntityEqualityComparer. For stored
                        // {1,2,3} and incoming {2,3,4}, remove gets {1}, add gets {4}, and update
                        // gets the incoming objects for {2,3}.
                        var removeEntries = (IEnumerable<EntryEntityBase>)ObjectLinq.ToList(ObjectLinq.Except(dbEntries, sourceEntries, navType, EntryEntityEqualityComparer<EntryEntityBase>.Instance), navType);
                        var addEntries = (IEnumerable<EntryEntityBase>)ObjectLinq.ToList(ObjectLinq.Except(sourceEntries, dbEntries, navType, EntryEntityEqualityComparer<EntryEntityBase>.Instance), navType);
                        var updateEntries = (IEnumerable<EntryEntityBase>)ObjectLinq.ToList(ObjectLinq.Intersect(sourceEntries, dbEntries, navType, EntryEntityEqualityComparer<EntryEntityBase>.Instance), navType);
                        var mappedDbUpdateEntries = new List<EntryEntityBase>();
                        foreach (var sourceUpdateEntry in updateEntries)
                        {
                            // Finds the stored object with the same EntryId, so the update writes
                            // the loaded instance rather than the incoming one.
                            var dbUpdateEntry = dbEntries.First(u => u.EntryId == sourceUpdateEntry.EntryId)!;
                            // Copies the incoming entry's column values onto the stored instance,
                            // using the navigation-ignoring config.
                            sourceUpdateEntry.Adapt(dbUpdateEntry, navType, navType, config);
                            mappedDbUpdateEntries.Add(dbUpdateEntry);
                        }

                        // Inserts, updates and deletes run in that order for this level, before
                        // any nested level is processed.
                        await Rep.Context.InsertableByObject(addEntries).ExecuteCommandAsync();
                        await Rep.Context.UpdateableByObject(mappedDbUpdateEntries).ExecuteCommandAsync();
                        await Rep.Context.DeleteableByObject(removeEntries).ExecuteCommandAsync();

                        // Removed entries recurse with the incoming side null, so their own nested
                        // lists are deleted too.
                        foreach (var removeEntry in removeEntries)
                        {
                            await EntityEntrySave(context, removeEntry, null, navEntityInfo);
                        }
                        // Added entries recurse with the stored side null, so their own nested
                        // lists are inserted too.
                        foreach (var addEntry in addEntries)
                        {
                            await EntityEntrySave(context, null, addEntry, navEntityInfo);
                        }
                        foreach (var sourceUpdateEntry in updateEntries)
                        {
                            // Updated entries recurse with both sides, so their nested lists are
                            // diffed the same way.
                            var dbUpdateEntry = dbEntries.First(u => u.EntryId == sourceUpdateEntry.EntryId)!;
                            await EntityEntrySave(context, dbUpdateEntry, sourceUpdateEntry, navEntityInfo);
                        }
                    }
                }
            }
        }
        #endregion

        protected async Task<TEntity> InnerGetAsync(Expression<Func<TEntity, bool>> whereExp) 
        {
            // SqlSugar's FirstAsync returns null when no row matches, which callers such as
            // GetAsync and the after-add hook must allow for.
            return await Rep.AsQueryable().IncludeNavCol(false).FirstAsync(whereExp);
        }

        #region 查询

        /// <summary>
        /// 详情
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpGet("get")]
        public virtual async Task<TEntity> GetAsync([FromQuery] IdInput input)
        {
            // 会加载一对多
            var entityInfo = Rep.Context.EntityMaintenance.GetEntityInfo<TEntity>();
            var entity = await InnerGetAsync(u => u.Id == input.Id);
            // A missing Id yields null rather than an error.
            if (entity == null) return default;
            foreach (var navCol in entityInfo.Columns.Where(u => u.Navigat != null && u.Navigat.GetNavigateType() == NavigateType.OneToMany))
            {
                Type navType = navCol.PropertyInfo.PropertyType.GenericTypeArguments[0];
                // Only lists whose element type derives from EntryEntityBase are reordered; other
                // one-to-many lists are returned as loaded.
                if (!navType.IsSubclassOf(typeof(EntryEntityBase))) continue; // Prop2 是 List<Entry>，才处理
                var val = navCol.PropertyInfo.GetValue(entity);
                // Sorts entries by their int Seq property. For example, entries with Seq 3, 1, 2
                // come back ordered 1, 2, 3.
                val = ObjectLinq.OrderBy(val, navType, "Seq", typeof(int));
                // Materializes the sorted sequence into a list of the entry type so it can be
                // assigned back to the typed property.
                val = ObjectLinq.ToList(val, navType);
                navCol.PropertyInfo.SetValue(entity, val);
            }
            return entity;
        }
        #endregion

        #region 报表
        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="reportTemplate"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        [NonAction]
        public List<object> GetReportData(SysReportTemplate reportTemplate, StringIdsInput input)
        {
            var query = Rep.AsQueryable();
            // Ids arrive as strings and are parsed here; a non-numeric id throws FormatException
            // before any query runs.
            var ids = input.Ids.Select(long.Parse).ToList();
            // Derived services may replace the filtering entirely. The default filters to the
            // requested ids and loads navigations.
            query = OnBeforeQueryReportData(query, ids);
            var rows = query.ToList();
            OnAfterQueryReportData(rows);
            // Rows are boxed to object because the report interface is not generic.
            return rows.Cast<object>().ToList();
        }

        /// <summary>
        /// 获取报表数据的列别名
        /// </summary>
        /// <returns></returns>
        [NonAction]
        public IDictionary<string, object> GetReportDataColAlias()
        {
            // Cached under the concrete service type's name with NeverRemove priority, so the
            // alias map is built once and then reused until the cache is cleared.
            return MemoryCache.GetOrCreate(GetType().Name + "_GetReportDataColAlias", cacheEntry =>
            {
                cacheEntry.Priority = CacheItemPriority.NeverRemove;
                // Starts the recursion at nesting level 0 for the root entity.
                return GetReportDataColAlias(Rep.Context.EntityMaintenance, typeof(TEntity), 0);
            });
        }

        /// <summary>
        /// 添加前回调
        /// </summary>
        /// <param name="entity"></param>
        protected virtual void OnBeforeAdd(TEntity entity) { }

        /// <summary>
        /// 添加后回调
        /// </summary>
        /// <param name="entity"></param>
        protected virtual void OnAfterAdd(TEntity? entity) { }

        /// <summary>
        /// 删除前回调
        /// </summary>
        /// <param name="entity"></param>
        protected virtual void OnBeforeDelete(TEntity entity) { }

        /// <summary>
        /// 删除后回调
        /// </summary>
        /// <param name="entity"></param>
        protected virtual void OnAfterDelete(TEntity entity) { }

        /// <summary>
        /// 更新前回调
        /// </summary>
        /// <param name="entity"></param>
        protected virtual void OnBeforeUpdate(TEntity entity) { }

        /// <summary>
        /// 更新后回调
        /// </summary>
        /// <param name="entity"></param>
        protected virtual void OnAfterUpdate(TEntity entity) { }

        /// <summary>
        /// 当获取报表数据前，数据在 where 外面
        /// </summary>
        protected virtual ISugarQueryable<TEntity> OnBeforeQueryReportData(ISugarQueryable<TEntity> query, List<long> ids)
        {
            // ids.Contains is translated into an SQL IN filter on Id. Navigations are loaded, but
            // entry lists are not.
            return query.IncludeNavCol(includeEntry: false).Where(u => ids.Contains(u.Id));
        }

        /// <summary>
        /// 当获取报表数据后
        /// </summary>
        protected virtual void OnAfterQueryReportData(List<TEntity> result) { }
        #endregion

        /// <summary>
        /// 保存到一个（带导航属性）实体的字典中 key = 列名, value = 列描述(若无描述，value = 列名)，不包含导航的列
        /// 这里无需逐层遍历 nav ，因为在能（每个实体都不同一个列描述，顶级的同名列描述会替换二层的）
        /// </summary>
        /// <returns></returns>
        protected IDictionary<string, object> GetEntityColDescription(EntityMaintenance entityMaintenance, Type entityType)
        {
            // Throws an ArgumentException-typed error naming the type when no entity info is
            // found.
            var entityInfo = entityMaintenance.GetEntityInfo(entityType) ?? throw Oops.Bah(L.Text["类型：{0} 实体信息不存在", entityType.Name], typeof(ArgumentException));
            Dictionary<string, object> colDescriptions = [];
            // Only plain columns are included; navigation properties are added by
            // GetReportDataColAlias.
            foreach (var propCol in entityInfo.Columns.Where(u => u.Navigat == null))
            {
                // An empty description falls back to the property name. For example, a Code column
                // without a description maps Code to "Code".
                colDescriptions[propCol.PropertyName] = string.IsNullOrEmpty(propCol.ColumnDescription) ? propCol.PropertyName : propCol.ColumnDescription;
            }
            return colDescriptions;
        }

        /// <summary>
        /// 保存到一个（带导航属性）实体的字典中 key = 列名, value = 列描述(若无描述，value = 列名)
        /// </summary>
        /// <param name="entityMaintenance"></param>
        /// <param name="entityType"></param>
        /// <param name="nestedLevel">嵌套深度，当大于 3 时停止了</param>
        /// <returns></returns>
        protected virtual IDictionary<string, object> GetReportDataColAlias(EntityMaintenance entityMaintenance, Type entityType, int nestedLevel)
        {
            var entityInfo = entityMaintenance.GetEntityInfo(entityType) ?? throw Oops.Bah(L.Text["类型：{0} 实体信息不存在", entityType.Name], typeof(ArgumentException));
            // Starts with the plain columns; navigation keys are added on top of them.
            var colDescriptions = GetEntityColDescription(entityMaintenance, entityType);
            // Levels 0 to 3 expand their navigations, and level 4 returns plain columns only. This
            // also ends cycles, such as A to B to A, after a few rounds.
            if (nestedLevel > 3) return colDescriptions; // 多层嵌套可能会导致占用大量内存，当大于 3 直接返回
            foreach (var navCol in entityInfo.Columns.Where(u => u.Navigat != null))
            {
                // List navigations use their element type; single-object navigations use the
                // property type itself.
                Type underType = navCol.PropertyInfo.PropertyType.GenericTypeArguments.Length > 0 ? navCol.PropertyInfo.PropertyType.GenericTypeArguments[0] : navCol.PropertyInfo.PropertyType;
                // A navigation key maps to a nested dictionary, so values in the map are either
                // description strings or further dictionaries.
                colDescriptions[navCol.PropertyName ?? ""] = GetReportDataColAlias(entityMaintenance, underType, nestedLevel + 1);
            }

            return colDescriptions;
        }

        /// <summary>
        /// 执行动作
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        protected List<ExecResult> ExecActions(ICollection<long> ids, Func<long, string> action)
        {
            // Results follow the order of ids; an empty collection gives an empty list.
            List<ExecResult> execResults = [];
            foreach (var id in ids)
            {
                try
                {
                    // The action's return value becomes the success message.
                    var result = action.Invoke(id);
                    execResults.Add(new() { IsSuccess = true, Id = id, Message = result });
                }
                catch (Exception ex)
                {
                    // Any exception is logged and recorded as a failed result with its message,
                    // and the loop continues with the next id.
                    Logger.LogError(ex, ex.Message);
                    execResults.Add(new() { IsSuccess = false, Id = id, Message = ex.Message });
                }
            }
            return execResults;
        }

        /// <summary>
        /// 获取导入模版
        /// </summary>
        /// <returns></returns>
        [HttpGet("importTemplate")]
        public virtual async Task<FileContentResult> ImportTemplate()
        {
            var entityType = typeof(TEntity);
            // The import model type is produced at runtime from the entity's metadata, so the
            // generic template method has to be called through reflection.
            var (_, importModelType) = GetImportModel().GetImportModelType(Rep.Context.EntityMaintenance, entityType, true);
            var importer = new ExcelImporter();
            // Calls GenerateTemplateBytes<T>() for the runtime model type and awaits the returned
            // Task<byte[]>.
            var bytes = await (Task<byte[]>)importer.GetType().GetMethod(nameof(ExcelImporter.GenerateTemplateBytes))!.MakeGenericMethod(importModelType).Invoke(importer, [])!;
            // The file name is the SugarTable description followed by a localized template suffix.
            var templateName = entityType.GetDescriptionValue<SugarTable>().TableDescription + L.Text["导入模版.xlsx"];
            return await Task.FromResult(new FileContentResult(bytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
            {
                FileDownloadName = templateName
            });
        }

        [HttpPost("import")]
        [UnitOfWork]
        public virtual async Task Import(IFormFile file)
        {
            // The whole upload is buffered in memory before parsing.
            var ms = new MemoryStream();
            await file.CopyToAsync(ms);
            var entityType = typeof(TEntity);
            var (importFields, importModelType) = GetImportModel().GetImportModelType(Rep.Context.EntityMaintenance, entityType, false);
            // At least one level-1 grouping field is required, because those fields form the root
            // grouping key and the duplicate check in OnImport.
            if (importFields.Count(u => u.GroupFieldLevel == 1) == 0)
                throw Oops.Bah(L.Text["没有找到 GroupFieldLevel = 1 的根分组依据，需要指定一个字段作为分组依据"]);
            // 导入模型实例越多，导入速度越慢，需要聚合在一个对象中
            var importData = await GetImportData(ms, importModelType);
            var errMsgs = new List<string>(); // LanvirexBusException 对 \r\n 支持一般，用list再 join
            // 是外键的属性，查一下是否在外表（的对应实体）有记录，拿到它的 id
            var dependentTypeMappings = new Dictionary<string, Dictionary<string, long>>();
            // Resolves foreign-key cell text to ids before any entity is built, so every missing
            // reference is reported at once.
            foreach (var importField in importFields.Where(u => u.IsDependentKeyField))
            {
                // 构造一组依赖类型的字典
                if (!dependentTypeMappings.ContainsKey(importField.DependentType.Name)) dependentTypeMappings[importField.DependentType.Name] = [];
                var dependentMappings = dependentTypeMappings[importField.DependentType.Name];
                foreach (var importRecord in importData)
                {
                    // The cell's text is the lookup key. Blank cells are skipped, and each
                    // distinct value is queried only once per dependent type.
                    string uniqueKey = importRecord.GetPropertyValue(importField.FieldName)?.ToString() ?? ""; // 值的唯一性，如：姓名_性别 才是唯一的
                    if (string.IsNullOrWhiteSpace(uniqueKey)) continue;
                    if (dependentMappings.ContainsKey(uniqueKey)) continue;
                    // Column name comes from the field configuration; the cell value is passed as
                    // the @value parameter.
                    var entity = await Rep.Context.QueryableByObject(importField.DependentType).Where($"{importField.DependentTypeKeyFieldName} = @value", new { value = uniqueKey }).FirstAsync();
                    if (entity == null)
                    {
                        // A value that matches no row is recorded with its column header, and the
                        // remaining values are still checked.
                        errMsgs.Add(importField.ImporterHeader.Name + ": " + uniqueKey + " 不存在");
                        continue;
                    }
                    // Caches the found row's id under the cell text for later use by
                    // SetPropertyValueByImportField and OnImport.
                    dependentMappings[uniqueKey] = entity.GetPropertyValue<long>(importField.DependentTypeIdFieldName);
                }
            }
            // Any unresolved reference aborts before entities are built, with one message line per
            // problem.
            if (errMsgs.Count > 0) throw Oops.Bah(string.Join("\r\n", errMsgs));
            // 将原始 importData 做必要的转换(如导航属性拷贝，分组属性覆盖)，额转换后的是 entities
            var entities = CreateImportEntities(importData, importFields, dependentTypeMappings, 1, "").Cast<TEntity>().ToList();
            await OnImport(entities, importFields, dependentTypeMappings);
        }

        /// <summary>
        /// 处理导入逻辑
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="importFields"></param>
        /// <returns></returns>
        protected virtual async Task OnImport(List<TEntity> entities, List<ImportField> importFields, Dictionary<string, Dictionary<string, long>> dependentTypeMappings)
        {
            var errMsgs = new List<string>(); // LanvirexBusException 对 \r\n 支持一般，用list再 join
            // The level-1 fields double as the natural key that decides whether a record already
            // exists.
            var groupFields = importFields.Where(u => u.GroupFieldLevel == 1).ToList();
            foreach (var entity in entities)
            {
                var dynWhereParameters = new Dictionary<string, object>();
                for (int i = 0; i < groupFields.Count; i++)
                {
                    var field = groupFields[i];
                    // Parameters are named by position. For example, fields Code and DeptId become
                    // @0 and @1.
                    dynWhereParameters[i.ToString() ?? ""] = GetFieldValue(entity, field);
                }
                var dbEntity = await Rep.Context.Queryable<TEntity>()
                    .Where(string.Join(" and ", groupFields.Select((u, i) => $"{(u.IsDependentKeyField ? u.DependentTypeIdMapPath : u.MapPath)} = @{i}")), dynWhereParameters).FirstAsync();
                if (dbEntity != null)
                {
                    // Builds the duplicate message from the header names and the values that were
                    // imported.
                    var errResults = groupFields
                         .Select(u => $"{u.ImporterHeader.Name}: {(u.IsDependentKeyField
                         ? dependentTypeMappings[u.DependentType.Name].First(p => p.Value == ((long)GetFieldValue(entity, u))).Key
                         : GetFieldValue(entity, u))}");
                    errMsgs.Add(string.Join(", ", errResults) + " 已存在");
                    // A duplicate is skipped, and the remaining entities are still added.
                    continue;
                }

                BeforeImport(entity);
                // Each entity goes through the normal add path, so ids, audit fields, entry
                // handling and add hooks all apply.
                await AddAsync(entity);
                AfterImport(entity);
            }
            // Collected duplicates are thrown after the loop, with one line per skipped record.
            if (errMsgs.Count > 0) throw Oops.Bah(string.Join("\r\n", errMsgs));
        }

        /// <summary>
        /// 导入前
        /// </summary>
        /// <param name="entity"></param>
        protected virtual void BeforeImport(TEntity entity) { }

        /// <summary>
        /// 导入后
        /// </summary>
        /// <param name="entity"></param>
        protected virtual void AfterImport(TEntity entity) { }

        /// <summary>
        /// 组合导入模型为实体
        /// </summary>
        /// <param name="importRecords"></param>
        /// <param name="importFields"></param>
        /// <param name="dependentTypeMappings"></param>
        /// <param name="level">层级</param>
        /// <param name="levelMapPathPrefix"></param>
        /// <returns></returns>
        protected List<object> CreateImportEntities(ICollection<object> importRecords, List<ImportField> importFields, Dictionary<string, Dictionary<string, long>> dependentTypeMappings, ushort level, string levelMapPathPrefix)
        {
            var entities = new List<object>(); // 动态的类对象，CreateInstance 创建后，剔除分组字段，剩余的字段就是导航属性了
            // Strips the current level's prefix and splits on '.'. For example, prefix
            // "[Children]." turns "[Children].Name" into ["Name"].
            string[] MapPathSplit(ImportField f) => (string.IsNullOrEmpty(levelMapPathPrefix) ? f.MapPath : f.MapPath.Replace(levelMapPathPrefix, "")).Split(".");

            // 分组的依据，根据字段映射路径，比如：Prop1_Prop2_Prop3 获得分组依据，如果分组依据已经固定则只有分一组了
            List<ImportField> importFieldsMatchLevel = importFields.Where(u => u.GroupFieldLevel == level).ToList();
            // The group key is the level's grouping values joined with "_". For example, Code=A01
            // and Name=Box give "A01_Box"; rows with equal keys become one object, in first-seen
            // order.
            var groupKeys = importRecords.Select(u => string.Join("_", importFieldsMatchLevel.Select(p => u.GetPropertyValue(p.FieldName)))).Distinct().ToList();
            // 依据各分组的依据，进行分组操作，下一轮递归之前需要剔除已经处理的属性
            foreach (var groupKey in groupKeys)
            {
                // 注意 groupRecords 后续循环的时候不要再 Where 它了！
                var groupRecords = importRecords.Where(u => string.Join("_", importFieldsMatchLevel.Select(p => u.GetPropertyValue(p.FieldName))) == groupKey).ToList();
                // 分完组，获取新的实体对象（嵌套层级）
                var firstGroupRecord = groupRecords.First();
                // Relies on the first field in the list belonging to the type being built at this
                // level.
                var newGroupTargetEntity = Activator.CreateInstance(importFields.First().DeclareType);
                // Groups 将组装到新对象中返回
                var remainingImportFields = importFields.Where(u => MapPathSplit(u).Length > 1 && MapPathSplit(u)[0].StartsWith("[") && MapPathSplit(u)[0].EndsWith("]")).ToList();
                var remainingMapFields = importFields.Except(remainingImportFields).ToList(); // 已经处理的映射字段
                bool isLevelMapPathPrefixRecordEmpty = true;
                foreach (var remainingMapField in remainingMapFields)
                {
                    // 字段映射路径为： .Chidren.Name => Children_Name
                    var value = firstGroupRecord.GetPropertyValue(remainingMapField.FieldName); // 所有分组的第一个，肯定没有导航对象的属性
                    // Stays true only if every value read for this level is null.
                    isLevelMapPathPrefixRecordEmpty &= value == null;
                    SetPropertyValueByImportField(newGroupTargetEntity, remainingMapField, value, levelMapPathPrefix, dependentTypeMappings); // 直接设置属性值
                }
                // 当获取的值都为 空 且嵌套层级大于 0 时，不创建空
                if (level <= 0 || !isLevelMapPathPrefixRecordEmpty)
                {
                    // 下一级导航，将其与当前分组父对象（因为分组导出时会重复父导航属性，组装时有些子导航属性是多余的）关联起来
                    var nextLevelChildMapMeta = remainingImportFields.FirstOrDefault(); // 一定只有一个，多个的组织不当，这里简单取第一个
                    if (nextLevelChildMapMeta != null)
                    {
                        // possible formats include :
                        // [].Children
                        // [].Children.Name (你这样分组有点问题，如果字段映射为 [].Children.Name，应该是 [].Children 或 []，但具体取那一个，取决于你是怎么分组的)
                        var mapPaths = MapPathSplit(nextLevelChildMapMeta);
                        // The child's prefix, for example "[Children].", makes the child fields'
                        // paths relative at the next level.
                        var childEntityMapPath = mapPaths[0] + ".";
                        var childs = CreateImportEntities(groupRecords, remainingImportFields, dependentTypeMappings, (ushort)(level + 1), childEntityMapPath);
                        // 创建完子对象列表后丢外层对象的的 Prop2 属性上，保存起来（因为本来就是从根据呀 Prop1 父对象开始导出 excel 的，从根往下设置属性即可）
                        var castChilds = typeof(Enumerable).GetMethod(nameof(Enumerable.Cast))!.MakeGenericMethod(nextLevelChildMapMeta.DeclareType).Invoke(null, [childs]);
                        var castChildsList = typeof(Enumerable).GetMethod(nameof(Enumerable.ToList))!.MakeGenericMethod(nextLevelChildMapMeta.DeclareType).Invoke(null, [castChilds]);
                        // Strips the brackets, turning "[Children]" into "Children", to get the
                        // property name.
                        newGroupTargetEntity.SetPropertyValue(mapPaths[0][1..^1], castChildsList, true);
                    }
                    entities.Add(newGroupTargetEntity);
                }
            }
            return entities;
        }

        private void SetPropertyValueByImportField(object entity, ImportField importField, object value, string levelMapPathPrefix, Dictionary<string, Dictionary<string, long>> dependentTypeMappings)
        {
            if (importField.IsDependentKeyField)
            {
                // Foreign-key fields write the resolved id to their id path, made relative to the
                // current level.
                var mapPath = string.IsNullOrEmpty(levelMapPathPrefix) ? importField.DependentTypeIdMapPath : importField.DependentTypeIdMapPath.Replace(levelMapPathPrefix, "");
                string searchKey = value?.ToString() ?? "";

                // 只导入存在的，在 verify 时抛过错误了，即使存在 dependentTypeMappings 也不存在 searchKey，所以防一下吧~
                if (dependentTypeMappings[importField.DependentType.Name].ContainsKey(searchKey))
                    entity.SetPropertyValue(mapPath, dependentTypeMappings[importField.DependentType.Name][searchKey], true);
            }
            else
            {
                // Non-key fields that belong to a dependent type are display columns only and are
                // not written back.
                if (importField.DependentType != null) return; // 外键属性不用处理
                // 因为报表支持关联键下面的列，所以必须要这样做，但是 [not mapped] 这不小心让排序字段也有了默认的不可编辑样式
                if (importField.ImporterHeader.IsIgnore) return; // 忽略了的，都不处理
                // Plain fields are written at their path relative to the current level.
                var mapPath = string.IsNullOrEmpty(levelMapPathPrefix) ? importField.MapPath : importField.MapPath.Replace(levelMapPathPrefix, "");
                entity.SetPropertyValue(mapPath, value, false);
            }
        }

        protected Task<ICollection<object>> GetImportData(Stream stream, Type importModelType)
        {
            var importer = new ExcelImporter();
            // Calls Import<T>(Stream) for the runtime model type. Reading Result blocks until the
            // returned task finishes.
            var result = importer.GetType().GetMethod(nameof(IImporter.Import), [typeof(Stream)], [])!.MakeGenericMethod(importModelType).Invoke(importer, [stream])!;
            var importResult = result.GetPropertyValue<object>("Result") ?? throw Oops.Bah(L.Text["导入模版解析异常"]);
            var exception = (Exception?)importResult.GetPropertyValue("Exception");
            var rowErrors = (IList<Magicodes.ExporterAndImporter.Core.Models.DataRowErrorInfo>)importResult.GetPropertyValue("RowErrors")!;
            var templateErrors = (IList<Magicodes.ExporterAndImporter.Core.Models.TemplateErrorInfo>)importResult.GetPropertyValue("TemplateErrors")!;
            var data = (ICollection)importResult.GetPropertyValue("Data")!;
            // Checks run in order: a parser exception first, then row validation errors, then
            // template errors; the latter two are serialized as JSON into the message.
            if (exception != null) throw Oops.Bah(L.Text["导入异常:"] + exception);
            if (rowErrors.Count > 0) throw Oops.Bah(L.Text["数据校验:"] + JSON.Serialize(rowErrors));
            if (templateErrors.Count > 0) throw Oops.Bah(L.Text["模版错误:"] + JSON.Serialize(templateErrors));
            // Parsing is already complete here; the rows are boxed and wrapped in a finished task.
            return Task.FromResult<ICollection<object>>(data.Cast<object>().ToList());
        }

        /// <summary>
        /// 获取导出数据
        /// </summary>
        /// <returns></returns>
        [HttpPost("export")]
        public virtual async Task<FileContentResult> Export([FromBody] IdsInput input)
        {
            IExporter exporter = new ExcelExporter();
            var entityType = typeof(TEntity);
            // Returns the flat export row type and its fields, each with a map path into the
            // entity.
            var (exportFields, exportModelType) = GetExportModel().GetExportModelType(Rep.Context.EntityMaintenance, entityType);
            // Loads the requested records with navigations but not entry lists.
            var entities = await Rep.AsQueryable().IncludeNavCol(includeEntry: false).Where(u => input.Ids.Contains(u.Id)).ToListAsync();

            // 不能只处理第一条，应该是处理第一组（就是导航存在的请下，这种操作会创建多个对象来装数据）
            List<object> exportData = [];
            // 遍历所有的实体然后将数据匹配导入模型，如果导入模型有导航属性则需要所有的源数据
            foreach (var entity in entities)
            {
                // One entity can yield several rows, one for each leaf child.
                exportData.AddRange(CreateExportTypeData(exportModelType, entity, exportFields, 0, ""));
            }
            // Builds a List<T> of the runtime export type through reflection, because the
            // exporter's generic method needs a typed collection.
            var convertedExportData = typeof(Enumerable).GetMethod(nameof(Enumerable.Cast))!.MakeGenericMethod(exportModelType).Invoke(null, [exportData]);
            var convertedExportDataList = typeof(Enumerable).GetMethod(nameof(Enumerable.ToList))!.MakeGenericMethod(exportModelType).Invoke(null, [convertedExportData]);
            // Chooses the generic ExportAsByteArray overload that takes a single generic-typed
            // collection, instantiated for the export type.
            var bytes = await (Task<byte[]>)typeof(ExcelExporter).GetMethods().First(u => u.Name == nameof(ExcelExporter.ExportAsByteArray) && u.ContainsGenericParameters && u.GetParameters().Length == 1 && u.GetParameters()[0].ParameterType.IsGenericType).MakeGenericMethod(exportModelType).Invoke(exporter, [convertedExportDataList])!;

            // The file name is the table description followed by a yyyyMMddHHmmss timestamp.
            var exportName = typeof(TEntity).GetDescriptionValue<SugarTable>().TableDescription + $"_{DateTime.Now:yyyyMMddHHmmss}.xlsx";
            return await Task.FromResult(new FileContentResult(bytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
            {
                FileDownloadName = exportName
            });
        }

        protected List<object> CreateExportTypeData(Type exportModelType, object entity, List<ExportField> exportFields, ushort level, string levelMapPathPrefix)
        {
            var entities = new List<object>();
            string[] MapPathSplit(ExportField f) => (string.IsNullOrEmpty(levelMapPathPrefix) ? f.MapPath : f.MapPath.Replace(levelMapPathPrefix, "")).Split(".");
            // As on import, fields under a bracketed list path go to the child level, and the rest
            // are this level's columns.
            var remainingExportFields = exportFields.Where(u => MapPathSplit(u).Length > 1 && MapPathSplit(u)[0].StartsWith("[") && MapPathSplit(u)[0].EndsWith("]")).ToList();
            var remainingMapFields = exportFields.Except(remainingExportFields).ToList(); // 已经处理的映射字段
            var childExportFields = remainingExportFields.FirstOrDefault(); // 可导出的子属性名称（主要用于获取父属性名称）
            if (childExportFields != null)
            {
                var parentPropMapPath = MapPathSplit(childExportFields)[0];
                var parentPropName = parentPropMapPath[1..^1];
                var childEntityMapPath = parentPropMapPath + ".";
                // Reads the list named inside the brackets from the current object.
                var childs = ((IEnumerable<object>)entity.GetPropertyValue(parentPropName)).ToList();
                // A parent with no children still yields one row, containing only its own columns.
                if (!childs.Any())
                {
                    // remainingImportFields 的映射路径不会是 Prop1.Prop2 了，而是 Prop1，因为分组的去重复刚好剔除了导航属性，只保留 int Prop1Id;
                    var newChild = Activator.CreateInstance(exportModelType);
                    foreach (var exportField in remainingMapFields)
                    {
                        var val = GetPropertyValueByExportField(entity, exportField, levelMapPathPrefix);
                        newChild.SetPropertyValue(exportField.FieldName, val, true);
                    }
                    entities.Add(newChild);
                }
                else
                {
                    foreach (var child in childs)
                    {
                        // Each child is flattened recursively with paths relative to the list;
                        // then this level's columns are copied onto every row it returns. For
                        // example, an order with three lines gives three rows that each repeat the
                        // order's fields.
                        var instances = CreateExportTypeData(exportModelType, child, remainingExportFields, (ushort)(level + 1), childEntityMapPath);
                        foreach (var instance in instances)
                        {
                            foreach (var exportField in remainingMapFields)
                            {
                                var val = GetPropertyValueByExportField(entity, exportField, levelMapPathPrefix);
                                instance.SetPropertyValue(exportField.FieldName, val, true);
                            }
                        }
                        entities.AddRange(instances);
                    }
                }
            }
            else
            {
                // remainingImportFields 的映射路径不会是 Prop1.Prop2 了，而是 Prop1，因为分组的去重复刚好剔除了导航属性，只保留 int Prop1Id;
                var newChild = Activator.CreateInstance(exportModelType);
                foreach (var exportField in remainingMapFields)
                {
                    var val = GetPropertyValueByExportField(entity, exportField, levelMapPathPrefix);
                    newChild.SetPropertyValue(exportField.FieldName, val, true);
                }
                entities.Add(newChild);
            }
            return entities;
        }

        private object GetPropertyValueByExportField(object entity, ExportField exportField, string levelMapPathPrefix)
        {
            // One segment reads a property directly. Two segments read through a single navigation
            // object, for example "Dept.Name" gives entity.Dept.Name, or null when Dept is null.
            // Any segments after the second are not read.
            var mapPaths = (string.IsNullOrEmpty(levelMapPathPrefix) ? exportField.MapPath : exportField.MapPath.Replace(levelMapPathPrefix, "")).Split(".");
            if (mapPaths.Length == 1) return entity.GetPropertyValue(mapPaths[0]); // 一维
            var parentPropVal = entity.GetPropertyValue(mapPaths[0]); // 二维
            if (parentPropVal == null) return null;
            return parentPropVal.GetPropertyValue(mapPaths[1]);
        }

        /// <summary>
        /// 获取导入实体模型，在这里面修改导入列属性配置
        /// </summary>
        /// <returns></returns>
        protected virtual IImportModel GetImportModel()
        {
            // Override to change import column configuration; the default model is used otherwise.
            return new DefaultImportModel();
        }

        /// <summary>
        /// 获取导出实体模型，在这里面修改导出列属性配置
        /// </summary>
        /// <returns></returns>
        protected virtual IExportModel GetExportModel()
        {
            // Override to change export column configuration; the default model is used otherwise.
            return new DefaultExportModel();
        }

        internal static object GetFieldValue(object? o, ImportField f)
        {
            // Foreign-key fields are read from their id path, other fields from their map path.
            // OnImport uses this both for the query parameters and for the duplicate message.
            return o.GetPropertyValue(f.IsDependentKeyField ? f.DependentTypeIdMapPath : f.MapPath);
        }
    }
}
