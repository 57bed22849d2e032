/*
 * Carries a table id with its default list and search columns. Each list column gives its field,
 * title, width, format, option type, visibility and sortability.
 */
using Lanvirex.Core.Converter;
using Admin.NET.Core;
using Lanvirex.Application.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanvirex.Application
{
    public class StgWebTableDefaultInput
    {
        public string TableId { get; set; }

        /// <summary>
        /// Both lists start empty, so a new instance has no null collections.
        /// </summary>
        public List<DefaultListColumn> ListColumns { get; set; } = new List<DefaultListColumn>();

        public List<LiteSearchColumn> SearchColumns { get; set; } = new List<LiteSearchColumn>();

    }


    public class DefaultListColumn
    {
        [JsonConverter(typeof(CamelCaseValueConverter))]
        public string FieldName { get; set; }

        public string Title { get; set; }

        public int? Width { get; set; }

        /// <summary>
        /// StringEnumConverter writes and reads the format as its enum member name rather than a
        /// number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public FormatType? Format { get; set; }

        public string OptionType { get; set; }

        /// <summary>
        /// 是否可见
        /// </summary>
        public bool? Visible { get; set; }

        /// <summary>
        /// 是否可排序
        /// </summary>
        public bool? Sortable { get; set; }

    }
}
