/*
 * Declares the settings from which a base-data screen for conversion mappings is built: the
 * service type for records, the search fields, the list columns and the edit-form fields. Each
 * mapping pairs an original day-month code (Number) with its converted value (Name), plus a
 * MonthDay value and a ConverType rule. All configuration sits in property initializers on
 * overrides of BaseBdModel, and the constructor only forwards the service provider to the base.
 * Because the class is marked ITransient for Furion dependency injection, each resolution gets a
 * new instance with its own lists.
 */
using System;
using System.Collections.Generic;
using Lanvirex.Application.Model;
using Lanvirex.Application.Model.Proj;
using Lanvirex.Core.Enum;
using Furion.DependencyInjection;
using Lanvirex.Core.Enum.Proj;

namespace Lanvirex.Application.Bd.Model
{
    /// <summary>
    /// 转换映射关系
    /// 作用: 系统不支持的转换关系,工控机RFID设备发过来的日月码 会先进行日月转换再进入系统流程处理
    /// </summary>
    public class BdConverMappingModel : BaseBdModel, ITransient
    {
        /// <summary>
        /// The value is a Type, so it names ConverMappingStdService without creating it. The
        /// organization model uses the generic BaseBdModelStdService&lt;T&gt; here instead.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(ConverMappingStdService);

        /// <summary>
        /// Only Number, Name and CreateTime can be filtered. MonthDay and ConverType appear in the
        /// list and the form but have no search entry.
        /// </summary>
        public override List<BdSearchSchema> Search { get; set; } = new List<BdSearchSchema>()
        {
            new BdSearchSchema()
            {
                // Prop is a plain string. If the matching property is renamed, the compiler will
                // not flag this value, and it must be changed by hand.
                Prop = "Number",
                Label = "原日月",
                Type = SchemaInputType.Input
            },
            new BdSearchSchema()
            {
                Prop = "Name",
                Label = "转换后",
                Type = SchemaInputType.Input
            },
            new BdSearchSchema()
            {
                Prop = "CreateTime",
                Label = "创建时间",
                Type = SchemaInputType.Date
            },
        };

        /// <summary>
        /// Number is the only column with IsLink set. MonthDay and ConverType pass their enum types
        /// through OptionEnum for display. IsForbid is rendered with SchemaFormatter.Forbid, and
        /// every column here is marked Sortable.
        /// </summary>
        public override List<BdColumnSchema> Columns { get; set; } = new List<BdColumnSchema>()
        {
             new BdColumnSchema()
                {
                    Field = "Number",
                    Title = "原日月",
                    Sortable = true,
                    IsLink = true
                },
                new BdColumnSchema()
                {
                    Field = "Name",
                    Title = "转换后",
                    Sortable = true
                },
                new BdColumnSchema()
                {
                    Field = "MonthDay",
                    Title = "日月",
                    OptionEnum = typeof(MonthDay),
                    Sortable = true
                },
                new BdColumnSchema()
                {
                    Field = "ConverType",
                    Title = "转换规则",
                    OptionEnum = typeof(ConverType),
                    Sortable = true
                },
                new BdColumnSchema()
                {
                    Field = "IsForbid",
                    Title = "是否禁用",
                    Sortable = true,
                    Formatter = SchemaFormatter.Forbid
                },
                new BdColumnSchema()
                {
                    Field = "CreateTime",
                    Title = "创建时间",
                    Sortable = true
                },
        };

         /// <summary>
         /// The list is typed as BdEditColumn but is filled with BdEditColumnSchema objects, which
         /// compiles only because the latter is assignable to the former. All four fields are
         /// required and take Col = 2. IsForbid and CreateTime are shown in the list but cannot be
         /// edited here.
         /// </summary>
         public override List<BdEditColumn> EditColumns { get; set; } = new List<BdEditColumn>() 
        {
            new BdEditColumnSchema() 
            { 
                Prop = "Number", 
                Label = "原日月", 
                Col = 2, 
                Type = SchemaEditInputType.Input,
                IsRequired = true
            },
             new BdEditColumnSchema()
            {
                Prop = "Name",
                Label = "转换后",
                Col = 2,
                Type = SchemaEditInputType.Input,
                IsRequired = true
            },
              new BdEditColumnSchema() 
            { 
                Prop = "MonthDay", 
                Label = "日月", 
                Col = 2, 
                Type = SchemaEditInputType.Select, 
                OptionEnum = typeof(MonthDay),
                IsRequired = true
            },
               new BdEditColumnSchema() 
            { 
                Prop = "ConverType", 
                Label = "转换规则", 
                Col = 2, 
                Type = SchemaEditInputType.Select, 
                OptionEnum = typeof(ConverType),
                IsRequired = true
            },
        };

        /// <summary>
        /// Adds no state of its own and only hands serviceProvider to BaseBdModel.
        /// </summary>
        public BdConverMappingModel(IServiceProvider serviceProvider) : base(serviceProvider) { }



    }
}
