/*
 * Defines the PDA local bill that turns a shipment notice (StkOutNotice) into an outbound stock
 * bill (StkOutStock) under the key "StkOutNotice_StkOutStock_SCLLBLD", building on the generic
 * local-bill base. On initialization it stamps today's date into the scan head, then refreshes the
 * display, which lists each chosen source notice together with its order number. A notice can be
 * reached through a paged list or by typing a bill, external or order number. Barcode matching is
 * refused until a source notice is chosen, and a barcode-driven source brings no details. The
 * nested schema declares the editable head fields, the barcode grid columns and the
 * source-to-destination link.
 */
using Admin.NET.Core;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkOutNotice_StkOutStock
{
    /// <summary>
    /// PDA出库单本地单据模型
    /// </summary>
    public class PdaLocalBillStkOutNotice_StkOutStock_SCLLBLDModel : PdaLocalBillModel<StkOutNotice, StkOutStock, StkOutNoticeEntry, StkOutStockEntry>
    {
        /// <summary>
        /// Identifies this model among the local-bill models; the string must stay stable because
        /// it keys the model.
        /// </summary>
        public override string Key { get; } = "StkOutNotice_StkOutStock_SCLLBLD";
        /// <summary>
        /// Sets both over-source parameters to true, alongside the schema declared below; the base
        /// reads this config.
        /// </summary>
        public override PdaLocalBillModelConfig Config { get; set; } = new PdaLocalBillModelConfig
        {
            BillSchema = new PdaSchema(),
            BillParams = new PdaLocalBillModelParams
            {
                IsOverSourceItem = true,
                IsOverSourceQty = true,
            }
        };


        /// <summary>
        /// Only hands the service provider to the base; this model keeps no state of its own.
        /// </summary>
        public PdaLocalBillStkOutNotice_StkOutStock_SCLLBLDModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="pdaData"></param>
        public override void BillDataInitialization(IPdaData pdaData)
        {
            // The base initialization runs first so that the local data fetched next exists for
            // this transaction.
            base.BillDataInitialization(pdaData);

            //获取本地单据数据
            var pdaBillData = GetPdaData(pdaData.TranId);

            //初始化 表头信息

            //日期
            SetScanHeadValue(pdaBillData.TranId, "date", DateTime.Now.Date);

            // Refreshing last makes the display reflect the head date just written.
            RefreshShow(pdaData.TranId);
        }

        /// <summary>
        /// 查询单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
        {
            // Projects each notice row into a lookup entry: the Id is turned into a string key,
            // and a notice with BillNo "A1" and EsBillNo "E1" gets the title "A1[E1]"; the
            // subtitle puts the date as yyyy-MM-dd, then a line break and the order number.
            return await base.QueryBillList(input, r => new PdaLookupOutput
            {
                Key = r.Id + "",
                Title = r.BillNo + "[" + r.EsBillNo + "]",
                SubTitle = $"{r.Date:yyyy-MM-dd}\r\n订单号:{r.OrderBillNo}",
            });
        }

        /// <summary>
        /// 刷新显示数据
        /// </summary>
        /// <param name="tranId"></param>
        public override void RefreshShow(long tranId)
        {
            // The base refresh runs before the source summary is overwritten on the show object.
            base.RefreshShow(tranId);

            //获取本地单据数据
            var pdaBillData = GetPdaData(tranId);

            // The show object is filled in place; nothing is returned.
            var pdaShow = GetPdaShow(tranId);
            // Rebuilds the summary from every source head, so a head with SrcBillNo "N001" and
            // order number "S01" shows as "N001 - S01"; the order number is read through the
            // head's indexer, not a typed property.
            pdaShow.SourceBill = pdaBillData.SourceHeads.Select(r => $"{r.SrcBillNo} - {r["OrderBillNo"]}").ToList();
        }


        /// <summary>
        /// 根据单号查询单据数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task<object> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
        {
           // One input is matched against the bill number, the external number and the order
           // number at once, and the first matching notice is taken, so whichever number the user
           // typed can resolve the notice.
           var bill = await SourceRep.AsQueryable().IncludeNavCol().FirstAsync(r => r.BillNo == input.BillNo || r.EsBillNo == input.BillNo || r.OrderBillNo == input.BillNo);

            // When no notice matches, the caller gets null instead of an exception.
            if (bill is null)
            {
                return null;
            }


         // Loads the found notice as a non-local source bill by its Id in string form, reusing the
         // same path as a lookup selection.
         return await this.GetBill(new PdaLocalBillLookSelectInput
            {
                Key = input.Key,
                TranId = input.TranId,
                LookupDataKey = null,
                LookupKey = null,
                Id = bill.Id + "",
                DetailIndex = null,
                IsLocalBill = false,
            }, true);
        }

        /// <summary>
        /// 获取单据分类
        /// </summary>
        /// <param name="tranId"></param>
        /// <returns></returns>
        protected override Task<string> GetBillType(long tranId)
        {
            // Every bill from this model reports the same fixed type, whatever the transaction.
            return Task.FromResult("SCLLBLD");
        }


        /// <summary>
        /// 设置源单赋值前准备 
        /// </summary>
        /// <param name="headDics"></param>
        /// <param name="detailDics"></param>
        /// <param name="barcode"></param>
        public override void BeforeSetSourceInfo(long tranId, List<PdaLocalBillSourceHead> headDics, List<PdaLocalBillSourceDetail> detailDics, BdBarcode barcode)
        {
            // The base preparation runs first. A source brought in by a scanned barcode then loses
            // its details, so a barcode cannot add details from another notice; a notice picked
            // from the list keeps them.
            base.BeforeSetSourceInfo(tranId, headDics, detailDics, barcode);
            //清空源单列表 只能选定一个源单 不能通过条码赋值添加多个单据
            if (barcode != null) detailDics.Clear();
        }

        /// <summary>
        /// Makes sure a source notice has been chosen before any barcode is matched.
        /// </summary>
        protected override void BeforeMatchingBarcode(long tranId, BdBarcode barcode)
        {
            // The base check runs first, so its own failures surface before this one.
            base.BeforeMatchingBarcode(tranId, barcode);
            if (this.GetPdaData(tranId).SourceHeads.Count <= 0)
            {
                // With no source head yet, the scan stops with a friendly exception asking the
                // user to pick a source bill first.
                throw Oops.Bah("请先选择源单");
            }
        }

        /// <summary>
        /// Column layout read by the PDA client: head fields, barcode grid columns and the link
        /// between the two bill kinds; captions go through L.Text, so they follow the current
        /// localization.
        /// </summary>
        public class PdaSchema : IPdaLocalBillSchema, IPdaSchema
        {
            /// <summary>
            /// Has no initializer, so it stays null unless something assigns it.
            /// </summary>
            public List<PdaLocalBillColumn> BillDetail { get; set; }

            /// <summary>
            /// Every head field here is editable and visible; the lookup fields copy Id, Number and
            /// Name from the picked record into the matching head fields.
            /// </summary>
            public List<PdaLocalBillColumn> DestHead { get; set; } = new List<PdaLocalBillColumn>()
            {
                new PdaLocalBillColumn
                {
                    // Uses the same "date" name that initialization writes through
                    // SetScanHeadValue, so the two must stay in step.
                    Fieldname = "date",
                    Caption = L.Text["日期"],
                    Type = "date",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.Date",
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "customerName",
                    Caption = L.Text["客户"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLocalBillLookup
                    {
                        LookupKey = "BdCustomerModel",
                        LookupDataKey = "ScanHead.Customer",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new PdaLookupMapping("CustomerId", "Id"),
                            new PdaLookupMapping("CustomerNumber", "Number"),
                            new PdaLookupMapping("CustomerName", "Name"),
                        }
                    }
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "departmentName",
                    Caption = L.Text["部门"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLocalBillLookup
                    {
                        LookupKey = "BdDepartmentModel",
                        LookupDataKey = "ScanHead.Department",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new PdaLookupMapping("DepartmentId", "Id"),
                            new PdaLookupMapping("DepartmentNumber", "Number"),
                            new PdaLookupMapping("DepartmentName", "Name"),
                        }
                    }
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "employeeName",
                    Caption = L.Text["领料人"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLocalBillLookup
                    {
                        LookupKey = "BdEmployeeModel",
                        LookupDataKey = "ScanHead.Employee",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new PdaLookupMapping("EmployeeId", "Id"),
                            new PdaLookupMapping("EmployeeNumber", "Number"),
                            new PdaLookupMapping("EmployeeName", "Name"),
                        }
                    }
                },
            };

            /// <summary>
            /// In the barcode grid only scanQty can be edited; the barcode's own quantity stays
            /// read-only beside it for comparison.
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; set; } = new List<PdaLocalBillColumn>()
            {
                new PdaLocalBillColumn
                {
                    // The barcode's internal id is carried but hidden, the only hidden column in
                    // the grid.
                    Fieldname = "id",
                    Caption = L.Text["条形码内码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = false,
                    Lookup = null,
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "barcode",
                    Caption = L.Text["条形码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                 new PdaLocalBillColumn
                {
                    Fieldname = "material.Number",
                    Caption = L.Text["物料代码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "material.Name",
                    Caption = L.Text["物料名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "whAreaName",
                    Caption = L.Text["库区名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "whLocName",
                    Caption = L.Text["仓位名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "scanQty",
                    Caption = L.Text["数量"],
                    Type = "number",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanQty",
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "qty",
                    Caption = L.Text["条码数量"],
                    Type = "number",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
            };

            /// <summary>
            /// Links the notice as source to the outbound bill as destination, using nameof so the
            /// keys follow the entity type names.
            /// </summary>
            public PdaBillLink BillLink { get; set; } = new PdaBillLink
            {
                SourceKey = nameof(StkOutNotice),
                SourceTitle = L.Text["发货通知单"],
                DestKey = nameof(StkOutStock),
                DestTitle = L.Text["出库单"],
                Rob = 1,
            };
        }
    }
}
