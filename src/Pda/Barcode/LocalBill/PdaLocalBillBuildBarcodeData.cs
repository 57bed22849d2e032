/*
 * Holds the state for a local-bill barcode-building screen. PdaLocalBillBuildBarcodeData carries
 * the model key, transaction and template ids, user config, code rules, templates and auxiliary
 * property types. It also holds source rows and generated barcodes as raw dictionaries with their
 * paging, plus the barcode being built. PdaLocalBillBuildBarcodeShow is the display view of the
 * same screen, holding sources and barcodes as PdaApiVanCell entries, and the data object starts
 * with one as its DataShow. A namespace-level PdaSchema defines bill columns keyed by billNo and
 * entries_ fields.
 */
using System.Collections.Generic;
using Furion.Localization;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Barcode.Dto;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Barcode.LocalBill
{
    /// <summary>
    /// Schema for a bill with entries. Its source columns use the bill number plus
    /// entries_-prefixed material and batch fields. It is internal and separate from the private
    /// PdaSchema classes nested in the material and inventory models.
    /// </summary>
    internal class PdaSchema : PdaBuildBarcodeSchema
    {
        /// <summary>
        /// Settable, unlike the column lists, so an instance can be retitled without building a new
        /// schema.
        /// </summary>
        public override string Title { get; set; } = L.Text["收料通知单"];


        /// <summary>
        /// With sources. stripped, these keys give billNo, entries_MaterialNumber,
        /// entries_MaterialName, entries_MaterialSpecification and entries_BatchNo. Unlike in the
        /// material and inventory schemas, the batch number is a visible source column here.
        /// </summary>
        public override List<PdaColumn> SourceCells { get; } = new List<PdaColumn>()
        {
            new PdaColumn()
                {Fieldname = "billNo", Caption = L.Text["单据编号"], Type = "string", Readonly = false, IsShow = true,FieldDataKey = "sources.billNo"},
            new PdaColumn()
                {Fieldname = "entries_MaterialNumber", Caption = L.Text["物料编码"], Type = "string", Readonly = false, IsShow = true,FieldDataKey = "sources.entries_MaterialNumber"},
            new PdaColumn()
                {Fieldname = "entries_MaterialName", Caption = L.Text["物料名称"], Type = "string", Readonly = false, IsShow = true,FieldDataKey = "sources.entries_MaterialName"},
            new PdaColumn()
                {Fieldname = "entries_MaterialSpecification", Caption = L.Text["规格型号"], Type = "string", Readonly = false, IsShow = true,FieldDataKey = "sources.entries_MaterialSpecification"},
            new PdaColumn()
                {Fieldname = "entries_BatchNo", Caption = L.Text["批号"], Type = "string", Readonly = false, IsShow = true,FieldDataKey = "sources.entries_BatchNo"},
        };


        /// <summary>
        /// Same build columns as the material and inventory schemas. Barcode, batch, dates,
        /// auxiliary property and quantity are editable, material number and name are read-only,
        /// and quantity is typed number.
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
        /// Adds srcBillNo after the barcode, which the material and inventory barcode lists lack.
        /// Otherwise every column is read-only without a FieldDataKey, and quantity is typed
        /// string.
        /// </summary>
        public override List<PdaColumn> BarcodeCells { get; } = new List<PdaColumn>()
        {
            new PdaColumn()
                {Fieldname = "barcode", Caption = L.Text["条码"], Type = "string", Readonly = true, IsShow = true},
            new PdaColumn()
                {Fieldname = "srcBillNo", Caption = L.Text["单据编号"], Type = "string", Readonly = true, IsShow = true},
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

    /// <summary>
    /// Mutable state object for the screen, implementing IPdaData. Collections and DataShow are
    /// initialised inline, so a new instance has empty collections rather than null ones, while
    /// ModelKey and UserConfig start null. Both paging objects start at page 1, size 10 and total
    /// 0, and BuildCount starts at 1. Source and barcode rows are kept here as raw dictionaries,
    /// while DataShow holds their display cells. Several members are public fields rather than
    /// properties.
    /// </summary>
    public class PdaLocalBillBuildBarcodeData : IPdaData
    {
        /// <summary>
        /// 界面类型
        /// </summary>
        public string ModelKey { get; set; }

        /// <summary>
        /// 事务ID 用于 获取模板
        /// </summary>
        public long TranId { get; set; }


        /// <summary>
        /// 操作人员
        /// </summary>
        public long UserId { get; set; }

        /// <summary>
        /// 后台模板Id
        /// </summary>
        public long TemplateId { get; set; }


        /// <summary>
        /// 配置信息
        /// </summary>
        public PdaBuildBarcodeUserConfig UserConfig { get; set; }


        /// <summary>
        /// 下推 带生成条码 前端数据
        /// </summary>
        public PdaShow DataShow { get; set; } = new PdaLocalBillBuildBarcodeShow();

        /// <summary>
        /// 查找条码规则Lookup 数据 前端需要 一张单据会对应多张条码规则表....
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> CodeRuleLookups { get; } = new();

        /// <summary>
        /// 下推 带生成条码 源单数据
        /// </summary>
        public List<Dictionary<string, object>> Sources = new();

        /// <summary>
        /// 源单分页信息
        /// </summary>
        public PdaApiPagination SourcePage { get; set; } = new PdaApiPagination()
        {
            Page = 1,
            PageSize = 10,
            Total = 0
        };

        /// <summary>
        /// 源单选择标题
        /// </summary>
        public Dictionary<string, string> SourceCells = new();

        /// <summary>
        /// 生成条码数据
        /// </summary>
        public BdBarcode BuildCells = new();

        /// <summary>
        /// 已生成条码
        /// </summary>
        public List<Dictionary<string, object>> Barcodes = new();

        /// <summary>
        /// 已生成条码分页信息
        /// </summary>
        public PdaApiPagination BarcodePage { get; set; } = new PdaApiPagination()
        {
            Page = 1,
            PageSize = 10,
            Total = 0
        };
        
        /// <summary>
        /// 查找条码规则
        /// </summary>
        public List<BarBarcodeCodeRule> BarcodeRules = new();

        /// <summary>
        /// 可切换的模板
        /// </summary>
        public List<PdaReportTemplate> Templates = new();

        /// <summary>
        /// 展示的条码
        /// </summary>
        public Dictionary<string,object> ShowBarcode = new();
        
        /// <summary>
        /// 查找条码 条件
        /// </summary>
        public string SearchBarcodeValue { get; set; } = "";

        /// <summary>
        /// 生成数量
        /// </summary>
        public int BuildCount { get; set; } = 1;

        /// <summary>
        /// 辅助属性类型数据
        /// </summary>
        public List<BdAuxPropType> AuxPropTypes = new();

        /// <summary>
        /// Returns true unconditionally, without inspecting any field.
        /// </summary>
        public bool IsEmptyData()
        {
            return true;
        }
    }

    /// <summary>
    /// Display view of the screen, derived from PdaShow. Compared with the data class, TemplateId
    /// is a string rather than a long, and sources and barcodes are PdaApiVanCell lists rather than
    /// dictionaries. The paging objects come from the parameterless constructor, not the page 1,
    /// size 10 values the data class sets. BuildCount starts at 0 here instead of 1, so it differs
    /// from the data class until it is assigned.
    /// </summary>
    public class PdaLocalBillBuildBarcodeShow : PdaShow
    {
        /// <summary>
        /// 当前选择的模板
        /// </summary>
        public string TemplateId { get; set; }
        
        /// <summary>
        /// 当前选择的PC 打印机
        /// </summary>
        public string PcPrintName { get; set; }

        /// <summary>
        /// 当前数量
        /// </summary>
        public int BuildCount { get; set; }

        /// <summary>
        /// 源单多选
        /// </summary>
        public Dictionary<string, string> SourceCells = new();

        /// <summary>
        /// 源单数据
        /// </summary>
        public List<PdaApiVanCell> Sources = new();

        /// <summary>
        /// 源单分页信息
        /// </summary>
        public PdaApiPagination SourcePage = new();

        /// <summary>
        /// 生成条码数据
        /// </summary>
        public BdBarcode BuildCells = new();

        /// <summary>
        /// 已生成条码
        /// </summary>
        public List<PdaApiVanCell> Barcodes = new();

        /// <summary>
        /// 已生成条码分页信息
        /// </summary>
        public PdaApiPagination BarcodePage = new();

        /// <summary>
        /// 展示条码
        /// </summary>
        public Dictionary<string, object> ShowBarcode = new();

        /// <summary>
        /// 辅助属性类型数据
        /// </summary>
        public  List<BdAuxPropType> AuxPropTypes = new();
    }
}
