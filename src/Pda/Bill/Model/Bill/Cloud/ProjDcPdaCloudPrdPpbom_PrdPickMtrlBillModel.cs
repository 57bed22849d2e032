/*
 * Extends the PDA bill for picking materials against a production material list, so that dies,
 * operators and a device are checked against the linked production order. Once the source bill
 * loads, the order's die numbers, operator IDs, full-check flags and machine type are read from
 * the ERP and cached in the bill's ExtendArgs under the Erp keys. Scans typed into the check
 * fields are validated, then recorded under the Pda keys, and matching ERP entries are marked.
 * CheckDc gates every barcode scan and each submit. A successful save writes a ProjDcReport row
 * and keeps or clears temp data depending on scan progress.
 */
using Admin.NET.Core;
using Furion;
using Furion.UnifyResult;
using Mapster;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Pda.Enum;
using Lanvirex.Core.Entity;
using Lanvirex.Application.Proj;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Yitter.IdGenerator;
using Furion.FriendlyException;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// 生产用料清单条码扫描集合
/// </summary>
public class ProjDcPdaCloudPrdPpbom_PrdPickMtrlBillModel : PdaCloudPrdPpbom_PrdPickMtrlBillModel
{
    /// <summary>
    /// 单据页面标志
    /// </summary>
    public override string Key { get; } = "ProjDcPdaCloudPrdPpbom_PrdPickMtrlBillModel";

    /// <summary>
    /// Head, barcode and link columns come from the nested Schema. Its check columns feed the field
    /// keys handled in SetFieldModifyAction.
    /// </summary>
    public override IPdaBillSchema BillSchema { get; } = new Schema();

