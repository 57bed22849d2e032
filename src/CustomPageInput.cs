using Furion.DataValidation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application
{
    /// <summary>
    /// 通用分页查询输入参数
    /// </summary>
    public class CustomPageInput
    {
        /// <summary>
        /// 当前页码
        /// </summary>
        [DataValidation(ValidationTypes.Numeric)]
        public virtual int Page { get; set; } = 1;

        /// <summary>
        /// 页码容量
        /// </summary>
        [DataValidation(ValidationTypes.Numeric)]
        public virtual int PageSize { get; set; } = 20;

        /// <summary>
        /// 排序字段
        /// </summary>
        public virtual string Field { get; set; }

        /// <summary>
        /// 排序方式
        /// </summary>
        public virtual string Order { get; set; }

        /// <summary>
        /// 降序关键词
        /// </summary>
        public virtual string DescStr { get; set; } = "descending";

        /// <summary>
        /// These lists start empty, never null, so callers can add to them or loop over them
        /// without null checks.
        /// </summary>
        public List<string> FieldNames { get; set; } = new List<string>();

        public List<QueryCondition> Conditions { get; set; } = new List<QueryCondition>();

        public List<QueryOrderBy> OrderBys { get; set; } = new List<QueryOrderBy>();

        /// <summary>
        /// ExtraParam keys are matched by name, and each value may be a string or an array. A
        /// string holding "|" is split into OR terms, and one holding "~" is split into a range.
        /// </summary>
        public List<string> SummaryFieldNames { get; set; } = new List<string>();

        /// <summary>
        /// 附加条件，多种参数模式支持
        /// 1、单值: {"ExtraParam":{"Name":"1"}}
        /// 2、多值and并列匹配: {"ExtraParam":{"Name":["1","123"]}}
        /// 3、多值or并列匹配: {"ExtraParam":{"Name":"1|123"}}
        /// 4、范围搜索: {"ExtraParam":{"Age":"18~26"}}
        /// 5、Lambda表达式条件: {"ExtraParam":{"cid":"u => u.CompanyId==650200000320443"}}
        /// 6、多个Lambda表达式条件: {"ExtraParam":{"cid":["t => t.TenantId == 6", "u => u.CompanyId==650200000320443"]}}
        /// 7、更改主表名，防止主表名冲突: {"ExtraParam":{"tableName":"v_kd_out_org_billheader"}}
        /// </summary>
        public Dictionary<string, dynamic> ExtraParam { get; set; } = new Dictionary<string, dynamic>();
    }

}
