using Microsoft.AspNetCore.Mvc;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 查询基础数据包含关键词
/// </summary>
public class PdaLookup
{
    /// <summary>
    /// 查询关键词
    /// </summary>
    public string LookupKey { get; set; }

    /// <summary>
    /// 关键词数据
    /// </summary>
    public string? LookupDataKey { get; set; }

    /// <summary>
    /// 字段映射
    /// </summary>
    public List<PdaLookupMapping> LookupMappings { get; set; }
}

/// <summary>
/// 键值找值 查询 源码 com.kingdee.bos.ctrl.basedata.AbstractLookupEdit
///如果是自己返回的带名称的 筛选值将会自动在表格中帮着check 如果想自己处理请不要返回筛选值 前端将无法得知是自己处理 会重复检索一次
/// </summary>
public class PdaLookupOutput
{
    /// <summary>
    /// 返回给请求端的关键词
    /// </summary>
    public string? Key { get; set; }

    /// <summary>
    /// 返回给请求端的标题
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// 返回给请求端的子标题
    /// </summary>
    public string? SubTitle { get; set; }

    /// <summary>
    /// 返回给请求端的值
    /// 如果返回的是对象类型 且不是字符串 前端将无法自动处理 请以自己处理为主 请用id检索后赋值 
    /// 可以是json数组 也可以是对象 方便给开发者赋值
    /// 数组情况
    /// object[] objArray = new object[] {
    ///          new { id = 1, number = "小黑", name = "aa" },
    ///          new { id = 2, number = "小白", name = "bb" },
    ///          new { id = 3, number = "小灰", name = "cc" }
    /// };
    /// PdaLookupOutput idValueGray2 = new() {
    ///      Key = "d-gray",
    ///      Title = "三条白色的狗",
    ///      Value = objArray
    /// };
    /// 对象情况
    ///object obj = new
    /// {
    ///     id = 2,
    ///     number = "小白",
    ///     name = "bb"
    /// };
    /// PdaLookupOutput idValueGray2 = new ()
    /// {
    ///     Key = "c-gray",
    ///     Title = "三条白色的狗 小白",
    ///     Value = obj
    /// };
    /// </summary>
    public object? Value { get; set; }
}

/// <summary>
/// 字段映射 
/// </summary>
public class PdaLookupMapping
{
    /// <summary>
    /// 初始化映射
    /// </summary>
    /// <param name="destFieldName"></param>
    /// <param name="sourceFieldName"></param>
    public PdaLookupMapping(string destFieldName, string sourceFieldName)
    {
        // With no parameterless constructor, a JSON deserializer has to bind through this one by
        // matching parameter names to the properties. Keep each parameter named after its
        // property, and pass the destination first and the source second.
        DestFieldName = destFieldName;
        SourceFieldName = sourceFieldName;
    }

    /// <summary>
    /// 目标Id
    /// </summary>
    public string DestFieldName { get; }

    /// <summary>
    /// 源Id
    /// </summary>
    public string SourceFieldName { get; }
}
