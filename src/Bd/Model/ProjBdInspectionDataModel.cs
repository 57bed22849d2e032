/*
 * Serves the paged list of inspection records, with search fields, grid columns and an empty edit
 * column list for the generic base-data screen. PageAsync passes the request to PageJoin, which
 * left-joins each ProjInspectionData row (t1) to BarBarcode (t2) on Barcode, turns request keys
 * into SQL conditions through SetWhere, and returns rows as dictionaries. SetNotValue then fills
 * blank barcode-side columns from the record's own columns. PageJoin is public and generic, and
 * ProjBdWeldingDataModel reuses it with a different entity pair and join.
 */
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.JsonSerialization;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json.Linq;
using SqlSugar;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Lanvirex.Application.Bd.Model;

/// <summary>
/// 新基础资料-电测数据模块
/// </summary>
public class ProjBdInspectionDataModel : BaseBdModel, ITransient
{
    /// <summary>
    /// 实体
    /// </summary>
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<ProjInspectionData>);

    /// <summary>
    /// 查询
    /// </summary>
    public override List<BdSearchSchema> Search { get; set; } = new()
    {
        new BdSearchSchema(){Prop="Barcode",Label="条码",Type = SchemaInputType.text},
        new BdSearchSchema(){Prop="ProjectName",Label="项目名称",Type = SchemaInputType.text},
        new BdSearchSchema(){Prop="SourceBillNo",Label="生产订单号",Type = SchemaInputType.text},
        new BdSearchSchema(){Prop="MaterialNumber",Label="物料编码",Type = SchemaInputType.text},
        new BdSearchSchema(){Prop="MaterialName",Label="物料名称",Type = SchemaInputType.text},
        new BdSearchSchema(){Prop="CreateTime",Label="创建日期",Type = SchemaInputType.date},
        new BdSearchSchema(){Prop="InspectionType",Label="电测类型",Type = SchemaInputType.text},
        new BdSearchSchema(){Prop="DeviceNo",Label="设备号",Type = SchemaInputType.text},
        new BdSearchSchema(){Prop="UId",Label="唯一ID",Type = SchemaInputType.text},
        new BdSearchSchema(){Prop="Status",Label="状态",Type = SchemaInputType.text}
    };
    /// <summary>
    /// 表格
    /// </summary>
    public override List<BdColumnSchema> Columns { get; set; } = new()
    {
        new BdColumnSchema(){Field="Barcode",Title="条码",Sortable=true,IsLink=true},
        new BdColumnSchema(){Field="ProjectName",Title="项目名称",Sortable=true},
        new BdColumnSchema(){Field="InspectionNo",Title="检验工号"},
        new BdColumnSchema(){Field="ProductLot",Title="产品批号"},
        new BdColumnSchema(){Field="ProductLine",Title="生产线号"},
        new BdColumnSchema(){Field="Date",Title="日期"},
        new BdColumnSchema(){Field="SerialNumber",Title="流水编号"},
        new BdColumnSchema(){Field="ErrorQty",Title="异常数量"},
        new BdColumnSchema(){Field="UnFinishQty",Title="未完成数量"},
        new BdColumnSchema(){Field="Status",Title="状态"},
        new BdColumnSchema(){Field="Extend",Title="扩展"},
        new BdColumnSchema(){Field="TestInfo",Title="测试详情"},
        new BdColumnSchema(){Field="CreateTime",Title="创建时间",Sortable=true},
        new BdColumnSchema(){Field="SourceBillNo",Title="生产订单号",Sortable=true},
        new BdColumnSchema(){Field="BarMaterialNumber",Title="物料编码",Sortable=true},
        new BdColumnSchema(){Field="BarMaterialName",Title="物料名称",Sortable=true},
        new BdColumnSchema(){Field="InspectionType",Title="电测类型",Sortable=true},
        new BdColumnSchema(){Field="DeviceNo",Title="设备号",Sortable=true},
        new BdColumnSchema(){Field="UId",Title="唯一ID",Sortable=true},
    };
    /// <summary>
    /// 编辑
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new();

    /// <summary>
    /// Passes the service provider to the base; PageJoin later uses it to resolve the repository
    /// that supplies the database context.
    /// </summary>
    public ProjBdInspectionDataModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Builds the page from the joined query rather than the base paging. It adds the order number,
    /// material code and material name from the barcode table under the names used by the Columns
    /// schema.
    /// </summary>
    public override async Task<object> PageAsync(JObject input)
    {
        // The three extra fields are raw select fragments on t2. Their aliases must match the keys
        // SetNotValue reads after the rows are serialized, apart from the camel-case first letter.
        var result = await PageJoin<ProjInspectionData, BarBarcode>(input, "t1.Barcode==t2.Barcode", new List<string>() { "t2.SourceBillNo AS SourceBillNo",
            "t2.MaterialNumber AS BarMaterialNumber",
                "t2.MaterialName AS BarMaterialName"});

        // Each row is a dictionary keyed by serialized column name, so the fallbacks below edit
        // the returned page in place.
        foreach (var item in result.Items)
        {
            // For example, if sourceBillNo is null and moBillNo is "MO1", the row shows "MO1". If
            // sourceBillNo already has a value, it is left unchanged.
            SetNotValue(item, "sourceBillNo", "moBillNo");
            SetNotValue(item, "barMaterialNumber", "materialNumber");
            SetNotValue(item, "barMaterialName", "materialName");
        }
        return result;
    }


    /// <summary>
    /// Copies the value of descName into sourceName only when sourceName exists and is null or
    /// empty, and descName exists and is non-empty. In every other case the row is left unchanged.
    /// Keys are matched exactly as given.
    /// </summary>
    private void SetNotValue(Dictionary<string, object> item, string sourceName, string descName)
    {
        if (!item.ContainsKey(sourceName)) return;
        // A null value becomes "" before the test, so a null and an empty string both count as
        // missing.
        if (!string.IsNullOrEmpty(item[sourceName]?.ToString() ?? "")) return;
        if (!item.ContainsKey(descName)) return;
        if (string.IsNullOrEmpty(item[descName]?.ToString() ?? "")) return;
        item[sourceName] = item[descName];
    }

    /// <summary>
    /// T is the main table, aliased t1, and T2 the left-joined table, aliased t2. joinStr is the ON
    /// expression written with those aliases. Input must carry Page and PageSize, in any letter
    /// case. All other keys are treated as filters: a key is ignored when it names no property of
    /// either entity, or when its value is empty.
    /// </summary>
    public async Task<SqlSugarPagedList<Dictionary<string, object>>> PageJoin<T, T2>(JObject input, string joinStr, List<string> addFields) where T : EntityBaseId where T2 : EntityBaseId
    {
        //实体类型
        Type dbEntityReq = typeof(T);
        // Both types are read by reflection: T for filters and selected columns, T2 only for
        // filters.
        Type dbEntityReq2 = typeof(T2);
        //输入Args对象
        var input_dic = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (var kv in input)
        {
            // The dictionary ignores case, so "page" and "Page" are the same key. A repeated key
            // that differs only in case makes Add throw.
            input_dic.Add(kv.Key, kv.Value.ToObject<object>());
        }
        if (input_dic == null) throw new Exception("转成Args字典出错");

        //SqlSugar查询条件
        StaticConfig.DynamicExpressionParserType = typeof(System.Linq.Dynamic.Core.DynamicExpressionParser); //修改动态表达式解析引擎
        // The BarBarcode repository is used only for its database context; the query itself is
        // built on typeof(T) at run time. It relies on the dynamic expression parser chosen on the
        // line above to read the join string.
        var queryable = App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider).Context.QueryableByObject(typeof(T), "t1")
             .AddJoinInfo(typeof(T2), DynamicParameters.Create("t1", typeof(T), "t2", typeof(T2)), FormattableStringFactory.Create(joinStr), JoinType.Left);//级联查询

        foreach (var item in input_dic)
        {
            // Paging and ordering keys are not filters. This match is case-sensitive, so only
            // these exact spellings are skipped here.
            if (new string[] { "page", "pageSize", "order" }.Contains(item.Key)) continue;
            var fieldName = item.Key;
            // Material code and name are always matched against the joined barcode table, even
            // when T has properties with the same names.
            if (new string[] { "MaterialNumber", "MaterialName" }.Contains(fieldName, StringComparer.OrdinalIgnoreCase))
            {
                SetWhere(dbEntityReq2, queryable, fieldName, item.Value?.ToString() ?? "", "t2");
                continue;
            }


            // A field is tried on t1 first and on t2 only if t1 did not use it. So a property both
            // tables share filters only the main table.
            if (SetWhere(dbEntityReq, queryable, fieldName,item.Value?.ToString()??"","t1")) continue;
            if (SetWhere(dbEntityReq2,queryable, fieldName, item.Value?.ToString() ?? "", "t2")) continue;
        }

        //获取查询对象属性数组
        var props = dbEntityReq.GetProperties();
        //查询字段集合
        var fields = new List<string>();
        // Selects every string and value-type property of T under its own name. Other reference
        // types are left out, since they are not plain columns.
        foreach (var prop in props)
        {
            if (prop.PropertyType == typeof(string))
            {
                fields.Add($"t1.{prop.Name} AS {prop.Name}");
            }
            else if (prop.PropertyType.IsClass)
            {
                //其他引用类型不查询
                continue;
            }
            else
            {//值类型
                fields.Add($"t1.{prop.Name} AS {prop.Name}");
            }
        }

        //添加其他字段
        fields.AddRange(addFields);
        //分页对象
        RefAsync<int> total = 0;
        //查询分页
        var result = (await queryable.Select(String.Join(",", fields), typeof(object)).ToPageListAsync(Convert.ToInt32(input_dic["Page"]), Convert.ToInt32(input_dic["PageSize"]), total));
        //输出信息
        var output_qr = new SqlSugarPagedList<Dictionary<string, object>>();
        //返回Args对象对象
        output_qr.Items = JSON.Deserialize<List<Dictionary<string, object>>>(JSON.Serialize(result));
        //下一页
        output_qr.TotalPages = Convert.ToInt32(input_dic["PageSize"]) > 0 ? (int)Math.Ceiling((int)total / (double)Convert.ToInt32(input_dic["PageSize"])) : 0;
        // TotalPages rounds up: for example, total 45 with PageSize 20 gives 3 pages. A PageSize
        // of 0 or less gives 0. HasNextPage is true while Page is below that count, and
        // HasPrevPage from page 2 on.
        output_qr.Page = Convert.ToInt32(input_dic["Page"]);
        output_qr.Total = total;
        output_qr.HasNextPage = Convert.ToInt32(input_dic["Page"]) < output_qr.TotalPages;
        output_qr.HasPrevPage = (Convert.ToInt32(input_dic["Page"]) - 1) > 0;
        return output_qr;
    }

    /// <summary>
    /// Adds one WHERE condition for fieldName on the table aliased by prefix and returns whether
    /// the key was used. A name that is not a property may end in Begin or End. For example,
    /// "CreateTimeBegin" becomes CreateTime with a lower bound. It returns false when no property
    /// matches or the value is empty.
    /// </summary>
    private bool SetWhere(Type bdEntityBase,SqlSugar.QueryMethodInfo sugarQueryable,string fieldName,string value,string prefix)
    {
        BdFieldDateInfo dateProp = BdFieldDateInfo.none;
        // Property lookup ignores case, so request keys need not match the entity's casing. The
        // condition then uses the property's real name.
        var prop = bdEntityBase.GetProperty(fieldName, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance);
        if (prop == null)
        {
            if (fieldName.EndsWith("Begin"))
            {
                fieldName = fieldName.Substring(0, fieldName.Length-5);
                dateProp = BdFieldDateInfo.begin;
            }
            // This check runs after the Begin check on the already trimmed name, so it only
            // applies to names that did not end in Begin.
            if (fieldName.EndsWith("End"))
            {
                fieldName = fieldName.Substring(0, fieldName.Length-3);
                dateProp = BdFieldDateInfo.end;
            }
            prop = bdEntityBase.GetProperty(fieldName, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance);
            if (prop == null) return false;
        }
        // Empty values return false, so PageJoin also tries the other table. Since the value is
        // empty there too, no condition is added anywhere.
        if (string.IsNullOrEmpty(value ?? "")) return false;
        string field = $"{prefix}.{prop.Name}";
        // Status is matched exactly, whatever its type, rather than with the LIKE used for other
        // strings.
        if (prop.Name == "Status")
        {
            sugarQueryable.Where($"{field} = @{prop.Name}", new Dictionary<string, string>() { { prop.Name, value ?? "" } });
            return true;
        }



        // Strings match as substrings: "ABC" becomes the parameter "%ABC%". Numbers are compared
        // for equality and booleans after Convert.ToBoolean. Property types outside these lists
        // add no condition but still return true.
        if (prop.PropertyType == typeof(string))
        {
            sugarQueryable.Where($"{field} LIKE @{prop.Name}", new Dictionary<string, string>() { { prop.Name, $"%{value}%" } });
        }
        else if(prop.PropertyType == typeof(int) ||
            prop.PropertyType == typeof(long) ||
            prop.PropertyType == typeof(short) ||
            prop.PropertyType == typeof(decimal)||
            prop.PropertyType == typeof(int?) ||
            prop.PropertyType == typeof(long?) ||
            prop.PropertyType == typeof(short?) ||
            prop.PropertyType == typeof(decimal?))
        {
            sugarQueryable.Where($"{field} = @{prop.Name}", new Dictionary<string, string>() { { prop.Name, value ?? "" } });
        }
        else if(prop.PropertyType==typeof(bool)||prop.PropertyType==typeof(bool?))
        {
            sugarQueryable.Where($"{field} = @{prop.Name}", new Dictionary<string, object>() { { prop.Name, Convert.ToBoolean(value) } });
        }
        else if(prop.PropertyType==typeof(DateTime)||
            prop.PropertyType==typeof(DateTimeOffset)||
            prop.PropertyType==typeof(DateTime?)||
            prop.PropertyType==typeof(DateTimeOffset?))
        {
            // A date without a Begin or End suffix matches the whole day of that date.
            var dt= Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss");
            // Each bound gets its own parameter name, such as CreateTimeBegin and CreateTimeEnd,
            // so a Begin key and an End key on the same field can both apply.
            if (dateProp == BdFieldDateInfo.none)
            {
                var day = Convert.ToDateTime(value).Date;
                sugarQueryable.Where($"{field} >= @{prop.Name}DayBegin AND {field} < @{prop.Name}DayEnd", new Dictionary<string, string>() { { prop.Name + "DayBegin", day.ToString("yyyy-MM-dd HH:mm:ss") }, { prop.Name + "DayEnd", day.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss") } });
            }
            if (dateProp == BdFieldDateInfo.begin)
            {
                sugarQueryable.Where($"{field} >= @{prop.Name}Begin", new Dictionary<string, string>() { { prop.Name+"Begin", dt ?? "" } });
            }
            // The upper bound is inclusive of the exact time sent. A value with no time part
            // therefore stops at midnight at the start of that day.
            if (dateProp == BdFieldDateInfo.end)
            {
                sugarQueryable.Where($"{field} <= @{prop.Name}End", new Dictionary<string, string>() { { prop.Name + "End", dt ?? "" } });
            }
        }
        return true;
    }
}
