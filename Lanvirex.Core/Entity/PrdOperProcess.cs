namespace Lanvirex.Core.Entity;

public class PrdOperProcess
{
    public static (string billNo, int operNo) ScanCodeParsing(string scanCode) => throw new NotImplementedException();
    public static PrdOperProcess ProjGetOperProcess(IServiceProvider _serviceProvider, long dispatchId) => throw new NotImplementedException();
    public static PrdOperProcess ProjGetOperProcessByMiEntry(IServiceProvider _serviceProvider, long miId, long miEntryId) => throw new NotImplementedException();
    public string CurrentEntry { get; set; }
    public string CurrentMi { get; set; }
    public int? CurrentDispatch { get; set; }
    public Task ProcessProjFinishWorkBarcodeLineAsync(object existingReport, object barcodeDetail, string funcKey) => throw new NotImplementedException();
    public Task<long> ProjFinishWork(object item, bool arg2) => throw new NotImplementedException();
    public static PrdOperProcess GetOperProcess(IServiceProvider _serviceProvider, long dispatchId) => throw new NotImplementedException();
    public Task StartWork(object arg1) => throw new NotImplementedException();
    public List<object> MiEntries { get; set; }
    public int CanExecQty() => throw new NotImplementedException();
    public object GetCutterForEquipment(int id) => throw new NotImplementedException();
}
