/*
 * Drives a handheld palletizing workflow: the operator picks a mode (load boxes onto a pallet or
 * take them off), chooses whether a new pallet code is generated, and sets a code rule, print
 * template and pallet quantity. The operator then scans box codes, which are checked and collected
 * in the per-transaction PdaPalletData. SelectFieldData and ScanBarcode change that data and then
 * call RefreshShow to copy it into the PdaPalletShow sent back to the device. Submit creates a
 * pallet when needed, binds the collected boxes to it inside a unit of work, and saves the data as
 * the user's config. BillDataInitialization reads that config back to restore mode, new-code flag
 * and bill cells for the next transaction.
 */
using Admin.NET.Core;
using AngleSharp.Common;
using Furion.FriendlyException;
using Furion.Localization;
using Magicodes.ExporterAndImporter.Core.Extension;
using Lanvirex.Application.Dto;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Model;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.Pallet.Dto;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Service.Pda.Bill.Model;
using Lanvirex.Application.Service.Pda.SplitBarcode.Dto;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;
using System.Linq.Expressions;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using Yitter.IdGenerator;
using Furion.DataEncryption;
using Lanvirex.Application.Pda.Barcode;
using Lanvirex.Application.Pda.Barcode.Dto;
using AngleSharp.Text;
using System.Linq;

namespace Lanvirex.Application.Pda.Pallet
{
    public class PdaPalletModel : PdaModelBillBase<PdaPalletShow, PdaPalletData>
    {
        public override string Key { get; } = "Palletize";
        #region 服务
        /// <summary>
        /// Resolved from ServiceProvider on every access rather than cached; Submit resolves the
        /// same service again into a local variable.
        /// </summary>
        private BarPackageService PalletService => App.GetService<BarPackageService>(ServiceProvider);

        private BdBarcodeService BarcodeService => App.GetService<BdBarcodeService>(ServiceProvider);

        /// <summary>
        /// Used only as an entry point to other tables through Change&lt;T&gt;() in Initialization.
        /// </summary>
        private SqlSugarRepository<BarBarcode> BarcodeRep => App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);
        #endregion



        /// <summary>
        /// 其它单据模型约束
        /// </summary>
        public override IPdaSchema BillSchema { get; } = new PdaPalletExSchema();

        /// <summary>
        /// Defines the three editable bill cells shown on the device. codeRule and template start
        /// with empty option lists that Initialization fills, while qty is a free number entry. The
        /// Fieldname values match the keys SelectFieldData stores into BillCells.
        /// </summary>
        public class PdaPalletExSchema : IPdaSchema
        {
            public List<PdaColumn> BillCells { get; } = new List<PdaColumn>() {
                    new PdaColumn(){ Fieldname="codeRule",
                        Caption=(string)L.Text["托码生成规则"],
                        Type="select",
                        Readonly=false,
                        IsShow=true,
                        Lookup=null,
                        Options=new (),
                        FieldDataKey="codeRule"
                    },

                    new PdaColumn(){ Fieldname="template",
                        Caption=(string)L.Text["选择打印模板"] ,
                        Type="select",
                        Readonly=false,
                        IsShow=true,
                        Lookup=null,
                        Options=new (),
                        FieldDataKey="template"
                    },

                      new PdaColumn(){ Fieldname="qty",
                        Caption=(string)L.Text["装托数量"],
                        Type="number",
                        Readonly=false,
                        IsShow=true,
                        FieldDataKey="qty"
                    },
                };

        }

        /// <summary>
        /// Shape persisted per user by Submit and read back by BillDataInitialization; it wraps the
        /// whole PdaPalletData, though only IsNew, Status and BillCells are restored from it.
        /// </summary>
        public class PdaPalletExModelUserConfig : IModelUserConfig
        {
            public PdaPalletData Data = new PdaPalletData();
        }


        public PdaPalletModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {

        }

