/*
 * Exposes paged queries over color-box check records through LanvirexBaseService. It fixes the
 * default result columns of the custom page query to the barcode, the creator's name and the
 * creation time. Post-processing of each page is left to the base class.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity.Prd;

namespace Lanvirex.Application;

/// <summary>
/// 彩盒校验服务
/// </summary>
[ApiDescriptionSettings("彩盒校验服务", Name = "PrdColorBoxCheckService", Order = 100)]
public class PrdColorBoxCheckService : LanvirexBaseService<PrdColorBoxCheckRecord>, IDynamicApiController, ITransient
{
    protected readonly UserManager _userManager;

    public PrdColorBoxCheckService(IServiceProvider serviceProvider, SqlSugarRepository<PrdColorBoxCheckRecord> rep) 
    : base(serviceProvider, rep)
    {
        
    }

    /// <summary>
    /// 重载 GetCustomQueryDefaultFieldNames：返回自定义分页查询接口想要（若有 select）的默认列名集合
    /// 这里指定 表头/查询结果列表 查询结果展示 哪几个字段，查询表里面没有的属性 就需要自己处理了
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // These three names are returned regardless of the contents of columnInfos.
        return ["BarcodeEntityBarcode", "CreateUserName", "CreateTime"];
    }

    protected override void AfterCustomQueryPage(
  IDictionary<string, QueryColumnInfo> columnInfos,
  CustomPageInput input,
  SqlSugarPagedList<Dictionary<string, object>> result)
    {
        // 如果需要增加返回字段，可以重写父类或在这里追加
        base.AfterCustomQueryPage(columnInfos, input, result);
    }

}
