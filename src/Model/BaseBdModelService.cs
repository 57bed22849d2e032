/*
 * Declares two descriptors, one for a search field and one for a grid column. Each carries a
 * property name that is written through CamelCaseValueConverter, display text, an optional enum
 * type with an option list, and a dynamic formatter. Alongside them is an abstract generic service
 * over BaseBdService. That service only passes its service provider and repository to the base
 * constructor. It overrides PageAsync to throw NotSupportedException, so a derived service must
 * page through some other method or callers get that exception.
 */
using Lanvirex.Application.Contract;
using Lanvirex.Core.Entity;
using System;
using System.Collections.Generic;
using Furion;
using Lanvirex.Application.Model.Dto;
using Lanvirex.Core.Converter;
using Newtonsoft.Json;
using Admin.NET.Core;

namespace Lanvirex.Application.Model;
public class BdSearchShow
{
    /// <summary>
    /// title
    /// </summary>
    public string Label { get; set; }
    /// <summary>
    /// 属性名称
    /// </summary>
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string Prop { get; set; }
    /// <summary>
    /// 类型
    /// </summary>
    public string Type { get; set; }
    /// <summary>
    /// 枚举
    /// </summary>
    public Type OptionEnum { get; set; }
    /// <summary>
    /// 选项
    /// </summary>
    public List<EnumOptionSchema> Options { get; set; }
    /// <summary>
    /// 格式化
    /// </summary>
    public dynamic Formatter { get; set; }
}

/// <summary>
/// Unlike BdSearchShow, whose Options starts as null, Options here starts as an empty list, so code
/// can add options to a column without a null check.
/// </summary>
public class BdColumnShow
{
    /// <summary>
    /// 属性名称
    /// </summary>
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string Field { get; set; }
    /// <summary>
    /// 表头
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// 是否可排序
    /// </summary>
    public bool Sortable { get; set; }
    /// <summary>
    /// 格式化
    /// </summary>
    public dynamic Formatter { get; set; }
    /// <summary>
    /// 选项
    /// </summary>
    public Type OptionEnum { get; set; }
    /// <summary>
    /// 选项
    /// </summary>
    public List<EnumOptionSchema> Options { get; set; } = new List<EnumOptionSchema>();
    /// <summary>
    /// 是否超链接
    /// </summary>
    public bool IsLink { get; set; }
}


public abstract class BaseBdModelService<TEntity, TPageInputDto, TPageOutputDto, TLookupInputDto, TLookupOutputDto> : BaseBdService<TEntity, TPageInputDto, TPageOutputDto, TLookupInputDto, TLookupOutputDto> where TEntity : BdEntityBase, new()
    where TPageInputDto : BaseBdPageInput where TPageOutputDto : class, new() where TLookupInputDto : LookupInput
    where TLookupOutputDto : class, new()
{
    public BaseBdModelService(
     IServiceProvider serviceProvider,
        SqlSugarRepository<TEntity> rep) : base(serviceProvider, rep)
    {

    }

    public override Task<SqlSugarPagedList<TPageOutputDto>> PageAsync(TPageInputDto input)
    {

        throw new NotSupportedException();

    }
}
