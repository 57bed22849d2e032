/*
 * Declares the settings from which the organization base-data screen is built: which service
 * handles records, which fields can be searched, which columns the list shows and which fields the
 * edit form asks for. Besides code and name, an organization carries a description and an id and
 * number from an external system. The class is ITransient and sets everything through property
 * initializers that override BaseBdModel members.
 */
using System;
using System.Collections.Generic;
using Lanvirex.Application.Model;
using Furion.DependencyInjection;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Bd.Model
{
    /// <summary>
    /// 基础资料-组织
    /// </summary>
    public class BdOrganizationModel : BaseBdModel, ITransient
    {
        /// <summary>
        /// No dedicated service type exists for organizations. The generic base service is closed
        /// over the BdOrganization entity.
        /// </summary>
        public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<BdOrganization>);

        /// <summary>
        /// EsNumber is searchable, but EsId is not. EsId appears only in the edit form.
        /// </summary>
        public override List<BdSearchSchema> Search { get; set; } = new List<BdSearchSchema>()
        {
            new BdSearchSchema()
            {
                Prop = "Number",
                Label = "编码",
                Type = SchemaInputType.Input
            },
            new BdSearchSchema()
            {
                Prop = "Name",
                Label = "名称",
                Type = SchemaInputType.Input
            },
            new BdSearchSchema()
            {
                Prop = "EsNumber",
                Label = "外部系统编码",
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
        /// Description and EsNumber are the only columns not marked Sortable. Number is the link
        /// column, as in the other base-data models.
        /// </summary>
        public override List<BdColumnSchema> Columns { get; set; } = new List<BdColumnSchema>()
        {
               new BdColumnSchema()
                {
                    Field = "Number",
                    Title = "编码",
                    Sortable = true,
                    IsLink = true
                },
                new BdColumnSchema()
                {
                    Field = "Name",
                    Title = "名称",
                    Sortable = true
                },
                 new BdColumnSchema()
                {
                    Field = "Description",
                    Title = "描述"
                },
               new BdColumnSchema()
                {
                    Field = "EsNumber",
                    Title = "外部系统编码"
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
        /// Only Number and Name are required; EsId, EsNumber and Description may be left empty.
        /// Description is the only field with Col = 1, while the others use 2.
        /// </summary>
        public override List<BdEditColumn> EditColumns { get; set; } = new List<BdEditColumn>() 
        {
            new BdEditColumnSchema() 
            { 
                Prop = "Number", 
                Label = "编码", 
                Col = 2, 
                Type = SchemaEditInputType.Input,
                IsRequired = true
            },
             new BdEditColumnSchema()
            {
                Prop = "Name",
                Label = "名称",
                Col = 2,
                Type = SchemaEditInputType.Input,
                IsRequired = true
            },
              new BdEditColumnSchema() 
            { 
                Prop = "EsId", 
                Label = "外部系统主键Id", 
                Col = 2, 
                Type = SchemaEditInputType.Input
            },
               new BdEditColumnSchema() 
            { 
                Prop = "EsNumber", 
                Label = "外部系统编码", 
                Col = 2, 
                Type = SchemaEditInputType.Input
            },
                 new BdEditColumnSchema()
            {
                Prop = "Description",
                Label = "描述",
                Col = 1,
                Type = SchemaEditInputType.Input,
            },
        };

        /// <summary>
        /// Only forwards serviceProvider to BaseBdModel.
        /// </summary>
        public BdOrganizationModel(IServiceProvider serviceProvider) : base(serviceProvider) { }
    }
}
