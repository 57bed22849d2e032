/*
 * Abstract base for barcode models. A subclass supplies search and column schemas for the bill
 * list and the barcode list, an edit schema for barcodes, the bill's material-number and quantity
 * field names, and its service type. FuncKey and ModelServiceName are both read from
 * ServiceType.Name, so ServiceType must be set before either is used. The remaining classes
 * describe a single search field, grid column, edit cell and its render settings.
 */
using Lanvirex.Application.Contract;
using Lanvirex.Core.Converter;
using Lanvirex.Core.Enum;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Model;

public abstract class BaseBarModel : IBarModel
{
    public virtual string FuncKey { get => ServiceType.Name; }
    public virtual string TypeofIReportData { get; set; } = "";
    public abstract List<BarSearchColumnSchema> BillSearch { get; set; }
    public abstract List<BarBillColumnSchema> BillColumns { get; set; }
    public abstract List<BarSearchColumnSchema> BarcodeSearch { get; set; }
    public abstract List<BarBillColumnSchema> BarcodeColumns { get; set; }
    public abstract List<BarEditColumnSchema> BarcodeEditColumns { get; set; }
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public abstract string BillDataMaterialNumberFieldName { get; set; }
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public abstract string BillDataQtyFieldName { get; set; }
    public abstract Type ServiceType { get; set; }
    /// <summary>
    /// Unless a subclass overrides them, DefaultPerBarcodeQty starts at 0 and
    /// IsStrictControlMadeQty starts at true.
    /// </summary>
    public virtual decimal DefaultPerBarcodeQty { get; set; } = 0;
    public virtual bool IsStrictControlMadeQty { get; set; } = true;

    /// <summary>
    /// The setter discards its value, so the name always follows ServiceType, and assigning it, for
    /// example during deserialization, changes nothing.
    /// </summary>
    public virtual string ModelServiceName { get => ServiceType.Name; set { } }

    public virtual BarModelSchema ModelSchema { get; set; }

    public virtual BarModelParams ModelParams { get; set; }
}

public class BarSearchColumnSchema
{
    public string Label { get; set; }
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string Prop { get; set; }
    public SchemaInputType Type { get; set; }
    public Type OptionEnum { get; set; }
    public List<EnumOptionSchema> Options { get; set; }
    public object DefaultValue { get; set; }
}

public class BarBillColumnSchema
{
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string Field { get; set; }
    public string Title { get; set; }
    public bool Sortable { get; set; }
    public SchemaFormatter Formatter { get; set; }
    public int Width { get; set; }
    public Type OptionEnum { get; set; }
    public List<EnumOptionSchema> Options { get; set; }
}

public class BarEditColumnSchema
{
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string Field { get; set; }
    public string Title { get; set; }
    public BarEditRenderSchema EditRender { get; set; }
    public Type OptionEnum { get; set; }
    public List<EnumOptionSchema> Options { get; set; }
}

public class BarEditRenderSchema
{
    public SchemaElType Name { get; set; }
    public List<EnumOptionSchema> Options { get; set; }
    /// <summary>
    /// Props starts as a BarEditProp whose Size is "small", so an edit cell has a size even when
    /// none is set.
    /// </summary>
    public BarEditProp Props { get; set; } = new BarEditProp();
}

public class BarEditProp
{
    public string Size { get; set; } = "small";
}
