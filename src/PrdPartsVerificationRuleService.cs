/*
 * Serves web API endpoints for parts verification rules and their verification records, all
 * through the repository the base bill service holds for rule entities. One endpoint pages through
 * rule entries joined to their material, the product and both units. Another pages through
 * verification records joined to product, rule and barcode data, and a third deletes a single
 * record. Two overrides give the base class its default search columns and default field names for
 * custom queries.
 */
using Lanvirex.Core.Extension;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application
{
    /// <summary>
    /// 配件核对规则服务
    /// </summary>
    [ApiDescriptionSettings("配件核对规则服务", Name = "PrdPartsVerificationRuleService", Order = 100)]
    public class PrdPartsVerificationRuleService : PrdBaseBillService<PrdPartsVerificationRule>, IDynamicApiController, ITransient
    {
        /// <summary>
        /// Fetched from the service provider in the constructor rather than taken as a constructor
        /// parameter; GetService returns null when no UserManager is registered.
        /// </summary>
        protected readonly UserManager _userManager;
        /// <summary>
        /// The rule repository is handed to the base class, and the methods below reach it as Rep,
        /// using Change to switch to other entity tables.
        /// </summary>
        public PrdPartsVerificationRuleService(IServiceProvider serviceProvider, SqlSugarRepository<PrdPartsVerificationRule> rep) : base(serviceProvider, rep)
        {
            _userManager = serviceProvider.GetService<UserManager>();
        }

        /// <summary>
        /// 配件核对列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("detailPage")]
        public async Task<SqlSugarPagedList<Dictionary<string, dynamic>>> DetailPageAsync(PrdPartsVerificationInput input)
        {
            // A rule joins its entries on equal Id, so a rule with three entries gives three rows
            // and one with none gives one row with empty material columns. BdMaterial is joined
            // twice, as c for the entry material and g for the product, and BdUnit twice, as f for
            // the entry material's unit and h for the product's unit. Rows whose IsDelete or
            // IsCancel is true are dropped. Each text filter is applied only when its input is
            // non-empty, as a substring match. Wrapping the projection as an outer query lets
            // ordering and paging work on the projected columns.
            return await Rep.Context.Queryable<dynamic>(Rep.AsQueryable()
                                    .LeftJoin<PrdPartsVerificationRuleEntry>((a, b) => a.Id == b.Id)
                                    .LeftJoin<BdMaterial>((a, b, c) => c.Id == b.MaterialId)
                                    .LeftJoin<BdUnit>((a, b, c, f) => f.Id == c.UnitId)
                                    .LeftJoin<BdMaterial>((a, b, c, f, g) => g.Id == a.ProductId)
                                    .LeftJoin<BdUnit>((a, b, c, f, g, h) => h.Id == g.UnitId)
                                    .Where((a, b, c, f, g, h) => a.IsDelete != true && a.IsCancel != true)
                                    .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (a, b, c, f, g, h) => c.Name.Contains(input.MaterialName))
                                    .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (a, b, c, f, g, h) => c.Number.Contains(input.MaterialNumber))
                                    .WhereIF(!string.IsNullOrEmpty(input.ProductName), (a, b, c, f, g, h) => g.Name.Contains(input.ProductName))
                                    .WhereIF(!string.IsNullOrEmpty(input.ProductNumber), (a, b, c, f, g, h) => g.Number.Contains(input.ProductNumber))
                                    .WhereIF(!string.IsNullOrEmpty(input.ProductSpecification), (a, b, c, f, g, h) => g.Specification.Contains(input.ProductSpecification))
                                    .Select<dynamic>((a, b, c, f, g, h) => new
                                    {
                                        Id = a.Id,
                                        BillNo = a.BillNo,
                                        MaterialNumber = c.Number,
                                        Name = a.Name,
                                        MaterialName = c.Name,
                                        ProductNumber = g.Number,
                                        ProductName = g.Name,
                                        DocumentStatus = a.DocumentStatus,
                                        CreateTime = a.CreateTime,
                                        CreateUserName = a.CreateUserName,
                                        MaterialUnitName = f.Name,
                                        UpdateTime = a.UpdateTime,
                                        ApproveTime = a.ApproveTime,
                                        Specification = c.Specification,
                                        UnitName = h.Name
                                    }))
                                    .OrderBuilder(input, "", "Id", true)
                                    .ToPagedListAsync(input.Page, input.PageSize);
        }


        /// <summary>
        /// 配件核对核对记录
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("recordPage")]
        public async Task<SqlSugarPagedList<Dictionary<string, dynamic>>> RecordePageAsync(PrdPartsVerificationRecordInput input)
        {
            // Starts from the record table rather than the rule table. Barcode records join on the
            // record's own Id, so a record with two barcode records gives two rows, each with its
            // own material barcode, material and Qty from that barcode. d is the product barcode
            // and f the material barcode; the Barcode filter matches d and MaterialBarcode matches
            // f. Unlike the detail list there is no deleted or cancelled filter, and ordering and
            // paging apply directly to the joined query.
            return await Rep.Change<PrdPartsVerificationRecord>().AsQueryable()
                                .LeftJoin<BdMaterial>((a, b) => a.ProductId == b.Id)
                                .LeftJoin<PrdPartsVerificationRule>((a, b, c) => c.Id == a.RuleId)
                                .LeftJoin<BdBarcode>((a, b, c, d) => d.Id == a.BarcodeId)
                                .LeftJoin<PrdPartsVerificationBarcodeRecord>((a, b, c, d, e) => e.Id == a.Id)
                                .LeftJoin<BdBarcode>((a, b, c, d, e, f) => f.Id == e.BarcodeId)
                                .LeftJoin<BdMaterial>((a, b, c, d, e, f, g) => g.Id == f.MaterialId)
                                .WhereIF(!string.IsNullOrEmpty(input.ProductName), (a, b, c, d, e, f, g) => b.Name.Contains(input.ProductName))
                                .WhereIF(!string.IsNullOrEmpty(input.ProductNumber), (a, b, c, d, e, f, g) => b.Number.Contains(input.ProductNumber))
                                .WhereIF(!string.IsNullOrEmpty(input.Barcode), (a, b, c, d, e, f, g) => d.Barcode.Contains(input.Barcode))
                                .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (a, b, c, d, e, f, g) => g.Name.Contains(input.MaterialName))
                                .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (a, b, c, d, e, f, g) => g.Number.Contains(input.MaterialNumber))
                                .WhereIF(!string.IsNullOrEmpty(input.MaterialBarcode), (a, b, c, d, e, f, g) => f.Barcode.Contains(input.MaterialBarcode))
                                .WhereIF(!string.IsNullOrEmpty(input.BillNo), (a, b, c, d, e, f, g) => c.BillNo.Contains(input.BillNo))
                                .Select<dynamic>((a, b, c, d, e, f, g) => new
                                {
                                    Id = a.Id,
                                    ProductNumber = b.Number,
                                    ProductName = b.Name,
                                    BillNo = c.BillNo,
                                    Name = c.Name,
                                    CreateTime = a.CreateTime,
                                    CreateUserName = a.CreateUserName,
                                    ProductBarcode = d.Barcode,
                                    MaterialBarcode = f.Barcode,
                                    MaterialNumber = g.Number,
                                    MaterialName = g.Name,
                                    Qty = f.Qty
                                })
                                .OrderBuilder(input, "", "Id", true)
                                .ToPagedListAsync(input.Page, input.PageSize);
        }


        /// <summary>
        /// Removes one verification record by id.
        /// </summary>
        [HttpPost("deleteRecord")]
        public async Task DeleteRecordAsync(IdInput input)
        {
            // Only the row in the record table with this Id is deleted; an Id that matches nothing
            // deletes zero rows and returns normally.
            await Rep.Change<PrdPartsVerificationRecord>().AsDeleteable().Where(f => f.Id == input.Id).ExecuteCommandAsync();
        }
        /// <summary>
        /// Gives the default search panel for the base class's custom query.
        /// </summary>
        protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            // The list is returned as is, without checking the names against columnInfos.
            return new List<LiteSearchColumn>() {
				new LiteSearchColumn(){
					// Bill number and the two material fields are Like matches typed into a text
					// box, while Date is a Between match chosen with a date-range control.
					FieldName="BillNo",
					Op=DataQueryOp.Like,
					InputCtrl=InputCtrlType.Input
				},new LiteSearchColumn(){
					FieldName="Date",
					Op=DataQueryOp.Between,
					InputCtrl=InputCtrlType.DateRange
				},new LiteSearchColumn(){
					FieldName="MaterialNumber",
					Op=DataQueryOp.Like,
					InputCtrl=InputCtrlType.Input
				},new LiteSearchColumn(){
					FieldName="MaterialName",
					Op=DataQueryOp.Like,
					InputCtrl=InputCtrlType.Input
				}
			};
        }

        /// <summary>
        /// Gives the default columns shown for the base class's custom query, limited to the
        /// columns that query actually has.
        /// </summary>
        protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            // ContainsKey serves as the filter, so names missing from columnInfos are dropped and
            // the rest keep this order; if BatchNo and UnitNumber are absent, ten of the twelve
            // names remain.
            return new List<string>() { "BillNo", "Date", "DocumentStatus", "Status", "MaterialNumber", "MaterialName", "MaterialSpecification", "BatchNo", "UnitNumber", "UnitName", "Qty", "UpdateTime" }
                                            .Where(columnInfos.ContainsKey)
                                            .ToList();
        }
    }
}
