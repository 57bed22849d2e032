/*
 * Runs the PDA barcode query screen. ScanBarcode turns the scanned text into a non-void barcode
 * row joined with material, warehouse area and location. If nothing matches it asks the sync
 * service and reads the synced record back by id. It copies the fields named by the schema into
 * the transaction's BarcodeCells, stores the row and calls RefreshShow. RefreshShow gives the show
 * the same dictionary object, so later writes appear there without copying. SelectFieldData
 * accepts only "BarcodeCells.ModifyQty".
 */
using Lanvirex.Core.Entity;
using SqlSugar;
using System.Linq;
using System;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Scan.Proj;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;

namespace Lanvirex.Application.Proj.ProjQueryBarcode
{
    public class ProjPdaQueryBarcodeModel : PdaModelBillBase<ProjPdaQueryBarcodeShow, ProjPdaQueryBarcodeData>
    {
        public override String Key { get; } = nameof(ProjPdaQueryBarcodeModel);

        /// <summary>
        /// ScanBarcode casts this back to PdaSchema to read its columns.
        /// </summary>
        public override IPdaSchema BillSchema { get; } = new PdaSchema();

        public ProjPdaQueryBarcodeModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override void Initialization()
        {
        }

        public override void RefreshShow(Int64 tranId)
        {
            var pdaData = GetPdaData(tranId);
           // Assigns the reference rather than copying, so the show and the data share one
           // dictionary from then on.
           GetPdaShow(tranId).BarcodeCells = pdaData.BarcodeCells;
        }


        public override void BillDataInitialization(IPdaData pdaData)
        {
        }

        /// <summary>
        /// Treats null, an empty string form, or a string form of exactly "0" as empty. The integer
        /// 0 gives "0" and counts as empty, but " " does not, because IsNullOrEmpty does not trim.
        /// </summary>
        public Boolean IsEmptyValue(Object? value)
        {
            if (value == null)
            {
                return true;
            }

            var barcode = value?.ToString() ?? "";
            if (String.IsNullOrEmpty(barcode))
            {
                return true;
            }

            var r = value?.ToString() ?? "";
            if (r == "0")
            {
                return true;
            }
            return false;
        }

