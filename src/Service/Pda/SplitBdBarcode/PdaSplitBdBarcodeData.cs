/*
 * Holds the state of one PDA barcode-splitting session: the scanned barcode with its cell values,
 * the report templates to choose from and the chosen template, and the barcodes produced by the
 * split. It also keeps the model key, transaction id, user and the user's saved settings for the
 * screen. The display object and the template column are set up when the object is created.
 */
using Admin.NET.Core;
using Furion;
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Eng.Model;
using Lanvirex.Application.Model;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.SplitBdBarcode.Dto;
using Lanvirex.Application.Service.Setting.Config;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using SqlSugar;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Lanvirex.Application.Service.Pda.SplitBdBarcode;

public class PdaSplitBdBarcodeData : IPdaData
{
    public string ModelKey { get; set; }
    public long TranId { get; set; }
    public long UserId { get; set; }

    public bool IsEmptyData()
    {
        return true;
    }

    public BdBarcode CurBarcode { get; set; }
    public string CurTemplateId { get; set; }
    public bool IsSubmit { get; set; }

    public PdaSplitBdBarcodeModelUserConfig UserConfig { get; set; }

    /// <summary>
    /// Declared as the base PdaShow but initialised with the split-barcode show object, so a
    /// display exists before any scan.
    /// </summary>
    public PdaShow DataShow { get; set; }= new PdaSplitBdBarcodeShow();

    /// <summary>
    /// Getter-only, so the dictionary instance cannot be swapped; only its contents change.
    /// </summary>
    public Dictionary<string, string> BarcodeCells { get; } = new Dictionary<string, string>();

    public List<SysReportTemplate> Templates { get; set; } = new List<SysReportTemplate>();
    /// <summary>
    /// A single localized select column for picking a template; its option list starts empty.
    /// </summary>
    public List<PdaColumn> TemplateCells { get; } = new List<PdaColumn>()
    { 
        new PdaColumn
        {
            Fieldname = "template",
            Caption = L.Text["选择模板"],
            Type = "select",
            Readonly = false,
            IsShow = true,
            FieldDataKey = "template.template",
            Options=new List<PdaColumnOption>()
        },
    };
    /// <summary>
    /// A public field rather than a property, keyed by string like BarcodeCells.
    /// </summary>
    public Dictionary<string, string> TemplateValues=new Dictionary<string, string>();

    public List<PdaSplitBdBarcode> SplitBarcodes { get; set; } = new List<PdaSplitBdBarcode>();
}
