/*
 * Runs the handheld scan for an outbound stock adjustment. At start-up, Initialization fills the
 * two select columns of the nested PdaSchema from the dictionary tables. For each transaction,
 * BillDataInitialization seeds today's date and the GENERAL direction and refreshes the display.
 * On submit, the base model builds the StkAdjustment and this model negates every entry quantity.
 * The bill type must be chosen in the scan header before GetBillType returns it. All methods share
 * the per-instance Config, and each one reaches transaction state through GetPdaData and
 * GetPdaShow by tranId.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using SqlSugar;
using System.Linq.Expressions;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkAdjustmentOut;

/// <summary>
/// 库存调整单出库扫描
/// </summary>
public class PdaLocalBillStkAdjustmentOutModel :
    PdaLocalBillModel<StkTask, StkAdjustment, StkTaskEntry, StkAdjustmentEntry>
{
    /// <summary>
    /// Read-only identifier for this model, separate from the link classes' settable Key.
    /// </summary>
    public override string Key { get; } = "_StkAdjustmentOut";

    /// <summary>
    /// The config object is shared by every call on this instance. Its nested PdaSchema supplies
    /// the column definitions, and Initialization later changes that schema's DestHead option lists
    /// in place. Both over-source flags are set to true.
    /// </summary>
    public override PdaLocalBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new PdaSchema(),
        BillParams = new PdaLocalBillModelParams()
        {
            IsOverSourceItem = true,

            IsOverSourceQty = true,
        }
    };

    /// <summary>
    /// Passes the service provider straight to the base model, which makes Rep and the
    /// per-transaction helpers available.
    /// </summary>
    public PdaLocalBillStkAdjustmentOutModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Rebuilds the options of the inventoryDirection and outboundType select columns from
    /// dictionary data. Each list is replaced rather than appended to, so running this more than
    /// once does not duplicate entries.
    /// </summary>
    public override void Initialization()
    {
        // Runs the inherited setup before the schema options are rebuilt.
        base.Initialization();

        // Joins each dictionary type to its data rows and keeps only the type whose Code is
        // InventoryDirection. The label/value pairs are materialized with ToList before the loop,
        // so the database is read once.
        var role = Rep.Change<SysDictType>()
            .AsQueryable()
            .LeftJoin<SysDictData>((t1, t2) => t1.Id == t2.DictTypeId)
            .Where((t1, t2) => t1.Code == "InventoryDirection")
            .Select((t1, t2) => new
            {
                Label = t2.Label,
                Value = t2.Value
            }
            ).ToList();
        // First throws if no DestHead column is named exactly inventoryDirection, and the match is
        // case-sensitive. Assigning a fresh list clears options left from an earlier run.
        Config.BillSchema.DestHead.First(r => r.Fieldname == "inventoryDirection").Options = new();
        // Adds options in the order the query returns the rows.
        foreach (var item in role)
        {
            // Each option takes the dictionary Value first and the Label second. For example, a
            // row with Value GENERAL becomes PdaColumnOption("GENERAL", its label).
            Config.BillSchema.DestHead.First(r => r.Fieldname == "inventoryDirection")
                .Options.Add(new PdaColumnOption(item.Value, item.Label));
        }

        // The same join as above, this time for the OutboundType dictionary type.
        var role2 = Rep.Change<SysDictType>()
            .AsQueryable()
            .LeftJoin<SysDictData>((t1, t2) => t1.Id == t2.DictTypeId)
            .Where((t1, t2) => t1.Code == "OutboundType")
            .Select((t1, t2) => new
            {
                Label = t2.Label,
                Value = t2.Value
            }
            ).ToList();
        // Clears the outboundType options the same way. This lookup also throws if the column name
        // changes in PdaSchema.
        Config.BillSchema.DestHead.First(r => r.Fieldname == "outboundType").Options = new();
        foreach (var item in role2)
        {
            Config.BillSchema.DestHead.First(r => r.Fieldname == "outboundType")
                .Options.Add(new PdaColumnOption(item.Value, item.Label));
        }
    }

    /// <summary>
    /// Seeds the defaults for a new transaction after the base setup, then refreshes the display so
    /// the seeded values appear.
    /// </summary>
    public override void BillDataInitialization(IPdaData pdaData)
    {
        base.BillDataInitialization(pdaData);

        // Reloads the transaction's data by its id, so later calls use the stored record for that
        // transaction.
        var pdaBillData = GetPdaData(pdaData.TranId);
        // DateTime.Now.Date keeps only the server's local day. A call at 14:35 stores midnight of
        // that same day.
        SetScanHeadValue(pdaBillData.TranId, "date",
            DateTime.Now.Date);
        // Sets GENERAL as the default inventory direction.
        SetScanHeadValue(pdaBillData.TranId, "inventoryDirection", "GENERAL");

        RefreshShow(pdaData.TranId);
    }

    /// <summary>
    /// Lets the base build the bill from the summarized scan lines, then flips the sign of every
    /// entry quantity. A scanned 5 becomes -5, 0 stays 0, and an entry that was already negative
    /// becomes positive.
    /// </summary>
    protected override StkAdjustment SetSubmitObj(long tranId, ILocalBillLinkParam linkParam,
        Dictionary<string, PdaLocalBillSummaryInfo> summaryDetails)
    {
        var entrie = base.SetSubmitObj(tranId, linkParam, summaryDetails);

        // ForEach changes the entries in place. No copy of the list is made.
        entrie.Entries.ForEach(r => { r.Qty = -r.Qty; });
        return entrie;
    }

    /// <summary>
    /// Builds the shown source-bill list after the base refresh, replacing whatever the base put in
    /// SourceBill.
    /// </summary>
    public override void RefreshShow(long tranId)
    {
        base.RefreshShow(tranId);
        var pdaData = GetPdaData(tranId);
        // Produces one string per source head. For example, SrcBillNo A1 with EsSrcBillNo B2 gives
        // "A1 - B2". A null part is written as empty text inside the interpolation.
        GetPdaShow(tranId).SourceBill =
            pdaData.SourceHeads.Select(r => $"{r.SrcBillNo} - {r["EsSrcBillNo"]}").ToList();
    }

    public override Task<object> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
    {
        // Returns a task that has already completed with null, so looking up a bill by its number
        // yields nothing for this model.
        return Task.FromResult<object>(null);
    }

    /// <summary>
    /// 获取单据类型
    /// </summary>
    /// <param name="tranId"></param>
    protected override Task<string> GetBillType(long tranId)
    {
        var pdaData = GetPdaData(tranId);
        // A null or empty DestBillType stops the submission with a localized message. Otherwise,
        // the chosen value is returned as the bill type.
        if (string.IsNullOrEmpty(pdaData.ScanHead.DestBillType))
        {
            throw Oops.Bah(L.Text["请选择单据类型"]);
        }

        // The task is already complete, so callers awaiting it resume without waiting.
        return Task.FromResult<string>(pdaData.ScanHead.DestBillType);
    }

    /// <summary>
    /// Describes the screen columns: header fields, barcode grid fields and the bill link.
    /// BillDetail is left unset. Each instance builds its own lists, so Initialization's option
    /// changes stay within the model's Config.
    /// </summary>
    public class PdaSchema : IPdaLocalBillSchema
    {
        /// <summary>
        /// 目标单表头字段要求
        /// </summary>
        public List<PdaLocalBillColumn> DestHead { get; set; } = new()
        {
            new PdaLocalBillColumn()
            {
                // Plain columns bind through FieldDataKey, such as ScanHead.Date. Lookup columns
                // bind through LookupDataKey, and each LookupMappings pair copies a chosen
                // record's field into a scan field. For example, a selected bill type's Number
                // goes to DestBillType. The bill type lookup passes EntityName StkAdjustment and
                // Direction Decrease. The two select columns start with no options, which are
                // filled in by Initialization.
                Fieldname = "date",
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date",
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
                    LookupKey = "BdAdjustmentBillTypeModel",
                    LookupDataKey = "ScanHead.DestBillType",
                    LookupMappings = new()
                    {
                        new PdaLookupMapping("DestBillType", "Number"),
                        new PdaLookupMapping("DestBillTypeName", "Name"),
                    },
                    Properties =
                    {
                        ["EntityName"] = "StkAdjustment",
                        ["Direction"] = "Decrease",
                    }
                },
            },

            new PdaLocalBillColumn()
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
                    LookupMappings = new()
                    {
                        new PdaLookupMapping("CustomerId", "Id"),
                        new PdaLookupMapping("CustomerNumber", "Number"),
                        new PdaLookupMapping("CustomerName", "Name"),
                    },
                },
            },
            new PdaLocalBillColumn()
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
                    LookupMappings = new()
                    {
                        new PdaLookupMapping("DepartmentId", "Id"),
                        new PdaLookupMapping("DepartmentNumber", "Number"),
                        new PdaLookupMapping("DepartmentName", "Name"),
                    },
                },
            },

            new PdaLocalBillColumn()
            {
                Fieldname = "outboundType",
                Caption = L.Text["出库类型"],
                Type = "select",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.OutboundType",
            },

            new PdaLocalBillColumn()
            {
                Fieldname = "inventoryDirection",
                Caption = L.Text["库存方向"],
                Type = "select",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.InventoryDirection",
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "reasonOutbound",
                Caption = L.Text["出库原因"],
                Type = "string",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.ReasonOutbound",
            },
        };

        /// <summary>
        /// 明细字段要求
        /// </summary>
        public List<PdaLocalBillColumn> BillDetail { get; set; }

        /// <summary>
        /// 扫条码界面要显示的单据明细字段
        /// </summary>
        public List<PdaLocalBillColumn> Barcode { get; set; } = new()
        {
            new PdaLocalBillColumn()
            {
                // In the barcode grid, the id column is hidden and read-only. Dotted names such as
                // material.Number read nested values. Only scanQty is editable, and it writes to
                // ScanQty. The qty column shows the barcode's own quantity read-only beside it.
                Fieldname = "id",
                Caption = L.Text["条形码内码"],
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null,
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "barcode",
                Caption = L.Text["条形码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null,
            },

            new PdaLocalBillColumn()
            {
                Fieldname = "material.Number",
                Caption = L.Text["物料代码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null,
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "material.Name",
                Caption = L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null,
            },


            new PdaLocalBillColumn()
            {
                Fieldname = "batchNo",
                Caption = L.Text["批号"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null,
            },

            new PdaLocalBillColumn()
            {
                Fieldname = "produceDate",
                Caption = L.Text["生产日期"],
                Type = "date",
                Readonly = true,
                IsShow = true,
                Lookup = null,
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "whAreaName",
                Caption = L.Text["库区名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null,
            },

            new PdaLocalBillColumn()
            {
                Fieldname = "whLocName",
                Caption = L.Text["库位名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null,
            },
            
            
            new PdaLocalBillColumn()
            {
                Fieldname = "destWhAreaName",
                Caption = L.Text["调入库区名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null,
            },

            new PdaLocalBillColumn()
            {
                Fieldname = "destWhLocName",
                Caption = L.Text["调入库位名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null,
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
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null,
            },
        };

        /// <summary>
        /// Links to the destination key StkAdjustment with a localized title. The source fields are
        /// left empty.
        /// </summary>
        public PdaBillLink BillLink { get; set; } = new PdaBillLink()
        {
            SourceKey = "",
            SourceTitle = "",
            DestKey = "StkAdjustment",
            DestTitle = L.Text["库存调整单"],
            Rob = 1,
        };
    }
}
