/*
 * A plain data shape for one exported item row. It holds a material code and a product name, plus
 * the net and gross weight of a single piece in grams. Both weights are nullable, so a row can
 * leave either one empty.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Proj
{
    public class BratelixExportCustomer
    {
        /// <summary>
        /// 物料编码
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 单支净重/g
        /// </summary>
        public decimal? NetWeight { get; set; }

        /// <summary>
        /// 单支毛重/g
        /// </summary>
        public decimal? GrossWeight { get; set; }
    }
}
