/*
 * Sets up the shared local-bill barcode builder to take StkInventory records as barcode sources.
 * Besides the key and the service, it supplies the source fields to load, a mapping from each
 * loaded row to a list cell, and a nested schema of source, build and barcode columns. Field names
 * come from the schema's source columns plus material and batch fields. The list cell shows the
 * batch number where the material model shows the specification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Furion.Localization;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Barcode.LocalBill.Bills
{
    /// <summary>
    /// Unlike the material model, this model does not override FuncKey, so the base value applies.
    /// </summary>
    public class PdaLocalBillBuildBarcodeBarStkInventoryModel : PdaLocalBillBuildBarcodeBaseModel<StkInventory>
    {
        /// <summary>
        /// Built once per model instance by the initializer, so every read returns the same schema
        /// and lists.
        /// </summary>
        public override IPdaSchema BillSchema { get; } = new PdaSchema();


        public PdaLocalBillBuildBarcodeBarStkInventoryModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Distinct from the other local-bill model keys.
        /// </summary>
        public override string Key => "PdaLocalBillBarStkInventory";

        /// <summary>
        /// Resolved from ServiceProvider on every read, since the property is expression-bodied.
        /// </summary>
        protected override LanvirexBaseService<StkInventory> StkBaseBillService =>
            Furion.App.GetService<StkInventoryService>(ServiceProvider);


        /// <summary>
        /// Same shape as the material model's version, but with four extra names instead of three.
        /// With the schema below, the result is materialNumber, materialName,
        /// materialSpecification, MaterialIsBatchManage, MaterialIsKfPeriod, MaterialExpPeriod and
        /// BatchNo. tranId does not affect the result.
        /// </summary>
        protected override List<string> AddFieldNames(long tranId, PdaBuildBarcodeSchema billSchema)
        {
            var result = billSchema.SourceCells.Select(u => u.FieldDataKey.Replace("sources.", "")).ToList();
            result.Add("MaterialIsBatchManage");
            result.Add("MaterialIsKfPeriod");
            result.Add("MaterialExpPeriod");
            // GetSourceRefreshShow reads BatchNo, and no source column yields that name.
            result.Add("BatchNo");
            return result;
        }


        /// <summary>
        /// Maps a loaded row to a list cell, with MaterialNumber as the title, MaterialName as the
        /// label and BatchNo as the sub-value. If any of the four keys is missing,
        /// KeyNotFoundException is thrown, and null values print as empty strings. Example:
        /// MaterialNumber M001 and BatchNo B7 give Title M001 and SubValue B7.
        /// </summary>
        protected override PdaApiVanCell GetSourceRefreshShow(Dictionary<string, object> source)
        {
            return new PdaApiVanCell()
            {
                Id = $"{source["Id"]}",
                Title = $"{source["MaterialNumber"]}",
                Label = $"{source["MaterialName"]}",
                SubValue = $"{source["BatchNo"]}"
            };
        }
        
        /// <summary>
        /// Private to this model. It has the same build and barcode columns as the material schema,
        /// but its source columns use material-prefixed names.
        /// </summary>
        private class PdaSchema : PdaBuildBarcodeSchema
        {
            public override string Title { get; set; } = L.Text["即时库存"];


            /// <summary>
            /// Their suffixes, with sources. stripped, head the list returned by AddFieldNames.
            /// </summary>
            public override List<PdaColumn> SourceCells { get; } = new List<PdaColumn>()
            {
                new PdaColumn()
                    {Fieldname = "materialNumber", Caption = L.Text["物料编码"], Type = "string", Readonly = false, IsShow = true,FieldDataKey = "sources.materialNumber"},
                new PdaColumn()
                    {Fieldname = "materialName", Caption = L.Text["物料名称"], Type = "string", Readonly = false, IsShow = true,FieldDataKey = "sources.materialName"},
                new PdaColumn()
                    {Fieldname = "materialSpecification", Caption = L.Text["规格型号"], Type = "string", Readonly = false, IsShow = true,FieldDataKey = "sources.materialSpecification"},
            };


            /// <summary>
            /// Only material number and name are read-only, and quantity is typed number.
            /// </summary>
            public override List<PdaColumn> BuildCells { get; } = new List<PdaColumn>()
            {
                new PdaColumn()
                    {Fieldname = "barcode", Caption = L.Text["条码"], Type = "string", Readonly = false, IsShow = true,FieldDataKey = "build.Barcode"},
                new PdaColumn()
                    {Fieldname = "material.number", Caption = L.Text["物料编码"], Type = "string", Readonly = true, IsShow = true,FieldDataKey = "build.Material.Number"},
                new PdaColumn()
                    {Fieldname = "material.name", Caption = L.Text["物料名称"], Type = "string", Readonly = true, IsShow = true,FieldDataKey = "build.Material.Name"},
                new PdaColumn()
                    {Fieldname = "batchNo", Caption = L.Text["批号"], Type = "string", Readonly = false, IsShow = true,FieldDataKey = "build.BatchNo"},
                new PdaColumn()
                    {Fieldname = "produceDate", Caption = L.Text["生产日期"], Type = "date", Readonly = false, IsShow = true,FieldDataKey = "build.ProduceDate"},
                new PdaColumn()
                    {Fieldname = "expiryDate", Caption = L.Text["有效期至"], Type = "date", Readonly = false, IsShow = true,FieldDataKey = "build.ExpiryDate"},
                new PdaColumn()
                    {Fieldname = "auxProp", Caption = L.Text["辅助属性"], Type = "string", Readonly = false, IsShow = true,FieldDataKey = "build.auxProp"},
                new PdaColumn()
                    {Fieldname = "qty", Caption = L.Text["数量"], Type = "number", Readonly = false, IsShow = true,FieldDataKey = "build.Qty"},
            };


            /// <summary>
            /// All columns are read-only and have no FieldDataKey, and quantity is typed string
            /// here.
            /// </summary>
            public override List<PdaColumn> BarcodeCells { get; } = new List<PdaColumn>()
            {
                new PdaColumn()
                    {Fieldname = "barcode", Caption = L.Text["条码"], Type = "string", Readonly = true, IsShow = true},
                new PdaColumn()
                    {Fieldname = "materialNumber", Caption = L.Text["物料编码"], Type = "string", Readonly = true, IsShow = true},
                new PdaColumn()
                    {Fieldname = "materialName", Caption = L.Text["物料名称"], Type = "string", Readonly = true, IsShow = true},
                new PdaColumn()
                    {Fieldname = "materialSpec", Caption = L.Text["规格型号"], Type = "string", Readonly = true, IsShow = true},
                new PdaColumn()
                    {Fieldname = "unitNumber", Caption = L.Text["单位编码"], Type = "string", Readonly = true, IsShow = true},
                new PdaColumn()
                    {Fieldname = "unitName", Caption = L.Text["单位名称"], Type = "string", Readonly = true, IsShow = true},
                new PdaColumn()
                    {Fieldname = "batchNo", Caption = L.Text["批号"], Type = "string", Readonly = true, IsShow = true},
                new PdaColumn()
                    {Fieldname = "produceDate", Caption = L.Text["生产日期"], Type = "date", Readonly = true, IsShow = true},
                new PdaColumn()
                    {Fieldname = "qty", Caption = L.Text["数量"], Type = "string", Readonly = true, IsShow = true},
                new PdaColumn()
                    {Fieldname = "supplierName", Caption = L.Text["供应商名称"], Type = "string", Readonly = true, IsShow = true},
            };
        }
    }
}
