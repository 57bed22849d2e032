/*
 * Display-side counterpart of BaseBarModel. It holds the same search, column and edit lists, but
 * several enum-typed members become strings or objects: search Type, column Formatter and edit
 * render Name. This lets a schema carry values that are not enum members. It is concrete, and it
 * has no ModelSchema, ModelParams or ModelServiceName. FuncKey reads ServiceType.Name, so reading
 * it throws a NullReferenceException while ServiceType is null.
 */
using Lanvirex.Application.Bd.Model;
using Lanvirex.Application.Contract;
using Lanvirex.Core.Converter;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Model;

public class BaseBarModelSchema
{
    public string FuncKey { get => ServiceType.Name; }
    public string TypeofIReportData { get; set; }
    public List<BarSearchColumnSchemaShow> BillSearch { get; set; }
    public List<BarBillColumnSchemaShow> BillColumns { get; set; }
    public List<BarSearchColumnSchemaShow> BarcodeSearch { get; set; }
    public List<BarBillColumnSchemaShow> BarcodeColumns { get; set; }
    public List<BarEditColumnSchemaShow> BarcodeEditColumns { get; set; }
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string BillDataMaterialNumberFieldName { get; set; }
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string BillDataQtyFieldName { get; set; }
    public Type ServiceType { get; set; }

    /// <summary>
    /// These defaults are the same as in BaseBarModel: quantity 0 and strict control on.
    /// </summary>
    public virtual decimal DefaultPerBarcodeQty { get; set; } = 0;
    public virtual bool IsStrictControlMadeQty { get; set; } = true;
}

public class BarSearchColumnSchemaShow
{
    public string Label { get; set; }
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string Prop { get; set; }
    public string Type { get; set; }
    public Type OptionEnum { get; set; }
    public List<EnumOptionSchema> Options { get; set; }
    public object DefaultValue { get; set; }
}

public class BarBillColumnSchemaShow
{
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string Field { get; set; }
    public string Title { get; set; }
    public bool Sortable { get; set; }
    /// <summary>
    /// Typed as object, so it can hold either a SchemaFormatter value or some other representation.
    /// </summary>
    public object Formatter { get; set; }
    public int Width { get; set; }
    public Type OptionEnum { get; set; }
    public List<EnumOptionSchema> Options { get; set; }
}

public class BarEditColumnSchemaShow
{
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string Field { get; set; }
    public string Title { get; set; }
    public BarEditRenderSchemaShow EditRender { get; set; }
    public Type OptionEnum { get; set; }
    public List<EnumOptionSchema> Options { get; set; }
}

public class BarEditRenderSchemaShow
{
    public string Name { get; set; }
    public List<EnumOptionSchema> Options { get; set; }
    /// <summary>
    /// Like the bar model's render schema, Props defaults to size "small".
    /// </summary>
    public BarEditProp Props { get; set; } = new BarEditProp();
}