        /// <summary>
        /// Fills the two select cells from the database: enabled code rules whose entity is
        /// BarPackage, and report templates whose FuncKey is bdBarcode, each added as an (Id, Name)
        /// option.
        /// </summary>
        public override void Initialization()
        {
            var schema = (PdaPalletExSchema)BillSchema;
            //条码生成规则
            var codeRule = BarcodeRep.Change<SysCodeRule>()
                .GetList(u => u.EntityName == nameof(BarPackage) && u.IsForbid == false);
            var codeRuleCell = schema.BillCells.Find(r => r.Fieldname == "codeRule");
            // Cleared before refilling so that running initialization again does not duplicate
            // options.
            codeRuleCell.Options.Clear();
            codeRule.ForEach(r =>
            {
                codeRuleCell.Options.Add(new(r.Id.ToString(), r.Name));
            });


            //默认打印模板值
            var templates = BarcodeRep.Change<SysReportTemplate>()
                .GetList(u => u.FuncKey == "bdBarcode");
            var templateCell = schema.BillCells.Find(r => r.Fieldname == "template");
            templateCell.Options.Clear();
            templates.ForEach(r =>
            {
                templateCell.Options.Add(new(r.Id.ToString(), r.Name));
            });
        }

        //刷新返回工位
        public override void RefreshShow(long tranId)
        {
            var data = GetPdaData(tranId);
            var pdaShow = GetPdaShow(tranId);

            pdaShow.IsNew = data.IsNew;
            pdaShow.Qty = data.Qty;
            // Status goes to the device as a string code: In becomes "1", Out becomes "2", and any
            // other value becomes "0". The codes "1" and "2" are the values SelectFieldDataStatus
            // accepts back.
            pdaShow.Status = data.Status==PdaPalletStatus.In?"1": data.Status == PdaPalletStatus.Out?"2":"0";
            // Stays null until a pallet is scanned in ScanBarcode or created by Submit.
            pdaShow.PalletNo = data.Pallet?.PackageBarcode;
            pdaShow.Packages.Clear();
            data.Barcodes.ForEach(r =>
            {
                // Each collected box becomes one row carrying its Id, which is the value
                // DelBarcode expects; the quantity is fixed at 1 per box.
                pdaShow.Packages.Add(new PdaPalletDataPackageInfo { PackageId = r.Id, Title = r.PackageBarcode, Qty = 1 });
            });

            
            //数据区
            pdaShow.BillCells.Clear();
            // Rebuilt after clearing, so the view mirrors the data's current cells exactly.
            foreach (var item in data.BillCells)
            {
                pdaShow.BillCells.Add(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Restores the previous session's mode, new-code flag and bill cells, then refreshes the
        /// view. Barcodes and Pallet are not copied, so a transaction starts with an empty box list
        /// and no pallet.
        /// </summary>
        public override void BillDataInitialization(IPdaData pdaData)
        {
            var data = GetPdaData(pdaData.TranId);
            var lastData = GetUserConfig<PdaPalletExModelUserConfig>().Result;
            if (lastData != null)
            {
                //是否已经新码
                data.IsNew = lastData.Data.IsNew;
                data.Status = lastData.Data.Status;
                data.BillCells.Clear();
                foreach (var item in lastData.Data.BillCells)
                {
                    data.BillCells.Add(item.Key, item.Value);
                }

            }
            RefreshShow(pdaData.TranId);
        }

        

     


        #region SelectFieldData
        /// <summary>
        /// "1" selects loading (In) and forces IsNew true. "2" selects removal (Out) and forces
        /// IsNew false, so the first scan in Out mode is read as an existing pallet code. Any other
        /// value throws.
        /// </summary>
        private Task SelectFieldDataStatus(long tranId, string fieldValue)
        {
            var pdaData = GetPdaData(tranId);
            switch (fieldValue)
            {
                case "1":
                    pdaData.Status = PdaPalletStatus.In;
                    //设置托盘码是否新码
                    pdaData.IsNew = true;
                    
                    break;

                case "2":
                    pdaData.Status = PdaPalletStatus.Out;

                    pdaData.IsNew = false;

                    break;
                default:
                    throw new NotImplementedException();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Changing the new-code flag is refused once boxes are collected or a pallet is loaded,
        /// because both were gathered under the earlier choice. The value must parse as a bool,
        /// meaning "true" or "false" in any letter case.
        /// </summary>
        private Task SelectFieldDataIsNew(long tranId, string fieldValue)
        {
            var pdaData = GetPdaData(tranId);
            if (pdaData.Barcodes.Count > 0)
            {
                throw Oops.Bah(PdaErrorCode.Pda1039);
            }
            if (pdaData.Pallet != null)
            {
                throw Oops.Bah(PdaErrorCode.Pda1042);
            }

            if (!bool.TryParse(fieldValue, out var isNew))
            {
                throw Oops.Bah(PdaErrorCode.Pda1038);
            }

            pdaData.IsNew = isNew;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Removes one collected box by its Id. long.Parse throws on non-numeric input, and an Id
        /// not in the list raises BarBarcode1008. ScanBarcode also calls this in Out mode.
        /// </summary>
        private Task SelectFieldDataDelBarcode(long tranId, string fieldValue)
        {
            var pdaData = GetPdaData(tranId);

            var barcodeId = long.Parse(fieldValue);
            var barcode = pdaData.Barcodes.FirstOrDefault(r => r.Id == barcodeId) ?? throw Oops.Bah(BarErrorCode.BarBarcode1008);
            //从列表中删除
            pdaData.Barcodes.Remove(barcode);
            return Task.CompletedTask;
        }
        #endregion

        /// <summary>
        /// Handles one scan, whose meaning depends on state. When an existing pallet is expected
        /// (IsNew false) and none is loaded yet, the scan is read as the pallet code. Otherwise, In
        /// mode adds the scanned box to the list and Out mode removes it.
        /// </summary>
        public override async Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext)
        {
            
            var pdaData = GetPdaData(tranId);

            // The pallet quantity must be set before any scan, even a pallet-code scan;
            // Convert.ToDecimal throws if the cell is not numeric.
            if (!pdaData.BillCells.ContainsKey("qty") || string.IsNullOrEmpty(pdaData.BillCells["qty"]))
            {
                throw Oops.Bah("请输入装托数量");
            }
            var qty = Convert.ToDecimal(pdaData.BillCells["qty"]);

            // In either mode, with IsNew false the first scan must be the pallet code, and later
            // scans are box codes.
            if (pdaData.IsNew == false && pdaData.Pallet==null)
            {
                var Pallet = await PalletService.GetPackageByPackageBarcode(new GetPackageByPackageBarcodeInput()
                {
                    PackageBarcode = barcode
                });

                if (Pallet == null)
                {
                    throw Oops.Bah(BarErrorCode.BarPackage1005, barcode);
                }

                pdaData.Pallet = Pallet;

                // Children are found through ParentPackageId, so the list starts with the pallet's
                // current non-deleted boxes; Out scans then remove from this list.
                var packages = await Rep.Change<BarPackage>().GetListAsync(r => r.ParentPackageId == Pallet.Id && !r.IsDelete);
                foreach (var package in packages)
                {
                    pdaData.Barcodes.Add(package);
                }
            }
            else
            {
                if (pdaData.Status == PdaPalletStatus.In)
                {
                    // Checked before the lookup: with qty 3 and three boxes already listed, 3+1 >
                    // 3 rejects the fourth scan.
                    if (pdaData.Barcodes?.Count()+1 > qty)
                    {
                        throw Oops.Bah("不允许超出装托数量");
                    }
                    var package = await Rep.Change<BarPackage>().GetFirstAsync(f=>f.PackageBarcode == barcode);
                    if (package == null)
                    {
                        throw Oops.Bah(BarErrorCode.BarPackage1005, barcode);
                    }

                    // A nonzero ParentPackageId means the box already sits on a pallet and must be
                    // taken off it first.
                    if (package.ParentPackageId!=0)
                    {
                        throw Oops.Bah("箱码已装托不允许扫入本托，需要先拆托才可以装入本托");
                    }

                    // Any item barcode inside this box marked NG blocks the whole box.
                    if ((await Rep.Change<BdBarcode>().AsQueryable().Where(f => f.ParentPackageId == package.Id).ToListAsync()).Any(f => f.OkNg == "NG"))
                    {
                        throw Oops.Bah("NG条码 不允许扫入");
                    }
                    //托库存物料是否混装
                    if (pdaData.Barcodes != null && pdaData.Barcodes.Count > 0)
                    {
                        // Mixed-product check, run only when at least one box is already listed.
                        // It gathers the Ids of the listed boxes plus the scanned one, then counts
                        // distinct MaterialId over item barcodes whose ParentPackageId is among
                        // them; more than one material rejects the scan.
                        var packageBarcodes = pdaData.Barcodes.Select(x => x.PackageBarcode).ToList();
                        var packageIds = await Rep.Change<BarPackage>().AsQueryable()
                            .Where(f => packageBarcodes.Contains(f.PackageBarcode) || f.PackageBarcode == barcode).Select(x => x.Id).ToListAsync();
                        if (Rep.Change<BdBarcode>().AsQueryable().Where(f => f.ParentPackageId != null && packageIds.Contains((long)f.ParentPackageId)).Select(x => x.MaterialId).Distinct().Count() > 1)
                        {
                            throw Oops.Bah("不同产品不允许混装");

                        }

                    }
                    // Rejects a second scan of a box already in the list.
                    if (pdaData.Barcodes.Exists(r => r.Id == package.Id))
                    {
                        throw Oops.Bah(BarErrorCode.BarBarcode1006);
                    }

                    pdaData.Barcodes.Add(package);
                }
                // Out mode only removes the box from the in-memory list; no database call is made
                // here.
                if (pdaData.Status == PdaPalletStatus.Out)
                {
                    var package = pdaData.Barcodes.FirstOrDefault(r => r.PackageBarcode == barcode);
                    if (package == null)
                    {
                        throw Oops.Bah(BarErrorCode.BarBarcode1005, barcode);
                    }
                    await SelectFieldDataDelBarcode(tranId, package.Id.ToString());
                }

                
            }


            RefreshShow(tranId);
        }

        public override Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
        {
            throw new NotImplementedException();
        }

        public override Task SelectLookupData(long tranId, string lookupKey, string valueKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Routes a device field change: Status, IsNew and DelBarcode go to their handlers, the
        /// three bill cells are stored verbatim under their key, and unknown keys are ignored. The
        /// view is refreshed unless a handler throws.
        /// </summary>
        public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            switch (fieldKey)
            {
                case "Status":
                    await SelectFieldDataStatus(tranId, fieldValue);
                    break;
                case "IsNew":
                    await SelectFieldDataIsNew(tranId, fieldValue);
                    break;
                case "DelBarcode":
                    await SelectFieldDataDelBarcode(tranId, fieldValue);
                    break;
                case "codeRule":
                case "template":
                case "qty":
                    // The indexer adds or overwrites, so choosing a value again replaces the old
                    // one.
                    GetPdaData(tranId).BillCells[fieldKey]=fieldValue;
                    break;
                default:
                    break;
            }
            RefreshShow(tranId);
        }
        public override Task DeleteData(long tranId, string dataKey, string valueKey)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Requires a loaded pallet unless a new one is to be generated. For a new pallet,
        /// BuildEmptyAsync creates one package flagged as a pallet under the selected code rule,
        /// and the row is fetched back by its BuildTranId. The collected box Ids are then bound to
        /// the pallet and the unit of work is committed.
        /// </summary>
        public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            var pdaData = GetPdaData(tranId);
            var PalletService = App.GetService<BarPackageService>(ServiceProvider);
            if (pdaData.IsNew == false && pdaData.Pallet == null)
            {
                throw Oops.Bah(PdaErrorCode.Pda1040);
            }


            //开启事务
            var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            // The outer finally disposes the unit of work whether or not it was committed.
            try
            {

                //创建托物联
                if (pdaData.Pallet == null && pdaData.IsNew == true)
                {
                    var codeRuleValue = GetDictionaryValue("codeRule", pdaData.BillCells);
                    // A missing or empty codeRule cell raises Pda1041; long.Parse below still
                    // throws on a non-numeric id.
                    if (codeRuleValue == "") throw Oops.Bah(PdaErrorCode.Pda1041);
                    long buildTranId = await PalletService.BuildEmptyAsync(new BuildEmptyInput()
                    {
                        CodeRuleId = long.Parse(codeRuleValue),
                        PackageCount = 1,
                        IsPallet = true

                    });
                    var pallet = await Rep.Change<BarPackage>().GetFirstAsync(r => r.BuildTranId == buildTranId);
                    pdaData.Pallet = pallet;
                }
                try
                {
                    if (pdaData.Pallet == null)
                    {
                        throw Oops.Bah(PdaErrorCode.Pda1040);
                    }
                    //执行保存托
                    await PalletService.BindPackageAndBarcodeAsync(new BarPackageBindBarcodeInput()
                    {
                        BarcodeIds = pdaData.Barcodes.Select(r => r.Id).ToList(),
                        PackageId = pdaData.Pallet.Id
                    });
                    //更改提交状态
                    pdaData.IsSubmit = true;

                    uow.Commit();
                }
                catch (Exception)
                {
                    // On failure a generated pallet is dropped from the data, so the next Submit
                    // builds another one; an existing pallet stays loaded.
                    if (pdaData.IsNew)
                    {
                        pdaData.Pallet = null;
                    }
                    throw;
                }
                finally
                {
                    // Runs on both success and failure, so the device sees the current pallet and
                    // IsSubmit either way.
                    RefreshShow(tranId);
                }

                // Reached only after a successful commit; saves the whole data so
                // BillDataInitialization can restore the settings next time.
                await SetUserConfig(new PdaPalletExModelUserConfig()
                {
                    Data = pdaData
                });
            }
            finally
            { /* 注意：必须手动释放 */ uow?.Dispose(); }



        }

        /// <summary>
        /// Returns the stored value, or an empty string when the key is absent or its value is
        /// null.
        /// </summary>
        string GetDictionaryValue(string key, Dictionary<string, string> dictionary)
        {
            var value = string.Empty;
            return dictionary.TryGetValue(key, out value) ? value ?? string.Empty : string.Empty;
        }


        #region 打印
        /// <summary>
        /// Handles only the print key; any other key returns an empty list. A template must be
        /// selected, submitData is parsed as JSON into PdaPrintInfo, and only the PrintService
        /// print type is accepted before the success text is returned.
        /// </summary>
        public override async Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            //返回值为空，或者key返回值未实现
            if (submitKey != "print") return new List<string>();
            var pdaData = GetPdaData(tranId);
            var templateService = App.GetService<SysReportTemplateService>(ServiceProvider);
            var templeValue = GetDictionaryValue("template", pdaData.BillCells);

            if (string.IsNullOrEmpty(templeValue))
            {
                throw Oops.Bah((string)L.Text["请先选择模板"]);
            }

            var printInfo = JsonConvert.DeserializeObject<PdaPrintInfo>(submitData?.ToString() ?? "");

            if (printInfo.PrintType != PdaPrintType.PrintService)
            {
                throw new NotImplementedException();
            }
            return L.Text["打印成功"];
        }


        /// <summary>
        /// Renders the report, then exports each rendered page separately as a PNG (page i+1 for
        /// index i). Each image goes through PdaHelper.GetBitmapData, giving one Base64 string per
        /// page. A null Dpi passes a resolution of 0 to the exporter.
        /// </summary>
        private async Task<object> PrintBle(long tranId, StiReport report, PdaPrintInfo printInfo)
        {
            await report.RenderAsync();
            List<string> data = new List<string>();

            var stiPngExportService = new StiPngExportService();
            for (var i = 0; i < report.RenderedPages.Count; i++)
            {
                var stream = new MemoryStream();
                var settings = new StiPngExportSettings()
                {
                    PageRange = new StiPagesRange(i + 1),
                    ImageResolution = printInfo.Dpi ?? 0
                };
                stiPngExportService.ExportImage(report, stream, settings);
                stream.Seek(0, SeekOrigin.Begin);
                var png2Base64 = Convert.ToBase64String(PdaHelper.GetBitmapData(stream.ToArray()));
                data.Add(png2Base64);
            }

            return data;
        }


       


        /// <summary>
        /// Sends the report as a single copy to the printer named in printInfo through
        /// PdaServerPrintService.
        /// </summary>
        private Task PrintService(long tranId, StiReport report, PdaPrintInfo printInfo)
        {
            var PdaServerPrintService = App.GetService<PdaServerPrintService>(ServiceProvider);

            PdaServerPrintService.Prints(new List<PdaReportPrintInfo>()
            {
                new PdaReportPrintInfo
                {
                     Report=report,
                     PrintName=printInfo.PrintName,
                     Count=1
                }
            });
            return Task.CompletedTask;
        }

        #endregion
    }
}
