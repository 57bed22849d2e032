// Stand-in for Magicodes.IE: the Excel export/import attributes that name the sheet and the column headers.
using Magicodes.IE.Core;

namespace Magicodes.ExporterAndImporter.Core
{
    /// <summary>Column header of an exported property.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ExporterHeaderAttribute : Attribute
    {
        public ExporterHeaderAttribute() { }

        public ExporterHeaderAttribute(string displayName, float fontSize, string format, bool isBold, bool isAutoFit, bool autoCenterColumn, int width, KnownColor fontColor)
        {
            DisplayName = displayName; FontSize = fontSize; Format = format; IsBold = isBold;
            IsAutoFit = isAutoFit; AutoCenterColumn = autoCenterColumn; Width = width; FontColor = fontColor;
        }

        public string DisplayName { get; set; }
        /// <summary>Header font size; 0 keeps the default.</summary>
        public float FontSize { get; set; }
        /// <summary>Excel number format of the column's cells.</summary>
        public string Format { get; set; }
        public bool IsBold { get; set; } = true;
        public bool IsAutoFit { get; set; }
        public bool AutoCenterColumn { get; set; }
        /// <summary>Column width; 0 keeps the default.</summary>
        public int Width { get; set; }
        public KnownColor FontColor { get; set; } = (KnownColor)(-1);
        public bool IsIgnore { get; set; }
        /// <summary>Sort key of the column (stable, ties keep the property order).</summary>
        public int ColumnIndex { get; set; }
    }

    /// <summary>Column header of an imported property.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ImporterHeaderAttribute : Attribute
    {
        /// <summary>Header text the column is found by; empty means the property name.</summary>
        public string Name { get; set; }
        /// <summary>Written as a note on the template's header cell.</summary>
        public string Description { get; set; }
        /// <summary>Date format of the column (template cell format, text parsing on import).</summary>
        public string Format { get; set; }
        public bool IsIgnore { get; set; }
        public bool AutoTrim { get; set; }
        /// <summary>Sort key of the template column (stable, ties keep the property order).</summary>
        public int ColumnIndex { get; set; }
    }
}

namespace Magicodes.ExporterAndImporter.Excel
{
    /// <summary>Sheet settings of an exported class.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ExcelExporterAttribute : Attribute
    {
        /// <summary>Sheet name.</summary>
        public string Name { get; set; }
        public bool AutoFitAllColumn { get; set; }
    }

    /// <summary>Sheet settings of an imported class.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ExcelImporterAttribute : Attribute
    {
        /// <summary>Kept as given; the stand-in reports errors only in the ImportResult.</summary>
        public bool IsLabelingError { get; set; }
    }
}

namespace Magicodes.IE.Core
{
    /// <summary>Font colour of a header; only the "none" value (-1) is used.</summary>
    public enum KnownColor { }
}
