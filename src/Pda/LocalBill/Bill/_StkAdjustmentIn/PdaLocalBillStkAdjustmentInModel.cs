/*
 * Configures an inbound stock-adjustment bill for the PDA local-bill framework by extending the
 * general stock adjustment model. A per-instance schema describes the header fields, the barcode
 * scan grid and the link to the destination StkAdjustment bill. Bill parameters allow scanning
 * beyond the source items and quantities. Initialization fills the storage type and inventory
 * direction select columns from system dictionary entries, and BillDataInitialization seeds each
 * transaction's header with today's date and a GENERAL direction before refreshing the display.
 * Both overrides call the base first, so the base setup runs before these values are applied.
 */
using Lanvirex.Application.Bd.Model;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Furion.Localization;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkAdjustmentIn
{
    /// <summary>
    /// Reuses the parent stock adjustment model's behaviour and changes only the key, the
    /// configuration and the two initialization hooks.
    /// </summary>
    public class PdaLocalBillStkAdjustmentInModel : _StkAdjustment.PdaLocalBillStkAdjustmentModel
    {
        /// <summary>
        /// Identifies this bill model, and differs from the parent's key, so the inbound variant
        /// can be told apart from the general adjustment.
        /// </summary>
        public override string Key => "_StkAdjustmentIn";

        /// <summary>
        /// Passes the service provider straight to the base, which owns dependency resolution such
        /// as Rep.
        /// </summary>
        public PdaLocalBillStkAdjustmentInModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Property initializers run per instance, so each model object gets its own PdaSchema and
        /// column lists, and Initialization's option edits affect only this instance. The PdaSchema
        /// initializer is empty, so every column comes from PdaSchema's own property defaults. Both
        /// over-source flags are true, so scans are not capped by the source bill's items or
        /// quantities.
        /// </summary>
        public override PdaLocalBillModelConfig Config { get; set; } = new()
        {
            //添加单据格式
            BillSchema = new PdaSchema()
            {
            },
            BillParams = new()
            {
                IsOverSourceItem = true,
                IsOverSourceQty = true,
                FirstStockType = FirstStockType.Select,
            }
        };

        /// <summary>
        /// 单据数据初始化
        /// </summary>
        public override void BillDataInitialization(IPdaData pdaData)
        {
            // Runs the parent's setup first, so the header values below override any the base may
            // set for the same fields.
            base.BillDataInitialization(pdaData);
            // Fetches the transaction's bill data by id; its TranId is used as the key for the
            // header writes that follow.
            var data = GetPdaData(pdaData.TranId);
            // DateTime.Now.Date strips the time of day, so a bill opened at 14:35 gets midnight of
            // the same day as its header date.
            SetScanHeadValue(data.TranId, "date", DateTime.Now.Date);
            // Preselects the GENERAL entry in the inventoryDirection select. That field's options
            // come from the InventoryDirection dictionary loaded in Initialization.
            SetScanHeadValue(data.TranId, "inventoryDirection", "GENERAL");

            // Pushes the header values just set to the display, so the user sees the defaults
            // without a further action.
            RefreshShow(pdaData.TranId);
        }

        /// <summary>
        /// 获取汇总表信息
        /// </summary>
        public override void Initialization()
        {
            // Base initialization runs before the schema options are replaced below.
            base.Initialization();
            // Joins each dictionary type to its data rows and keeps only the type whose Code is
            // StorageType; the query is not run until ToList.
            var entityType = Rep.Change<SysDictType>()
                    .AsQueryable()
                    .LeftJoin<SysDictData>((t1, t2) => t1.Id == t2.DictTypeId)
                    .Where((t1, t2) =>t1.Code == "StorageType")
                ;
            // Runs the query and keeps only each entry's display label and stored value.
            var dictTypeList = entityType.Select((t1, t2) => new { Label = t2.Label,Value = t2.Value  }).ToList();

            // First throws if no header column is named storageType, so renaming that column in
            // DestHead breaks Initialization; the match is case-sensitive.
            var value = Config.BillSchema.DestHead.First(r => r.Fieldname == "storageType");
            // Assigning a new list replaces earlier options instead of appending, so running
            // Initialization again does not duplicate entries.
            value.Options = new();
            // Each dictionary entry becomes one option in query order; for example, two
            // StorageType entries yield two options, with Value stored and Label shown.
            foreach (var type in dictTypeList)
            {
                // The stored value goes first and the label second, matching the Value and Label
                // projection above.
                value.Options.Add(new PdaColumnOption(type.Value, type.Label));
            }
            // Same join as above, this time for the InventoryDirection dictionary type.
            var entityDirectionType = Rep.Change<SysDictType>()
                    .AsQueryable()
                    .LeftJoin<SysDictData>((t1, t2) => t1.Id == t2.DictTypeId)
                    .Where((t1, t2) => t1.Code == "InventoryDirection")
                ;
            // Loads the direction entries as label and value pairs.
            var directionTypeList = entityDirectionType.Select((t1, t2) => new { Label = t2.Label, Value = t2.Value }).ToList();
            // Looks up the inventoryDirection header column; like storageType, it must exist in
            // DestHead or First throws.
            var value2 = Config.BillSchema.DestHead.First(r => r.Fieldname == "inventoryDirection");
            // Clears any earlier options so the list mirrors the current dictionary contents.
            value2.Options = new();
            // These options should include the GENERAL value that BillDataInitialization
            // preselects.
            foreach (var type in directionTypeList)
            {
                // Adds each direction entry, value first and label second.
                value2.Options.Add(new PdaColumnOption(type.Value, type.Label));
            }
        }

        /// <summary>
        /// 单据格式
        /// </summary>
        public class PdaSchema : IPdaLocalBillSchema
        {
            /// <summary>
            /// 明细列
            /// </summary>
            public List<PdaLocalBillColumn> BillDetail { get; set; }

            /// <summary>
            /// 汇总表列
            /// </summary>
            public List<PdaLocalBillColumn> DestHead { get; set; } = new()
            {
                new()
                {
                    // Header columns appear in list order. The lookup columns copy Id, Number and
                    // Name from the chosen record into ScanHead fields with matching prefixes. The
                    // bill type lookup passes EntityName StkAdjustment and Direction Increase to
                    // its popup model. The two select columns start with no options until
                    // Initialization fills them. BillDetail has no initializer and stays null
                    // unless set elsewhere.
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
                    Readonly = false,
                    IsShow = true,
                    Lookup = new()
                    {
                        //弹出的模型
                        LookupKey = nameof(BdAdjustmentBillTypeModel),
                        //模型返回的数据，对应的Key
                        LookupDataKey = nameof(PdaLocalBillData.ScanHead) + "." + "DestBillType",
                        //模型返回的数据，对应模型弹窗对应的列名称
                        LookupMappings = new()
                        {
                            new("DestBillType", "Number"),
                            new("DestBillTypeName", "Name"),
                        },
                        Properties =
                        {
                            ["EntityName"] = "StkAdjustment",
                            ["Direction"] = "Increase"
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
                    Lookup = new()
                    {
                        //弹出的模型
                        LookupKey = nameof(BdDepartmentModel),
                        //模型返回的数据，对应的Key
                        LookupDataKey = nameof(PdaLocalBillData.ScanHead) + "." + "Department",
                        //模型返回的数据，对应模型弹窗对应的列名称
                        LookupMappings = new()
                        {
                            new("DepartmentId", "Id"),
                            new("DepartmentNumber", "Number"),
                            new("DepartmentName", "Name"),
                        }
                    }
                },
                new()
                {
                    Fieldname = "supplierName",
                    Caption = L.Text["供应商"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new()
                    {
                        //弹出的模型
                        LookupKey = nameof(BdSupplierModel),
                        //模型返回的数据，对应的Key
                        LookupDataKey = nameof(PdaLocalBillData.ScanHead) + "." + "Supplier",
                        //模型返回的数据，对应模型弹窗对应的列名称
                        LookupMappings = new()
                        {
                            new("SupplierId", "Id"),
                            new("SupplierNumber", "Number"),
                            new("SupplierName", "Name"),
                        }
                    }
                },
                new()
                {
                    Fieldname = "newDepartmentName",
                    Caption = L.Text["新备货部门"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new()
                    {
                        //弹出的模型
                        LookupKey = nameof(BdDepartmentModel),
                        //模型返回的数据，对应的Key
                        LookupDataKey = nameof(PdaLocalBillData.ScanHead) + "." + "NewDepartment",
                        //模型返回的数据，对应模型弹窗对应的列名称
                        LookupMappings = new()
                        {
                            new("NewDepartmentId", "Id"),
                            new("NewDepartmentNumber", "Number"),
                            new("NewDepartmentName", "Name"),
                        }
                    }
                },
                new()
                {
                    Fieldname = "storageType",
                    Caption = L.Text["入库类型"],
                    Type = "select",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.StorageType"
                },
                new()
                {
                    Fieldname = "inventoryDirection",
                    Caption = L.Text["库存方向"],
                    Type = "select",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.InventoryDirection"
                }
            };

            /// <summary>
            /// 条码扫描列
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; set; } = new()
            {
                new()
                {
                    // Columns for each scanned barcode row: scanQty is the only editable column
                    // and binds to ScanQty, and the id column is hidden. Qty shows the barcode's
                    // own quantity beside the scanned amount. The empty source key and title in
                    // BillLink below mean no source bill is configured, while the destination is
                    // the StkAdjustment bill.
                    Fieldname = "id",
                    Caption = L.Text["条形码内码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = false,
                    Lookup = null,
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
                    Lookup = null,
                }
            };

            /// <summary>
            /// 单据链接配置
            /// </summary>
            public PdaBillLink BillLink { get; set; } = new()
            {
                SourceKey = "",
                SourceTitle = "",
                DestKey = "StkAdjustment",
                DestTitle = L.Text["库存调整单"],
                Rob = 1
            };
        }
    }
}
