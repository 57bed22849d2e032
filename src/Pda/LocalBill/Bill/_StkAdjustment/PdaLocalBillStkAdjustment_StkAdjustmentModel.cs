/*
 * Runs the PDA local bill flow for stock adjustments, with StkAdjustment as both source and
 * destination bill. Initialization sets the head date to today. When source info arrives, out
 * type, expense and contract project are copied from the first source head into the scan head
 * through dictionary lookups, and the bill type number is resolved to a StkBillType row.
 * RefreshShow lists the linked source bills. SetSubmitObj adds a check that an asset category is
 * chosen for one destination bill type. The nested PdaSchema declares the head fields, barcode
 * columns and bill link that the PDA screens use.
 */
using Admin.NET.Core;
using Furion.DatabaseAccessor;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Service.Pda.Bill.Model;
using Lanvirex.Core.Entity;
using System.Linq.Expressions;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkAdjustment;

/// <summary>
///     库存调整单
/// </summary>
public class PdaLocalBillStkAdjustment_StkAdjustmentModel : PdaLocalBillModel<StkAdjustment, StkAdjustment, StkAdjustmentEntry, StkAdjustmentEntry>
{
    /// <summary>
    /// Equals the BillLink SourceKey and DestKey joined by an underscore.
    /// </summary>
    public override string Key { get; } = "StkAdjustment_StkAdjustment";

