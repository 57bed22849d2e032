/*
 * Checks in the K3Cloud ERP whether a barcode's inspection results pass, and throws a friendly
 * exception when they do not. Both methods first query BD_MATERIAL by the barcode's material
 * number. Only when the material's F_asdf_Combo flag is "1" do they go on to query inspection
 * records on a custom form. CheckPass matches a record by bill number and judges just the first
 * row. ProjCheckPass matches records by F_asdf_Text1 and, for each inspection item listed on the
 * material, judges that item's newest record. Each call resolves the K3Cloud client again from the
 * injected provider.
 */
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Proj
{
    public class ProjHelperService : ITransient
    {
        /// <summary>
        /// Kept from the constructor so that each check can resolve K3CloudInterface at call time.
        /// </summary>
        public IServiceProvider ServiceProvider { get; }
        public ProjHelperService(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }

        /// <summary>
        /// Returns normally when the material's flag is not "1", or when the first inspection row's
        /// F_asdf_Text2 equals PASS ignoring case; in every other case it throws.
        /// </summary>
        public async Task CheckPass(BarBarcode barBarcode)
        {
            K3CloudInterface K3Cloud = App.GetService<K3CloudInterface>(ServiceProvider);
            var client = K3Cloud.GetK3CloudClient();
            var materialData = await client.QueryBillData(new QueryBillParam()
            {
                FormId = "BD_MATERIAL",
                FieldKeys = new List<string>()
                    {
                        "F_asdf_Combo"
                    },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter()
                    {
                        // The second filter passes the literal value "#FMasterId" for FMaterialId
                        // alongside the number match.
                        FieldKey ="FNumber",
                        Op = QueryType.Equals,
                        Value = barBarcode.MaterialNumber
				    },
                    new QueryFilter()
                    {
                        FieldKey= "FMaterialId",
                        Op = QueryType.Equals,
                        Value = "#FMasterId"
					}
                }
            });
            // A material number with no row in the ERP ends the check here, with an error that
            // quotes the number.
            if (materialData.Count == 0)
                throw Oops.Bah($"Erp没有找到物料[{barBarcode.MaterialNumber}]");
            // A missing or null flag becomes "", so only the exact string "1" turns on the
            // inspection check.
            string checkCode = materialData[0]["F_asdf_Combo"]?.ToString() ?? "";
            if (checkCode == "1")
            {
                var checkBillData = new QueryBillParam()
                {
                    FormId = "ke7d38d0b80084b31a55ab54ca5af02ec",
                    FieldKeys = new List<string>()
                    {
                        "FBillNo",
                        "F_asdf_Text2",
                        "F_asdf_Datetime",
                        "F_asdf_Decimal1"
                    },
                    Filters = new List<QueryFilter>()
                    {
                        new QueryFilter()
                        {
                            // Records are matched on FBillNo equal to the scanned barcode.
                            FieldKey ="FBillNo",
                            Op = QueryType.Equals,
                            Value = barBarcode.Barcode
					    }
                    }
                };
                var checkBill = await client.QueryBillData(checkBillData);
                // Only row 0 is judged. For example, "pass" or "Pass" succeeds, while "OK", an
                // empty result or no rows at all fail.
                if (checkBill == null || checkBill.Count == 0 || !(checkBill[0]["F_asdf_Text2"]?.ToString() ?? "").Equals("PASS", StringComparison.OrdinalIgnoreCase))
                {
                    throw Oops.Bah("检测结果不合格");
                }
            }
        }

        /// <summary>
        /// Per-item variant: every non-blank item in the material's '+'-separated list must have a
        /// newest record whose result is OK or PASS, ignoring case.
        /// </summary>
        public async Task ProjCheckPass(BarBarcode barBarcode)
        {
            K3CloudInterface K3Cloud = App.GetService<K3CloudInterface>(ServiceProvider);
            var client = K3Cloud.GetK3CloudClient();
            var materialData = await client.QueryBillData(new QueryBillParam()
            {
                FormId = "BD_MATERIAL",
                FieldKeys = new List<string>()
                {
                    "F_asdf_Combo",
                    "F_asdf_Assistant_83g",//检验项目
			        "F_asdf_Assistant_83g.FDataValue AS F_asdf_Assistant_83gDataValue"
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter()
                    {
                        FieldKey ="FNumber",
                        Op = QueryType.Equals,
                        Value = barBarcode.MaterialNumber
				    },
                    new QueryFilter()
                    {
                        FieldKey= "FMaterialId",
                        Op = QueryType.Equals,
                        Value = "#FMasterId"
					}
                }
            });
            if (materialData.Count == 0)
                throw Oops.Bah($"Erp没有找到物料[{barBarcode.MaterialNumber}]");
            // As in CheckPass, the inspection step runs only for the exact flag "1".
            string checkCode = materialData[0]["F_asdf_Combo"]?.ToString() ?? "";
            if (checkCode == "1")
            {
                var checkBillData = new QueryBillParam()
                {
                    FormId = "ke7d38d0b80084b31a55ab54ca5af02ec",//QT产检
			        FieldKeys = new List<string>()
                    {
			            "FBillNo",//检验单
				        "F_asdf_Text2",//检验结果
				        "F_asdf_Datetime",//检验时间
                        "F_asdf_Decimal1",//轮次
                        "F_asdf_Combo_qtr"//QT项目 附表01
			        },
                    Filters = new List<QueryFilter>()
                    {
                        new QueryFilter()
                        {
                            // Matching on F_asdf_Text1 instead of FBillNo lets one barcode return
                            // several rows, across items and rounds.
                            FieldKey ="F_asdf_Text1",
                            Op = QueryType.Equals,
                            Value = barBarcode.Barcode
					    }
                    }
                };
                var checkBill = await client.QueryBillData(checkBillData);
                // Unlike CheckPass, a barcode with no records gets its own error that names the
                // barcode.
                if (checkBill == null || checkBill.Count == 0)
                    throw Oops.Bah($"检测结果未找到该条码:" + barBarcode.Barcode + "的记录信息");
                // These are the accepted result values, compared ignoring case.
                string[] resultPassArray = { "OK", "PASS" };
                // Translates item codes into names so the rows can be compared with the names
                // split from the material's item list. A code that is not in this map keeps its
                // raw value.
                Dictionary<string, string> checkProjectNameMap = new Dictionary<string, string>
                {
                    {"1","CCD"},
                    {"2","水密"},
                    {"3","气密"},
                    {"4","导通"},
                    {"5","AOI"},
				};
                foreach (var dictRow in checkBill)
                {
                    string checkProject = dictRow.ContainsKey("F_asdf_Combo_qtr") ? dictRow["F_asdf_Combo_qtr"]?.ToString() ?? "" : "";
                    if (checkProjectNameMap.ContainsKey(checkProject))
                    {
                        // Rows are rewritten in place, so the grouping below groups and matches on
                        // the mapped name. For example, code "3" becomes "气密".
                        dictRow["F_asdf_Combo_qtr"] = checkProjectNameMap[checkProject];
                    }
                }
                //物料维护的检验项目,具体到最近时间最大轮次的数据
                string[] checkProjectArray = (materialData[0]["F_asdf_Assistant_83gDataValue"]?.ToString() ?? "").Split('+');
                // Drops rows that lack a result or an item, or whose time is not a DateTime. It
                // then groups by item and keeps the row with the latest time. Ordering uses only
                // the time, and on a tie First keeps the earlier row in query order.
                var unique = checkBill.Where(d => d.ContainsKey("F_asdf_Text2") 
						&& d.ContainsKey("F_asdf_Combo_qtr") 
						&& d.ContainsKey("F_asdf_Datetime")
                        && d["F_asdf_Datetime"] is DateTime)
                    .GroupBy(d => d["F_asdf_Combo_qtr"])
                    .Select(g => g.OrderByDescending(d => (DateTime)d["F_asdf_Datetime"]).First()).ToList();
                // For example, "CCD+气密" requires a passing newest row for both items. An empty
                // material field splits into one "" entry, which is skipped, so no item is
                // required.
                for (int i = 0; i < checkProjectArray.Length; i++)
                {
                    if (!string.IsNullOrWhiteSpace(checkProjectArray[i]))
                    {
                        string groupName = checkProjectArray[i];
                        // An item listed on the material but absent from the kept rows fails with
                        // an error naming it.
                        var groupNameRows = unique.FirstOrDefault(d => d.ContainsKey("F_asdf_Combo_qtr") && d["F_asdf_Combo_qtr"].ToString() == groupName);
                        if (groupNameRows == null)
                            throw Oops.Bah($"{groupName}检测数据未查询到值");
                        // The "as string" cast turns a non-string result into null, which is then
                        // reported as not maintained.
                        var groupNameValue = groupNameRows["F_asdf_Text2"] as string;
                        if (string.IsNullOrWhiteSpace(groupNameValue))
                            throw Oops.Bah($"{groupName}K3未维护值");
                        // The loop stops at the first failing item, so later items are not
                        // checked.
                        if (!resultPassArray.Any(v => groupNameValue.Equals(v, StringComparison.OrdinalIgnoreCase)))
                        {
                            throw Oops.Bah($"检测结果不合格");
                        }
                    }
                }
            }
        }
    }
}
