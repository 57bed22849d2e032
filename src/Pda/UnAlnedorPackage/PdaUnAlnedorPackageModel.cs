/*
 * Bill model keyed "UnAlnedorPackage". ScanBarcode loads a three-in-one package by its barcode and
 * lists its live barcodes, and SelectFieldData with "DelBarcode" removes one barcode from that
 * list. Submit, inside a unit of work, clears Ex3 on the barcodes still listed and calls
 * BindBarcodeAsync for the package with an empty id list. Every entry point ends in RefreshShow,
 * which rebuilds the show's package number, barcode rows and BillCells from the data.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Package.Data;
using Lanvirex.Application.Service;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Application.Pda.UnAlnedorPackage;

public class PdaUnAlnedorPackageModel : PdaModelBillBase<PdaUnAlnedorPackageShow, PdaUnAlnedorPackageData>
{
    /// <summary>
    /// Each access to these properties resolves the service again from ServiceProvider.
    /// </summary>
    private BarPackageService PackageService => App.GetService<BarPackageService>(ServiceProvider);
    private BarBarcodeService BarcodeService => App.GetService<BarBarcodeService>(ServiceProvider);
    private SqlSugarRepository<BarBarcode> BarcodeRep =>
        App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);

    public override string Key { get; } = "UnAlnedorPackage";


    /// <inheritdoc />
    public PdaUnAlnedorPackageModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override IPdaSchema BillSchema { get; } = new PdaPackageAlnedorSchema();

    /// <inheritdoc />
    public override void Initialization()
    {
    }

    /// <inheritdoc />
    public override void RefreshShow(long tranId)
    {
        var data = GetPdaData(tranId);
        var pdaShow = GetPdaShow(tranId);
        pdaShow.PackageNo = data.Package?.PackageBarcode;
        // Both lists are cleared before they are rebuilt, so calling this repeatedly does not
        // duplicate rows.
        pdaShow.Barcodes.Clear();
        data.Barcodes.ForEach(r =>
        {
            pdaShow.Barcodes.Add(new()
            {
                BarcodeId = r.Id,
                Title = r.Barcode,
                Label = $"{r.MaterialNumber}, 数量: {r.Qty:0.###}",
                Value = r.MaterialName,
                Qty = r.Qty
            });
        });
        pdaShow.BillCells.Clear();
        foreach (var billCell in data.BillCells)
        {
            pdaShow.BillCells.Add(billCell.Key, billCell.Value);
        }
    }

    /// <inheritdoc />
    public override void BillDataInitialization(IPdaData pdaData, bool isNotReset)
    {
    }

    private Task SelectFieldDataDelBarcode(long tranId, string fieldValue)
    {
        var data = GetPdaData(tranId);
        // A fieldValue that is not numeric throws from long.Parse. An id that is not in the list
        // throws the "箱内没找到条码" error.
        var barcodeId = long.Parse(fieldValue);
        var barcode = data.Barcodes.FirstOrDefault(r => r.Id == barcodeId);
        if (barcode == null) throw Oops.Bah("箱内没找到条码");
        data.Barcodes.Remove(barcode);
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public override async Task ScanBarcode(long tranId, string barcode)
    {
        var pdaData = GetPdaData(tranId);

        var package = await PackageService.GetPackageByPackageBarcode(new()
        {
            PackageBarcode = barcode
        });
        if (package == null) throw Oops.Bah("未找到箱码");
        // Only packages whose Memo is exactly "三码合一装箱" are accepted.
        if (package.Memo != "三码合一装箱") throw Oops.Bah("只能扫描装箱(三码合一)条码");
        pdaData.Package = package;
        // 查询条码
        var barcodes = await BarcodeRep.GetListAsync(r => r.ParentPackageId == package.Id && r.Status != BarcodeStatus.已报废 && !r.IsDelete);
        pdaData.Barcodes.Clear();
        if (barcodes.Count > 0)
        {
            foreach (var barBarcode in barcodes)
            {
                // Rows replace those of any earlier scan, so only the current package's
                // barcodes are held.
                pdaData.Barcodes.Add(barBarcode);
            }
        }

        RefreshShow(tranId);
    }

    /// <inheritdoc />
    public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
    {
        if (fieldKey == "DelBarcode")
        {
            await SelectFieldDataDelBarcode(tranId, fieldValue);
        }

        RefreshShow(tranId);
    }

    /// <inheritdoc />
    public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
    {
        var pdaData = GetPdaData(tranId);

        // An exception thrown before Commit skips the commit. The finally block still refreshes
        // the show and disposes the unit of work.
        var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
        try
        {
            if (pdaData.Package == null) throw Oops.Bah("请先扫描箱码, 或选择生成新箱");
            // This is a lazy projection of the in-memory list, evaluated when the query that
            // follows runs.
            var barcodeIds = pdaData.Barcodes.Select(r => r.Id);
            var barcodes = await Rep.Change<BarBarcode>().AsQueryable().Where(r => barcodeIds.Contains(r.Id))
                .ToListAsync();
            // Ex3 is cleared on each barcode still listed. Barcodes that were removed through
            // DelBarcode are not touched.
            barcodes.ForEach(r => r.Ex3 = null);
            await Rep.Change<BarBarcode>().UpdateRangeAsync(barcodes);
            await PackageService.BindBarcodeAsync(new()
            {
                BarcodeIds = new(),
                PackageId = pdaData.Package.Id
            });
            pdaData.IsSubmit = true;
            uow.Commit(); // 提交
        }
        catch (Exception)
        {
            throw;
        }
        finally
        {
            RefreshShow(tranId);
            uow.Dispose();
        }
    }

    private string GetDictionaryValue(string key, Dictionary<string, string> dictionary)
    {
        // Returns "" both when the key is missing and when its value is null.
        return dictionary.TryGetValue(key, out var tryValue) ? tryValue ?? "" : "";
    }

    /// <summary>
    /// The schema declares no bill columns; BillCells starts as an empty list.
    /// </summary>
    public class PdaPackageAlnedorSchema : IPdaSchema
    {
        /// <inheritdoc />
        public List<PdaColumn> BillCells { get; } = new();
    }
}
