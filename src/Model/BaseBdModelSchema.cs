/*
 * Display form of a Bd model's schema. Key and TypeFullName are the short and full names of
 * ServiceType, and the search, column and edit lists are in show form. Search Type is a string
 * where BdSearchSchema uses SchemaInputType, and a column's Formatter is an object where
 * BdColumnSchema uses SchemaFormatter. Show columns also carry an Options list. Key and
 * TypeFullName both dereference ServiceType, so it must be assigned before they are read or
 * serialized.
 */
using Lanvirex.Application.Bd.Model;
using Lanvirex.Application.Contract;
using Lanvirex.Core.Converter;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Model
{
    public class BaseBdModelSchema
    {
        public string Key { get => ServiceType.Name; }
        public string TypeFullName { get => ServiceType.FullName; }
        public Type ServiceType { get; set; }
        public List<BdSearchSchemaShow> Search { get; set; }
        public List<BdColumnSchemaShow> Columns { get; set; }
        public List<BdEditColumnSchemaShow> EditColumns { get; set; }
        public IServiceProvider ServiceProvider { get; }
    }

    public class BdSearchSchemaShow
    {
        public string Label { get; set; }
        [JsonConverter(typeof(CamelCaseValueConverter))]
        public string Prop { get; set; }
        public string Type { get; set; }
        public string Options { get; set; }
    }

    public class BdColumnSchemaShow
    {
        [JsonConverter(typeof(CamelCaseValueConverter))]
        public string Field { get; set; }
        public string Title { get; set; }
        public bool Sortable { get; set; }
        public object Formatter { get; set; }
        public Type OptionEnum { get; set; }
        public List<EnumOptionSchema> Options { get; set; }
        public bool IsLink { get; set; }
    }

    public class BdEditColumnSchemaShow
    {
        public string Type { get; set; }
        public string Label { get; set; }
        [JsonConverter(typeof(CamelCaseValueConverter))]
        public string Prop { get; set; }
        public int Col { get; set; }
        public string LookupKey { get; set; }
        public string LookupArgs { get; set; }
        public List<EnumOptionSchema> Options { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsRequired { get; set; }
        /// <summary>
        /// LookupMapping has only a getter and starts as an empty list, so callers can add mappings
        /// but cannot replace the list or set it to null.
        /// </summary>
        public List<SchemaLookupMapping> LookupMapping { get; } = new List<SchemaLookupMapping>();
    }
}
