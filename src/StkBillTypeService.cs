/*
 * Bill type service on top of the generic base-data service. It plugs in the bill type import
 * model and shapes the custom query list with an entity-name dropdown plus default search and
 * display columns. It checks that Number is unique per EntityName before add and update, and
 * serves lookup and list queries that return only bill types not marked forbidden. Add and update
 * both go through one uniqueness check.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DynamicApiController;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using System.Linq.Expressions;

namespace Lanvirex.Application;

/// <inheritdoc cref="BaseBdService{StkBillType}"/>
[ApiDescriptionSettings("默认业务分组", Name = "StkBillType", Order = 100)]
public class StkBillTypeService : BaseBdService<StkBillType, StkBillTypeLookupInput, LookupOutput>, IDynamicApiController, ITransient, IPrivateDependency
{
    public StkBillTypeService(IServiceProvider serviceProvider, SqlSugarRepository<StkBillType> rep) : base(serviceProvider, rep) { }

    protected override IImportModel GetImportModel()
    {
        return new StkBillTypeImportModel();
    }

    protected override List<ListColumn> GetCustomQueryListColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var res = base.GetCustomQueryListColumns(columnInfos);

        // First throws if the base list has no EntityName column, so the base column set must
        // contain that field for this override to work.
        var entityNameCol = res.First(u => u.FieldName == "EntityName");

        // Blocks on the async entity list, then turns each system entity into a dropdown option.
        // The option's value is the entity name and its title is shaped as
        // "[EntityName]Description".
        var sysEntityList = ServiceProvider.GetService<SysEntityService>().ListAsync().GetAwaiter().GetResult();
        entityNameCol.Options = sysEntityList.Select(u => new SelectOption
        {
            Value = u.EntityName,
            Title = $"[{u.EntityName}]{u.Description}"
        }).ToList();

        return res;
    }

    protected override List<LiteSearchColumn>? GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // Number and Name are searched by substring through text inputs. EntityName is matched
        // exactly through a select control, alongside the options attached to that column above.
        return new()
        {
            new()
            {
                FieldName = nameof(StkBillType.Number),
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input,
            },
            new()
            {
                FieldName = nameof(StkBillType.Name),
                Op = DataQueryOp.Like,
                InputCtrl = InputCtrlType.Input,
            },
            new()
            {
                FieldName = nameof(StkBillType.EntityName),
                Op = DataQueryOp.Equals,
                InputCtrl = InputCtrlType.Select,
            },
        };
    }

    /// <summary>
    /// Columns shown by default in the custom query list, in this order.
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return new()
        {
            nameof(StkBillType.Number),
            nameof(StkBillType.Name),
            nameof(StkBillType.EntityName),
            nameof(StkBillType.Description),
            nameof(StkBillType.IsForbid),
            nameof(StkBillType.CreateTime),
            nameof(StkBillType.CreateUserName),
            nameof(StkBillType.UpdateTime),
            nameof(StkBillType.UpdateUserName),
        };
    }

    protected override void OnBeforeAdd(StkBillType entity)
    {
        BeforeSaveHandle(entity);
    }

    protected override void OnBeforeUpdate(StkBillType entity)
    {
        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// Looks for a different record (other Id) with the same Number and EntityName. Excluding the
    /// record's own Id lets an update that keeps its number pass. The same number is allowed under
    /// different entity names. For example, A01 saved under two entity names passes, but a second
    /// A01 under one entity name throws StkBillType1001 with the entity name and number.
    /// </summary>
    private void BeforeSaveHandle(StkBillType entity)
    {
        // 判断单据类型唯一性
        var result = Rep.GetFirst(u => u.Number == entity.Number && u.EntityName == entity.EntityName && u.Id != entity.Id);
        if (result != null)
            throw Oops.Bah(StkErrorCode.StkBillType1001, entity.EntityName, entity.Number);
    }

    public override async Task<SqlSugarPagedList<LookupOutput>> LookupQueryAsync(StkBillTypeLookupInput input)
    {
        // Starts from non-forbidden rows, and each non-empty filter narrows the result further.
        // Keyword matches Number or Name by substring, while EntityName must match exactly. Rows
        // are sorted by the input's order settings before the requested page is taken.
        return await Rep.AsQueryable()
            .Where(u => u.IsForbid == false)
            .WhereIF(!string.IsNullOrEmpty(input.Keyword), u => u.Number.Contains(input.Keyword) || u.Name.Contains(input.Keyword))
            .WhereIF(!string.IsNullOrEmpty(input.Number), u => u.Number.Contains(input.Number))
            .WhereIF(!string.IsNullOrEmpty(input.Name), u => u.Name.Contains(input.Name))
            // 多加一个条件
            .WhereIF(!string.IsNullOrEmpty(input.EntityName), u => u.EntityName == input.EntityName)
            .OrderBuilder(input)
            .Select<LookupOutput>(u => new LookupOutput())
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 根据EntityName获取单据类型
    /// </summary>
    /// <returns></returns>
    [HttpGet("getBillType")]
    public async Task<List<StkBillTypeOutput>> GetBillType(string entityName)
    {
        // Returns all non-forbidden bill types for the given entity name without paging. An entity
        // name with no matching rows yields an empty list.
        return await Rep.AsQueryable()
            .Where(u => u.IsForbid == false)
            .Where(u => u.EntityName == entityName)
            .Select(u => new StkBillTypeOutput
            {
                Id = u.Id,
                Number = u.Number,
                Name = u.Name,
                EntityName = u.EntityName
            })
            .ToListAsync();
    }

    /// <summary>
    /// 获取所有单据类型
    /// </summary>
    /// <returns></returns>
    [HttpGet("getAllBillType")]
    public async Task<List<StkBillTypeOutput>> GetAllBillType()
    {
        // Uses the same projection as GetBillType without the entity filter, so bill types of
        // every entity name come back in one unpaged list.
        return await Rep.AsQueryable()
            .Where(u => u.IsForbid == false)
            .Select(u => new StkBillTypeOutput
            {
                Id = u.Id,
                Number = u.Number,
                Name = u.Name,
                EntityName = u.EntityName
            })
            .ToListAsync();
    }
}

/// <summary>
/// LookUp查询参数
/// </summary>
public class StkBillTypeLookupInput : LookupInput
{
    /// <summary>
    /// 表名
    /// </summary>
    public string EntityName { get; set; }
}
