using Lanvirex.Core.Converter;
using Lanvirex.Core.Enum;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Model;

/// <summary>
/// Search field on a base-data screen; Prop is sent to the client in camelCase.
/// </summary>
public class BdSearchSchema
{
    public string Label { get; set; }
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string Prop { get; set; }
    public SchemaInputType Type { get; set; }
    public string Options { get; set; }
}

/// <summary>
/// List column; Formatter sets how the client shows the value, and IsLink marks the column that
/// opens the edit form.
/// </summary>
public class BdColumnSchema
{
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string Field { get; set; }
    public string Title { get; set; }
    public bool Sortable { get; set; }
    public SchemaFormatter Formatter { get; set; }
    public Type OptionEnum { get; set; }
    public bool IsLink { get; set; }
}

/// <summary>
/// Edit-form field; Col sets the layout columns, and the Lookup members set up picking a value from
/// another screen.
/// </summary>
public class BdEditColumnSchema
{
    public SchemaEditInputType Type { get; set; }
    public string Label { get; set; }
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string Prop { get; set; }
    public int Col { get; set; }
    public string LookupKey { get; set; }
    public string LookupArgs { get; set; }
    public Type OptionEnum { get; set; }
    public bool IsReadOnly { get; set; }
    public bool IsRequired { get; set; }
    /// <summary>
    /// Getter only, so mappings are added to the list, never swapped for a new list.
    /// </summary>
    public List<SchemaLookupMapping> LookupMapping { get; } = new List<SchemaLookupMapping>();
}
