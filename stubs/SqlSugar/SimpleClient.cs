// Stand-in for SqlSugar: SimpleClient<T>, the repository base over a client, and small extensions (ObjToString, ...).
using System.Linq.Expressions;

namespace SqlSugar
{

public class SimpleClient<T> where T : class, new()
{
    public SimpleClient() { }
    public SimpleClient(ISqlSugarClient context) { Context = context; }
    public ISqlSugarClient Context { get; set; }
    /// <summary>The client that transactions across configs start from; the Context unless set.</summary>
    public virtual ISqlSugarClient RootContext { get => root ?? Context; set => root = value; }
    ISqlSugarClient root;
    public IAdo Ado => Context.Ado;
    public ITenant AsTenant() => Context.AsTenant();
    public ISqlSugarClient AsSugarClient() => Context;
    public SimpleClient<ChangeType> Change<ChangeType>() where ChangeType : class, new() => new(Context) { RootContext = root };
    public SimpleClient<T> CopyNew() => new(Context.CopyNew());
    public ISugarQueryable<T> AsQueryable() => Context.Queryable<T>();
    public IInsertable<T> AsInsertable(T insertObj) => Context.Insertable(insertObj);
    public IInsertable<T> AsInsertable(List<T> insertObjs) => Context.Insertable(insertObjs);
    public IInsertable<T> AsInsertable(T[] insertObjs) => Context.Insertable(insertObjs);
    public IUpdateable<T> AsUpdateable() => Context.Updateable<T>();
    public IUpdateable<T> AsUpdateable(T updateObj) => Context.Updateable(updateObj);
    public IUpdateable<T> AsUpdateable(List<T> updateObjs) => Context.Updateable(updateObjs);
    public IUpdateable<T> AsUpdateable(T[] updateObjs) => Context.Updateable(updateObjs);
    public IDeleteable<T> AsDeleteable() => Context.Deleteable<T>();

    public virtual T GetById(dynamic id) => Context.Queryable<T>().InSingle((object)id);
    /// <summary>
    /// Each Async member in this stub runs its synchronous counterpart and returns an already
    /// completed task, unlike SqlSugar, whose Async members await the async database calls.
    /// </summary>
    public virtual Task<T> GetByIdAsync(dynamic id) => Task.FromResult<T>(GetById(id));
    public virtual List<T> GetList() => AsQueryable().ToList();
    public virtual List<T> GetList(Expression<Func<T, bool>> whereExpression) => AsQueryable().Where(whereExpression).ToList();
    public virtual Task<List<T>> GetListAsync() => Task.FromResult(GetList());
    public virtual Task<List<T>> GetListAsync(Expression<Func<T, bool>> whereExpression) => Task.FromResult(GetList(whereExpression));
    public virtual List<T> GetPageList(Expression<Func<T, bool>> whereExpression, PageModel page)
    {
        int total = 0; var r = AsQueryable().Where(whereExpression).ToPageList(page.PageIndex, page.PageSize, ref total); page.TotalCount = total; return r;
    }
    public virtual Task<List<T>> GetPageListAsync(Expression<Func<T, bool>> whereExpression, PageModel page) => Task.FromResult(GetPageList(whereExpression, page));
    public virtual T GetSingle(Expression<Func<T, bool>> whereExpression) => AsQueryable().Single(whereExpression);
    public virtual Task<T> GetSingleAsync(Expression<Func<T, bool>> whereExpression) => Task.FromResult(GetSingle(whereExpression));
    public virtual T GetFirst(Expression<Func<T, bool>> whereExpression) => AsQueryable().First(whereExpression);
    public virtual Task<T> GetFirstAsync(Expression<Func<T, bool>> whereExpression) => Task.FromResult(GetFirst(whereExpression));
    public virtual bool IsAny(Expression<Func<T, bool>> whereExpression) => AsQueryable().Any(whereExpression);
    public virtual Task<bool> IsAnyAsync(Expression<Func<T, bool>> whereExpression) => Task.FromResult(IsAny(whereExpression));
    public virtual int Count(Expression<Func<T, bool>> whereExpression) => AsQueryable().Count(whereExpression);
    public virtual Task<int> CountAsync(Expression<Func<T, bool>> whereExpression) => Task.FromResult(Count(whereExpression));

    public virtual bool Insert(T insertObj) => Context.Insertable(insertObj).ExecuteCommand() > 0;
    public virtual Task<bool> InsertAsync(T insertObj) => Task.FromResult(Insert(insertObj));
    public virtual bool InsertRange(List<T> insertObjs) => Context.Insertable(insertObjs).ExecuteCommand() > 0;
    public virtual bool InsertRange(T[] insertObjs) => Context.Insertable(insertObjs).ExecuteCommand() > 0;
    public virtual Task<bool> InsertRangeAsync(List<T> insertObjs) => Task.FromResult(InsertRange(insertObjs));
    public virtual Task<bool> InsertRangeAsync(T[] insertObjs) => Task.FromResult(InsertRange(insertObjs));
    public virtual int InsertReturnIdentity(T insertObj) => Context.Insertable(insertObj).ExecuteReturnIdentity();
    public virtual Task<int> InsertReturnIdentityAsync(T insertObj) => Task.FromResult(InsertReturnIdentity(insertObj));
    public virtual long InsertReturnBigIdentity(T insertObj) => Context.Insertable(insertObj).ExecuteReturnBigIdentity();
    public virtual Task<long> InsertReturnBigIdentityAsync(T insertObj) => Task.FromResult(InsertReturnBigIdentity(insertObj));
    public virtual T InsertReturnEntity(T insertObj) => Context.Insertable(insertObj).ExecuteReturnEntity();
    public virtual Task<T> InsertReturnEntityAsync(T insertObj) => Task.FromResult(InsertReturnEntity(insertObj));
    public virtual long InsertReturnSnowflakeId(T insertObj) => Context.Insertable(insertObj).ExecuteReturnSnowflakeId();
    public virtual Task<long> InsertReturnSnowflakeIdAsync(T insertObj) => Task.FromResult(InsertReturnSnowflakeId(insertObj));
    public virtual bool InsertOrUpdate(T data) => Context.Storageable(data).ExecuteCommand() > 0;
    public virtual Task<bool> InsertOrUpdateAsync(T data) => Task.FromResult(InsertOrUpdate(data));
    public virtual bool InsertOrUpdate(List<T> datas) => Context.Storageable(datas).ExecuteCommand() > 0;
    public virtual Task<bool> InsertOrUpdateAsync(List<T> datas) => Task.FromResult(InsertOrUpdate(datas));

