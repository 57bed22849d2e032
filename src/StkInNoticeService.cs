/*
 * Serves inbound notice bills: it configures their query page, validates them before saving, and
 * keeps their progress fields in step with the receive and in-stock bills created from them. The
 * query hooks supply the list columns, the search fields, the default fields and the data-scope
 * filters, with entry-level fields addressed as "Entries_Field". Add and update both run the same
 * validation. Audit and un-audit refresh the status of the source bills that the entries point to.
 * RefreshStatus rebuilds received, stocked and returned quantities from audited downstream bills
 * and derives the entry and header statuses from them. The endpoints that follow copy a bill,
 * draft an inspection bill, or force a bill's statuses to complete.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;
using Yitter.IdGenerator;

namespace Lanvirex.Application
{
    /// <summary>
    /// Exposes the service as a dynamic API controller named StkInNotice. Furion derives the route
    /// of each public method from this name.
    /// </summary>
    [ApiDescriptionSettings( "默认业务分组", Name = "StkInNotice", Order = 100 )]
    public class StkInNoticeService : StkBaseBillService<StkInNotice>, IDynamicApiController, ITransient
    {

        /// <summary>
        /// The entity type name, "StkInNotice". It is the key for bill-type lookups and the
        /// SrcBillKey that receive and in-stock entries carry when they were created from this
        /// bill.
        /// </summary>
        protected string EntityName => typeof( StkInNotice ).Name;

        public StkInNoticeService( IServiceProvider serviceProvider, SqlSugarRepository<StkInNotice> rep )
            : base( serviceProvider, rep )
        {
        }

        /// <summary>
        /// Takes the base list columns and fills the BillType column's drop-down with the bill
        /// types registered for this entity. First throws if the base list has no BillType column.
        /// </summary>
        protected override List<ListColumn> GetCustomQueryListColumns( IDictionary<string, QueryColumnInfo> columnInfos )
        {
            var columns = base.GetCustomQueryListColumns( columnInfos );

            var billTypeColumn = columns.First( u => u.FieldName == nameof( StkInNotice.BillType ) );

            // The override returns a plain list, so the asynchronous bill-type lookup is waited on
            // synchronously here.
            var data = ServiceProvider.GetService<StkBillTypeService>().GetBillType( EntityName ).GetAwaiter().GetResult();
            // Option values are the bill-type Numbers, the same values BeforeSaveHandle checks
            // entity.BillType against.
            billTypeColumn.Options = data.Select( u => new SelectOption { Value = u.Number, Title = u.Name } ).ToList();

            return columns;
        }

        /// <summary>
        /// 设置筛选框
        /// </summary>
        /// <param name="columnInfos"></param>
        /// <returns></returns>
        protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns( IDictionary<string, QueryColumnInfo> columnInfos )
        {
            // Text fields use Like with an input box. Status-like fields use Equals with a select,
            // and Date uses Between with a date range. Names of the form "Entries_Field" target
            // entry-level fields rather than header fields.
            return new List<LiteSearchColumn>
            {
                new()
                {
                    FieldName = nameof(StkInNotice.BillNo),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.EsBillNo),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.DocumentStatus),
                    Op = DataQueryOp.Equals,
                    InputCtrl = InputCtrlType.Select,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.Status),
                    Op = DataQueryOp.Equals,
                    InputCtrl = InputCtrlType.Select,
                },
                new()
                {
                    FieldName = nameof( StkInNotice.Date),
                    Op = DataQueryOp.Between,
                    InputCtrl = InputCtrlType.DateRange,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.BillType),
                    Op = DataQueryOp.Equals,
                    InputCtrl = InputCtrlType.Select,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.WarehouseNumber),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.WarehouseName),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.DepartmentNumber),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.DepartmentName),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.SupplierNumber),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.SupplierName),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.CustomerNumber),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.CustomerName),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.Entries) + "_" + nameof(StkInNoticeEntry.MaterialNumber),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.Entries) + "_" + nameof(StkInNoticeEntry.MaterialName),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.Entries) + "_" + nameof(StkInNoticeEntry.BatchNo),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.Entries) + "_" + nameof(StkInNoticeEntry.WhAreaNumber),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.Entries) + "_" + nameof(StkInNoticeEntry.WhAreaName),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.Entries) + "_" + nameof(StkInNoticeEntry.OwnerNumber),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.Entries) + "_" + nameof(StkInNoticeEntry.OwnerName),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.Entries) + "_" + nameof(StkInNoticeEntry.SrcBillNo),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },
                new()
                {
                    FieldName = nameof(StkInNotice.OrderBillNo),
                    Op = DataQueryOp.Like,
                    InputCtrl = InputCtrlType.Input,
                },

                new()
                {
                    FieldName = nameof(StkInNotice.PushFlag),
                    Op = DataQueryOp.Equals,
                    InputCtrl = InputCtrlType.Select,
                },
            };
        }

        /// <summary>
        /// Default field set for the query page: header fields first, then the entry fields in
        /// "Entries_Field" form, then the create, update and cancel fields, with the entry MadeQty
        /// last.
        /// </summary>
        protected override List<string> GetCustomQueryDefaultFieldNames( IDictionary<string, QueryColumnInfo> columnInfos )
        {
            return new()
            {
                nameof(StkInNotice.BillNo),
                nameof(StkInNotice.DocumentStatus),
                nameof(StkInNotice.Date),
                nameof(StkInNotice.BillType),
                nameof(StkInNotice.Status),
                nameof(StkInNotice.WarehouseNumber),
                nameof(StkInNotice.WarehouseName),
                nameof(StkInNotice.DepartmentNumber),
                nameof(StkInNotice.DepartmentName),
                nameof(StkInNotice.SupplierNumber),
                nameof(StkInNotice.SupplierName),
                nameof(StkInNotice.CustomerNumber),
                nameof(StkInNotice.CustomerName),
                nameof(StkInNotice.OrderBillNo),
                nameof(StkInNotice.PushFlag),
                nameof(StkInNotice.EsBillNo),

                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.Seq)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.EntryStatus)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.MaterialNumber)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.MaterialName)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.BatchNo)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.ProduceDate)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.ExpiryDate)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.WhAreaNumber)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.WhAreaName)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.Qty)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.ReceiveQty)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.RemainReceiveQty)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.InQty)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.RemainInQty)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.ReturnQty)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.UnitNumber)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.UnitName)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.OwnerNumber)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.OwnerName)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.AuxPropValueNumber)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.AuxPropValueName)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.GrossWeight)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.PackingVolume)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.PackingQty)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.Price)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.TotalPrice)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.SrcBillNo)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.SrcBillEntrySeq)}",
                $"{ nameof(StkInNotice.Entries)}_{ nameof(StkInNoticeEntry.EntryMemo)}",

                nameof(StkInNotice.CreateTime),
                nameof(StkInNotice.CreateUserName),
                nameof(StkInNotice.UpdateTime),
                nameof(StkInNotice.UpdateUserName),
                nameof(StkInNotice.IsCancel),
                nameof(StkInNotice.CancelTime),
                nameof(StkInNotice.CancelUserName),
                 $"{ nameof(StkInNotice.Entries)}_{nameof(StkInNoticeEntry.MadeQty)}",
            };
        }

        /// <summary>
        /// Restricts the query to the warehouses, areas and owners available to the current user
        /// before the base paging logic runs. Each string must match a query column key: the header
        /// WarehouseId and the entry WhAreaId and OwnerId.
        /// </summary>
        protected override void BeforeCustomQueryPage( IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<object> query )
        {
            query.AddWarehouseFilter( columnInfos, ServiceProvider, "WarehouseId" );
            query.AddWhAreaFilter( columnInfos, ServiceProvider, "Entries_WhAreaId" );
            query.AddOwnerFilter( columnInfos, ServiceProvider, "Entries_OwnerId" );

            // The filters are added first so the base processing works on the already restricted
            // query.
            base.BeforeCustomQueryPage( columnInfos, input, query );
        }

        /// <summary>
        /// Base add handling runs first, then the shared validation.
        /// </summary>
        protected override void OnBeforeAdd( StkInNotice entity )
        {
            base.OnBeforeAdd( entity );
            BeforeSaveHandle( entity );
        }

        /// <summary>
        /// Updates go through the same validation as adds, so an edited bill must meet the same
        /// rules as a new one.
        /// </summary>
        protected override void OnBeforeUpdate( StkInNotice entity )
        {
            base.OnBeforeUpdate( entity );
            BeforeSaveHandle( entity );
        }

        /// <summary>
        /// Validates in a fixed order and throws the first error it meets: warehouse, then bill
        /// type, then each entry. A bill with null Entries is accepted once the header passes.
        /// Auxiliary property values are filled in before the entry checks run.
        /// </summary>
        private void BeforeSaveHandle( StkInNotice entity )
        {
            if ( entity.WarehouseId == 0 )
            {
                throw Oops.Bah( StkErrorCode.Stk1023 );
            }

            // The bill type must exist as a StkBillType row whose EntityName is this entity and
            // whose Number equals entity.BillType. The error message includes the rejected value.
            if ( !Rep.Context.Queryable<StkBillType>().Any( u => u.EntityName == EntityName && u.Number == entity.BillType ) )
            {
                throw Oops.Bah( StkErrorCode.Stk1024 , entity.BillType );
            }

            // Null Entries skips every entry check. An empty list passes the loop trivially.
            if ( entity.Entries == null )
            {
                return;
            }

            AuxPropValueService.FillAndSaveValue( entity.Entries, nameof( StkInNoticeEntry.MaterialId ), nameof( StkInNoticeEntry.AuxPropValueId ), nameof( StkInNoticeEntry.AuxPropValue ), false );

            // Loads all referenced materials, with their navigation data, in one query instead of
            // one query per entry.
            var materialIds = entity.Entries.Select( u => u.MaterialId ).Distinct().ToList();
            var materials = Rep.Change<BdMaterial>().AsQueryable().IncludeNavCol().Where( u => materialIds.Contains( u.Id ) ).ToList();

            foreach ( var entry in entity.Entries )
            {
                // The remaining quantities are set before the checks and are not clamped here.
                // With Qty 10 and ReceiveQty 3, RemainReceiveQty is 7; with ReceiveQty 12 it would
                // be -2. RefreshStatus clamps at 0.
                entry.RemainReceiveQty = entry.Qty - entry.ReceiveQty;
                entry.RemainInQty = entry.Qty - entry.InQty;

                // MaterialId is checked before the material lookup below, so an entry without a
                // material gets Stk1020 rather than a failure from First.
                if ( entry.MaterialId == 0 )
                {
                    throw Oops.Bah( StkErrorCode.Stk1020 );
                }

                if ( entry.UnitId == 0 )
                {
                    throw Oops.Bah( StkErrorCode.Stk1021 );
                }

                if ( entry.OwnerId == 0 )
                {
                    throw Oops.Bah( StkErrorCode.Stk1022 );
                }

                // Qty must be strictly positive; 0 is rejected.
                if ( entry.Qty <= 0 )
                {
                    throw Oops.Bah( StkErrorCode.Stk1026 );
                }

                // First throws if the material id was not found by the query above.
                var material = materials.First( u => u.Id == entry.MaterialId );

                // Applies only when IsKfPeriod is exactly false. Such materials may not carry a
                // production date, and the error names the material number.
                if ( material.IsKfPeriod == false )
                {
                    if ( entry.ProduceDate != null )
                    {
                        throw Oops.Bah(StkErrorCode.Stk1027, material.Number );
                    }
                }

                // Same rule for the expiry date, reported with its own error code.
                if ( material.IsKfPeriod == false )
                {
                    if ( entry.ExpiryDate != null )
                    {
                        throw Oops.Bah(StkErrorCode.Stk1028, material.Number );
                    }
                }
            }
        }


        /// <summary>
        /// Distinct, non-blank source bill keys across the entries. Each key is one kind of source
        /// bill to refresh.
        /// </summary>
        private List<string> GetSrcBillKeys( StkInNotice entity )
        {
            return entity.Entries
                .Where( u => !string.IsNullOrWhiteSpace( u.SrcBillKey ) )
                .Select( u => u.SrcBillKey )
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Distinct source bill ids under one key. Entries with a null SrcBillId are skipped.
        /// </summary>
        private List<long> GetSrcBillIds( StkInNotice entity , string srcBillKey )
        {
            return entity.Entries
                .Where( u => u.SrcBillKey == srcBillKey && u.SrcBillId != null )
                .Select( u => u.SrcBillId.Value )
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Supplies an empty list, so SrcBillRefreshStatus gets no task ids for this bill.
        /// </summary>
        private List<long> GetSrcTaskIds( StkInNotice entity )
        {
            return new List<long>();
        }

        /// <summary>
        /// After the base audit handling, asks SrcBillRefreshStatus to refresh every source bill
        /// the entries reference, grouped by key through the three delegates.
        /// </summary>
        protected override void OnAfterAudit( StkInNotice entity )
        {
            base.OnAfterAudit( entity );

            SrcBillRefreshStatus( entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds );
        }

        /// <summary>
        /// Un-audit is refused when the bill has been pushed or when its Status is anything other
        /// than New. The second case means receiving or stocking has started. Both errors include
        /// the bill number.
        /// </summary>
        protected override void OnBeforeUnAudit( StkInNotice entity )
        {
            base.OnBeforeUnAudit( entity );

            if ( entity.PushFlag == PushFlag.Pushed )
            {
                throw Oops.Bah(StkErrorCode.Stk1019 , entity.BillNo );
            }

            if ( entity.Status != StkInNoticeStatus.New )
            {
                throw Oops.Bah(StkErrorCode.StkInNotice1001 , entity.BillNo);
            }
        }

        /// <summary>
        /// Repeats the source refresh done after audit, now with this bill un-audited.
        /// </summary>
        protected override void OnAfterUnAudit( StkInNotice entity )
        {
            base.OnAfterUnAudit( entity );

            SrcBillRefreshStatus( entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds );
        }


        /// <summary>
        /// Resolves bill numbers to ids and reuses the id overload. Unknown numbers are ignored,
        /// and an empty list refreshes nothing.
        /// </summary>
        [HttpPost("refreshStatus")]
        public void RefreshStatus( List<string> billNos )
        {
            var ids = Rep.Context.Queryable<StkInNotice>().Where( u => billNos.Contains( u.BillNo ) ).Select( u => u.Id ).ToList();
            RefreshStatus( ids );
        }

        /// <summary>
        /// Hidden from the API; it is callable only from code.
        /// </summary>
        [NonAction]

        public void RefreshStatus( List<long> ids )
        {
            // Receive and in-stock entries created from this bill carry this key in SrcBillKey.
            string srcBillKey = EntityName;
            var bills = Rep.Context.Queryable<StkInNotice>()
                .Includes( u => u.Entries )
                .Where( u => ids.Contains( u.Id ) )
                .ToList();

            foreach ( var entity in bills )
            {
                // Entry rows hold their header's id in Id and their own key in EntryId, hence the
                // te.Id == t.Id join. Only receive bills whose header is Audited count.
                var stkReceiveEntryList = Rep.Context.Queryable<StkReceiveEntry>()
                  .LeftJoin<StkReceive>( ( te, t ) => te.Id == t.Id )
                  .Where( ( te, t ) => t.DocumentStatus == DocumentStatus.Audited && te.SrcBillKey == srcBillKey && te.SrcBillId == entity.Id )
                  .ToList();

                // An audited in-stock entry counts if it came from this notice directly, or if it
                // came from a receive bill (key "StkReceive") whose id is one of the receive
                // headers loaded above.
                var stkInStockEntryList = Rep.Context.Queryable<StkInStockEntry>()
                     .LeftJoin<StkInStock>( ( te, t ) => te.Id == t.Id )
                     .Where( ( te, t ) => t.DocumentStatus == DocumentStatus.Audited &&
                     ( ( te.SrcBillKey == srcBillKey && te.SrcBillId == entity.Id ) || te.SrcBillKey == "StkReceive" && stkReceiveEntryList.Select( u => u.Id ).Contains( te.SrcBillId.Value ) ) )
                     .ToList();

                foreach ( var entry in entity.Entries )
                {
                    // Net received quantity per notice entry. For example, receive lines of 10 and
                    // 5 with 2 returned give 13.
                    var receiveQty = stkReceiveEntryList.Where( u => u.SrcBillEntryId == entry.EntryId ).Sum( u => ( u.Qty - u.ReturnQty ) );
                    // Net stocked quantity. It counts in-stock lines sourced from this notice
                    // entry directly, plus lines sourced from a receive line (matched by EntryId)
                    // that itself came from this notice entry.
                    var stkInStockQty = stkInStockEntryList.Where( u => ( u.SrcBillKey == srcBillKey && u.SrcBillEntryId == entry.EntryId ) || ( u.SrcBillKey == "StkReceive" && stkReceiveEntryList.Where( p => p.SrcBillEntryId == entry.EntryId ).Select( p => p.EntryId ).Contains( u.SrcBillEntryId.GetValueOrDefault() ) ) ).Sum( u => ( u.Qty - u.ReturnQty ) );
                    // Total returned on the receive lines of this entry, stored separately from
                    // the net receipt.
                    var returnQty = stkReceiveEntryList.Where( u => u.SrcBillEntryId == entry.EntryId ).Sum( u => ( u.ReturnQty ) );

                    entry.ReturnQty = returnQty;
                    entry.ReceiveQty = receiveQty;
                    // Remaining quantities are clamped at 0. With Qty 10 and ReceiveQty 12,
                    // RemainReceiveQty is 0, not -2.
                    entry.RemainReceiveQty = entry.Qty - entry.ReceiveQty < 0 ? 0 : entry.Qty - entry.ReceiveQty;
                    entry.InQty = stkInStockQty;
                    entry.RemainInQty = entry.Qty - entry.InQty < 0 ? 0 : entry.Qty - entry.InQty;
                    // EntryStatus follows the stocked quantity. It is All once InQty reaches Qty.
                    // It is Part if anything was received or stocked, so Qty 10 with 4 received
                    // and 0 stocked gives Part. Otherwise it is New.
                    if ( entry.InQty >= entry.Qty )
                    {
                        entry.EntryStatus = StkInNoticeEntryStatus.All;
                    }
                    else if ( entry.ReceiveQty > 0 || entry.InQty > 0 )
                    {
                        entry.EntryStatus = StkInNoticeEntryStatus.Part;
                    }
                    else
                    {
                        entry.EntryStatus = StkInNoticeEntryStatus.New;
                    }

                    // The receive status uses only ReceiveQty and the same thresholds: All once
                    // ReceiveQty reaches Qty, Part above 0, otherwise New.
                    if ( entry.ReceiveQty >= entry.Qty )
                    {
                        entry.EntryReceiveStatus = StkInNoticeEntryReceiveStatus.All;
                    }
                    else if ( entry.ReceiveQty > 0 )
                    {
                        entry.EntryReceiveStatus = StkInNoticeEntryReceiveStatus.Part;
                    }
                    else
                    {
                        entry.EntryReceiveStatus = StkInNoticeEntryReceiveStatus.New;
                    }
                }

                // The header is All only when every entry is All. All() is true for an empty list,
                // so a bill without entries becomes All. Any entry at Part or All makes the header
                // Part.
                if ( entity.Entries.All( u => u.EntryStatus == StkInNoticeEntryStatus.All ) )
                {
                    entity.Status = StkInNoticeStatus.All;
                }
                else if ( entity.Entries.Any( u => u.EntryStatus == StkInNoticeEntryStatus.Part || u.EntryStatus == StkInNoticeEntryStatus.All ) )
                {
                    entity.Status = StkInNoticeStatus.Part;
                }
                else
                {
                    entity.Status = StkInNoticeStatus.New;
                }

                // Same rollup for the receive status, using the entry receive statuses.
                if ( entity.Entries.All( u => u.EntryReceiveStatus == StkInNoticeEntryReceiveStatus.All ) )
                {
                    entity.ReceiveStatus = StkInNoticeReceiveStatus.All;
                }
                else if ( entity.Entries.Any( u => u.EntryReceiveStatus == StkInNoticeEntryReceiveStatus.Part || u.EntryReceiveStatus == StkInNoticeEntryReceiveStatus.All ) )
                {
                    entity.ReceiveStatus = StkInNoticeReceiveStatus.Part;
                }
                else
                {
                    entity.ReceiveStatus = StkInNoticeReceiveStatus.New;
                }

                // Entries are written before the header. Each bill is saved within its own loop
                // pass.
                Rep.Context.Updateable( entity.Entries ).ExecuteCommand();
                Rep.Context.Updateable( entity ).ExecuteCommand();
            }
        }

        /// <summary>
        /// Returns an unsaved copy of a bill, loaded with its navigation data, for editing. Header
        /// keys, the bill number, approval, cancel, update and push data are cleared, and the
        /// statuses are reset to New. Entries keep their material, quantity and similar fields but
        /// lose their keys, source links and progress quantities.
        /// </summary>
        [HttpGet("copyForEdit")]
        public async Task<StkInNotice> CopyForEdit( [FromQuery] IdInput input )
        {
            var entity = await Rep.AsQueryable().IncludeNavCol().FirstAsync( u => u.Id == input.Id );
            // Id, and EntryId on the entries, are set to 0 so the copy carries no keys of the
            // source bill.
            entity.Id = 0;
            entity.BillNo = null;
            entity.DocumentStatus = DocumentStatus.New;
            entity.ApproveTime = null;
            entity.ApproveUserId = null;
            entity.ApproveUserName = null;
            entity.IsCancel = false;
            entity.CancelTime = null;
            entity.CancelUserId = null;
            entity.CancelUserName = null;
            // CreateTime is set to now, while the creating user is left null.
            entity.CreateTime = DateTime.Now;
            entity.CreateUserId = null;
            entity.CreateUserName = null;
            entity.UpdateTime = null;
            entity.UpdateUserId = null;
            entity.UpdateUserName = null;

            entity.PushFlag = PushFlag.New;

            entity.Status = StkInNoticeStatus.New;
            entity.ReceiveStatus = StkInNoticeReceiveStatus.New;

            // Qty stays as copied. Everything counted against it is reset to 0, including the
            // inspected and made quantities.
            foreach ( var item in entity.Entries )
            {
                item.Id = 0;
                item.EntryId = 0;
                item.SrcBillKey = null;
                item.SrcBillNo = null;
                item.SrcBillEntrySeq = null;
                item.SrcBillId = null;
                item.SrcBillEntryId = null;
                item.ReceiveQty = 0;
                item.RemainReceiveQty = 0;
                item.InQty = 0;
                item.RemainInQty = 0;
                item.ReturnQty = 0;

                item.EntryStatus = StkInNoticeEntryStatus.New;
                item.EntryReceiveStatus = StkInNoticeEntryReceiveStatus.New;
                item.QtyInspected = 0;

                item.MadeQty = 0;
            }

            return entity;
        }

        /// <summary>
        /// Builds an unsaved quality inspection bill from a notice. The supplier comes from the
        /// header (0 when SupplierId is null), and the owner comes from the first entry. First
        /// throws if the notice has no entries.
        /// </summary>
        [HttpGet("qmInspectBillForAdd")]
        public async Task<QmInspectBill> QmInspectBillForAdd( [FromQuery] IdInput input )
        {
            var data = await Rep.AsQueryable().IncludeNavCol().FirstAsync( u => u.Id == input.Id );
            var entity = new QmInspectBill
            {
                Date = DateTime.Now,
                PurchaseBillNo = data.NsBillNo,
                SupplierId = data.SupplierId ?? 0,
                Supplier = data.Supplier,
                Owner = data.Entries.First().Owner,
                OwnerId = data.Entries.First().OwnerId,
                Entries = new List<QmInspectBillEntry>(),
            };

            // Each entry contributes only its uninspected remainder. Qty 10 with QtyInspected 4
            // gives an inspection line of 6.
            foreach ( var item in data.Entries )
            {
                // Only an exact 0 remainder is skipped, for example Qty 10 with QtyInspected 10.
                if ( item.Qty - item.QtyInspected == 0 )
                {
                    continue;
                }

                entity.Entries.Add( new QmInspectBillEntry
                {
                    Seq = item.Seq,
                    MaterialId = item.MaterialId,
                    Material = item.Material,
                    Qty = item.Qty - item.QtyInspected,

                    NsWarehouseId = item.NsWarehouseId ?? 0,
                    NsWarehouse = item.NsWarehouse,

                } );
            }

            // If every entry was skipped, throws a business error stating that the bill is already
            // fully inspected.
            if ( entity.Entries.Count == 0 )
            {
                throw Oops.Bah( "当前单据已经质检完成" );
            }

            return entity;
        }

        /// <summary>
        /// Manually marks the given bills as fully completed. It sets only the header Status,
        /// without touching quantities or entry statuses, and then stamps the finish date on
        /// related in-stock bills. Ids come from the query string.
        /// </summary>
        [HttpPost("complete")]
        public async Task Complete( [FromQuery] IdsInput input )
        {
            var entities = await Rep.Context.Queryable<StkInNotice>().Where( u => input.Ids.Contains( u.Id ) ).ToListAsync();
            foreach ( var item in entities )
            {
                item.Status = StkInNoticeStatus.All;
            }
            await Rep.Context.Updateable( entities ).ExecuteCommandAsync();

            //入库完成后填入库单上的日期
            var ids = entities.Select( u => u.Id ).Distinct().ToList();
            // Finds in-stock entries whose SrcBillId is one of the completed notice ids. A null
            // SrcBillId is compared as 0.
            var entryStkInStocks = await Rep.Context.Queryable<StkInStockEntry>().Where( u => ids.Contains( u.SrcBillId ?? 0 ) ).ToListAsync();
            if ( entryStkInStocks.Count > 0 )
            {
                // An entry's Id is its header id, so these are in-stock bill ids.
                var stkInStockIds = entryStkInStocks.Select( u => u.Id ).Distinct().ToList();
                var stkInStock = await Rep.Context.Queryable<StkInStock>().Where( u => stkInStockIds.Contains( u.Id ) ).ToListAsync();
                if ( stkInStock.Count > 0 )
                {
                    foreach ( var item in stkInStock )
                    {
                        // Each in-stock bill is updated in its own command, and DateTime.Now is
                        // read separately for each one.
                        item.InNoticeFinishDate = DateTime.Now;
                        await Rep.Context.Updateable( item ).ExecuteCommandAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Manually marks the receive side complete by setting only the header ReceiveStatus. Entry
        /// statuses and quantities are unchanged.
        /// </summary>
        [HttpPost("receiveComplete")]
        public async Task ReceiveComplete( [FromQuery] IdsInput input )
        {
            var entities = await Rep.Context.Queryable<StkInNotice>().Where( u => input.Ids.Contains( u.Id ) ).ToListAsync();
            foreach ( var item in entities )
            {
                item.ReceiveStatus = StkInNoticeReceiveStatus.All;
            }
            await Rep.Context.Updateable( entities ).ExecuteCommandAsync();
        }
    }
}
