/*
 * Declares, as data only, how transfer-notice source bills are pulled into a PDA scan and turned
 * into a transfer bill. The class has no logic of its own; every member is an overridden property
 * with an initializer. Mappings copy source-bill fields into scan head or detail fields.
 * CalcMappings derive the detail quantity from two source entry fields. DetailContents choose
 * which detail fields are shown, and BarcodeMappings decide which scanned-barcode fields are
 * saved. SubmitMappings and SubmitBillType describe the submitted bill. The entry-name properties
 * at the end name the collections that the dotted "Entries." and barcode paths refer to.
 */
namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkReceive
{
    /// <summary>
    /// 调拨任务=》调拨单 任务配置
    /// </summary>
    public class LocalBillLinkStkTask_StkTransfer : LocalBillLinkParamBase
    {
        /// <summary>
        /// Key identifies this link configuration among the other LocalBillLinkParamBase
        /// configurations and must stay unique among them.
        /// </summary>
        public override string Key { get; set; } = "StkTask_StkTransfer";

        /// <summary>
        /// Only the FormPlugInListConst.DBSQD bill type is accepted as a source; the list has a
        /// single entry.
        /// </summary>
        public override List<string> SourceBillTypes { get; set; } = new() { FormPlugInListConst.DBSQD};

        /// <summary>
        /// Only the HarbourConst.StkTransferNotice bill key is accepted as a source, which pairs
        /// with the DefaultValue that SubmitMappings later stamps on each entry.
        /// </summary>
        public override List<string> SourceBillKeys { get; set; } = new() { HarbourConst.StkTransferNotice };

        /// <summary>
        /// In each mapping, LocalBillFiledName is a path on the source bill and ScanFiledName is
        /// the scan field it fills. A plain name is a head field, while a "Entries.X" or
        /// "Entries.X.Y" path reaches into each source entry or a nested object such as Material,
        /// SrcWhArea, SrcWhLoc, Unit or Owner. ScanType says whether the target is the scan head or
        /// a scan detail line. The source Id feeds SrcBillId on the head and both SrcBillId and
        /// SrcTaskId on detail lines. The source BillNo appears as a head mapping, while detail
        /// SrcBillNo comes from the source's own SrcBillNo field.
        /// </summary>
        public override List<LocalBillLinkMapping> Mappings { get; set; } = new List<LocalBillLinkMapping>()
        {
            new LocalBillLinkMapping()
            {
                // The first two mappings are Head type, so bill number and id land once on the
                // scan head rather than on every detail line.
                LocalBillFiledName = LocalBillConst.BillNo,
                ScanFiledName = StkInNotice_StkReceiveConst.SrcBillNo,
                ScanType = LocalBillLinkMappingScanType.Head

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = LocalBillConst.Id,
                ScanFiledName = StkInNotice_StkReceiveConst.SrcBillId,
                ScanType = LocalBillLinkMappingScanType.Head

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = LocalBillConst.SrcBillType,
                ScanFiledName = StkInNotice_StkReceiveConst.DestBillType,
                ScanType = LocalBillLinkMappingScanType.Detail

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.Material}.Id",
                ScanFiledName = StkInNotice_StkReceiveConst.MaterialId,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.Material}.Number",
                ScanFiledName = StkInNotice_StkReceiveConst.MaterialNumber,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.Material}.Name",
                ScanFiledName = StkInNotice_StkReceiveConst.MaterialName,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.SrcWhArea}.Id",
                ScanFiledName = StkInNotice_StkReceiveConst.WhAreaId,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.SrcWhArea}.Number",
                ScanFiledName = StkInNotice_StkReceiveConst.WhAreaNumber,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.SrcWhArea}.Name",
                ScanFiledName = StkInNotice_StkReceiveConst.WhAreaName,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.SrcWhLoc}.Id",
                ScanFiledName = StkInNotice_StkReceiveConst.WhLocId,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.SrcWhLoc}.Number",
                ScanFiledName = StkInNotice_StkReceiveConst.WhLocNumber,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.SrcWhLoc}.Name",
                ScanFiledName = StkInNotice_StkReceiveConst.WhLocName,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.BatchNo}",
                ScanFiledName = StkInNotice_StkReceiveConst.BatchNo,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.ProduceDate}",
                ScanFiledName = StkInNotice_StkReceiveConst.ProduceDate,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.Unit}.Id",
                ScanFiledName = StkInNotice_StkReceiveConst.UnitId,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.Unit}.Number",
                ScanFiledName = StkInNotice_StkReceiveConst.UnitNumber,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.Unit}.Name",
                ScanFiledName = StkInNotice_StkReceiveConst.UnitName,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.OwnerId}",
                ScanFiledName = StkInNotice_StkReceiveConst.OwnerId,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.Owner}.Number",
                ScanFiledName = StkInNotice_StkReceiveConst.OwnerNumber,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = $"{LocalBillConst.Entries}.{LocalBillConst.Owner}.Name",
                ScanFiledName = StkInNotice_StkReceiveConst.OwnerName,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =LocalBillConst.SrcBillKey,
                ScanFiledName = StkInNotice_StkReceiveConst.SrcBillKey,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =LocalBillConst.SrcBillNo,
                ScanFiledName = StkInNotice_StkReceiveConst.SrcBillNo,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =LocalBillConst.SrcBillId,
                ScanFiledName = StkInNotice_StkReceiveConst.SrcBillId,
                ScanType = LocalBillLinkMappingScanType.Detail
            },

            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.SrcBillEntryId}",
                ScanFiledName =StkInNotice_StkReceiveConst.SrcBillEntryId,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.SrcBillEntrySeq}",
                ScanFiledName =StkInNotice_StkReceiveConst.SrcBillEntrySeq,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =LocalBillConst.Id,
                ScanFiledName =StkInNotice_StkReceiveConst.SrcTaskId,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.EntryId}",
                ScanFiledName =StkInNotice_StkReceiveConst.SrcTaskEntryId,
                ScanType = LocalBillLinkMappingScanType.Detail
            },




        };

        /// <summary>
        /// The detail scan field Qty is derived from two source entry fields, Entries.Qty and
        /// Entries.ExecQty, both tagged LocalBillCalcType.Sub. Changing either CalcType changes the
        /// quantity offered on every detail line.
        /// </summary>
        public override List<LocalBillQtyCalcMapping> CalcMappings { get; set; } = new List<LocalBillQtyCalcMapping>()
        {
            new LocalBillQtyCalcMapping()
            {
                // The target is LocalBillConst.Qty on the detail, which is a different constant
                // from StkInNotice_StkReceiveConst.Qty that DetailContents displays as the task
                // quantity.
                ScanFiledName = LocalBillConst.Qty,
                ScanType = LocalBillLinkMappingScanType.Detail,
                CalcFieldNames = new List<LocalBillCalcFieldMapping>()
                {
                    new LocalBillCalcFieldMapping() { LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.Qty}", CalcType = LocalBillCalcType.Sub },
                    new LocalBillCalcFieldMapping() { LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.ExecQty}", CalcType = LocalBillCalcType.Sub },
                }
            }
        };

        /// <summary>
        /// Five detail fields are displayed, each with a localized title. Batch number, area and
        /// location use Col 1, while task quantity and executed (scanned) quantity use Col 2.
        /// </summary>
        public override List<LocalBillContentInfo> DetailContents { get; set; } = new List<LocalBillContentInfo>()
        {
            new LocalBillContentInfo(){ScanFiledName=StkInNotice_StkReceiveConst.BatchNo,Title=L.Text["批号"],Col=1},
            new LocalBillContentInfo(){ScanFiledName=StkInNotice_StkReceiveConst.WhAreaName,Title=L.Text["库区"],Col=1},
            new LocalBillContentInfo(){ScanFiledName=StkInNotice_StkReceiveConst.WhLocName,Title=L.Text["库位"],Col=1},
            new LocalBillContentInfo(){ScanFiledName=StkInNotice_StkReceiveConst.Qty,Title=L.Text["任务数量"],Col=2},
            new LocalBillContentInfo(){ScanFiledName=StkInNotice_StkReceiveConst.ScanQty,Title=L.Text["执行数量"],Col=2},
        };

        /// <summary>
        /// For each scanned barcode, the Id is saved as BarcodeId, and MaterialId and BatchNo are
        /// saved under the same names. The ScanQty entered during scanning is saved as Qty, so the
        /// stored quantity is the scanned amount, not the barcode's own quantity.
        /// </summary>
        public override List<LocalBillLinkBarcodeMapping> BarcodeMappings { get; set; } = new List<LocalBillLinkBarcodeMapping>()
        {
            new LocalBillLinkBarcodeMapping()
            {
                // Renaming Id to BarcodeId keeps the barcode's identity apart from the Id of the
                // saved barcode row.
                ScanBarcodeName = LocalBillConst.Id,
                SaveBarcodeName = LocalBillConst.BarcodeId,
            },
            new LocalBillLinkBarcodeMapping()
            {
                ScanBarcodeName = LocalBillConst.MaterialId,
                SaveBarcodeName = LocalBillConst.MaterialId,
            },
            new LocalBillLinkBarcodeMapping()
            {
                ScanBarcodeName = LocalBillConst.BatchNo,
                SaveBarcodeName = LocalBillConst.BatchNo,
            },
            new LocalBillLinkBarcodeMapping()
            {
                ScanBarcodeName = StkInNotice_StkReceiveConst.ScanQty,
                SaveBarcodeName = LocalBillConst.Qty,
            },
        };


        #region 提交单据信息

        /// <summary>
        /// 提交实体类型
        /// </summary>
        public override Type SubmitBillType { get; set; }= typeof(StkTransferService);

        /// <summary>
        /// 提交单据属性映射关系集合
        /// </summary>
        public override List<LocalBillLinkMapping> SubmitMappings { get; set; } = new List<LocalBillLinkMapping>()
        {
            new LocalBillLinkMapping()
            {
                // These mappings run in the opposite direction from Mappings. Scan fields fill the
                // fields named by LocalBillFiledName on the bill submitted through SubmitBillType
                // (StkTransferService). Head mappings set Date, BillType from DestBillType,
                // WarehouseId, DepartmentId, and Memo from Note. Detail mappings fill each entry,
                // with Entries.Qty taken from ScanQty. Entries.SrcBillKey has an empty
                // ScanFiledName and a DefaultValue of HarbourConst.StkTransferNotice, so every
                // submitted entry gets that constant rather than a scanned value. SrcTaskId and
                // SrcTaskEntryId carry the task link that Mappings wrote onto the detail lines.
                LocalBillFiledName =LocalBillConst.Date,
                ScanFiledName = StkInNotice_StkReceiveConst.Date,
                ScanType = LocalBillLinkMappingScanType.Head

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = LocalBillConst.BillType,
                ScanFiledName =StkInNotice_StkReceiveConst.DestBillType,
                ScanType = LocalBillLinkMappingScanType.Head

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName = LocalBillConst.WarehouseId,
                ScanFiledName = StkInNotice_StkReceiveConst.WareHouseId,
                ScanType = LocalBillLinkMappingScanType.Head

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =LocalBillConst.DepartmentId,
                ScanFiledName = StkInNotice_StkReceiveConst.DepartmentId,
                ScanType = LocalBillLinkMappingScanType.Head

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =LocalBillConst.Memo,
                ScanFiledName =StkInNotice_StkReceiveConst.Note,
                ScanType = LocalBillLinkMappingScanType.Head

            },

            //明细
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.MaterialId}",
                ScanFiledName = StkInNotice_StkReceiveConst.MaterialId,
                ScanType = LocalBillLinkMappingScanType.Detail

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.SrcWhAreaId}",
                ScanFiledName =StkInNotice_StkReceiveConst.WhAreaId,
                ScanType = LocalBillLinkMappingScanType.Detail

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.SrcWhLocId}",
                ScanFiledName =StkInNotice_StkReceiveConst.WhLocId,
                ScanType = LocalBillLinkMappingScanType.Detail

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.DestWhAreaId}",
                ScanFiledName =StkInNotice_StkReceiveConst.DestWhAreaId,
                ScanType = LocalBillLinkMappingScanType.Detail

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.DestWhLocId}",
                ScanFiledName = StkInNotice_StkReceiveConst.DestWhLocId,
                ScanType = LocalBillLinkMappingScanType.Detail

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.BatchNo}",
                ScanFiledName = StkInNotice_StkReceiveConst.BatchNo,
                ScanType = LocalBillLinkMappingScanType.Detail

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.ProduceDate}",
                ScanFiledName = StkInNotice_StkReceiveConst.ProduceDate,
                ScanType = LocalBillLinkMappingScanType.Detail

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.ExpiryDate}",
                ScanFiledName = StkInNotice_StkReceiveConst.ExpiryDate,
                ScanType = LocalBillLinkMappingScanType.Detail

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.Qty}",
                ScanFiledName = StkInNotice_StkReceiveConst.ScanQty,
                ScanType = LocalBillLinkMappingScanType.Detail

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.UnitId}",
                ScanFiledName = StkInNotice_StkReceiveConst.UnitId,
                ScanType = LocalBillLinkMappingScanType.Detail

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.SrcBillKey}",
                ScanFiledName = "",
                ScanType = LocalBillLinkMappingScanType.Detail,
                DefaultValue=HarbourConst.StkTransferNotice
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName  =$"{LocalBillConst.Entries}.{LocalBillConst.SrcBillNo}",
                ScanFiledName = StkInNotice_StkReceiveConst.SrcBillNo,
                ScanType = LocalBillLinkMappingScanType.Detail

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.SrcBillEntrySeq}",
                ScanFiledName = StkInNotice_StkReceiveConst.SrcBillEntrySeq,
                ScanType = LocalBillLinkMappingScanType.Detail

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.SrcBillId}",
                ScanFiledName = StkInNotice_StkReceiveConst.SrcBillId,
                ScanType = LocalBillLinkMappingScanType.Detail

            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.SrcBillEntryId}",
                ScanFiledName =StkInNotice_StkReceiveConst.SrcBillEntryId,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.SrcTaskId}",
                ScanFiledName =StkInNotice_StkReceiveConst.SrcTaskId,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.SrcTaskEntryId}",
                ScanFiledName =StkInNotice_StkReceiveConst.SrcTaskEntryId,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.OwnerId}",
                ScanFiledName =StkInNotice_StkReceiveConst.OwnerId,
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new LocalBillLinkMapping()
            {
                LocalBillFiledName =$"{LocalBillConst.Entries}.{LocalBillConst.AuxPropValueId}",
                ScanFiledName =StkInNotice_StkReceiveConst.AuxPropValueId,
                ScanType = LocalBillLinkMappingScanType.Detail
            },

        };

        #endregion

        /// <summary>
        /// Source entries are read from the collection named by LocalBillConst.Entries, which is
        /// the same name used as the "Entries." prefix in the Mappings paths.
        /// </summary>
        public override string SourceEntryName { get; set; } = LocalBillConst.Entries;

        /// <summary>
        /// The target bill's entries also use LocalBillConst.Entries, matching the "Entries."
        /// prefix in SubmitMappings; changing one without the other would break those paths.
        /// </summary>
        public override string TargetEntryName { get; set; }=LocalBillConst.Entries;

        /// <summary>
        /// Saved barcodes go into the LocalBillConst.BarcodeEntries collection, which is the one
        /// that BarcodeMappings' SaveBarcodeName fields refer to.
        /// </summary>
        public override string BarcodeEntryName { get; set; } = LocalBillConst.BarcodeEntries;
    }
}
