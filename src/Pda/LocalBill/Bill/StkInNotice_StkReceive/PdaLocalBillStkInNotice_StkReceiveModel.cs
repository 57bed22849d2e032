/*
 * Sets up a handheld-terminal local bill that receives goods from a receiving notice (StkInNotice)
 * into a receipt (StkReceive), with a single source and a warehouse the user selects. On
 * initialization the scan head's date is set to today and the display is refreshed. A scan runs
 * the configured barcode operations in order until one sets IsResult. If none does, the raw string
 * is parsed as five comma-separated fields, a matching barcode record is reused or a new one is
 * built, and the operations run again on that record's code. The nested PdaSchema defines the head
 * fields, detail columns and source-to-destination link the client renders.
 */
using Lanvirex.Application.Bd.Model;
using Furion.FriendlyException;
using Furion.Localization;
using System.Collections.Generic;
using Mapster;

using System.Threading.Tasks;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Yitter.IdGenerator;
using SqlSugar;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using System;
using Admin.NET.Core;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkReceive
{
    /// <summary>
    /// The four type arguments tie the generic local-bill model to the notice and receipt headers
    /// and their entry types, and Key identifies this model.
    /// </summary>
    public class PdaLocalBillStkInNotice_StkReceiveModel : PdaLocalBillModel<StkInNotice, StkReceive, StkInNoticeEntry, StkReceiveEntry>
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        public override string Key { get; } = "StkInNotice_StkReceive";

        /// <summary>
        /// BillSchema points at the nested PdaSchema below. ScanBarcodeOperations is not assigned
        /// here, so ScanBarcode iterates whatever list PdaLocalBillModelParams provides by default.
        /// </summary>
        public override PdaLocalBillModelConfig Config { get; set; } = new PdaLocalBillModelConfig
        {
            BillSchema = new PdaSchema(),
            BillParams = new PdaLocalBillModelParams
            {
                IsMultiSource = false,
                FirstStockType = Application.Pda.Enum.FirstStockType.Select
            }
        };

        public PdaLocalBillStkInNotice_StkReceiveModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override void BillDataInitialization(IPdaData pdaData)
        {
            // Base setup runs first, and the head date is written after it. DateTime.Now.Date
            // keeps today's local date with the time cut to midnight.
            base.BillDataInitialization(pdaData);
            var pdaLocalBillData = GetPdaData(pdaData.TranId);
            SetScanHeadValue(pdaLocalBillData.TranId, "date", DateTime.Now.Date);
            RefreshShow(pdaData.TranId);
        }

        public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
        {
            // Each lookup row uses the Id as its string key and "BillNo[EsBillNo]" as the title,
            // for example "N01[E9]". The subtitle is the date as yyyy-MM-dd, or null when Date is
            // null.
            return await base.QueryBillList(input, t => new PdaLookupOutput
            {
                Key = t.Id + "",
                Title = t.BillNo + "[" + t.EsBillNo + "]",
                SubTitle = t.Date?.ToString("yyyy-MM-dd")
            });
        }

        public override Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext)
        {
            // Scans are refused until a warehouse location is chosen, so every barcode handled
            // below already has a target location.
            var data = GetPdaData(tranId);
            //判断是否已经选择了仓库
            if (data.StockInfo.WhLocId == null)
            {
                throw Oops.Bah("请先选择仓库");
            }
            // The operations fill Barcodes and set IsResult. Both start empty or false, so an
            // untouched args object means the barcode was not recognised.
            var scanArgs = new PdaLocalBillScanBarcodeArgs
            {
                TranId = tranId,
                Key = this.Key,
                BarcodeString = barcode,
                Barcodes = new List<BdBarcode>(),
                IsResult = false,
                IsRepeat = isRepeat,
                Ext = ext,
            };
            //执行扫码处理
            foreach (var item in Config.BillParams.ScanBarcodeOperations)
            {
                // The check comes before each operation, so the first operation that sets IsResult
                // wins and the rest are skipped.
                if (scanArgs.IsResult)
                {
                    break;
                }
                item.Operation(scanArgs);
            }
            if (!scanArgs.IsResult)
            {
                //未能成功获取条码信息，需要创建条码返回
                string createBarcode = CreateBdBarcode(tranId, barcode).GetAwaiter().GetResult();
                // The second pass scans only the first comma field returned by CreateBdBarcode,
                // not the whole raw string. It uses fresh args so nothing from the failed first
                // pass carries over.
                var scanArgs2 = new PdaLocalBillScanBarcodeArgs
                {
                    TranId = tranId,
                    Key = this.Key,
                    BarcodeString = createBarcode,
                    Barcodes = new List<BdBarcode>(),
                    IsResult = false,
                    IsRepeat = isRepeat,
                    Ext = ext,
                };
                //执行扫码处理
                foreach (var item in Config.BillParams.ScanBarcodeOperations)
                {
                    if (scanArgs2.IsResult)
                    {
                        break;
                    }
                    item.Operation(scanArgs2);
                }
                // The error quotes the original scanned string, not the code extracted from it.
                if (!scanArgs2.IsResult)
                {
                    //未能成功获取条码信息
                    throw Oops.Bah(PdaErrorCode.Pda1013, barcode);
                }
            }
            //刷新显示
            RefreshShow(tranId);
            // All work above finishes synchronously, so a completed task is returned.
            return Task.CompletedTask;
        }

        /// <summary>
        /// 根据传入条码创建新的条码
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        private async Task<string> CreateBdBarcode(long tranId, string barcode)
        {
            //先进行规则解析
            var info = barcode.Split(',');
            // The fields are read by position: 0 is the unique code, 1 is the material number, 2
            // is the batch, 3 is the produce date and 4 is the quantity. Any other count,
            // including a string without commas, is rejected.
            if (info.Length != 5)
            {
                //必须是5组数据
                throw Oops.Bah(PdaErrorCode.Pda1013, barcode);
            }
            // Only the first field is checked for emptiness here. Empty material, quantity or date
            // fields fail later, in the lookup or the conversions.
            if (string.IsNullOrEmpty(info[0]))
            {
                //唯一标识为空
                throw Oops.Bah("唯一码不存在");
            }

            //物料
            var bdMaterial = await Rep.Change<BdMaterial>().AsQueryable().Where(t => t.Number == info[1]).FirstAsync();
            // The material must exist before the barcode is checked, so an unknown material is
            // reported even when the code is already registered.
            if (bdMaterial == null)
            {
                //物料不存在
                throw Oops.Bah("物料不存在");
            }
            // The lookup is by the unique code alone.
            var bdBarcode = await Rep.Change<BdBarcode>().AsQueryable().Where(t => t.Barcode == info[0]).FirstAsync();
            // An existing record is reused only if its material matches and its batch equals field
            // 2 for batch-managed materials, or equals "" otherwise. Quantity and produce date are
            // not compared, so a rescan with a different quantity still returns the stored code.
            if (bdBarcode != null)
            {
                //条码已存在，校验传输的条码信息与数据库是否一致
                if (bdBarcode.MaterialId == bdMaterial.Id && bdBarcode.BatchNo == (bdMaterial.IsBatchManage ? info[2] : ""))
                {
                    //没啥问题，直接返回
                    return bdBarcode.Barcode;
                }
                else
                {
                    // A code already bound to another material or batch is never overwritten.
                    throw Oops.Bah("条码已存在，并且数据不一致");
                }
            }
            //新建一个条码返回
            bdBarcode = new()
            {
                Id = YitIdHelper.NextId(),
                Material = bdMaterial,
                MaterialId = bdMaterial.Id,
                UnitId = bdMaterial.UnitId,
                OwnerId = 0,
                Qty = Convert.ToDecimal(info[4]),    //数量
                BatchNo = bdMaterial.IsBatchManage ? info[2] : "",  //要求批号，批号才赋值
                ProduceDate = bdMaterial.IsKfPeriod ? Convert.ToDateTime(info[3]) : null,
                Status = BdBarcodeStatus.Standby,
                FuncKey = "stkInNotice",
                Barcode = info[0],
            };
            // The new record is Standby with OwnerId 0. Its batch is set only for batch-managed
            // materials and its produce date only when IsKfPeriod is true. Convert.ToDecimal and
            // Convert.ToDateTime use the current culture and throw FormatException on unparseable
            // text before BuildAsync is reached. IsStrictControlMadeQty is false for this build.
            await ServiceProvider.GetService<BdBarcodeService>().BuildAsync(new BdBarcodeBuildInput
            {
                Barcodes = new List<BdBarcode>(1) { bdBarcode },
                IsStrictControlMadeQty = false
            });
            // The returned code equals the stored Barcode, so the second scan pass can find the
            // new record.
            return info[0];
        }

        /// <summary>
        /// Column and link definitions the client uses to render the bill. BillDetail has no
        /// initializer and stays null unless set. BillLink names StkInNotice as the source and
        /// StkReceive as the destination, with Rob set to 1.
        /// </summary>
        public class PdaSchema : IPdaLocalBillSchema, IPdaSchema
        {
            /// <summary>
            /// 单据Head单元格信息
            /// </summary>
            public List<PdaLocalBillColumn> BillDetail { get; set; }

            /// <summary>
            /// 扫描表头显示的字段
            /// 这里配置的字段，配合HeadFieldName属性的配置，可以在BillShow和ScanShow扫描单据头显示的对应字段
            /// </summary>
            public List<PdaLocalBillColumn> DestHead { get; set; } = new List<PdaLocalBillColumn>
            {
                new PdaLocalBillColumn
                {
                    // Fieldname "date" is the key BillDataInitialization writes through
                    // SetScanHeadValue. The supplier column is an editable lookup on
                    // BdSupplierModel whose mappings pair SupplierId, SupplierNumber and
                    // SupplierName with the lookup's Id, Number and Name.
                    Fieldname = "date",
                    Caption = L.Text["日期"],
                    Type = "date",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.Date"
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "supplierName",
                    Caption = L.Text["供应商"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLocalBillLookup
                    {
                        LookupKey=nameof(BdSupplierModel),
                        LookupDataKey="ScanHead.Supplier",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new PdaLookupMapping("SupplierId","Id"),
                            new PdaLookupMapping("SupplierNumber","Number"),
                            new PdaLookupMapping("SupplierName","Name")
                        }
                    }
                }
            };

            /// <summary>
            /// 扫描明细显示的字段
            /// 这里配置的字段，配合FieldName属性的配置，可以在BillShow和ScanShow扫描单据体显示的对应字段
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; set; } = new List<PdaLocalBillColumn>
            {
                new ()
                {
                    // The id column is hidden and read-only. Among the detail columns, only
                    // scanQty is editable and bound to ScanQty, while qty shows the barcode's own
                    // quantity read-only beside it.
                    Fieldname = "id",
                    Caption = L.Text["条形码内码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = false,
                    Lookup = null,
                },
                new ()
                {
                    Fieldname = "barcode",
                    Caption = L.Text["条形码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new ()
                {
                    Fieldname = "material.Number",
                    Caption = L.Text["物料代码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new ()
                {
                    Fieldname = "material.Name",
                    Caption = L.Text["物料名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new ()
                {
                    Fieldname = "whAreaName",
                    Caption = L.Text["库区名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new ()
                {
                    Fieldname = "whLocName",
                    Caption = L.Text["仓位名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new ()
                {
                    Fieldname = "scanQty",
                    Caption = L.Text["数量"],
                    Type = "number",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey="ScanQty"
                },
                new ()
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
            /// 单据关联关系
            /// </summary>
            public PdaBillLink BillLink { get; set; } = new PdaBillLink
            {
                SourceKey = "StkInNotice",
                SourceTitle = L.Text["收料通知单"],
                DestKey = "StkReceive",
                DestTitle = L.Text["收货单"],
                Rob = 1
            };
        }
    }
}
