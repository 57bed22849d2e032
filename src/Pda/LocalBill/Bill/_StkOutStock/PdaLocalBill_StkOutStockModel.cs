/*
 * Runs the PDA flow for the "_StkOutStock" key on top of PdaLocalBillModel, using StkTask and
 * StkTaskEntry with StkOutStock and StkOutStockEntry as type arguments. Initialization stamps
 * today's date on the scan head and then rebuilds the display. Every display refresh lists the
 * linked source bills. The bill type is read from the scan head's DestBillType, which the head
 * lookup column fills, and the nested PdaSchema declares the head and barcode columns and the bill
 * link descriptor.
 */
using Admin.NET.Core;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.ExceptionType;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Service;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;
using NewLife.Log;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkOutStock;

/// <summary>
/// Config sets IsOverSourceItem and IsOverSourceQty to true and gives each model instance its own
/// PdaSchema as the bill schema.
/// </summary>
public class PdaLocalBill_StkOutStockModel: PdaLocalBillModel<StkTask, StkOutStock, StkTaskEntry, StkOutStockEntry>
{
    /// <inheritdoc />
    public override string Key { get; } = "_StkOutStock";

    /// <inheritdoc />
    public override PdaLocalBillModelConfig Config { get; set; } = new PdaLocalBillModelConfig()
    {
        BillSchema = new PdaSchema(),
        BillParams = new PdaLocalBillModelParams()
        {
            IsOverSourceItem = true,
            IsOverSourceQty = true,
        }
    };
    public PdaLocalBill_StkOutStockModel(IServiceProvider serviceProvider) : base(serviceProvider) { }

    #region 流程

    /// <inheritdoc />
    public override void BillDataInitialization(IPdaData pdaData)
    {
        // Base initialization runs first, and the steps after it read the PDA data for the same
        // TranId.
        base.BillDataInitialization(pdaData);
        var pdaLocalBillData = GetPdaData(pdaData.TranId);
        // Stores today's date, with the time cut off and taken from the local clock, in the head
        // field "date". The head column of that name binds ScanHead.Date and is editable, so this
        // is only a default the user can change.
        this.SetScanHeadValue(pdaLocalBillData.TranId,"date",DateTime.Now.Date);
        // Refreshing after the date is set makes the display show the new date and the source bill
        // list.
        this.RefreshShow(pdaData.TranId);
    }

    #endregion
    
    #region 操作

    /// <inheritdoc />
    public override void RefreshShow(long tranId)
    {
        // The base refresh runs first, and then SourceBill is replaced by the list built below.
        base.RefreshShow(tranId);
        var pdaData = GetPdaData(tranId);
        var show = GetPdaShow(tranId);
        // Each source head becomes one entry of the form "SrcBillNo - EsSrcBillNo". Per the link
        // Mappings these hold the linked bill's BillNo and that bill's own SrcBillNo, so a head
        // with "A100" and "B200" shows "A100 - B200". With no source heads the list is empty.
        show.SourceBill = pdaData.SourceHeads.Select(r=>$"{r.SrcBillNo} - {r["EsSrcBillNo"]}").ToList();
    }

    public override Task<object?> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
    {
        // Completes with null for every input, so this model returns no bill for a bill number
        // lookup.
        return Task.FromResult<object?>(null);
    }

    /// <inheritdoc />
    protected override Task<string?> GetBillType(long tranId)
    {
        var pdaData = GetPdaData(tranId);
    
        // Returns whatever DestBillType the scan head holds. The "destBillTypeName" lookup writes
        // the chosen bill type's Number there, and SubmitMappings later copies the same value into
        // BillType.
        return Task.FromResult<string>(pdaData.ScanHead.DestBillType);
    }
    #endregion
    
    #region  内置类
    /// <summary>
    /// BillDetail is left null, and DestHead holds four head columns. For each lookup column,
    /// LookupKey names the lookup model, and each PdaLookupMapping pairs a scan head field with a
    /// field of the chosen record. For example, picking a customer copies its Id, Number and Name
    /// into CustomerId, CustomerNumber and CustomerName. The bill type lookup also passes
    /// "EntityName" = "StkOutStock" in its Properties.
    /// </summary>
    public class PdaSchema: IPdaLocalBillSchema, IPdaSchema
    {
        /// <summary>
        /// 单身
        /// </summary>
        public List<PdaLocalBillColumn>? BillDetail { get; set; }

        /// <summary>
        /// 单头
        /// </summary>
        public List<PdaLocalBillColumn>? DestHead { get; set; } = new List<PdaLocalBillColumn>()
        {
            new PdaLocalBillColumn()
            {   
                // "date" is the same key BillDataInitialization writes through SetScanHeadValue,
                // so keep the two names in step.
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
                    Caption =L.Text["单据类型"] ,
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLocalBillLookup()
                    {
                            LookupKey = "BdBillTypeModel",
                            LookupDataKey = "ScanHead.DestBillType",
                            LookupMappings = new List<PdaLookupMapping>()
                            {
                                new PdaLookupMapping("DestBillType", "Number"),
                                new PdaLookupMapping("DestBillTypeName", "Name"),
                            },
                            Properties = {["EntityName"] = "StkOutStock"}
                    }
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "customerName",
                Caption = L.Text["客户"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLocalBillLookup()
                {
                    LookupKey = "BdCustomerModel",
                    LookupDataKey = "ScanHead.Customer",
                    LookupMappings = new List<PdaLookupMapping>()
                    {
                        new PdaLookupMapping("CustomerId", "Id"),
                        new PdaLookupMapping("CustomerNumber", "Number"),
                        new PdaLookupMapping("CustomerName", "Name"),
                    }
                }
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "departmentName",
                Caption =  L.Text["部门"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLocalBillLookup()
                {
                    LookupKey = "BdDepartmentModel",
                    LookupDataKey = "ScanHead.Department",
                    LookupMappings = new List<PdaLookupMapping>()
                    {
                        new PdaLookupMapping("DepartmentId", "Id"),
                        new PdaLookupMapping("DepartmentNumber", "Number"),
                        new PdaLookupMapping("DepartmentName", "Name"),
                    }
                }
            },
        };

        /// <summary>
        /// 条码
        /// </summary>
        public List<PdaLocalBillColumn>? Barcode { get; set; } = new List<PdaLocalBillColumn>()
        {
            new PdaLocalBillColumn()
            {
                // Of the barcode columns, only "scanQty" is editable, and it is bound to ScanQty,
                // the value BarcodeMappings saves as Qty and SubmitMappings posts as the entry
                // quantity. "id" is hidden, and "qty" shows the barcode's own quantity read-only
                // beside it.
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
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "material.Name",
                Caption = L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "whAreaName",
                Caption = L.Text["库区名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaLocalBillColumn()
            {
                Fieldname = "whLocName",
                Caption = L.Text["仓位名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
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
                Caption =  L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
        };

        /// <summary>
        /// Links to DestKey "StkOutStock" with a localized title, with SourceKey and SourceTitle as
        /// empty strings and Rob set to 1.
        /// </summary>
        public PdaBillLink BillLink { get; set; } = new PdaBillLink()
        {
            SourceKey = "",
            SourceTitle = "",
            DestKey = "StkOutStock",
            DestTitle = L.Text["出库单"],
            Rob = 1
        };
    }
    
    #endregion
}
