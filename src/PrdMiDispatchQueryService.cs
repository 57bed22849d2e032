/*
 * Configures the dispatch query for PrdMi records by overriding three hooks of the generic base
 * query service: the filters offered by default, the result columns shown by default, and the
 * query definition object. Nothing here runs a query. The constructor only passes the service
 * provider and the PrdMi repository to the base class, which decides when these overrides are
 * read. Each override builds a new list or object on every call, so no state is kept between
 * requests.
 */
using Admin.NET.Core;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application
{
    /// <summary>
    /// 生产调度查询接口
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = "PrdMiDispatchQuery", Order = 100)]
    public class PrdMiDispatchQueryService : LanvirexBaseQueryService<PrdMi>
    {
        /// <summary>
        /// Holds no logic of its own; the base class keeps both dependencies.
        /// </summary>
        public PrdMiDispatchQueryService(IServiceProvider serviceProvider, SqlSugarRepository<PrdMi> rep) : base(serviceProvider, rep)
        {
        }

        /// <summary>
        /// Filter fields use nameof, so renaming a PrdMi property updates the field name here, and
        /// removing one causes a compile error instead of a broken filter at run time. The
        /// columnInfos argument is not read, so the result is the same for any input.
        /// </summary>
        protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            // The capacity of 13 equals the number of entries, so the list never grows. Twelve
            // filters use a Like match on a free-text input, DocumentStatus and Date included.
            // Only IsPrinted is an exact Equals match chosen from a select control.
            return new List<LiteSearchColumn>(13)
            {
                new LiteSearchColumn() {
                    // The list order is likely the order the filters are offered in.
                    FieldName = nameof(PrdMi.BillNo),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn() {
                    FieldName = nameof(PrdMi.DocumentStatus),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn() {
                    FieldName = nameof(PrdMi.Date),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn() {
                    FieldName = nameof(PrdMi.EsBillNo),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn() {
                    FieldName = nameof(PrdMi.OrderBillNo),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn() {
                    FieldName = nameof(PrdMi.BatchNo),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn() {
                    FieldName = nameof(PrdMi.MaterialNumber),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn() {
                    FieldName = nameof(PrdMi.MaterialName),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn() {
                    FieldName = nameof(PrdMi.DepartmentNumber),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn() {
                    FieldName = nameof(PrdMi.DepartmentName),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn() {
                    FieldName = nameof(PrdMi.Entries_OperNumber),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn() {
                    FieldName = nameof(PrdMi.Entries_OperName),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new LiteSearchColumn() {
                    FieldName = nameof(PrdMi.IsPrinted),
                    Op = DataQueryOp.Equals,
                    InputCtrl = InputCtrlType.Select,
                },
            };
        }

        /// <summary>
        /// Returns the columns shown by default in the order listed. This set is wider than the
        /// filter set: quantity, rework and status columns can be displayed but are not default
        /// filters.
        /// </summary>
        protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            // The capacity of 29 matches the 29 names below. Adding a name still works, but the
            // list then has to grow.
            return new List<string>(29)
            {
                nameof(PrdMi.BillNo),
                nameof(PrdMi.Date),
                nameof(PrdMi.DocumentStatus),
                nameof(PrdMi.EsBillNo),
                nameof(PrdMi.MaterialNumber),
                nameof(PrdMi.MaterialName),
                nameof(PrdMi.MaterialSpecification),
                nameof(PrdMi.Entries_OperStatus),
                nameof(PrdMi.Entries_OperNo),
                nameof(PrdMi.Entries_OperNumber),
                nameof(PrdMi.Entries_OperName),
                nameof(PrdMi.Entries_IsOutSrc),
                nameof(PrdMi.Entries_OperQty),
                nameof(PrdMi.Entries_DispatchQty),
                nameof(PrdMi.Entries_QualifiedQty),
                nameof(PrdMi.Entries_UnqualifiedQty),
                nameof(PrdMi.Entries_OutSrcQty),
                nameof(PrdMi.Memo),
                nameof(PrdMi.DepartmentName),
                nameof(PrdMi.BatchNo),
                nameof(PrdMi.UnitName),
                nameof(PrdMi.Qty),
                nameof(PrdMi.OrderBillNo),
                nameof(PrdMi.PpBomBillNo),
                nameof(PrdMi.IsRework),
                nameof(PrdMi.ReworkMiBillNo),
                nameof(PrdMi.ReworkOperNo),
                nameof(PrdMi.ReworkOperName),
                nameof(PrdMi.IsPrinted),
            };
        }

        /// <summary>
        /// Supplies the query definition the base service uses for this entity.
        /// </summary>
        protected override IQueryDefine GetQueryDefine()
        {
            // A new instance is created on every call, so callers never share one definition
            // object.
            return new PrdBillQueryDefine();
        }
    }

}
