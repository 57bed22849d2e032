/*
 * Runs a PDA scanning bill that moves stock from each barcode's own area and location to a target
 * area and location chosen in the bill header. Its destination link is StkTransfer. Initialization
 * sets the header to today's date and the default type YW, then rebuilds the list of source bills
 * shown. Before a barcode is matched, BeforeMatchingBarcode requires a bill type and a target
 * area; for YW it also requires the barcode to sit in that target area. AfterMatchingBarcode then
 * copies the header's current target fields onto the scanned entry and its include-barcodes, and
 * VerifySubmit rechecks the area rule and rejects any barcode whose source and target are
 * identical.
 */
using Admin.NET.Core;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using MapsterMapper;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Service.Pda.Bill;
using Lanvirex.Application.Service.Pda.Bill.Interface;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkTransfer
{
    /// <summary>
    /// Closes the generic local-bill base over StkTask, StkTransfer and their entry types.
    /// Per-transaction data is always fetched by tranId through GetPdaData and GetPdaShow, never
    /// kept in fields of this class.
    /// </summary>
    public class PdaLocalBillStkTransferModel
        : PdaLocalBillModel<StkTask, StkTransfer, StkTaskEntry, StkTransferEntry>
    {
        public override string Key { get; } = "_StkTransfer";

        /// <summary>
        /// Config is built per instance from the nested PdaSchema below. It turns on both
        /// IsOverSource flags for the base to read, and SummaryBillFields names the properties
        /// listed next.
        /// </summary>
        public override PdaLocalBillModelConfig Config { get; set; } =
            new PdaLocalBillModelConfig()
            {
                BillSchema = new PdaSchema(),
                BillParams = new PdaLocalBillModelParams()
                {
                    IsOverSourceItem = true,
                    IsOverSourceQty = true,
                    SummaryBillFields = new List<Dto.PdaLocalBillSummaryBillField>
                     {
                         new Dto.PdaLocalBillSummaryBillField(){
                              // The summary fields cover material, unit, batch and shelf-life
                              // data, both the source and the target area and location, the source
                              // bill links and AuxPropValueId. The six Dest fields here are the
                              // ones AfterMatchingBarcode writes onto each barcode.
                              FieldName = "MaterialId",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "MaterialNumber",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "MaterialName",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "UnitId",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "UnitNumber",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "UnitName",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "BatchNo",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "ProduceDate",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "ExpPeriod",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "ExpUnit",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "ExpiryDate",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "WhAreaId",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "WhAreaNumber",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "WhAreaName",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "WhLocId",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "WhLocNumber",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "WhLocName",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "DestWhAreaId",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "DestWhAreaNumber",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "DestWhAreaName",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "DestWhLocId",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "DestWhLocNumber",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "DestWhLocName",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "SrcBillId",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "SourceBillEntryId",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "SrcBillKey",
                         },
                         new Dto.PdaLocalBillSummaryBillField(){
                            FieldName = "AuxPropValueId",
                         }
                     }
                }
            };

        /// <summary>
        /// 构造函数.
        /// </summary>
        /// <param name="serviceProvider"></param>
        public PdaLocalBillStkTransferModel(IServiceProvider serviceProvider)
            : base(serviceProvider) { }

        #region Override

        /// <inheritdoc/>
        public override void BillDataInitialization(IPdaData pdaData)
        {
            // Base initialization runs before the reads and writes below, which fetch the same
            // transaction by pdaData.TranId.
            base.BillDataInitialization(pdaData);
            var localBillData = GetPdaData(pdaData.TranId);
            // DateTime.Now.Date keeps the local date and cuts the time to midnight, so a call at
            // 14:35 stores 00:00 of that day.
            SetScanHeadValue(localBillData.TranId, "date", DateTime.Now.Date);
            // Defaults the type to YW so that scanning can start at once. GetBillType,
            // BeforeMatchingBarcode and VerifySubmit all branch on this value, and the bill type
            // lookup can replace it through its Number and Name mappings.
            SetScanHeadValue(localBillData.TranId, "DestBillType", "YW");
            SetScanHeadValue(localBillData.TranId, "DestBillTypeName", "库内移位");

            // The refresh comes last so that the shown data includes the defaults just written.
            this.RefreshShow(pdaData.TranId);
        }

        /// <inheritdoc/>
        public override void RefreshShow(long tranId)
        {
            // The base refresh runs first, and this override only adds the SourceBill labels on
            // top of it.
            base.RefreshShow(tranId);
            var localBillData = this.GetPdaData(tranId);
            var pdaShow = this.GetPdaShow(tranId);
            // Each source head becomes one label made of its SrcBillNo and its EsSrcBillNo field.
            // For example, A01 and 7 give "A01 - 7"; a null EsSrcBillNo interpolates as empty and
            // gives "A01 - ".
            pdaShow.SourceBill = localBillData
                .SourceHeads.Select(r => $"{r.SrcBillNo} - {r["EsSrcBillNo"]}")
                .ToList();
        }

        /// <inheritdoc/>
        public override Task<object> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
        {
            // Resolves to a completed task holding null, so this model loads no bill by number.
            return Task.FromResult<object>(null);
        }

        #region VerifySubmit

        /// <inheritdoc/>
        protected override Task<string> GetBillType(long tranId)
        {
            var localBillData = this.GetPdaData(tranId);
            // The type is whatever the header holds: YW after initialization, or the Number picked
            // in the bill type lookup.
            return Task.FromResult(localBillData.ScanHead.DestBillType);
        }

        /// <inheritdoc/>
        protected override void VerifySubmit(long tranId)
        {
            // The base checks run first; the transfer rules below add to them.
            base.VerifySubmit(tranId);
            var localBillData = this.GetPdaData(tranId);

            // For YW, the target area must equal StockInfo.WhAreaId as strings, with a missing
            // header value read as "". For example, a target "12" against stock area "12" passes,
            // while "12" against "15" throws.
            if (
                (localBillData.ScanHead["DestBillType"]?.ToString() ?? "") == "YW"
            )
            {
                if (
                    (localBillData.ScanHead["DestWhAreaId"]?.ToString() ?? "")
                    != localBillData.StockInfo.WhAreaId
                )
                {
                    throw Oops.Bah(L.Text["库内移位请先选择相同库区"]);
                }
            }

            // Every include-barcode of every detail is checked against the target values that
            // AfterMatchingBarcode stamped on it. The first one whose area and location both equal
            // its source stops the submit, and its barcode text goes into the message. A move
            // within one area to another location, such as area 5 loc 1 to area 5 loc 2, passes.
            foreach (var item in localBillData.DetailIncludeBarcodes)
            {
                foreach (var includeBarcode in item.Value)
                {
                    if (
                        includeBarcode.PdaBarcode.CalcBarcode.WhAreaId
                            == includeBarcode.PdaBarcode.CalcBarcode.DestWhAreaId
                        && includeBarcode.PdaBarcode.CalcBarcode.WhLocId
                            == includeBarcode.PdaBarcode.CalcBarcode.DestWhLocId
                    )
                    {
                        throw Oops.Bah(
                            L.Text["条码[{0}]调拨单调入调出库位相同,请重新选择调入库位",
                            includeBarcode.PdaBarcode.Barcode.Barcode]
                        );
                    }
                }
            }
        }

        /// <inheritdoc/>
        protected override void BeforeMatchingBarcode(long tranId, BdBarcode barcode)
        {
            // After the base checks, the rules run in this order: a type is chosen, a target area
            // is chosen, the YW same-area rule, then target and StockInfo location must differ.
            // Each throw carries a localized message.
            base.BeforeMatchingBarcode(tranId, barcode);
            var localBillData = GetPdaData(tranId);
            // Both the type name and the target area must be filled from the header lookups before
            // any barcode is accepted.
            if (IsEmptyValue(localBillData.ScanHead["destBillTypeName"]))
            {
                throw Oops.Bah(L.Text["请先选择单据类型"]);
            }
            if (IsEmptyValue(localBillData.ScanHead["DestWhAreaId"]))
            {
                throw Oops.Bah(L.Text["请先选择调入库区"]);
            }
            // Under YW, the target area must equal the scanned barcode's own area, compared as
            // strings. For example, header area "3" matches a barcode in area 3, but not one in
            // area 4.
            if (localBillData.ScanHead.DestBillType == "YW")
            {
                //库内移位
                if (
                    (localBillData.ScanHead["DestWhAreaId"]?.ToString() ?? "")
                    != (barcode.WhAreaId.ToString() ?? "")
                )
                {
                    throw Oops.Bah(L.Text["库内移位请先选择相同库区"]);
                }
            }
            // This check compares the header target against StockInfo, not against the barcode. It
            // throws only when both area and location equal StockInfo's, so the same area with a
            // different location is allowed.
            if (
                (localBillData.ScanHead["DestWhAreaId"]?.ToString() ?? "")
                == localBillData.StockInfo.WhAreaId
            )
            {
                if (
                    (localBillData.ScanHead["DestWhLocId"]?.ToString() ?? "")
                    == localBillData.StockInfo.WhLocId
                )
                {
                    throw Oops.Bah(L.Text["调拨单调入调出库位相同,请重新选择调入库位"]);
                }
            }
        }

        /// <inheritdoc/>
        protected override void AfterMatchingBarcode(
            long tranId,
            PdaLocalBillBarcode pdaBarcode
        )
        {
            // Base matching runs before the target fields are written below.
            base.AfterMatchingBarcode(tranId, pdaBarcode);
            var localBillData = GetPdaData(tranId);
            // First throws InvalidOperationException when no entry in BarcodeList has the scanned
            // DetailId, and in that case nothing below is changed.
            var scanEntryBarcode = localBillData.BarcodeList.First(r =>
                r.DetailId == pdaBarcode.DetailId
            );
            // DetailId is the scanned barcode's own id, so only its include-barcodes get the
            // header's current target area and location. Earlier scans keep their own target.
            List<PdaLocalBillBarcode> allCalcBarcodes =
                new List<PdaLocalBillBarcode>();
            // Matches are gathered first and updated in a second pass. If no include-barcode
            // matches, only the scan entry is stamped.
            foreach (var item in localBillData.DetailIncludeBarcodes)
            {
                foreach (var includeBarcode in item.Value)
                {
                    if (includeBarcode.PdaBarcode.DetailId == pdaBarcode.DetailId)
                    {
                        allCalcBarcodes.Add(includeBarcode.PdaBarcode);
                    }
                }
            }
            foreach (var calcBarcode in allCalcBarcodes)
            {
                // Missing header values are written as empty strings, so a stamped barcode never
                // carries a null target. VerifySubmit later compares these stamped ids with the
                // barcode's source ids.
                calcBarcode.CalcBarcode.DestWhAreaId =
                    localBillData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
                calcBarcode.CalcBarcode.DestWhAreaNumber =
                    localBillData.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
                calcBarcode.CalcBarcode.DestWhAreaName =
                    localBillData.ScanHead["DestWhAreaName"]?.ToString() ?? "";
                calcBarcode.CalcBarcode.DestWhLocId =
                    localBillData.ScanHead["DestWhLocId"]?.ToString() ?? "";
                calcBarcode.CalcBarcode.DestWhLocNumber =
                    localBillData.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
                calcBarcode.CalcBarcode.DestWhLocName =
                    localBillData.ScanHead["DestWhLocName"]?.ToString() ?? "";
            }
            // The scan entry in BarcodeList gets the same six header values as its
            // include-barcodes. A later change of the header target does not touch entries already
            // stamped.
            scanEntryBarcode.CalcBarcode.DestWhAreaId =
                localBillData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
            scanEntryBarcode.CalcBarcode.DestWhAreaNumber =
                localBillData.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
            scanEntryBarcode.CalcBarcode.DestWhAreaName =
                localBillData.ScanHead["DestWhAreaName"]?.ToString() ?? "";
            scanEntryBarcode.CalcBarcode.DestWhLocId =
                localBillData.ScanHead["DestWhLocId"]?.ToString() ?? "";
            scanEntryBarcode.CalcBarcode.DestWhLocNumber =
                localBillData.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
            scanEntryBarcode.CalcBarcode.DestWhLocName =
                localBillData.ScanHead["DestWhLocName"]?.ToString() ?? "";
        }

        #endregion VerifySubmit

        #endregion Override

        #region Schema

        /// <summary>
        /// Holds the screen definitions. BillDetail is left null, DestHead holds the header inputs,
        /// Barcode holds the per-scan columns, and BillLink names the destination bill.
        /// </summary>
        public class PdaSchema : IPdaLocalBillSchema, IPdaSchema
        {
            /// <summary>
            /// 明细条码属性
            /// </summary>
            public List<PdaLocalBillColumn> BillDetail { get; set; } = null;

            /// <summary>
            /// 单据头
            /// </summary>
            public List<PdaLocalBillColumn> DestHead { get; set; } =
                new List<PdaLocalBillColumn>
                {
                    new PdaLocalBillColumn()
                    {
                        // The date column binds to ScanHead.Date. The bill type lookup on
                        // BdBillTypeModel passes EntityName StkTransfer and fills DestBillType and
                        // DestBillTypeName from Number and Name. The area-location lookup fills
                        // the six Dest area and location fields plus DestWhAreaLoc, which the scan
                        // checks read.
                        Fieldname = "date",
                        Caption = L.Text["日期"],
                        Type = "date",
                        Readonly = false,
                        IsShow = true,
                        Lookup = null,
                        FieldDataKey = "ScanHead.Date"
                    },
                    new PdaLocalBillColumn()
                    {
                        Fieldname = "destBillTypeName",
                        Caption = L.Text["单据类型"],
                        Type = "lookup",
                        Readonly = false,
                        IsShow = true,
                        Lookup = new PdaLocalBillLookup
                        {
                            LookupKey = "BdBillTypeModel",
                            LookupDataKey = "ScanHead.DestBillType",
                            LookupMappings = new List<PdaLookupMapping>
                            {
                                new PdaLookupMapping("DestBillType", "Number"),
                                new PdaLookupMapping("DestBillTypeName", "Name")
                            },
                            Properties =
                            {
                                 ["EntityName"] = "StkTransfer"
                            }
                        }
                    },
                    new PdaLocalBillColumn()
                    {
                        Fieldname = "destWhAreaLoc",
                        Caption = L.Text["调入库区库位"],
                        Type = "lookup",
                        Readonly = false,
                        IsShow = true,
                        Lookup = new PdaLocalBillLookup
                        {
                            LookupKey = "BdWhAreaLocModel",
                            LookupDataKey = "ScanHead.DestWhAreaLoc",
                            LookupMappings = new List<PdaLookupMapping>
                            {
                                new PdaLookupMapping("DestWhAreaId", "WhAreaId"),
                                new PdaLookupMapping("DestWhAreaNumber", "WhAreaNumber"),
                                new PdaLookupMapping("DestWhAreaName", "WhAreaName"),
                                new PdaLookupMapping("DestWhLocId", "WhLocId"),
                                new PdaLookupMapping("DestWhLocNumber", "WhLocNumber"),
                                new PdaLookupMapping("DestWhLocName", "WhLocName"),
                                new PdaLookupMapping("DestWhAreaLoc", "WhAreaLoc")
                            }
                        }
                    },
                };

            /// <summary>
            /// 扫描条码属性
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; set; } =
                new List<PdaLocalBillColumn>
                {
                    new PdaLocalBillColumn()
                    {
                        // All scan columns are read-only except scanQty, which binds to ScanQty,
                        // and the id column is hidden. Source and target area and location names
                        // sit side by side; the target ones are those AfterMatchingBarcode writes.
                        // BillLink below gives StkTransfer as DestKey, with an empty source key
                        // and title.
                        Fieldname = "id",
                        Caption = L.Text["条形码内码"],
                        Type = "string",
                        Readonly = true,
                        IsShow = false,
                        Lookup = null
                    },
                    new PdaLocalBillColumn()
                    {
                        Fieldname = "barcode",
                        Caption = L.Text["条形码"],
                        Type = "string",
                        Readonly = true,
                        IsShow = true,
                        Lookup = null
                    },
                    new PdaLocalBillColumn()
                    {
                        Fieldname = "material.Number",
                        Caption = L.Text["物料代码"],
                        Type = "string",
                            IsShow = true,
                        Readonly = true,
                        Lookup = null
                    },
                    new PdaLocalBillColumn()
                    {
                        Fieldname = "material.Name",
                        Caption = L.Text["物料名称"],
                        Type = "string",
                        IsShow = true,
                        Readonly = true,
                        Lookup = null
                    },
                    new PdaLocalBillColumn()
                    {
                        Fieldname = "batchNo",
                        Caption = L.Text["批号"],
                        Type = "string",
                        IsShow = true,
                        Readonly = true,
                        Lookup = null
                    },
                        new PdaLocalBillColumn()
                    {
                        Fieldname = "produceDate",
                        Caption = L.Text["生产日期"],
                        IsShow = true,
                        Type = "date",
                        Readonly = true,
                        Lookup = null
                    },

                    new PdaLocalBillColumn()
                    {
                        Fieldname = "whAreaName",
                        Caption = L.Text["库区名称"],
                        Type = "string",
                        IsShow = true,
                        Readonly = true,
                        Lookup = null
                    },
                    new PdaLocalBillColumn()
                    {
                        Fieldname = "whLocName",
                        Caption = L.Text["库位名称"],
                        Type = "string",
                        IsShow = true,
                        Readonly = true,
                        Lookup = null
                    },
                    new PdaLocalBillColumn()
                    {
                        Fieldname = "destWhAreaName",
                        Caption = L.Text["调入库区名称"],
                        Type = "string",
                        IsShow = true,
                        Readonly = true,
                        Lookup = null
                    },
                    new PdaLocalBillColumn()
                    {
                        Fieldname = "destWhLocName",
                        Caption = L.Text["调入库位名称"],
                        Type = "string",
                        IsShow = true,
                        Readonly = true,
                        Lookup = null
                    },

                    new PdaLocalBillColumn()
                    {
                        Fieldname = "scanQty",
                        Caption = L.Text["数量"],
                        Type = "number",
                        Readonly = false,
                        IsShow = true,
                        Lookup = null,
                        FieldDataKey = "ScanQty"
                    },
                    new PdaLocalBillColumn()
                    {
                        Fieldname = "qty",
                        Caption = L.Text["条码数量"],
                        IsShow = true,
                        Type = "number",
                        Readonly = true,
                        Lookup = null
                    }
                };

            /// <summary>
            /// 调入信息-明细
            /// </summary>
            public PdaBillLink BillLink { get; set; } = new PdaBillLink
            {
                SourceKey = "",
                SourceTitle = "",
                DestKey = "StkTransfer",
                DestTitle = L.Text["库存调拨单"],
                Rob = 1
            };
        }

        #endregion Schema
    }
}
