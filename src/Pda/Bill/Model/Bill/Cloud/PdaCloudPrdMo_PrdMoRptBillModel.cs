/*
 * Turns barcodes scanned against a production order (PRD_MO) into a production report bill
 * (PRD_MORPT) on top of the shared cloud bill model. The nested schema describes the device's head
 * fields (organization lookup and date) and its barcode grid. The nested parameters fix the
 * operation type, the stock type and the conversion rule. BillDataInitialization fills the head
 * with today's date and the user's first cloud organization. On submit, CreateSubmitTable defines
 * the columns and SetSubmitRowValue fills a row from one summary entry, so the two must use
 * identical column names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

public class PdaCloudPrdMo_PrdMoRptBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface)
  : PdaCloudBillModelBase(serviceProvider, k3CloudInterface)
{
  private class BillSchema : IPdaBillSchema
  {
    /// <summary>
    /// Expression-bodied, so every read builds a fresh list. The orgName lookup pairs OrgId,
    /// OrgNumber and OrgName with the lookup's FID, FNumber and FName, filling all three head
    /// values from one choice.
    /// </summary>
    public List<PdaColumn> DestHead => new List<PdaColumn>
    {
      new PdaColumn
      {
        Fieldname = "orgName",
        Caption = L.Text["组织"],
        Type = "lookup",
        Readonly = false,
        IsShow = true,
        Lookup = new PdaLookup
        {
          LookupKey = "ORG_Organizations",
          LookupDataKey = "ScanHead.OrgName",
          LookupMappings = new List<PdaLookupMapping>
          {
            new PdaLookupMapping("OrgId", "FID"),
            new PdaLookupMapping("OrgNumber", "FNumber"),
            new PdaLookupMapping("OrgName", "FName"),
          }
        }
      },
      new PdaColumn
      {
        Fieldname = "date",
        Caption = L.Text["日期"],
        Type = "date",
        Readonly = false,
        IsShow = true,
        Lookup = null,
        FieldDataKey = "ScanHead.Date"
      },
    };

    /// <summary>
    /// Only scanQty is editable and bound to BarcodeList.ScanQty. The read-only qty column shows
    /// the quantity carried by the barcode itself, and id is hidden.
    /// </summary>
    public List<PdaColumn> Barcode => new List<PdaColumn>
    {
      new PdaColumn
      {
        Fieldname = "id",
        Caption = L.Text["条形码内码"],
        Type = "string",
        Readonly = true,
        IsShow = false,
        Lookup = null
      },
      new PdaColumn
      {
        Fieldname = "barcode",
        Caption = L.Text["条形码"],
        Type = "string",
        Readonly = true,
        IsShow = true,
        Lookup = null
      },
      new PdaColumn
      {
        Fieldname = "materialNumber",
        Caption = L.Text["物料代码"],
        Type = "string",
        Readonly = true,
        IsShow = true,
        Lookup = null
      },
      new PdaColumn
      {
        Fieldname = "materialName",
        Caption = L.Text["物料名称"],
        Type = "string",
        Readonly = true,
        IsShow = true,
        Lookup = null
      },
      new PdaColumn
      {
        Fieldname = "stockName",
        Caption = L.Text["仓库名称"],
        Type = "string",
        Readonly = true,
        IsShow = true,
        Lookup = null
      },
      new PdaColumn
      {
        Fieldname = "scanQty",
        Caption = L.Text["数量"],
        Type = "number",
        Readonly = false,
        IsShow = true,
        Lookup = null,
        FieldDataKey = "BarcodeList.ScanQty"
      },
      new PdaColumn
      {
        Fieldname = "qty",
        Caption = L.Text["条码数量"],
        Type = "number",
        Readonly = true,
        IsShow = true,
        Lookup = null
      },
    };

    /// <summary>
    /// Declares PRD_MO as the source bill and PRD_MORPT as the destination, matching the pair named
    /// in Key.
    /// </summary>
    public PdaBillLink BillLink => new PdaBillLink
    {
      SourceKey = "PRD_MO",
      SourceTitle = L.Text["生产订单"],
      DestKey = "PRD_MORPT",
      DestTitle = L.Text["生产汇报单"],
      Rob = 1
    };

    public List<PdaColumn> BillDetail { get; }
  }

  private class BillParams : PdaCloudBillModelParams
  {
    /// <summary>
    /// Every model instance starts with these fixed values: receive operation, no initial stock,
    /// and the PRD_MO2MORPT conversion rule.
    /// </summary>
    public BillParams()
    {
      OpType = BarOpType.Receive;
      FirstStockType = FirstStockType.NoStock;
      RuleId = "PRD_MO2MORPT";
    }
  }

  /// <summary>
  /// Created once per model instance, so the schema and parameters are reused for each session the
  /// instance serves.
  /// </summary>
  public override PdaBillModelConfig Config { get; set; } =
    new PdaBillModelConfig { BillSchema = new BillSchema(), BillParams = new BillParams() };

  /// <summary>
  /// Combines the source key, the destination key and the RuleId set in BillParams.
  /// </summary>
  public override string Key => "PRD_MO_PRD_MORPT(PRD_MO2MORPT)";

  public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead,
    PdaSummaryInfo summaryInfo)
  {
    // A missing date becomes DBNull because the FDate column is typed DateTime and cannot hold
    // null.
    newRow["FDate"] = scanHead.Date.HasValue ? scanHead.Date.Value : DBNull.Value;
    newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
    newRow["[FENTITY].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
    newRow["[FENTITY].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
    // When FCheckProduct is true, the scanned quantity goes to FFinishQty; otherwise it goes to
    // FQuaQty, and the column not chosen is left unset.
    if (Convert.ToBoolean(summaryInfo.Values["FCheckProduct"]))
      newRow["[FENTITY].FFinishQty"] = summaryInfo.ScanQty;
    else
      newRow["[FENTITY].FQuaQty"] = summaryInfo.ScanQty;
    newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
    newRow["[FENTITY].FProduceDate"] =
      summaryInfo.Values.ProduceDate.HasValue ? summaryInfo.Values.ProduceDate.Value : DBNull.Value;
    newRow["[FENTITY].FExpiryDate"] =
      summaryInfo.Values.ExpiryDate.HasValue ? summaryInfo.Values.ExpiryDate.Value : DBNull.Value;
    newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
    // Serial numbers come from the base helper GetToCloudSerialNo for this summary entry.
    newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
    // The underscore-wrapped columns carry the source order and entry identifiers, plus the
    // related barcode ids from GetRelateBarcodeIds.
    newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
    newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
    newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
  }

  public override DataTable CreateSubmitTable()
  {
    var table = new DataTable();
    // The names must match the keys written in SetSubmitRowValue. Columns without a type default
    // to string; dates and quantities are typed so that DBNull and decimals fit.
    table.Columns.AddRange(new DataColumn[]
    {
      new ("FDate", typeof(DateTime)),
      new ("[FENTITY].FMaterialId.FNumber"),
      new ("[FENTITY].FStockId.FNumber"),
      new ("[FENTITY].FStockLocId.{stockLoc}.FNumber"),
      new ("[FENTITY].FQuaQty", typeof(decimal)),
      new ("[FENTITY].FFinishQty", typeof(decimal)),
      new ("[FENTITY].FLot.FNumber"),
      new ("[FENTITY].FProduceDate", typeof(DateTime)),
      new ("[FENTITY].FExpiryDate", typeof(DateTime)),
      new ("[FENTITY].FAuxPropId.{auxProp}.FNumber"),
      new ("[FENTITY].<FSerialSubEntity>.FSerialNo"),
      new ("[FENTITY]._SourceBillId_"),
      new ("[FENTITY]._SourceBillEntryId_"),
      new ("[FENTITY]._RelateData_")
    });
    return table;
  }

  public override void BillDataInitialization(PdaBillData billData)
  {
    base.BillDataInitialization(billData);
    // DateTime.Now.Date strips the time, so the head date is today at midnight.
    SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    billData.DataShow.CellAttributes.Add(new PdaCellAttributes("stock", true, false));
    var orgs = GetUserCloudOrgs(billData.TranId);
    // If the user has no cloud organizations, the organization head fields stay empty and must be
    // picked through the lookup.
    if (orgs.Count > 0)
    {
      var firstOrg = orgs.First();
      SetScanHeadValue(billData.TranId, "orgId", firstOrg.OrgId);
      SetScanHeadValue(billData.TranId, "orgNumber", firstOrg.OrgNumber);
      SetScanHeadValue(billData.TranId, "orgName", firstOrg.OrgName);
    }
  }
}
