/*
 * Row shapes for two spreadsheet exports built with Magicodes. The first type is one carton-level
 * row with model, material, packing, weight and pallet data. The second is one row per reel ID or
 * serial number, with its material, carton, date code, batch, brand and origin. Each column header
 * comes from ExporterHeader.DisplayName rather than from the property name, and both types carry
 * CartonId and DateCode.
 */
using Magicodes.ExporterAndImporter.Core;

namespace Lanvirex.Application.Proj.Dto
{
    public class ProjBratelixExport1Dto
    {
        /// <summary>
        /// The header text is used exactly as written in DisplayName. Renaming the property leaves
        /// the column header unchanged, while editing the text changes the header in the exported
        /// sheet.
        /// </summary>
        [ExporterHeader(DisplayName = "D7T7_INDEX")]
        public string DT7Index { get; set; }

        [ExporterHeader(DisplayName = "ROW_ID")]
        public string RowId { get; set; }

        [ExporterHeader(DisplayName = "C7RTON_ID")]
        public string CartonId { get; set; }

        [ExporterHeader(DisplayName = "7PP_MODELS")]
        public string PPModels { get; set; }

        [ExporterHeader(DisplayName = "XM_M7TNR")]
        public string XMMaterialNumber { get; set; }

        [ExporterHeader(DisplayName = "LIFNR_M7TNR_L")]
        public string SupplierMaterialNumber { get; set; }

        [ExporterHeader(DisplayName = "M7KTX")]
        public string MaterialDescription { get; set; }

        [ExporterHeader(DisplayName = "MODELNUMBER")]
        public string ModelNumber { get; set; }

        [ExporterHeader(DisplayName = "BR7ND")]
        public string Brand { get; set; }

        [ExporterHeader(DisplayName = "PL7CE")]
        public string Place { get; set; }

        [ExporterHeader(DisplayName = "BOX_SIZE")]
        public string BoxSize { get; set; }

        [ExporterHeader(DisplayName = "BOX_SPEC")]
        public string BoxSpec { get; set; }

        /// <summary>
        /// The weights are nullable decimals, so a missing weight stays null instead of defaulting
        /// to zero, unlike the string columns around them.
        /// </summary>
        [ExporterHeader(DisplayName = "BRGEW_P")]
        public decimal? GrossWeight { get; set; }

        [ExporterHeader(DisplayName = "NTGEW_P")]
        public decimal? NetWeight { get; set; }

        /// <summary>
        /// Quantity, pallet count, pallet size and total volume are strings, so no number
        /// formatting is applied to them here.
        /// </summary>
        [ExporterHeader(DisplayName = "QU7NTITY")]
        public string Quantity { get; set; }

        [ExporterHeader(DisplayName = "BRGEW")]
        public decimal? TotalGrossWeight { get; set; }

        [ExporterHeader(DisplayName = "LOT_QTY")]
        public string PalletCount { get; set; }

        [ExporterHeader(DisplayName = "LOT_SIZE")]
        public string PalletSize { get; set; }

        [ExporterHeader(DisplayName = "TOT7L_VLUME")]
        public string TotalVolumeWithPallet { get; set; }

        [ExporterHeader(DisplayName = "LOT_NO")]
        public string PalletNumber { get; set; }

        [ExporterHeader(DisplayName = "D7TE_CODE")]
        public string DateCode { get; set; }

        [ExporterHeader(DisplayName = "B7TCH_ID")]
        public string BatchId { get; set; }

        [ExporterHeader(DisplayName = "7SN_ITEM_NO")]
        public string SerialItemNo { get; set; }
    }

    /// <summary>
    /// Holds one row per reel ID or serial number rather than per carton.
    /// </summary>
    public class ProjBratelixExport2Dto
    {
        [ExporterHeader(DisplayName = "REELID/SN")]
        public string ReelIdSn { get; set; }

        [ExporterHeader(DisplayName = "客户物料编码")]
        public string BratelixMaterialCode { get; set; }

        [ExporterHeader(DisplayName = "物料描述")]
        public string MaterialDescription { get; set; }

        /// <summary>
        /// The shipped quantity is a string, counted in pieces as its header says.
        /// </summary>
        [ExporterHeader(DisplayName = "发货数量(PC)")]
        public string ShippingQuantity { get; set; }

        [ExporterHeader(DisplayName = "C7rton ID")]
        public string CartonId { get; set; }

        [ExporterHeader(DisplayName = "D7TE_CODE")]
        public string DateCode { get; set; }

        [ExporterHeader(DisplayName = "批次号码")]
        public string BatchNumber { get; set; }

        [ExporterHeader(DisplayName = "供应商料号")]
        public string SupplierPartNumber { get; set; }

        [ExporterHeader(DisplayName = "原厂条码")]
        public string ManufacturerBarcode { get; set; }

        [ExporterHeader(DisplayName = "品牌")]
        public string Brand { get; set; }

        [ExporterHeader(DisplayName = "原产国代码")]
        public string CountryOfOriginCode { get; set; }

        [ExporterHeader(DisplayName = "型号")]
        public string Model { get; set; }
    }
}