    public ProjDcPdaCloudPrdPpbom_PrdPickMtrlBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface)
        : base(serviceProvider, k3CloudInterface)
    {
    }

    /// <summary>
    /// FIFO enforcement is switched on for this bill, and the base is given
    /// PdaFifoHintType.Password as the hint type.
    /// </summary>
    public override bool IsFifo
    {
        get => true;
    }

    public override PdaFifoHintType FifoHintType => PdaFifoHintType.Password;

    /// <summary>
    /// 处理查询关键字
    /// </summary>
    /// <param name="lookupKey"></param>
    /// <returns></returns>
    protected override string HandleLookupKey(string lookupKey)
    {
        // The plain source key and the key carrying the PRD_PPBOM2PICKMTRL_NORMAL rule both go to
        // the project lookup. BillDataInitialization selects that same lookup. Any other key falls
        // through to the base mapping.
        if (lookupKey == "PRD_PPBOM_PRD_PickMtrl")
        {
            return "ProjDcPRD_PPBOM_PRD_PickMtrl(PRD_PPBOM2PICKMTRL_NORMAL)";
        }
        else if (lookupKey == "PRD_PPBOM_PRD_PickMtrl(PRD_PPBOM2PICKMTRL_NORMAL)")
        {
            return "ProjDcPRD_PPBOM_PRD_PickMtrl(PRD_PPBOM2PICKMTRL_NORMAL)";
        }

        return base.HandleLookupKey(lookupKey);
    }

    public override void AfterSetSourceInfo(PdaBillData billData, DataTable headTable, DataTable detailTable)
    {
        // The base call runs first so the source heads are filled before this method reads them.
        // An empty head table means there is no order to query.
        base.AfterSetSourceInfo(billData, headTable, detailTable);

        if (headTable.Rows.Count <= 0) return;

        // ProjDcArgService supplies the ERP client and the configurable production order field
        // names. A null name is sent as an empty string.
        var project = App.GetService<ProjDcArgService>(_serviceProvider);
        // Fetches at most one PRD_MO row, matched by the FMoId of the first head row. .Result
        // blocks until the query completes.
        var result = project.Client.QueryBillData(new QueryBillParam()
        {
            FormId = "PRD_MO",
            FieldKeys =
            [
                project.生产订单模具 ?? "",
                project.生产订单操作员 ?? "",
                project.生产订单模具是否全校验 ?? "",
                project.生产订单人员是否全校验 ?? "",
                project.生产订单机台类型 ?? "",
            ],
            Filters =
            [
                new QueryFilter("FId", QueryType.Equals, headTable.Rows[0]["FMoId"]?.ToString() ?? ""),
            ],
            PageNo = 0,
            PageSize = 1,
        }).Result;

        // If no order is found, the method stops here. The ERP lists and the check-related head
        // fields are then left unset.
        if (result == null || result.Count == 0) return;

        var dies = new List<Dictionary<string, object?>>();
        // The die field holds semicolon-separated equipment numbers. For example, "M01;M02;"
        // becomes M01 and M02, and the trailing empty entry is dropped. A blank or whitespace-only
        // value skips the equipment query, so the die list stays empty.
        var dieNum = result[0][project.生产订单模具]?.ToString() ?? "";
        if (!string.IsNullOrEmpty(dieNum.Trim()))
        {
            dies = project.Client.QueryBillData(new QueryBillParam()
            {
                FormId = "ENG_Equipment",
                FieldKeys =
                [
                    "FID",
                    "FNumber",
                    "FName",
                ],
                Filters =
                [
                    new QueryFilter("FNumber", QueryType.StdIn, dieNum.Split(';',StringSplitOptions.RemoveEmptyEntries)),
                ],
                PageNo = 0,
                PageSize = 999,
            }).Result;
        }

        // 模具
        var moList = new List<PdaBaseInfo>();
        // Each record becomes a PdaBaseInfo with IsMatch false. It is only flipped to true by
        // ReSetCheckMo.
        foreach (var item in dies)
        {
            moList.Add(new PdaBaseInfo()
            {
                Id = item["FID"]?.ToString() ?? "",
                Name = item["FName"]?.ToString() ?? "",
                Number = item["FNumber"]?.ToString() ?? "",
            });
        }
        // Replaces any earlier die list for this transaction, even with an empty list. An empty
        // ERP list makes CheckMo accept any existing die.
        SetInfoList(billData.TranId, moList, Erp模具);

        // 人员
        var emp = project.Client.QueryBillData(new QueryBillParam()
        {
            FormId = "BD_Empinfo",
            FieldKeys =
            [
                "FID",
                "FNumber",
                "FName",
            ],
            Filters =
            [
                new QueryFilter("FId", QueryType.StdIn, (result[0][project.生产订单操作员]?.ToString() ?? "").Split(',')),
            ],
            PageNo = 0,
            PageSize = 999,
        }).Result;
        // The operator query above filters BD_Empinfo by FId, using the order's operator field
        // split on commas. Dies, by contrast, are matched by number split on semicolons.
        var empList = new List<PdaBaseInfo>();
        foreach (var item in emp)
        {
            empList.Add(new PdaBaseInfo()
            {
                Id = item["FID"]?.ToString() ?? "",
                Name = item["FName"]?.ToString() ?? "",
                Number = item["FNumber"]?.ToString() ?? "",
            });
        }
        // Stored under the ERP operator key. CheckEmp later compares scanned numbers against this
        // list's FNumber values.
        SetInfoList(billData.TranId, empList, Erp操作人);

        // Display text is the comma-joined names read back from the cache. At this point none
        // carry the check mark that RefreshShow adds.
        SetScanHeadValue(billData.TranId, "模具", string.Join(",", GetInfoList(billData.TranId, Erp模具).Select(r => r.Name)));
        SetScanHeadValue(billData.TranId, "操作员", string.Join(",", GetInfoList(billData.TranId, Erp操作人).Select(r => r.Name)));

        // The flags are copied as raw values, and CheckDc later parses them with bool.Parse.
        // Machine type is stored twice: 源机台类型 keeps the order's value for comparisons, while 机台类型
        // is display text that RefreshShow may overwrite with a trailing √.
        SetScanHeadValue(billData.TranId, "模具是否全校验", result[0][project.生产订单模具是否全校验]);
        SetScanHeadValue(billData.TranId, "人员是否全校验", result[0][project.生产订单人员是否全校验]);
        SetScanHeadValue(billData.TranId, "机台类型", result[0][project.生产订单机台类型]);
        SetScanHeadValue(billData.TranId, "源机台类型", result[0][project.生产订单机台类型]);
    }

    /// <summary>
    /// Validation runs before the base stores the value, so a failed check throws and nothing is
    /// recorded. The recording step runs only after the base call succeeds. info stays null for any
    /// field other than the three check fields.
    /// </summary>
    public override void SetFieldModifyAction(long tranId, string fieldDataKey, string value)
    {
        PdaBaseInfo? info = default;
        // Only the three check columns need a loaded source bill. Without one, there are no ERP
        // lists or machine type to compare against.
        if (new string[] { "ScanHead.校验模具", "ScanHead.校验操作员", "ScanHead.校验设备" }.Contains(fieldDataKey))
        {
            if (PdaCacheService.GetBillData(tranId).SourceHeads.Count == 0) throw Oops.Bah("请先选择生产用料清单");
            switch (fieldDataKey)
            {
                case "ScanHead.校验模具":
                    info = CheckMo(tranId, value);
                    break;
                case "ScanHead.校验操作员":
                    info = CheckEmp(tranId, value);
                    break;
                case "ScanHead.校验设备":
                    info = CheckDevice(tranId, value);
                    break;
            }
        }
        // The base call stores the field value itself. The switch below then records the validated
        // item in the cache.
        base.SetFieldModifyAction(tranId, fieldDataKey, value);
        switch (fieldDataKey)
        {
            case "ScanHead.校验模具":
                ReSetCheckMo(tranId, info);
                break;
            case "ScanHead.校验操作员":
                ReSetCheckEmp(tranId, info);
                break;
            case "ScanHead.校验设备":
                ReSetCheckDevice(tranId, info);
                break;
        }
        // Rebuilds the display fields so that the new match state appears immediately.
        RefreshShow(tranId);
    }

    /// <summary>
    /// Adds no behaviour. Barcode scans are gated by CheckDc through BeforeScanBarcode.
    /// </summary>
    public override List<BarBarcode> ScanBarcodeString(long tranId, string barcodeStr, bool isRepeat)
    {
        return base.ScanBarcodeString(tranId, barcodeStr, isRepeat);
    }

    /// <summary>
    /// Temp data exists when an earlier save left some detail short of its quantity (see SaveBill).
    /// In that case the same source bill is reselected by Id, and the saved head, ExtendArgs and
    /// stock info are restored before base initialisation.
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        var temData = billData.GetTempData();
        if (temData != null)
        {
            // The lookup runs before ScanHead is replaced. This way the restored head, including
            // the scanned check values, overrides whatever the lookup filled in.
            SelectLookupData(billData.TranId, "ProjDcPRD_PPBOM_PRD_PickMtrl(PRD_PPBOM2PICKMTRL_NORMAL)", temData.ScanHead.SourceBillId, "SourceInfo", QueryType.Id);
            billData.ScanHead = temData.ScanHead;
            billData.ExtendArgs = temData.ExtendArgs;
            billData.StockInfo = temData.StockInfo;
        }

        base.BillDataInitialization(billData);
    }

    /// <summary>
    /// 获取基础资料集合
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    private List<PdaBaseInfo> GetInfoList(long tranId, string key)
    {
        // A missing key yields an empty list, which callers treat as "no ERP requirement". The
        // result is mapped with Adapt, so changes to it must be written back with SetInfoList, as
        // the ReSet methods do.
        var data = PdaCacheService.GetBillData(tranId);
        if (!data.ExtendArgs.ContainsKey(key)) return new List<PdaBaseInfo>();
        return data.ExtendArgs[key].Adapt<List<PdaBaseInfo>>();
    }

    /// <summary>
    /// 设置基础资料集合
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="moList"></param>
    /// <param name="key"></param>
    private void SetInfoList(long tranId, List<PdaBaseInfo> moList, string key)
    {
        // This overload replaces the whole entry and ignores a null list.
        if (moList == null) return;
        var data = PdaCacheService.GetBillData(tranId);
        data.ExtendArgs[key] = moList;
    }

    /// <summary>
    /// 设置基础资料
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="mo"></param>
    /// <param name="key"></param>
    private void SetInfoList(long tranId, PdaBaseInfo mo, string key)
    {
        // This overload appends one item, creating the list on first use. Rescanning the same item
        // therefore adds a duplicate entry.
        if (mo == null) return;
        var data = PdaCacheService.GetBillData(tranId);
        if (!data.ExtendArgs.ContainsKey(key))
        {
            data.ExtendArgs[key] = new List<PdaBaseInfo>();
        }
        ((List<PdaBaseInfo>)data.ExtendArgs[key]).Add(mo);
    }

    /// <summary>
    /// 获取设备模型
    /// </summary>
    /// <param name="tranId"></param>
    /// <returns></returns>
    private PdaBaseInfo? GetDevice(long tranId)
    {
        // Returns null until CheckDevice has accepted a device and ReSetCheckDevice has stored it.
        var data = PdaCacheService.GetBillData(tranId);
        if (!data.ExtendArgs.ContainsKey(Pda设备)) return null;
        return data.ExtendArgs[Pda设备].Adapt<PdaBaseInfo>();
    }

    /// <summary>
    /// Resolves the scanned text to an ENG_Equipment record by exact number. It then requires that
    /// number to be in the order's die list whenever that list is non-empty.
    /// </summary>
    private PdaBaseInfo CheckMo(long tranId, string value)
    {
        var project = App.GetService<ProjDcArgService>(_serviceProvider);
        var result = project.Client.QueryBillData(new QueryBillParam()
        {
            FormId = "ENG_Equipment",
            FieldKeys =
            [
                "FID",
                "FNumber",
                "FName",
            ],
            Filters =
            [
                new QueryFilter("FNumber", QueryType.Equals, value),
            ],
            PageNo = 0,
            PageSize = 999,
        }).Result;
        if (result.Count == 0) throw Oops.Bah($"Erp模具[{value}]不存在");

        var info = new PdaBaseInfo()
        {
            Id = result[0]["FId"]?.ToString() ?? "",
            Number = result[0]["FNumber"]?.ToString() ?? "",
            Name = result[0]["FName"]?.ToString() ?? "",
        };

        // Scanned entries whose number equals the typed text are filtered out first. So rescanning
        // "M01" after "M01" passes. The error only fires when the ERP number differs from the
        // typed text yet matches an already scanned die.
        if (GetInfoList(tranId, Pda模具).Where(r => r.Number != value).Select(r => r.Number).ToList().Contains(info.Number))
        {
            throw Oops.Bah($"[{info.Number}]模具已扫描");
        }

        var mos = GetInfoList(tranId, Erp模具);
        // No dies were listed on the order, so any existing die is accepted.
        if (mos.Count == 0) return info;
        if (mos.Select(r => r.Number).ToList().Contains(value))
        {
            // 校验模具
            return info;
        }
        throw Oops.Bah($"[{value}]不匹配, 请扫描正确的模具");
    }

    /// <summary>
    /// Marks the first unmatched ERP entry with the same number. If the order lists a number twice,
    /// it takes two scans to match both. The scanned die is then appended to the Pda list.
    /// </summary>
    private void ReSetCheckMo(long tranId, PdaBaseInfo info)
    {
        var list1 = GetInfoList(tranId, Erp模具);
        if (list1.Count > 0)
        {
            var item = list1.FirstOrDefault(r => r.IsMatch == false && r.Number == info.Number);
            if (item != null)
            {
                item.IsMatch = true;
            }
        }
        SetInfoList(tranId, list1, Erp模具);

        SetInfoList(tranId, info, Pda模具);
    }

    /// <summary>
    /// Follows the same pattern as CheckMo, but for BD_Empinfo. The scanned value must be an
    /// employee number, even though the ERP list was loaded by FId.
    /// </summary>
    private PdaBaseInfo CheckEmp(long tranId, string value)
    {
        var project = App.GetService<ProjDcArgService>(_serviceProvider);
        var result = project.Client.QueryBillData(new QueryBillParam()
        {
            FormId = "BD_Empinfo",
            FieldKeys =
            [
                "FID",
                "FNumber",
                "FName",
            ],
            Filters =
            [
                new QueryFilter("FNumber", QueryType.Equals, value),
            ],
            PageNo = 0,
            PageSize = 999,
        }).Result;
        if (result.Count == 0) throw Oops.Bah($"Erp操作人[{value}]不存在");

        var info = new PdaBaseInfo()
        {
            Id = result[0]["FId"]?.ToString() ?? "",
            Number = result[0]["FNumber"]?.ToString() ?? "",
            Name = result[0]["FName"]?.ToString() ?? "",
        };

        // Uses the same duplicate rule as for dies. Rescanning the exact same number is allowed
        // and is only collapsed later by Distinct in SaveBill.
        if (GetInfoList(tranId, Pda操作人).Where(r => r.Number != value).Select(r => r.Number).ToList().Contains(info.Number))
        {
            throw Oops.Bah($"[{info.Number}]操作人已扫描");
        }

        var list = GetInfoList(tranId, Erp操作人);
        // With no operators on the order, any existing employee passes.
        if (list.Count == 0) return info;
        if (list.Select(r => r.Number).ToList().Contains(value))
        {
            // 校验操作员
            return info;
        }
        throw Oops.Bah($"[{value}]不匹配, 请扫描正确的操作人");
    }

    /// <summary>
    /// Mirrors ReSetCheckMo for operators: mark one matching ERP entry, write the list back, then
    /// append the scan to the Pda list.
    /// </summary>
    private void ReSetCheckEmp(long tranId, PdaBaseInfo info)
    {
        var list1 = GetInfoList(tranId, Erp操作人);
        if (list1.Count > 0)
        {
            var item = list1.FirstOrDefault(r => r.IsMatch == false && r.Number == info.Number);
            if (item != null)
            {
                item.IsMatch = true;
            }
        }
        SetInfoList(tranId, list1, Erp操作人);

        SetInfoList(tranId, info, Pda操作人);
    }

    /// <summary>
    /// Also reads the equipment group name as DeviceType. The device must match the order's machine
    /// type rather than a list of numbers.
    /// </summary>
    private PdaBaseInfo CheckDevice(long tranId, string value)
    {
        var project = App.GetService<ProjDcArgService>(_serviceProvider);
        var result = project.Client.QueryBillData(new QueryBillParam()
        {
            FormId = "ENG_Equipment",
            FieldKeys =
            [
                "FID",
                "FNumber",
                "FName",
                "F_SBRV_Group.FName AS DeviceType",
            ],
            Filters =
            [
                new QueryFilter("FNumber", QueryType.Equals, value),
            ],
            PageNo = 0,
            PageSize = 999,
        }).Result;
        if (result.Count == 0) throw Oops.Bah($"Erp设备[{value}]不存在");

        var info = new PdaBaseInfo()
        {
            Id = result[0]["FId"]?.ToString() ?? "",
            Number = result[0]["FNumber"]?.ToString() ?? "",
            Name = result[0]["FName"]?.ToString() ?? "",
            DeviceType = result[0]["DeviceType"]?.ToString() ?? "",
        };
        var billData = PdaCacheService.GetBillData(tranId);
        // If the order has no machine type, any existing device is accepted.
        if (string.IsNullOrEmpty(billData.ScanHead["源机台类型"]?.ToString() ?? "")) return info;
        // The comparison is an exact string match against the stored source type, with no trimming
        // or case folding.
        if (info.DeviceType != (billData.ScanHead["源机台类型"]?.ToString() ?? ""))
        {
            throw Oops.Bah($"[{value}]不匹配, 请扫描正确的设备");
        }
        return info;
    }

    /// <summary>
    /// Stores a single PdaBaseInfo under the device key, replacing any earlier scan. GetDevice
    /// reads it back as one object.
    /// </summary>
    private void ReSetCheckDevice(long tranId, PdaBaseInfo info)
    {
        var data = PdaCacheService.GetBillData(tranId);
        data.ExtendArgs[Pda设备] = info;
    }

    /// <summary>
    /// Rebuilds the display text from the cached lists. For example, names A and B with only B
    /// matched show "A,B√". An empty ERP list leaves the field unchanged.
    /// </summary>
    public override void RefreshShow(long tranId)
    {
        var mos = GetInfoList(tranId, Erp模具);
        if (mos.Count > 0)
        {
            var value = mos.Select(r => r.IsMatch ? r.Name + "√" : r.Name).ToList();
            SetScanHeadValue(tranId, "模具", string.Join(",", value));
        }
        
        var emp = GetInfoList(tranId, Erp操作人);
        if (emp.Count > 0)
        {
            var values = emp.Select(r => r.IsMatch ? r.Name + "√" : r.Name).ToList();
            SetScanHeadValue(tranId, "操作员", string.Join(",", values));
        }

        // The √ appears once a device is stored and the order has a machine type. The type match
        // itself was already enforced in CheckDevice.
        var billData = PdaCacheService.GetBillData(tranId);
        if (!string.IsNullOrEmpty(billData.ScanHead["源机台类型"]?.ToString() ?? "") && GetDevice(tranId) != null)
        {
            SetScanHeadValue(tranId, "机台类型", billData.ScanHead["源机台类型"]?.ToString() + "√");
        }
        base.RefreshShow(tranId);
    }

    /// <summary>
    /// The base processing runs first, then CheckDc. A barcode is refused until a source bill is
    /// loaded and the required dies, operators and device are matched.
    /// </summary>
    public override void BeforeScanBarcode(long tranId, BarBarcode barcode, PdaScanHead scanHead, List<PdaScanDetail> scanDetails, PdaBillStockInfo stockInfo, List<PdaBarcode> barcodeList)
    {
        base.BeforeScanBarcode(tranId, barcode, scanHead, scanDetails, stockInfo, barcodeList);
        CheckDc(tranId);
    }

    /// <summary>
    /// The same checks run before the base submit, so an unmatched state can never be submitted.
    /// </summary>
    public override string Submit(long tranId, PdaBillData billData, bool isRepeat, ExtensionObject properties)
    {
        CheckDc(tranId);
        return base.Submit(tranId, billData, isRepeat, properties);
    }

    /// <summary>
    /// A full-check flag requires every ERP entry to be matched before the scan or submit may
    /// proceed. An empty ERP list passes.
    /// </summary>
    private void CheckDc(long tranId)
    {
        // 是否扫描源单
        var billData = PdaCacheService.GetBillData(tranId);
        if (billData.SourceHeads.Count == 0) throw Oops.Bah("请先扫描源单");
        // The flags come from the order's fields copied in AfterSetSourceInfo. bool.Parse accepts
        // values such as "True" or "false", ignoring case.
        bool ifMoValid = bool.Parse(billData.ScanHead["模具是否全校验"]?.ToString() ?? "");
        bool ifEmpValid = bool.Parse(billData.ScanHead["人员是否全校验"]?.ToString() ?? "");

        // 模具
        if (ifMoValid)
        {
            var item1 = GetInfoList(tranId, Erp模具);
            if (item1.Count > 0)
            {
                var items = item1.FirstOrDefault(r => r.IsMatch == false);
                if (items != null)
                {
                    throw Oops.Bah($"[{items.Number}]模具没有匹配到");
                }
            }
        }

        // 人员
        if (ifEmpValid)
        {
            var item1 = GetInfoList(tranId, Erp操作人);
            if (item1.Count > 0)
            {
                var items = item1.FirstOrDefault(r => r.IsMatch == false);
                if (items != null)
                {
                    throw Oops.Bah($"[{items.Number}]操作人没有匹配到");
                }
            }
        }

        // 机台类型
        if (!string.IsNullOrEmpty(billData.ScanHead["机台类型"]?.ToString() ?? ""))
        {
            // A non-empty machine type display means a device is required. Its stored DeviceType
            // must equal the order's source type.
            var device = GetDevice(tranId);
            if (device == null)
            {
                throw Oops.Bah("请先扫描设备");
            }
            if (device.DeviceType != (billData.ScanHead["源机台类型"]?.ToString() ?? ""))
            {
                throw Oops.Bah("扫描设备机台类型不匹配");
            }
        }
    }

    /// <summary>
    /// Runs only after the base save succeeds. An error result is returned untouched, and no report
    /// row is written.
    /// </summary>
    protected override PdaSubmitMessage SaveBill(long tranId, string sourceKey, string destKey, int rob, DataTable submitTable, Dictionary<string, PdaSummaryInfo> summaryDetails)
    {
        var result = base.SaveBill(tranId, sourceKey, destKey, rob, submitTable, summaryDetails);
        if (result.ErrCode != 0) return result;

        var billData = PdaCacheService.GetBillData(tranId);

        var report = App.GetService<SqlSugarRepository<ProjDcReport>>(_serviceProvider);
        // One YitIdHelper id serves as the report's Id, Number and Name. The report records the
        // order, the material, ERP versus PDA dies and operators (PDA names de-duplicated), and
        // the scanned device.
        var reportId = YitIdHelper.NextId();
        var report1 = new ProjDcReport()
        {
            Id = reportId,
            Number = reportId.ToString() ?? "",
            Name = reportId.ToString() ?? "",
            MoBillNo = billData.ScanHead["MoBillNo"]?.ToString() ?? "",
            MaterialNumber = billData.ScanHead["FMaterialIDNumber"]?.ToString() ?? "",
            MaterialName = billData.ScanHead["FMaterialIDName"]?.ToString() ?? "",
            MaterialSpec = billData.ScanHead["FMaterialIDSpecification"]?.ToString() ?? "",
            ErpEmp = string.Join(",", GetInfoList(tranId, Erp操作人).Select(r => r.Name)),
            ErpMo = string.Join(",", GetInfoList(tranId, Erp模具).Select(r => r.Name)),
            ErpDeviceType = billData.ScanHead["源机台类型"]?.ToString() ?? "",
            PdaEmp = string.Join(",", GetInfoList(tranId, Pda操作人).Select(r => r.Name).Distinct().ToList()),
            PdaMo = string.Join(",", GetInfoList(tranId, Pda模具).Select(r => r.Name).Distinct().ToList()),
            PdaDevice = GetDevice(tranId) == null ? "" : GetDevice(tranId)!.Number,
            PdaDeviceType = GetDevice(tranId) == null ? "" : GetDevice(tranId)!.DeviceType,
        };
        report.Insert(report1);

        // If any detail has ScanQty below Qty, the state is kept as temp data so that
        // BillDataInitialization can resume the same source bill. Otherwise the temp data is
        // cleared.
        if (!billData.ScanDetails.All(r => r.ScanQty >= r.Qty))
        {
            billData.SaveTempData();
        }
        else
        {
            billData.ResetTempData();
        }

        // The unified response is filled with code P202 and a millisecond UTC timestamp, while the
        // save result is still returned to the caller.
        UnifyContext.Fill(new PdaExtrasRestfulResult<object>()
        {
            Code = (int)PdaRestfulCode.P202,
            Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
        });
        return result;
    }

    /// <summary>
    /// These are the ExtendArgs keys. The Erp lists come from the production order, and the Pda
    /// entries hold what was actually scanned.
    /// </summary>
    private const string Erp模具 = "ErpMoList";
    private const string Pda模具 = "PdaMoList";

    private const string Erp操作人 = "ErpEmpList";
    private const string Pda操作人 = "PdaEmpList";

    private const string Pda设备 = "PdaDeviceList";

    /// <summary>
    /// Holds one ERP record. IsMatch is only meaningful in the Erp lists. DeviceType is only filled
    /// by CheckDevice.
    /// </summary>
    public class PdaBaseInfo
    {
        public string Id { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }

        public string DeviceType { get; set; }

        public bool IsMatch { get; set; }
    }

    /// <summary>
    /// 页面结构
    /// </summary>
    private class Schema : IPdaBillSchema
    {
        /// <summary>
        /// 单头信息
        /// </summary>
        public List<PdaColumn> DestHead => new List<PdaColumn>
        {
            new PdaColumn()
            {
                // The property builds a new list on each access. The check columns carry
                // FieldDataKeys that match the keys SetFieldModifyAction tests, while display
                // columns without one are filled through SetScanHeadValue.
                Fieldname = "orgName",
                Caption = "组织",
                Type = "string",
                Readonly = true,
                IsShow = true,
                FieldDataKey = "ScanHead.OrgName"
            },
            new PdaColumn()
            {
                Fieldname = "date",
                Caption = "日期",
                Type = "date",
                Readonly = false,
                IsShow = false,
                FieldDataKey = "ScanHead.Date"
            },
            new PdaColumn()
            {
                Fieldname = "moBillNo",
                Caption = "生产订单编号",
                Type = "string",
                Readonly = true,
                IsShow = true,
                FieldDataKey = "ScanHead.MoBillNo"
            },
            new PdaColumn()
            {
                Fieldname = "pickerName",
                Caption = "领料人",
                Type = "lookup",
                Readonly = false,
                IsShow = false,
                Lookup = new PdaLookup()
                {
                    LookupKey = "BD_NEWSTAFF",
                    LookupMappings = new List<PdaLookupMapping>()
                    {
                        // 领料人ID
                        new("PickerId", "FID"),
                        // 领料人编码
                        new("PickerNumber", "FNumber"),
                        // 领料人名称
                        new("PickerName", "FName"),
                    },
                    LookupDataKey = "ScanHead.PickerName"
                }
            },

            new PdaColumn()
            {
                Fieldname = "模具",
                Caption = "模具",
                Type = "string",
                Readonly = true,
                IsShow = true
            },
            new PdaColumn()
            {
                Fieldname = "校验模具",
                Caption = "校验模具",
                Type = "string",
                Readonly = false,
                IsShow = true,
                FieldDataKey = "ScanHead.校验模具"
            },
            new PdaColumn()
            {
                Fieldname = "操作员",
                Caption = "操作员",
                Type = "string",
                Readonly = true,
                IsShow = true
            },
            new PdaColumn()
            {
                Fieldname = "校验操作员",
                Caption = "校验操作员",
                Type = "string",
                Readonly = false,
                IsShow = true,
                FieldDataKey = "ScanHead.校验操作员"
            },
            new PdaColumn()
            {
                Fieldname = "模具是否全校验",
                Caption = "模具是否全校验",
                Type = "bool",
                Readonly = true,
                IsShow = false
            },
            new PdaColumn()
            {
                Fieldname = "人员是否全校验",
                Caption = "人员是否全校验",
                Type = "bool",
                Readonly = true,
                IsShow = false
            },
            new PdaColumn()
            {
                Fieldname = "机台类型",
                Caption = "机台类型",
                Type = "string",
                Readonly = true,
                IsShow = true
            },
            new PdaColumn()
            {
                Fieldname = "校验设备",
                Caption = "校验设备",
                Type = "string",
                Readonly = false,
                IsShow = true,
                FieldDataKey = "ScanHead.校验设备"
            },
        };

        /// <summary>
        /// Has no initializer, so it is null unless set elsewhere.
        /// </summary>
        public List<PdaColumn> BillDetail { get; } 

        /// <summary>
        /// 条码信息
        /// </summary>
        public List<PdaColumn> Barcode => new List<PdaColumn>
        {
            new PdaColumn()
            {
                // Only the scanQty column is editable, through BarcodeList.ScanQty. The BillLink
                // below ties PRD_PPBOM as the source to PRD_PickMtrl as the destination.
                Fieldname = "id",
                Caption = "条形码内码",
                Type = "string",
                Readonly = true,
                IsShow = false
            },
            new PdaColumn()
            {
                Fieldname = "barcode",
                Caption = "条形码",
                Type = "string",
                Readonly = true,
                IsShow = true
            },
            new PdaColumn()
            {
                Fieldname = "materialNumber",
                Caption = "物料代码",
                Type = "string",
                Readonly = true,
                IsShow = true
            },
            new PdaColumn()
            {
                Fieldname = "materialName",
                Caption = "物料名称",
                Type = "string",
                Readonly = true,
                IsShow = true
            },
            new PdaColumn()
            {
                Fieldname = "stockName",
                Caption = "仓库名称",
                Type = "string",
                Readonly = true,
                IsShow = true
            },
            new PdaColumn()
            {
                Fieldname = "scanQty",
                Caption = "数量",
                Type = "number",
                Readonly = false,
                IsShow = true,
                FieldDataKey = "BarcodeList.ScanQty"
            },
            new PdaColumn()
            {
                Fieldname = "qty",
                Caption = "条码数量",
                Type = "number",
                Readonly = true,
                IsShow = true
            },
        };

        /// <summary>
        /// 单据关联关系
        /// </summary>
        public PdaBillLink BillLink => new PdaBillLink()
        {
            SourceKey = "PRD_PPBOM",
            SourceTitle = "生产用料清单",
            DestKey = "PRD_PickMtrl",
            DestTitle = "生产领料单",
            Rob = 1,
        };
    }
}
