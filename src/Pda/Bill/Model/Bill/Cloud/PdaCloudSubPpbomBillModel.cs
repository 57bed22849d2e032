/*
 * Runs a handheld-terminal bill in which an operator picks a source bill, scans a product or
 * package barcode, and then scans component serial numbers that are saved as a product archive
 * with one entry per serial. BillDataInitialization fills the scan-head defaults.
 * SetFieldModifyAction reacts to field edits sent from the device: it checks the scanned product
 * against the product material in the scan head, loads serials already archived for it, and
 * replaces per-detail serial lists in the cached bill data. Submit then reads that same cached
 * SerialNumbers list, along with ScanDetails and scan-head properties, and writes them inside one
 * SqlSugar unit of work. The nested BillSchema and BillParams supply the column layout and
 * operation parameters through Config.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Kingdee.CDP.WebApi.SDK;
using Magicodes.IE.Core;
using Mapster;
using Microsoft.AspNetCore.Http;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json;
using NewLife;
using NewLife.Log;
using Newtonsoft.Json.Linq;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using static Yitter.IdGenerator.YitIdHelper;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

public class PdaCloudSubPpbomBillModel : PdaCloudBillModelBase
{
    /// <summary>
    /// Each model instance gets its own Config built from the private nested schema and parameter
    /// classes at the end of this class.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    /// <summary>
    /// Used only by GenericNoAsync, which numbers newly created product archives.
    /// </summary>
    protected SysCodeRuleService SysCodeRuleService { get; }
    public PdaCloudSubPpbomBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface, SysCodeRuleService sysCodeRule) : base(serviceProvider, k3CloudInterface)
    {
        SysCodeRuleService = sysCodeRule;
    }

    /// <summary>
    /// The same key appears as BillLink.SourceKey in the nested schema.
    /// </summary>
    public override string Key
    {
        get { return "SUB_PPBOM"; }
    }

    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        throw new NotImplementedException();
    }

    public override DataTable CreateSubmitTable()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The base initialization runs first, and the defaults below then overwrite head values. The
    /// date is today with the time part zeroed. The organisation is the first of the current user's
    /// cloud organisations; if the user has none, the three org fields are left as the base set
    /// them.
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData); 
        
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date); 
        billData.DataShow.CellAttributes.Add(new PdaCellAttributes("stock", true, false));


        //默认带入当前登录人系统用户里的组织到责任组织字段 
        var orgList = GetUserCloudOrgs(billData.TranId);
        if (orgList.Count > 0)
        {
            var firstOrg = orgList.First();
            SetScanHeadValue(billData.TranId, "orgId", firstOrg.OrgId);
            SetScanHeadValue(billData.TranId, "orgNumber", firstOrg.OrgNumber);
            SetScanHeadValue(billData.TranId, "orgName", firstOrg.OrgName);
        }

        // The operator defaults to the logged-in user. The operator lookup column in DestHead can
        // later replace all three values through its mappings.
        SetScanHeadValue(billData.TranId, "OperatorId", _userManager.UserId);
        SetScanHeadValue(billData.TranId, "OperatorNumber", _userManager.Account);
        SetScanHeadValue(billData.TranId, "OperatorName", _userManager.RealName);
    }


    /// <summary>
    /// Dispatches on the edited field's data key. A thrown Oops error rejects the edit. Every
    /// branch except "serialNumbersSubmit" falls through to the base handler at the end, so base
    /// processing still runs after the barcode, serial-scan and removal branches.
    /// </summary>
    public override void SetFieldModifyAction(long tranId, string fieldDataKey, string value)
    {
        PdaBillData billData = PdaCacheService.GetBillData(tranId);

        if (!string.IsNullOrWhiteSpace(fieldDataKey))
        {
            if (fieldDataKey == "ScanHead.BarCode")
            {
                // A null property value becomes an empty string, so the archive query below then
                // matches only archives with an empty order number.
                var subReqBillNo = billData.ScanHead.Properties["subReqBillNo"]?.ToString() ?? "";
                var dbTrans = App.GetService<SqlSugarRepository<BarBarcode>>(_serviceProvider);

                // A source bill must have been selected before a product barcode is accepted,
                // because the archive lookup below filters on its bill number.
                if (billData.SourceDetails.Count <= 0)
                {
                    throw Oops.Bah("请选择源单");
                }

                var productMaterialId = billData.ScanHead.Properties["ProductMaterialId"]?.ToString() ?? "";
                var productMaterialNumber = billData.ScanHead.Properties["productMaterialNumber"]?.ToString() ?? "";

                // The scanned value is first treated as a package barcode. Deleted packages and
                // packages with the voided status are ignored, and a miss falls back to the
                // single-barcode check below.
                var package = dbTrans.Change<BarPackage>().AsQueryable().Where(b => b.PackageBarcode == value && b.IsDelete == false && b.Status != (int)BarPackageStatus.已作废).First();
                if (package != null)
                {
                    // Collects the distinct materials of the live barcodes inside the package.
                    // Deleted rows and rows with the scrapped status are excluded.
                    var packageMaterials = dbTrans.AsQueryable().Where(b => b.ParentPackageId == package.Id && b.IsDelete == false && b.Status != BarcodeStatus.报废).Select(s => s.MaterialId).Distinct().ToList();

                    if (packageMaterials.Count > 1)
                    {
                        throw Oops.Bah("该" + value + "箱中含有多个物料信息，请重新扫描");
                    }

                    // A package is accepted only if it holds exactly one material and that
                    // material is the product in the scan head. For example, a box of three
                    // barcodes all of material A passes only when ProductMaterialId is A. An empty
                    // box fails here too.
                    if (packageMaterials.Count == 0 || packageMaterials[0] != productMaterialId)
                    {
                        throw Oops.Bah("扫描的SN号[" + value + "]与生产订单信息不匹配，请重新扫描");
                    }
                }
                else
                {
                    // For a plain barcode, both the material id and the material number must match
                    // the scan-head product, and the barcode must be neither deleted nor scrapped.
                    var exists = dbTrans.AsQueryable().Any(b => b.Barcode == value && b.IsDelete == false && b.Status != BarcodeStatus.报废 && b.MaterialId == productMaterialId && b.MaterialNumber == productMaterialNumber);
                    if (!exists)
                    {
                        throw Oops.Bah("扫描的SN号[" + value + "]与生产订单信息不匹配，请重新扫描");
                    }
                }

                // Header and entry share the same Id. The query returns the serials already
                // archived for this product under the same order number and source bill. Distinct
                // removes duplicate projected rows.
                var snQuery = dbTrans.Change<ProjProductArchive>()
                    .AsQueryable()
                    .InnerJoin<ProjProductArchiveEntry>((a, b) => a.Id == b.Id)
                    .Where((a, b) => a.MoBillNo == subReqBillNo && a.PpbomBillNo == billData.ScanHead.SourceBillNo &&
                                     a.Barcode == value)
                    .Select((a, b) => new SerialNos
                    {
                        Id = a.Id,
                        MoBillNo = a.MoBillNo,
                        SerialNumberId = b.EntryId,
                        SerialNumber = b.SerialNumber,
                        MaterialId = b.EntryMaterialId,
                        MaterialNumber = b.EntryMaterialNumber,
                        MaterialName = b.EntryMaterialName,
                        SQty = b.Qty
                    }).Distinct().ToList();

                // When nothing is archived for this product, the whole serial list is emptied,
                // including serials held under every detail.
                if (snQuery.Count <= 0)
                {
                    billData.SerialNumbers.Clear();
                }

                // Archived serials are attached only when the bill has scan details. Each serial
                // goes to the first scan detail with the same material, and serials whose material
                // has no detail are skipped.
                if (billData.ScanDetails.Count > 0 && snQuery.Count > 0)
                {
                    var inSerialNumbers = new List<PDASerialNumbers>();
                    var detailId = new List<string>();
                    foreach (var entry in snQuery)
                    {
                        var sd = billData.ScanDetails.FirstOrDefault(s => s.MaterialId == entry.MaterialId);
                        if (sd != null)
                        {
                            //已存在，则不添加
                            var exist = billData.SerialNumbers.FirstOrDefault(s =>
                                s.DetailId == sd.DetailId && s.MaterialId == entry.MaterialId &&
                                s.SerialNumber == entry.SerialNumber);
                            // Only serials not already held for that detail, material and serial
                            // number are collected. They are marked IsNew = false because they
                            // already exist in the archive.
                            if (exist == null)
                            {
                                if (detailId.Count <= 0)
                                {
                                    detailId.Add(sd.DetailId);
                                }
                                else if (detailId.Any(f => f != sd.DetailId))
                                {
                                    detailId.Add(sd.DetailId);
                                }

                                inSerialNumbers.Add(new PDASerialNumbers
                                {
                                    DetailId = sd.DetailId,
                                    SerialNumberId = entry.SerialNumberId,
                                    SerialNumber = entry.SerialNumber,
                                    MaterialId = sd.MaterialId,
                                    MaterialNumber = sd.MaterialNumber,
                                    MaterialName = sd.MaterialName,
                                    SQty = entry.SQty, 
                                    IsNew = false
                                });
                            }
                        }
                    }

                    // Every serial currently held for a collected detail is dropped, and the list
                    // built above takes its place. For example, with an empty list and archived S1
                    // and S2 for detail D, the result is [S1, S2] under D.
                    billData.SerialNumbers.RemoveAll(f => detailId.Contains(f.DetailId));
                    billData.SerialNumbers.AddRange(inSerialNumbers);
                }

                // Once any serial is held, a "barCode" cell attribute is added. The Any check
                // keeps repeated scans from adding it twice.
                if (billData.SerialNumbers.Count > 0)
                {
                    if (!billData.DataShow.CellAttributes.Any(f => f.DataKey == "barCode"))
                    {
                        billData.DataShow.CellAttributes.Add(new PdaCellAttributes("barCode", true, true));
                    }
                }
            }

            // A component serial must be unique across every archive entry in the database and
            // across the serials already held in this bill. A duplicate in either place rejects
            // the scan.
            if (fieldDataKey == "scanSerialNumber")
            {
                var dbRepair = App.GetService<SqlSugarRepository<ProjProductArchiveEntry>>();
                var snExist = dbRepair.GetFirst(u => u.SerialNumber == value);
                if (snExist != null)
                {
                    throw Oops.Oh("配件SN号[" + snExist.SerialNumber + "]已扫描");
                }

                var curSnExist = billData.SerialNumbers.FirstOrDefault(u => u.SerialNumber == value);
                if (curSnExist != null)
                {
                    throw Oops.Oh("配件SN号[" + curSnExist.SerialNumber + "]已扫描");
                }
            }

            // The value is a JSON array of serial-number strings. The matching archive entries are
            // deleted right away through the repository, outside Submit's unit of work.
            if (fieldDataKey == "serialNumbersSubmit_Dis")
            {
                var dbTran = App.GetService<SqlSugarRepository<ProjProductArchiveEntry>>(null);
                var disSerialNumber = JsonConvert.DeserializeObject<List<string>>(value);
                if (disSerialNumber.Any())
                {
                    var entryList = dbTran.AsQueryable().Where(u => disSerialNumber.Distinct().Contains(u.SerialNumber)).ToList();
                    if (entryList.Count() > 0)
                    {
                        dbTran.Change<ProjProductArchiveEntry>().Delete(entryList);
                        
                        // Re-sums the quantities of the entries that remain under the archive of
                        // the first matched entry and writes the total back to that archive. For
                        // example, entries of quantity 1, 1 and 1 with one removed give Qty 2.
                        // Only that one archive is recalculated.
                        var snQty = dbTran.AsQueryable().Where(m => m.Id == entryList[0].Id && !disSerialNumber.Distinct().Contains(m.SerialNumber)).Sum(s => s.Qty); 
                        dbTran.Change<ProjProductArchive>().Update(u => new ProjProductArchive()
                        {
                            Qty = snQty
                        }, u => u.Id == entryList[0].Id);
                    }
                }
            }

            // The value is a JSON array of SubmitSerialNumberDto, the device's edited serial list.
            // It replaces what is held for every detail it mentions. Details it does not mention
            // keep their serials.
            if (fieldDataKey == "serialNumbersSubmit")
            {
                var se = JsonConvert.DeserializeObject<List<SubmitSerialNumberDto>>(value);
                if (se.Any())
                {
                    var inSerialNumbers = new List<PDASerialNumbers>();
                    var detailId = new List<string>();
                    foreach (var snDto in se)
                    {
                        // Builds the distinct set of detail ids in the submitted list. The All
                        // check adds an id only when it has not been seen before.
                        if (detailId.Count <= 0)
                        {
                            detailId.Add(snDto.DetailId);
                        }
                        else if (detailId.All(f => f != snDto.DetailId))
                        {
                            detailId.Add(snDto.DetailId);
                        }

                        inSerialNumbers.Add(new PDASerialNumbers()
                        {
                            DetailId = snDto.DetailId,
                            SerialNumberId = snDto.SerialNumberId,
                            SerialNumber = snDto.SerialNumber,
                            MaterialId = snDto.MaterialId.ToString(),
                            MaterialNumber = snDto.MaterialNumber,
                            MaterialName = snDto.MaterialName,
                            SQty = snDto.SQty,
                            IsNew = snDto.IsNew
                        });
                    }

                    // Replacement is per detail. For example, if the submission holds two serials
                    // for detail D, every earlier serial of D is dropped and those two are added.
                    billData.SerialNumbers.RemoveAll(s => detailId.Contains(s.DetailId));
                    billData.SerialNumbers.AddRange(inSerialNumbers);
                }

                //刷新界面
                RefreshShow(tranId);
                // Returns before the base handler, so this key is handled completely here once the
                // display is refreshed.
                return;
            }
        }

        // Keys not handled above, and the branches above that did not return, reach the base
        // handler.
        base.SetFieldModifyAction(tranId, fieldDataKey, value);
    }


    /// <summary>
    /// Stores the cached serial list as a product archive keyed by order number and scanned barcode
    /// or package. If an archive already exists, its entries are fully replaced. Otherwise a new
    /// numbered archive is created. Returns the success message only after the commit.
    /// </summary>
    public override string Submit(long tranId, PdaBillData billData, bool isRepeat, ExtensionObject properties)
    {
        // Submitting without any serials is rejected before any database work starts.
        if (billData.SerialNumbers.Count <= 0)
        {
            throw Oops.Bah("提交数据有误，请核对");
        }

        var dbTrans = App.GetService<SqlSugarRepository<ProjProductArchive>>(_serviceProvider);

        // All writes below go through this unit of work. Commit is reached only after every step
        // succeeds, and any exception skips it.
        using (SugarUnitOfWork db = dbTrans.RootContext.CreateContext(dbTrans.Context.Ado.IsNoTran()))
        {
            try
            {
                var snList = billData.SerialNumbers.ToList();
                if (snList.Count > 0)
                {
                    var subReqBillNo = billData.ScanHead.Properties["subReqBillNo"]?.ToString() ?? "";
                    if (string.IsNullOrWhiteSpace(subReqBillNo))
                    {
                        throw Oops.Bah("生产订单为空");
                    }

                    if (!billData.ScanHead.Properties.ContainsKey("barCode"))
                    {
                        throw Oops.Bah("请扫描产品SN号");
                    }

                    var barCode = billData.ScanHead.Properties["barCode"]?.ToString() ?? "";
                    if (string.IsNullOrWhiteSpace(barCode))
                    {
                        throw Oops.Bah("请扫描产品SN号");
                    }

                    long barCodeId = 0;
                    decimal productQty = 0;
                    BarBarcode barcodeInfo = new BarBarcode();

                    // Resolves the product the same way the barcode scan did, trying a package
                    // first and then a single barcode. The result gives the id that identifies the
                    // archive and the quantity of the product.
                    var package = dbTrans.Change<BarPackage>().AsQueryable().Where(b => b.PackageBarcode == barCode && b.IsDelete == false && b.Status != (int)BarPackageStatus.已作废).First();
                    if (package != null)
                    {
                        var packageContainBarcode = dbTrans.Change<BarBarcode>().AsQueryable().Where(b => b.ParentPackageId == package.Id && b.IsDelete == false && b.Status != BarcodeStatus.报废).ToList();
                        
                        barCodeId = package.Id;
                        // For a package, the first live barcode supplies the material, unit and
                        // batch for a new archive. The product quantity is the sum over the box,
                        // so three barcodes of quantity 10 give 30.
                        barcodeInfo = packageContainBarcode.FirstOrDefault() ?? throw Oops.Bah("箱[" + barCode + "]中未找到条码信息");
                        productQty = packageContainBarcode.Sum(s => s.Qty);
                    }
                    else
                    {
                        // The single-barcode lookup matches only on the code, with no deleted or
                        // status filter. Its Id becomes the archive's barcode id.
                        var snCodeInfo = dbTrans.Change<BarBarcode>().AsQueryable().Where(b => b.Barcode == barCode).First();
                        
                        barCodeId = snCodeInfo?.Id ?? 0;
                        if (snCodeInfo == null)
                        {
                            throw Oops.Bah("未找到条码[" + barCode + "]信息");
                        }

                        barcodeInfo = snCodeInfo;
                        productQty = barcodeInfo.Qty;
                    }
                    
                    // An archive is found by order number together with the barcode or package id.
                    // Submitting the same product again therefore updates the existing archive
                    // instead of creating a second one.
                    var productArchive = dbTrans.AsQueryable().Where(r => r.MoBillNo == subReqBillNo && r.BarcodeId == barCodeId).First();

                    var entryList = new List<ProjProductArchiveEntry>();
                    // The archive quantity is the sum of SQty over every held serial, new or not.
                    // For example, serials of quantity 1, 1 and 2 give 4.
                    var svQty = snList.Sum(s => s.SQty);
                    var serialIsNew = snList.Any(s => s.IsNew.HasValue && s.IsNew.Value);

                    int seq = 1;

                    // For an existing archive, every old entry is deleted, the quantity is reset,
                    // and one entry is written per held serial. The entries are numbered from Seq
                    // 1.
                    if (productArchive != null)
                    {
                        var oldEntryList = dbTrans.Change<ProjProductArchiveEntry>().AsQueryable().Where(r => r.Id == productArchive.Id).ToList();
                        if (oldEntryList.Any())
                        {
                            //删除原有的SN
                            dbTrans.Change<ProjProductArchiveEntry>().Delete(oldEntryList);
                        }

                        productArchive.Qty = svQty;
                        dbTrans.Update(productArchive);

                        foreach (var serial in snList)
                        {
                            // Material and unit come from the scan detail that the serial belongs
                            // to, matched by DetailId. The unit id is converted to long for the
                            // entry.
                            var materialInfo = billData.ScanDetails.FirstOrDefault(d => d.DetailId == serial.DetailId);
                            var archiveEn = new ProjProductArchiveEntry
                            {
                                EntryId = NextId(), 
                                Id = productArchive.Id,
                                EntryMaterialId = materialInfo.MaterialId,
                                EntryMaterialNumber = materialInfo.MaterialNumber,
                                EntryMaterialName = materialInfo.MaterialName,
                                Qty = serial.SQty,
                                SerialNumber = serial.SerialNumber,
                                EntryUnitId = Convert.ToInt64(materialInfo.UnitId),
                                EntryUnitNumber = materialInfo.UnitNumber,
                                EntryUnitName = materialInfo.UnitName,
                                Seq = seq++
                            };
                            entryList.Add(archiveEn);
                        }
                        
                        dbTrans.Change<ProjProductArchiveEntry>().InsertRange(entryList);
                    }
                    else
                    {
                        //生成编码
                        var codeRuleInfo = dbTrans.Change<SysCodeRule>().AsQueryable()
                            .Where(f => f.Number == "ProjProductArchive_Rule" && f.IsDelete == false && f.IsForbid == false)
                            .First();

                        if (codeRuleInfo == null)
                        {
                            throw Oops.Bah("没有找到产品档案的编码规则！");
                        }
   

                        // Material, unit, batch and tenant come from the resolved barcode. The
                        // operator comes from the scan-head operator properties.
                        var productInfo = new ProjProductArchive()
                        {
                            Id = NextId(),
                            MoBillNo = subReqBillNo,
                            PpbomBillNo = billData.ScanHead.SourceBillNo,
                            BarcodeId = barCodeId,
                                
                            Barcode = barCode,
                            MaterialId = barcodeInfo.MaterialId,
                            MaterialNumber = barcodeInfo.MaterialNumber,
                            MaterialName = barcodeInfo.MaterialName,
                            MaterialSpec = barcodeInfo.MaterialSpec,
                            BatchNo = barcodeInfo.BatchNo,
                            Qty = svQty,
                            UnitId = barcodeInfo.UnitId,
                            UnitNumber = barcodeInfo.UnitNumber,
                            UnitName = barcodeInfo.UnitName,
                            TenantId = barcodeInfo.TenantId,
                            ProductQty = productQty,
                            IsDelete = false,
                            IsForbid = false,
                            CreateTime = DateTime.Now,
                            CreateUserId = _userManager.UserId,
                            CreateUserName = _userManager.RealName,
                            OperatorId = billData.ScanHead.Properties["operatorId"]?.ToString() ?? "",
                            OperatorNumber = billData.ScanHead.Properties["OperatorNumber"]?.ToString() ?? "",
                            OperatorName = billData.ScanHead.Properties["OperatorName"]?.ToString() ?? "",
                        };
                        
                        // Blocks on the code-rule service to obtain the archive number, and the
                        // same number is used as the archive name.
                        productInfo.Number = GenericNoAsync(codeRuleInfo.Id, productInfo).Result;
                        productInfo.Name = productInfo.Number;
                        dbTrans.Change<ProjProductArchive>().Insert(productInfo);

                        // A new archive receives entries only for serials flagged IsNew. Its Qty
                        // is still svQty summed over all serials, so quantities 1 (not new), 1
                        // (not new) and 2 (new) give one entry of 2 under an archive quantity of
                        // 4.
                        foreach (var serial in snList.Where(f => f.IsNew.HasValue && f.IsNew.Value))
                        {
                            var materialInfo = billData.ScanDetails.FirstOrDefault(d => d.DetailId == serial.DetailId);
                            var archiveEn = new ProjProductArchiveEntry
                            {
                                EntryId = NextId(),
                                Id = productInfo.Id,
                                EntryMaterialId = materialInfo.MaterialId,
                                EntryMaterialNumber = materialInfo.MaterialNumber,
                                EntryMaterialName = materialInfo.MaterialName,
                                Qty = serial.SQty,
                                SerialNumber = serial.SerialNumber,
                                EntryUnitId = Convert.ToInt64(materialInfo.UnitId),
                                EntryUnitNumber = materialInfo.UnitNumber,
                                EntryUnitName = materialInfo.UnitName,
                                Seq = seq++
                            };
                            entryList.Add(archiveEn);
                        }
                        
                        dbTrans.Change<ProjProductArchiveEntry>().InsertRange(entryList);
                    }
                }

                // Commits the deletes, updates and inserts together, only after both branches have
                // finished without error.
                db.Commit();
                return "提交成功";
            }
            catch (Exception ex)
            {
                // Every failure, including the validation messages raised above, is rethrown as a
                // new Oops error whose message is the original text with a submit-failed suffix.
                // The original exception type is not kept.
                throw Oops.Oh(ex.Message + " ,提交失败");
            }
        }
    }


    /// <summary>
    /// Waits synchronously for the code-rule service and wraps the number in an already-completed
    /// task. Submit then reads .Result, so numbering runs on the calling thread.
    /// </summary>
    protected Task<string> GenericNoAsync(long codeRuleId, ProjProductArchive productArchive)
    {
        return Task.FromResult(SysCodeRuleService.GenerateNoAsync(codeRuleId, productArchive).Result);
    }

    /// <summary>
    /// Describes the columns the device shows for this bill type: the head fields, the barcode grid
    /// and the link to the source bill.
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        public List<PdaColumn> DestHead
        {
            get
            {
                // Builds a new list on each read. The required product-barcode column is bound to
                // "ScanHead.BarCode", which is the key that SetFieldModifyAction validates.
                return new List<PdaColumn>()
                {
                    new()
                    {
                        // The organisation lookup copies FID, FNumber and FName from the lookup
                        // result into the scan head's OrgId, OrgNumber and OrgName, the same
                        // fields BillDataInitialization fills by default.
                        Fieldname = "orgName",
                        Caption = L.Text["组织"],
                        Type = "lookup",
                        Readonly = false,
                        IsShow = true,
                        Lookup = new PdaLookup()
                        {
                            LookupKey = "ORG_Organizations",
                            LookupDataKey = "ScanHead.OrgName",
                            LookupMappings = new List<PdaLookupMapping>()
                            {
                                new("OrgId", "FID"),
                                new("OrgNumber", "FNumber"),
                                new("OrgName", "FName"),
                            }
                        }
                    },
                    new()
                    {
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
                        Fieldname = "barCode",
                        Caption = L.Text["产品SN号"],
                        Type = "string",
                        IsShow = true,
                        Lookup = null,
                        IsRequired = true,
                        FieldDataKey = "ScanHead.BarCode"
                    },
                    new()
                    {
                        Fieldname = "subReqBillNo",
                        Caption = L.Text["委外订单编号"],
                        Type = "string",
                        Readonly = true,
                        IsShow = true,
                        Lookup = null,
                        FieldDataKey = "ScanHead.SubReqBillNo"
                    },
                    new()
                    {
                        Fieldname = "operatorName",
                        Caption = L.Text["组装操作员"],
                        Type = "lookup",
                        Readonly = false,
                        IsShow = true,
                        Lookup = new PdaLookup()
                        {
                            LookupKey = "PdaSysUserLookupModel",
                            LookupDataKey = "ScanHead.OperatorName",
                            LookupMappings = new List<PdaLookupMapping>()
                            {
                                new("OperatorId", "Id"),
                                new("OperatorNumber", "Account"),
                                new("OperatorName", "RealName"),
                            }
                        }
                    },
                };
            }
        }

        /// <summary>
        /// Columns of the scanned-barcode grid, built fresh on each read.
        /// </summary>
        public List<PdaColumn> Barcode
        {
            get
            {
                return new List<PdaColumn>()
                {
                    new()
                    {
                        // Only scanQty is editable, and its edits arrive under the data key
                        // "BarcodeList.ScanQty". The remaining columns are read-only, and the
                        // internal id column is hidden.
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
                        Fieldname = "materialNumber",
                        Caption = L.Text["物料代码"],
                        Type = "string",
                        Readonly = true,
                        IsShow = true,
                        Lookup = null
                    },
                    new()
                    {
                        Fieldname = "materialName",
                        Caption = L.Text["物料名称"],
                        Type = "string",
                        Readonly = true,
                        IsShow = true,
                        Lookup = null
                    },
                    new()
                    {
                        Fieldname = "stockName",
                        Caption = L.Text["仓库名称"],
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
                        FieldDataKey = "BarcodeList.ScanQty"
                    },
                    new()
                    {
                        Fieldname = "qty",
                        Caption = L.Text["条码数量"],
                        Type = "number",
                        Readonly = true,
                        IsShow = true,
                        Lookup = null
                    },
                };
            }
        }

        public PdaBillLink BillLink
        {
            get
            {
                // The source key matches this model's Key, which links the bill to the source bill
                // list it is picked from.
                return new PdaBillLink()
                {
                    SourceKey = "SUB_PPBOM",
                    SourceTitle = L.Text["委外用料清单"],
                    DestKey = "",
                    DestTitle = L.Text["委外组装(委外)"],
                    Rob = 1,
                };
            }
        }
        /// <summary>
        /// A get-only auto-property with no initializer, so it returns null.
        /// </summary>
        public List<PdaColumn> BillDetail { get; }
    }

    private class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            // Sets the operation type to the inbound-stock value of BarOpType for this bill.
            OpType = BarOpType.入库;
            RuleId = "";
        }
    }
}
