/*
 * Sets up the shared local-bill barcode builder to take material master records as barcode
 * sources. The base model runs the flow. This subclass supplies its key, the material service, the
 * source fields to load, how a loaded source row becomes a list cell, and a nested schema with
 * source, build and barcode columns. AddFieldNames derives its names from that schema's source
 * columns, so the two must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Furion.Localization;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Barcode.Dto;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Barcode.LocalBill.Bills
{
    /// <summary>
    /// Binds the generic base to BdMaterial, so source rows are material records.
    /// </summary>
    public class PdaLocalBillBuildBarcodeBarMaterialModel : PdaLocalBillBuildBarcodeBaseModel<BdMaterial>
    {
        public override IPdaSchema BillSchema { get; } = new PdaSchema();


        public PdaLocalBillBuildBarcodeBarMaterialModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }


        /// <summary>
        /// Each local-bill model in these files returns its own distinct Key string.
        /// </summary>
        public override string Key => "PdaLocalBillBarMaterial";
        /// <summary>
        /// Only this model in these files overrides FuncKey.
        /// </summary>
        protected override string FuncKey => "BdMaterialModel";

        /// <summary>
        /// The property is expression-bodied, so the service is resolved from ServiceProvider on
        /// every read rather than cached.
        /// </summary>
        protected override LanvirexBaseService<BdMaterial> StkBaseBillService =>
            Furion.App.GetService<BdMaterialService>(ServiceProvider);


        /// <summary>
        /// Returns each source column's FieldDataKey with sources. removed, followed by three fixed
        /// material flags. With the schema below, this gives number, name, specification,
        /// IsBatchManage, IsKfPeriod and ExpPeriod. tranId does not affect the result.
        /// </summary>
        protected override List<string> AddFieldNames(long tranId, PdaBuildBarcodeSchema billSchema)
        {
            // Replace strips every occurrence of sources., not only a leading one. A column with a
            // null FieldDataKey would throw here.
            var result = billSchema.SourceCells.Select(u => u.FieldDataKey.Replace("sources.", "")).ToList();
            result.Add("IsBatchManage");
            result.Add("IsKfPeriod");
            result.Add("ExpPeriod");
            return result;
        }


        /// <summary>
        /// Maps one loaded source row to a list cell: Id as the id, Number as the title, Name as
        /// the label and Specification as the sub-value. A missing key throws KeyNotFoundException,
        /// and a null value becomes an empty string. Example: Number M001 and Name Bolt give Title
        /// M001 and Label Bolt.
        /// </summary>
        protected override PdaApiVanCell GetSourceRefreshShow(Dictionary<string, object> source)
        {
            return new PdaApiVanCell()
            {
                Id = $"{source["Id"]}",
                Title = $"{source["Number"]}",
                Label = $"{source["Name"]}",
                SubValue = $"{source["Specification"]}"
            };
        }
        
        
        /// <summary>
        /// Schema private to this model. Source keys carry the sources. prefix that AddFieldNames
        /// strips. Build keys carry build. and point into the barcode being built.
        /// </summary>
        private class PdaSchema : PdaBuildBarcodeSchema
        {
            public override string Title { get; set; } = L.Text["物料"];


            public override List<PdaColumn> SourceCells { get; } = new List<PdaColumn>()
            {
                new PdaColumn()
                    {Fieldname = "number", Caption = L.Text["物料编码"], Type = "string", Readonly = false, IsShow = true,FieldDataKey = "sources.number"},
                new PdaColumn()
                    {Fieldname = "name", Caption = L.Text["物料名称"], Type = "string", Readonly = false, IsShow = true,FieldDataKey = "sources.name"},
                new PdaColumn()
                    {Fieldname = "specification", Caption = L.Text["规格型号"], Type = "string", Readonly = false, IsShow = true,FieldDataKey = "sources.specification"},
            };


            /// <summary>
            /// Material number and name are read-only. Barcode, batch, dates, auxiliary property
            /// and quantity are editable, and quantity is typed number.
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
            /// All columns are read-only and have no FieldDataKey. Quantity is typed string here,
            /// unlike in BuildCells.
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