    public virtual bool Update(T updateObj) => Context.Updateable(updateObj).ExecuteCommand() > 0;
    public virtual Task<bool> UpdateAsync(T updateObj) => Task.FromResult(Update(updateObj));
    public virtual bool Update(Expression<Func<T, T>> columns, Expression<Func<T, bool>> whereExpression) => Context.Updateable<T>().SetColumns(columns).Where(whereExpression).ExecuteCommand() > 0;
    public virtual Task<bool> UpdateAsync(Expression<Func<T, T>> columns, Expression<Func<T, bool>> whereExpression) => Task.FromResult(Update(columns, whereExpression));
    /// <summary>
    /// In this stub this is the same as Update, whereas SqlSugar passes true to SetColumns here so
    /// that data-filter columns are added to the update.
    /// </summary>
    public virtual bool UpdateSetColumnsTrue(Expression<Func<T, T>> columns, Expression<Func<T, bool>> whereExpression) => Update(columns, whereExpression);
    public virtual Task<bool> UpdateSetColumnsTrueAsync(Expression<Func<T, T>> columns, Expression<Func<T, bool>> whereExpression) => UpdateAsync(columns, whereExpression);
    public virtual bool UpdateRange(List<T> updateObjs) => Context.Updateable(updateObjs).ExecuteCommand() > 0;
    public virtual bool UpdateRange(T[] updateObjs) => Context.Updateable(updateObjs).ExecuteCommand() > 0;
    public virtual Task<bool> UpdateRangeAsync(List<T> updateObjs) => Task.FromResult(UpdateRange(updateObjs));
    public virtual Task<bool> UpdateRangeAsync(T[] updateObjs) => Task.FromResult(UpdateRange(updateObjs));

    public virtual bool Delete(T deleteObj) => Context.Deleteable(deleteObj).ExecuteCommand() > 0;
    public virtual bool Delete(List<T> deleteObjs) => Context.Deleteable(deleteObjs).ExecuteCommand() > 0;
    public virtual bool Delete(Expression<Func<T, bool>> whereExpression) => Context.Deleteable<T>().Where(whereExpression).ExecuteCommand() > 0;
    public virtual Task<bool> DeleteAsync(T deleteObj) => Task.FromResult(Delete(deleteObj));
    public virtual Task<bool> DeleteAsync(List<T> deleteObjs) => Task.FromResult(Delete(deleteObjs));
    public virtual Task<bool> DeleteAsync(Expression<Func<T, bool>> whereExpression) => Task.FromResult(Delete(whereExpression));
    public virtual bool DeleteById(dynamic id) => Context.Deleteable<T>().In((object)id).ExecuteCommand() > 0;
    public virtual Task<bool> DeleteByIdAsync(dynamic id) => Task.FromResult((bool)DeleteById(id));
    public virtual bool DeleteByIds(dynamic[] ids) => Context.Deleteable<T>().In(ids.Cast<object>().ToList()).ExecuteCommand() > 0;
    public virtual Task<bool> DeleteByIdsAsync(dynamic[] ids) => Task.FromResult(DeleteByIds(ids));
}

public class PageModel
{
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 20;
    public int TotalCount { get; set; }
}

}

namespace SqlSugar.Extensions
{
public static class UtilExtensions
{
    public static string ObjToString(this object thisValue) => thisValue?.ToString().Trim() ?? "";
    public static string ObjToString(this object thisValue, string errorValue) => thisValue?.ToString().Trim() ?? errorValue;
    public static int ObjToInt(this object thisValue) => int.TryParse(thisValue?.ToString(), out var r) ? r : thisValue is Enum ? Convert.ToInt32(thisValue) : 0;
    public static long ObjToLong(this object thisValue) => long.TryParse(thisValue?.ToString(), out var r) ? r : 0;
    public static decimal ObjToDecimal(this object thisValue) => decimal.TryParse(thisValue?.ToString(), out var r) ? r : 0;
    public static double ObjToMoney(this object thisValue) => double.TryParse(thisValue?.ToString(), out var r) ? r : 0;
    public static DateTime ObjToDate(this object thisValue) => thisValue is DateTime d ? d : DateTime.TryParse(thisValue?.ToString(), out var r) ? r : DateTime.MinValue;
    public static bool ObjToBool(this object thisValue) => bool.TryParse(thisValue?.ToString(), out var r) ? r : thisValue?.ToString() == "1";
}
}
