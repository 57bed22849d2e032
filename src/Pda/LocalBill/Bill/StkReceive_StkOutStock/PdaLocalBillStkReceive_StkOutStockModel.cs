/*
 * Runs the PDA scan flow that starts from a StkReceive purchase receipt and produces an
 * StkOutStock bill, building on PdaLocalBillModel. A new session gets today's date in its scan
 * head. QueryBillList pages receipts by keyword for selection. GetBillForBillNo restricts the
 * receipt query by warehouse, area and owner, checks the bill type against the link
 * configuration's SourceBillTypes and passes the found Id to the base GetBill. The nested
 * PdaSchema declares the head fields, the barcode columns and the receipt-to-outstock link.
 */
using System.Linq.Expressions;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Microsoft.AspNetCore.Http;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Pda.Model;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkReceive_StkOutStock
{
    /// <summary>
    /// 采购收货与出库单
    /// </summary>
    public class PdaLocalBillStkReceive_StkOutStockModel : PdaLocalBillModel<StkReceive, StkOutStock, StkReceiveEntry, StkOutStockEntry>
    {
        public override string Key { get; } = "StkReceive_StkOutStock";

        /// <summary>
        /// Built once per instance with the nested PdaSchema. FirstStockType.Select is the only
        /// parameter set here; the rest keep their PdaLocalBillModelParams defaults.
        /// </summary>
        public override PdaLocalBillModelConfig Config
        {
            get;
            set;
        } = new()
        {
            BillSchema = new PdaSchema(),
            BillParams = new PdaLocalBillModelParams()
            {
                FirstStockType = FirstStockType.Select

            }
        };

        /// <summary>
        /// Passes the provider to the base. The class adds no state of its own, and the filter
        /// extensions in GetBillForBillNo take ServiceProvider from the base.
        /// </summary>
        public PdaLocalBillStkReceive_StkOutStockModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override void BillDataInitialization(IPdaData pdaData)
        {
            // Base initialization runs before the date is written, so any head date it sets is
            // replaced by today's date.
            base.BillDataInitialization(pdaData);


            var data = GetPdaData(pdaData.TranId);

            // DateTime.Now.Date drops the time of day, so 14:30 becomes 00:00 of the same day. The
            // key "date" matches the Fieldname of the first DestHead column.
            SetScanHeadValue(data.TranId, "date", DateTime.Now.Date);

            // Runs after the value is set, so the refreshed view includes the new date.
            RefreshShow(pdaData.TranId);
        }

        /// <summary>
        ///  分页查询单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
        {
            // Lists the newest receipts first, by Id descending. A row matches if the keyword
            // occurs in BillNo, in EsBillNo or in the supplier's name, and only four fields are
            // projected before paging.
            var data = await SourceRep.AsQueryable()
                .OrderByDescending(a => a.Id)
                .Where(a => a.BillNo.Contains(input.Keyword) || a.EsBillNo.Contains(input.Keyword) || a.Supplier.Name.Contains(input.Keyword))
                .Select(a => new
                {
                    Id = a.Id,
                    BillNo = a.BillNo,
                    Date = a.Date,
                    SupplierName = a.Supplier.Name,
                })
                .ToPagedListAsync(input.Page, input.PageSize);

            // Copies the paging counts unchanged and turns each row into a lookup item. Key is the
            // Id as a string, the same form GetBillForBillNo passes to GetBill. SubTitle puts the
            // date as yyyy-MM-dd, then a line break, then the 供应商 (supplier) name.
            return new SqlSugarPagedList<PdaLookupOutput>()
            {
                Page = data.Page,
                Total = data.Total,
                TotalPages = data.TotalPages,
                PageSize = data.PageSize,
                Items = data.Items.Select(a => new PdaLookupOutput()
                {
                    Key = a.Id + "",
                    Title = a.BillNo,
                    SubTitle = $"{a.Date:yyyy-MM-dd}\r\n供应商: {a.SupplierName}"
                }).ToList()
            };
        }


        /// <summary>
        /// One object implements both schema interfaces. BillDetail is null, so no source-detail
        /// columns are declared. BillLink names StkReceive as the source and StkOutStock as the
        /// destination.
        /// </summary>
        public class PdaSchema : IPdaLocalBillSchema, Lanvirex.Application.Service.Pda.Bill.Interface.Bill.IPdaSchema
        {
            public List<PdaLocalBillColumn> BillDetail { get; set; } = null;



            /// <summary>
            /// 自由列表头
            /// </summary>
            public List<PdaLocalBillColumn> DestHead { get; set; } = new()
            {
                new PdaLocalBillColumn()
                {
                    // The date is editable and bound to ScanHead.Date. The supplier lookup uses
                    // BdSupplierModel and copies the picked Id, Number and Name into SupplierId,
                    // SupplierNumber and SupplierName, the head names that the link configuration
                    // also uses. The bill type name is read-only.
                    Fieldname = "date",
                    Caption = "日期",
                    Type = "date",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.Date"
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "supplierName",
                    Caption = "供应商",
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLocalBillLookup()
                    {
                        LookupKey = "BdSupplierModel",
                        LookupDataKey = "ScanHead.Supplier",
                        LookupMappings = new List<PdaLookupMapping>()
                        {
                            new("SupplierId", "Id"),
                            new("SupplierNumber", "Number"),
                            new("SupplierName", "Name"),
                        }
                    }
                },

                new PdaLocalBillColumn()
                {
                    Fieldname = "billtypename",
                    Caption = "单据类型",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.BillTypeName"
                }

            };

            /// <summary>
            /// 【固定】条码表头，不可变动（条码在条码表，一行条码一行数据）
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; set; } = new()
            {
                new PdaLocalBillColumn()
                {
                    // The id column is hidden. Of the barcode columns, only scanQty is editable;
                    // it is bound to ScanQty, which the link configuration saves as Qty for new
                    // rows and submits as Entries.Qty. The read-only qty column shows the
                    // barcode's own quantity.
                    Fieldname = "id",
                    Caption = "条形码内码",
                    Type = "string",
                    Readonly = true,
                    IsShow = false,
                    Lookup = null
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "barcode",
                    Caption = "条形码",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "material.Number",
                    Caption = "物料代码",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "material.Name",
                    Caption = "物料名称",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "whAreaName",
                    Caption = "库区名称",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "whLocName",
                    Caption = "仓位名称",
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "scanQty",
                    Caption = "数量",
                    Type = "number",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanQty"
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "qty",
                    Caption = "条码数量",
                    Type = "number",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
            };

            /// <summary>
            /// 下游单据链接
            /// </summary>
            public PdaBillLink BillLink { get; set; } = new PdaBillLink()
            {
                SourceKey = "StkReceive",
                SourceTitle = "收货",
                DestKey = "StkOutStock",
                DestTitle = "出库单",
                Rob = 1
            };

        }

        /// <summary>
        /// 根据单据编码获取单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task<object> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
        {
            // The filters are registered on the repository context before the query below runs, so
            // FirstAsync only sees receipts and entries that pass the warehouse, area and owner
            // filters built from the service provider.
            SourceRep.Context
                .AddWarehouseFilter<StkReceive>(ServiceProvider, u => u.WarehouseId)
                .AddWhAreaFilter<StkReceiveEntry>(ServiceProvider, u => u.WhAreaId)
                .AddOwnerFilter<StkReceiveEntry>(ServiceProvider, u => u.OwnerId);

            // The link parameters for this session's TranId supply the SourceBillTypes checked in
            // the query.
            var linkParam = GetLinkParam(input.TranId);

            // IncludeNavCol loads the navigation collections with the bill. A match on either
            // BillNo or EsBillNo is accepted, and FirstAsync takes the first one if several
            // receipts share the number.
            var souceBill = await SourceRep.AsQueryable().IncludeNavCol()
                .FirstAsync(r => (r.BillNo == input.BillNo || r.EsBillNo == input.BillNo)
                                 && linkParam.SourceBillTypes.Contains(r.BillType));

            // Also reached when a receipt exists but was excluded by the filters or by its bill
            // type.
            if (souceBill == null)
            {
                // Returning null here means "not found", and no exception is raised.
                return null;
            }

            // Delegates to GetBill with the receipt's Id as a string and IsLocalBill set to false;
            // the lookup fields and DetailIndex are left null.
            return await GetBill(new()
            {
                Key = input.Key,
                TranId = input.TranId,
                LookupDataKey = null,
                LookupKey = null,
                Id = souceBill.Id + "",
                DetailIndex = null,
                IsLocalBill = false,
            }, true);
        }
    }
}
