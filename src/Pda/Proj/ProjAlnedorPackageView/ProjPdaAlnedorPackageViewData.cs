/*
 * Holds the per-transaction state of a PDA packing session that pairs one outer box with a list of
 * inner boxes. It keeps the selected document header, the customer short name, the current outer
 * box info and its scanned barcode, the inner box list with a current entry and its index, the
 * scanned inner barcodes, a display object and a parse rule. It implements IPdaData alongside
 * PdaProjPackageData and reuses the ProjThreeinone package header and box info types. Apart from
 * the initial empty lists, barcode and display object, the only logic is IsEmptyData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DataValidation;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;
using System.ComponentModel.DataAnnotations;
using Furion.DataEncryption;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using Yitter.IdGenerator;
using Microsoft.AspNetCore.Http.Features;
using Mapster;
using Furion.JsonSerialization;
using Lanvirex.Application.Pda.ProjThreeinone.ProjPackage;
using Newtonsoft.Json.Linq;
using Lanvirex.Application.Pda.Proxy;

namespace Lanvirex.Application.Pda.Proj.ProjAlnedorPackageView
{
    /// <summary>
    /// 数据存放区
    /// </summary>
    public class ProjPdaAlnedorPackageViewData : IPdaData
    {
        /// <summary>
        /// 模型标识
        /// </summary>
        public string ModelKey { get; set; }

        /// <summary>
        /// 唯一标识
        /// </summary>
        public long TranId { get; set; }
        /// <summary>
        /// 用户id
        /// </summary>
        public long UserId { get; set; }
        /// <summary>
        /// 数据是空的
        /// </summary>
        /// <returns></returns>
        public bool IsEmptyData()
        {
            // Emptiness depends only on the scanned inner barcode list. A session with an outer
            // barcode, header or box info set but no inner barcodes still counts as empty.
            return Barcodes.Count <= 0;
        }
        /// <summary>
        /// 客户简称
        /// </summary>
        public string CustShortName { get; set; }
        /// <summary>
        /// 单据信息
        /// </summary>
        public PdaProjThreeinonePackageHeadInfo HeadInfo { get; set; }
        /// <summary>
        /// 当前外箱信息
        /// </summary>
        public PdaProjThreeinonePackageCurInfo CurOuterBoxInfo { get; set; }
        /// <summary>
        /// 内箱列表
        /// </summary>
        public List<PdaProjThreeinonePackageCurInfo> InnerBoxes { get; set; } = new List<PdaProjThreeinonePackageCurInfo>();
        /// <summary>
        /// 当前内箱
        /// </summary>
        public PdaProjThreeinonePackageCurInfo CurInnerBoxInfo { get; set; }
        /// <summary>
        /// 当前内箱索引
        /// </summary>
        public int CurInnerBoxInfoIndex { get; set; }

        /// <summary>
        /// 展示信息
        /// </summary>
        public PdaShow DataShow { get; set; } = new ProjPdaAlnedorPackageViewShow();

        /// <summary>
        /// 扫描的外箱条码
        /// </summary>
        public BarBarcode outerBarcode { get; set; } = new BarBarcode();

        /// <summary>
        /// 扫描内箱条码
        /// </summary>
        public List<BarBarcode> Barcodes { get; set; } = new List<BarBarcode>();

        /// <summary>
        /// 解析规则
        /// </summary>
        public ProjBoxCodeParseRule Rule { get; set; }
    }

}
