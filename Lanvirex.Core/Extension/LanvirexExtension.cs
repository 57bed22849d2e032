using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using SqlSugar;
using System.Reflection.Emit;

namespace Lanvirex.Core.Extension;

public static class LanvirexExtension
{
    public static PropertyBuilder AddProperty(this TypeBuilder source, string fieldName, Type dataType) => throw new NotImplementedException();
    public static IEnumerable<object> IncludeNavCol(this ISugarQueryable<ApsMaterialLine> source) => throw new NotImplementedException();
    public static IEnumerable<object> IncludeNavCol(this ISugarQueryable<PrdMi> source, bool arg1) => throw new NotImplementedException();
    public static object GetAsync(this string source) => throw new NotImplementedException();
    public static object IncludeNavCol(this ISugarQueryable<BdBarcode> source) => throw new NotImplementedException();
    public static object IncludeNavCol(this ISugarQueryable<ApsTempMiEntry> source) => throw new NotImplementedException();
    public static object IncludeNavCol(this ISugarQueryable<ApsMiEntry> source) => throw new NotImplementedException();
    public static IEnumerable<object> IncludeNavCol(this ISugarQueryable<PrdOperStartWork> source) => throw new NotImplementedException();
    public static IEnumerable<object> IncludeNavCol(this ISugarQueryable<QmInspectItem> source) => throw new NotImplementedException();
    public static IEnumerable<object> IncludeNavCol(this ISugarQueryable<QmDefectProcess> source) => throw new NotImplementedException();
    public static void SetPropertyValue(this object source, string propertyName, object arg2, bool arg3) => throw new NotImplementedException();
    public static IEnumerable<object> IncludeNavCol(this ISugarQueryable<object> source, bool includeEntry) => throw new NotImplementedException();
    public static object GetDescriptionValue(this Type source) => throw new NotImplementedException();
    public static IEnumerable<object> IncludeNavCol(this ISugarQueryable<StkBillType> source) => throw new NotImplementedException();
    public static IEnumerable<object> IncludeNavCol(this ISugarQueryable<ApsMi> source) => throw new NotImplementedException();
    public static object IncludeNavCol(this ISugarQueryable<BdMaterial> source) => throw new NotImplementedException();
    public static object IncludeNavCol(this ISugarQueryable<EngOper> source, bool arg1) => throw new NotImplementedException();
    public static string ToJson(this Dictionary<string, string> source) => throw new NotImplementedException();
    public static object IncludeNavCol(this ISugarQueryable<BdWhLoc> source) => throw new NotImplementedException();
    public static object IncludeNavCol(this ISugarQueryable<StkReceive> source) => throw new NotImplementedException();
    public static object IncludeNavCol(this ISugarQueryable<StkInNotice> source) => throw new NotImplementedException();
    public static bool IsNull(this string source) => throw new NotImplementedException();
    public static object IncludeNavCol(this ISugarQueryable<ProjPressLineData> source, bool arg1) => throw new NotImplementedException();
    public static object IncludeNavCol(this ISugarQueryable<BarBarcode> source) => throw new NotImplementedException();
}