        public override async Task ScanBarcode(Int64 tranId, String barcode, Boolean isRepeat)
        {
            // Uses only the text before the first ';', so "ABC123;10;X" searches for "ABC123", and
            // a null barcode becomes "".
            var barStr = (barcode ?? "").Split(';')[0];
            // Matches with Contains, not equality, and takes the first row returned. The material
            // join is inner, so a barcode without a matching material is not found. Area and
            // location are left joins and may come back empty.
            var bd = await ( Rep.Change<BdBarcode>()
                .AsQueryable()
                .InnerJoin<BdMaterial>(( t1, t2 ) => t1.MaterialId == t2.Id)
                .LeftJoin<BdWhArea>((t1, t2, t3) => t1.WhAreaId == t3.Id)
                .LeftJoin<BdWhLoc>((t1, t2, t3, t4) => t1.WhLocId == t4.Id)
                .Where( ( t1, t2, t3, t4 ) =>
                    t1.Barcode.Contains(barStr) && t1.Status != BdBarcodeStatus.Void )
                .Select<ProjPdaQueryBarcodeData.QueryBarCode>(( t1, t2, t3, t4 ) => new
                    ProjPdaQueryBarcodeData.QueryBarCode
                {
                    Id = t1.Id,
                    Barcode = t1.Barcode,
                    Qty = t1.Qty.ToString("G29"), 
                    PackageNo = t1.PackageNo,

                    MaterialId = t2.Id,
                    MaterialNumber = t2.Number,
                    MaterialName = t2.Name,
                    MaterialSpec = t2.Specification,

                    BatchNo = t1.BatchNo,

                    StockId = t3.Id,
                    StockNumber = t3.Number,
                    StockName = t3.Name,

                    StockLocId = t4.Id,
                    StockLocNumber = t4.Number,
                    StockLocName = t4.Name
                }).FirstAsync())! ;



            // The sync call gets the full scanned string, not the split part. If it returns null,
            // the error message names that full string.
            if (bd == null)
            {
                var syncBarcode = App.GetService<ProjLocalBillBarcodeOperationService>(ServiceProvider)
                    .SyncBarcode(new PdaLocalBillScanBarcodeArgs() {BarcodeString = barcode}, null);
                if (syncBarcode==null)
                {
                    throw Oops.Bah(L.Text["没有找到条码[{0}]", barcode].Value);
                }

                // Reads the synced record by its id with the same joins and projection. It can
                // still be null if that record is void or has no matching material.
                bd = await ( Rep.Change<BdBarcode>()
                        .AsQueryable()
                        .InnerJoin<BdMaterial>(( t1, t2 ) => t1.MaterialId == t2.Id)
                        .LeftJoin<BdWhArea>((t1, t2, t3) => t1.WhAreaId == t3.Id)
                        .LeftJoin<BdWhLoc>((t1, t2, t3, t4) => t1.WhLocId == t4.Id)
                        .Where( ( t1, t2, t3, t4 ) =>
                            t1.Id == syncBarcode.Id && t1.Status != BdBarcodeStatus.Void )
                        .Select<ProjPdaQueryBarcodeData.QueryBarCode>(( t1, t2, t3, t4 ) => new
                            ProjPdaQueryBarcodeData.QueryBarCode
                            {
                                Id = t1.Id,
                                Barcode = t1.Barcode,
                                Qty = t1.Qty.ToString("G29"), 
                                PackageNo = t1.PackageNo,

                                MaterialId = t2.Id,
                                MaterialNumber = t2.Number,
                                MaterialName = t2.Name,
                                MaterialSpec = t2.Specification,

                                BatchNo = t1.BatchNo,

                                StockId = t3.Id,
                                StockNumber = t3.Number,
                                StockName = t3.Name,

                                StockLocId = t4.Id,
                                StockLocNumber = t4.Number,
                                StockLocName = t4.Name
                            }).FirstAsync())! ;
            }

            // This error message names only the split part, unlike the one in the sync branch.
            if (bd == null)
            {
                throw Oops.Bah(L.Text["没有找到条码[{0}]", barStr].Value);
            }
            
            var pdaSchema = (BillSchema as PdaSchema)!;
            var pdaData = GetPdaData(tranId);
            // Each schema column is matched to a public instance property by name, ignoring case,
            // so "materialNumber" fills from MaterialNumber. Columns with no such property are
            // skipped.
            foreach (var column in pdaSchema.BarcodeCells)
            {
                var type = bd.GetType();
                var prop = type.GetProperty(column.Fieldname, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
                if (prop == null) continue;
                var barcodeValue = prop.GetValue(bd);
                pdaData.BarcodeCells[column.Fieldname] = barcodeValue?.ToString()??"";
            }
            // The row is stored only after every cell is written, and then the show is linked to
            // the data.
            pdaData.CurBarcode = bd;
            RefreshShow(tranId);
        }

        public override Task<List<PdaLookupOutput>> LookupQuery(Int64 tranId, String lookupKey, String lookupValue)
        {
            throw new NotImplementedException();
        }

        public override Task SelectLookupData(Int64 tranId, String lookupKey, String valueKey)
        {
            throw new NotImplementedException();
        }

        public override async Task SelectFieldData(Int64 tranId, String fieldKey, String fieldValue)
        {
            // Any other field key throws, and the display is refreshed only after this key
            // succeeds.
            if (fieldKey == "BarcodeCells.ModifyQty")
            {
                await SelectFieldDataModifyQty(tranId,fieldValue);
            }
            else
            {
                throw new NotImplementedException();
            }

            RefreshShow(tranId);
        }

        private Task SelectFieldDataModifyQty(Int64 tranId, String fieldValue)
        {
           // Stores the raw text without checking it. "ModifyQty" is not a schema field name, so a
           // later scan does not overwrite it.
           GetPdaData(tranId).BarcodeCells["ModifyQty"] = fieldValue;
            return Task.CompletedTask;
        }

        public override Task DeleteData(long tranId, string dataKey, string valueKey)
        {
            throw new NotImplementedException();
        }

        public override async Task Submit(Int64 tranId, String submitKey, Object submitData, Boolean isRepeat)
        {
            // Only relinks the display and saves nothing.
            RefreshShow(tranId);
        }

        public override async Task<Object> SubmitReturnData( Int64 tranId, String submitKey, Object submitData, Boolean isRepeat)
        {
          
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lists the columns shown for a scanned barcode. A column is filled only when its
        /// Fieldname matches a QueryBarCode property, ignoring case.
        /// </summary>
        public class PdaSchema : IPdaSchema
        {
            /// <summary>
            /// Every column is read-only. materialName has IsShow false, so it is filled but not
            /// displayed.
            /// </summary>
            public List<PdaColumn> BarcodeCells { get; } = new List<PdaColumn>()
            {
                new()
                {
                    Fieldname = "materialNumber",
                    Caption = L.Text["物料编码"], Type = "string", Readonly = true, IsShow = true,
                },
                new()
                {
                    Fieldname = "stockName",
                    Caption = L.Text["仓库名称"], Type = "string", Readonly = true, IsShow = true,
                },
                new()
                {
                    Fieldname = "stockLocName",
                    Caption = L.Text["仓位名称"], Type = "string", Readonly = true, IsShow = true,
                },
                new()
                {
                    Fieldname = "qty",
                    Caption = L.Text["数量"], Type = "string", Readonly = true, IsShow = true,
                },
                new()
                {
                    Fieldname = "batchNo",
                    Caption = L.Text["批号"], Type = "string", Readonly = true, IsShow = true,
                },
                new()
                {
                    Fieldname = "materialSpec",
                    Caption = L.Text["规格型号"], Type = "string", Readonly = true, IsShow = true,
                },
                new()
                {
                    Fieldname = "barcode",
                    Caption = L.Text["条码"], Type = "string", Readonly = true, IsShow = true,
                },
                new()
                {
                    Fieldname = "packageNo",
                    Caption = L.Text["箱号"], Type = "string", Readonly = true, IsShow = true,
                },
                new()
                {
                    Fieldname = "materialName",
                    Caption = L.Text["物料名称"], Type = "string", Readonly = true, IsShow = false,
                }
            };
        }
    }
}
