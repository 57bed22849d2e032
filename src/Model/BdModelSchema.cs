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
/// Edit-form field of the older model layout; it is an edit column with the same members.
/// </summary>
public class BdEditColumnSchema : BdEditColumn
{
}