    /// <summary>
    /// The schema instance is built with the model, and both source-related parameter flags are
    /// switched on for this bill.
    /// </summary>
    public override PdaLocalBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new PdaSchema(),
        BillParams = new PdaLocalBillModelParams { IsOverSourceItem = true, IsOverSourceQty = true }
    };

    public PdaLocalBillStkAdjustment_StkAdjustmentModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override void BillDataInitialization(IPdaData pdaData)
    {
        base.BillDataInitialization(pdaData);
        var pdaLocalBillData = GetPdaData(pdaData.TranId);
        // .Date drops the time part, so the head date is today at midnight. RefreshShow then
        // rebuilds the display data.
        SetScanHeadValue(pdaLocalBillData.TranId, "date", DateTime.Now.Date);
        RefreshShow(pdaData.TranId);
    }

    public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
    {
        // With BillNo "A001" and EsBillNo "X9", Title is "A001[X9]". SubTitle is null when the
        // bill has no date.
        return (await base.QueryBillList(input, r => new PdaLookupOutput
        {
            Key = r.Id.ToString() ?? "",
            Title = r.BillNo + "[" + r.EsBillNo + "]",
            SubTitle = r.Date?.ToString("yyyy-MM-dd"),
        }));
    }

    public override void AfterSetSourceInfo(long tranId, List<PdaLocalBillSourceHead> hands, List<PdaLocalBillSourceDetail> sourceDetails, BdBarcode barcode)
    {
        base.AfterSetSourceInfo(tranId, hands, sourceDetails, barcode);
        // Nothing is copied when there are no source heads. Only the first head feeds the
        // dictionary fields and the bill type lookup.
        if (hands == null || hands.Count <= 0)
            return;
        var head = hands[0];
        // Each call looks up the head's number in the named dictionary type and writes Id, Number
        // and Name under the given prefix. For example, "OutType" fills OutTypeId, OutTypeNumber
        // and OutTypeName. An empty or unmatched number leaves those fields untouched.
        GetIdNumberName(tranId, "DictOutType", head["OutTypeNumber"]?.ToString() ?? "", "OutType");
        GetIdNumberName(tranId, "DictExpense", head["ExpenseNumber"]?.ToString() ?? "", "Expense");
        GetIdNumberName(tranId, "DictContractProject", head["ContractProjectNumber"]?.ToString() ?? "", "ContractProject");

        // .Result blocks on the async GetBillType because this override is synchronous.
        var billTypeNumber = GetBillType(tranId).Result;
        // A bill type number with no StkBillType row is refused, as the adjustment could not be
        // saved with it.
        var rowsBillType = Rep.Change<StkBillType>().GetFirst(r => r.Number == billTypeNumber)
            ?? throw Oops.Bah(StkErrorCode.Stk1024, billTypeNumber);
        // Number and name are stored separately, matching the DestBillType/DestBillTypeName
        // mappings of the read-only bill type lookup in DestHead.
        SetScanHeadValue(tranId, "DestBillType", rowsBillType.Number);
        SetScanHeadValue(tranId, "DestBillTypeName", rowsBillType.Name);
    }

    /// <summary>
    /// Resolves a dictionary entry of type code by its value and writes it into the scan head under
    /// the setFieldname prefix.
    /// </summary>
    private void GetIdNumberName(long tranId, string code, string value, string setFieldname)
    {
        // An empty value skips the database query entirely.
        if (string.IsNullOrEmpty(value))
            return;
        // Joins dictionary types to tenant dictionary data, matching the type code, a non-deleted
        // type and a data Value equal to the given number. Number takes the data row's Code and
        // Name takes its Value, so Name ends up equal to the value passed in.
        var first = Rep.Change<SysDictType>().AsQueryable()
            .LeftJoin<SysDictDataTenant>((t1, t2) => t1.Id == t2.DictTypeId).Where((t1, t2) => t1.Code == code && t1.IsDelete == false && t2.Value == value)
            .Select((t1, t2) => new { Id = t2.Id, Code = t2.Code, Value = t2.Value }).First();
        // When no row matches, the fields that are already in the scan head are kept.
        if (first == null)
            return;
        var idNumberName = new IdNumberName { Id = first.Id, Number = first.Code, Name = first.Value };
        var pdaLocalBillData = GetPdaData(tranId);
        // Keys are the prefix plus a suffix. "Expense" gives ExpenseId, ExpenseNumber and
        // ExpenseName, the same names the DestHead lookup mappings write.
        pdaLocalBillData.ScanHead[setFieldname + "Id"] = idNumberName.Id;
        pdaLocalBillData.ScanHead[setFieldname + "Number"] = idNumberName.Number;
        pdaLocalBillData.ScanHead[setFieldname + "Name"] = idNumberName.Name;
    }

    public override void RefreshShow(long tranId)
    {
        base.RefreshShow(tranId);
        var pdaLocalBillData = GetPdaData(tranId);
        // Each source head is shown as "SrcBillNo - EsSrcBillNo", for example "A001 - X9". The
        // list is empty when there are no heads.
        GetPdaShow(tranId).SourceBill = pdaLocalBillData.SourceHeads.Select(r => $"{r.SrcBillNo} - {r["EsSrcBillNo"]}").ToList();
    }

    /// <summary>
    /// Only adds validation; the object built by the base is returned unchanged.
    /// </summary>
    protected override StkAdjustment SetSubmitObj(long tranId, ILocalBillLinkParam linkParam, Dictionary<string, PdaLocalBillSummaryInfo> summaryDetails)
    {
        var stkAdjustJoin = base.SetSubmitObj(tranId, linkParam, summaryDetails);
        var pdaLocalBillData = GetPdaData(tranId);
        // Without source heads the asset category check is skipped.
        if (pdaLocalBillData.SourceHeads.Count > 0)
        {
            var sourceHead = pdaLocalBillData.SourceHeads[0];
            // Reads the first source head's destination bill type, not the scan head value. A
            // missing value becomes "" and never matches, and the comparison is exact.
            if ((sourceHead["destbilltype"]?.ToString() ?? "") == "QTCKD07_SYS")
            {
                // For this bill type, a blank asset category name stops submission with an
                // exception before the object is returned.
                if (string.IsNullOrEmpty(pdaLocalBillData.ScanHead["assetCategoryName"]?.ToString() ?? ""))
                    throw Oops.Bah("请选择资产出库类别");
            }
        }

        return stkAdjustJoin;
    }

    /// <summary>
    /// Column and link layout that the base model reads for the PDA screens. BillDetail is left
    /// null.
    /// </summary>
    public class PdaSchema : IPdaLocalBillSchema
    {
        public List<PdaLocalBillColumn>? BillDetail { get; set; }

        /// <summary>
        /// Lookup columns name a lookup model by LookupKey, such as DictAssetCategoryModel in this
        /// document, and copy its Id, Number and Name into scan head fields through LookupMappings.
        /// The bill type lookup is read-only, passes EntityName and Direction as properties, and
        /// maps only Number and Name.
        /// </summary>
        public List<PdaLocalBillColumn> DestHead { get; set; } =
        [
            new()
            {
                // Bound to ScanHead.Date, the value that BillDataInitialization fills with today's
                // date.
                Fieldname = "date",
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            },

            new()
            {
                Fieldname = "destBillTypeName",
                Caption = L.Text["单据类型"],
                Type = "lookup",
                Readonly = true,
                IsShow = true,
                Lookup = new PdaLocalBillLookup
                {
                    LookupKey = "BdAdjustmentBillTypeModel",
                    LookupDataKey = "ScanHead.DestBillType",
                    LookupMappings =
                    [
                        new PdaLookupMapping("DestBillType", "Number"),
                        new PdaLookupMapping("DestBillTypeName", "Name")
                    ],
                    Properties =
                    {
                        ["EntityName"] = "StkAdjustment",
                        ["Direction"] = "Decrease"
                    }
                }
            },
            new()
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
                    LookupMappings =
                    [
                        new PdaLookupMapping("DepartmentId", "Id"),
                        new PdaLookupMapping("DepartmentNumber", "Number"),
                        new PdaLookupMapping("DepartmentName", "Name")
                    ]
                }
            },
            new()
            {
                Fieldname = "outTypeName",
                Caption = L.Text["出库类型"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLocalBillLookup
                {
                    LookupKey = "DictOutTypeModel",
                    LookupDataKey = "ScanHead.OutType",
                    LookupMappings =
                    [
                        new PdaLookupMapping("OutTypeId", "Id"),
                        new PdaLookupMapping("OutTypeNumber", "Number"),
                        new PdaLookupMapping("OutTypeName", "Name")
                    ]
                }
            },
            new()
            {
                Fieldname = "expenseName",
                Caption = L.Text["费用项目"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLocalBillLookup
                {
                    LookupKey = "DictExpenseModel",
                    LookupDataKey = "ScanHead.Expense",
                    LookupMappings =
                    [
                        new PdaLookupMapping("ExpenseId", "Id"),
                        new PdaLookupMapping("ExpenseNumber", "Number"),
                        new PdaLookupMapping("ExpenseName", "Name")
                    ]
                }
            },
            new()
            {
                Fieldname = "contractProjectName",
                Caption = L.Text["合同项目名称"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLocalBillLookup
                {
                    LookupKey = "DictContractProjectModel",
                    LookupDataKey = "ScanHead.ContractProject",
                    LookupMappings =
                    [
                        new PdaLookupMapping("ContractProjectId", "Id"),
                        new PdaLookupMapping("ContractProjectNumber", "Number"),
                        new PdaLookupMapping("ContractProjectName", "Name")
                    ]
                }
            },
            new()
            {
                Fieldname = "projectName",
                Caption = L.Text["项目名称"],
                Type = "string",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.ProjectName"
            },
            new()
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
                    LookupMappings =
                    [
                        new PdaLookupMapping("CustomerId", "Id"),
                        new PdaLookupMapping("CustomerNumber", "Number"),
                        new PdaLookupMapping("CustomerName", "Name")
                    ]
                }
            },
            new()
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
                    LookupMappings =
                    [
                        new PdaLookupMapping("EmployeeId", "Id"),
                        new PdaLookupMapping("EmployeeNumber", "Number"),
                        new PdaLookupMapping("EmployeeName", "Name")
                    ]
                }
            },
            new()
            {
                Fieldname = "assetCategoryName",
                Caption = L.Text["资产出库类别"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLocalBillLookup
                {
                    LookupKey = "DictAssetCategoryModel",
                    LookupDataKey = "ScanHead.AssetCategory",
                    LookupMappings =
                    [
                        new PdaLookupMapping("AssetCategoryId", "Id"),
                        new PdaLookupMapping("AssetCategoryNumber", "Number"),
                        new PdaLookupMapping("AssetCategoryName", "Name")
                    ]
                }
            }
        ];

        /// <summary>
        /// Barcode list columns. Only scanQty is editable, and it is bound to ScanQty. The id
        /// column is hidden, and the barcode's own quantity is shown beside it as qty.
        /// </summary>
        public List<PdaLocalBillColumn> Barcode { get; set; } =
        [
            new()
            {
                Fieldname = "id",
                Caption = L.Text["条形码内码"],
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new()
            {
                Fieldname = "barcode",
                Caption = L.Text["条形码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "material.Number",
                Caption = L.Text["物料代码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "material.Name",
                Caption = L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "batchNo",
                Caption = L.Text["批号"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "produceDate",
                Caption = L.Text["生产日期"],
                Type = "date",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "whAreaName",
                Caption = L.Text["库区名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "whLocName",
                Caption = L.Text["库位名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "destWhAreaName",
                Caption = L.Text["调入库区名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "destWhLocName",
                Caption = L.Text["调入库位名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "scanQty",
                Caption = L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanQty"
            },
            new()
            {
                Fieldname = "qty",
                Caption = L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            }
        ];

        /// <summary>
        /// Source and destination are both StkAdjustment, which is what the model's Key repeats.
        /// </summary>
        public PdaBillLink BillLink { get; set; } = new()
        {
            SourceKey = "StkAdjustment",
            SourceTitle = "库存调整单",
            DestKey = "StkAdjustment",
            DestTitle = L.Text["库存调整单"],
            Rob = 1
        };
    }

    /// <summary>
    /// Holder used only inside GetIdNumberName to carry the matched entry before it is written to
    /// the scan head.
    /// </summary>
    private class IdNumberName
    {
        public long Id { get; set; }

        public string Number { get; set; }

        public string Name { get; set; }
    }
}
