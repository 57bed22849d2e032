/*
 * Material lookups for the handheld screens, each returning Id, Number and Name as a DataTable.
 * QueryBasicData searches by a number or name fragment and returns at most 20 rows. GetBasicData
 * loads one material by its id, and QueryCustomData finds materials whose number equals the filter
 * exactly. GetLookupOutput turns any of these tables into list items with the id as key, the
 * number as title and the name as subtitle.
 */
using Magicodes.ExporterAndImporter.Core.Extension;
namespace Lanvirex.Application.Pda.Bill.Model.Basic.Local
{
    /// <summary>
    /// 物料
    /// </summary>
    public class PdaLocalBdMaterialModel : PdaLocalBasicLookupModel<BdMaterial>
    {
        /// <summary>
        /// 构造
        /// </summary>
        public PdaLocalBdMaterialModel(IServiceProvider serviceProvider, SqlSugarRepository<BdMaterial> rep) : base(serviceProvider, rep)
        {
        }

        public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
        {
            List<PdaLookupOutput> list = new List<PdaLookupOutput>();
            foreach (DataRow dr in table.Rows)
            {
                // The key is the Id as text, which GetBasicData parses back into the id it
                // searches for.
                PdaLookupOutput entity = new PdaLookupOutput()
                {
                    Key = $"{dr["Id"]}",
                    Title = $"{dr["Number"]}",
                    SubTitle = $"{dr["Name"]}"
                };
                list.Add(entity);
            }
            return list;
        }


        /// <summary>
        /// 查找本地物料记录，取前20条记
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override DataTable QueryBasicData(long tranId, string filter)
        {
            // A null or empty filter skips the condition, so the first 20 materials in query order
            // come back.
            var query = Rep.AsQueryable()
                       .WhereIF(!string.IsNullOrEmpty(filter), o => o.Number.Contains(filter) || o.Name.Contains(filter)); ;

            var selectedData = query
                .Select(o => new { o.Id, o.Number, o.Name })
                .Take(20)
                .ToList()
                .ToDataTable();

            return selectedData;
        }

        public override DataTable GetBasicData(long tranId, string filter)
        {
            // A filter that is not a whole number leaves id at 0.
            long.TryParse(filter, out long id);

            var query = Rep.AsQueryable().Where(o => o.Id == id);

            var selectedData = query
                                .Select(o => new { o.Id, o.Number, o.Name })
                                .ToList()
                                .ToDataTable();

            return selectedData;
        }

        public override DataTable QueryCustomData(long tranId, string filter)
        {
            var code = filter;
            // This is an exact match, not Contains, so a code like "M01" does not find "M0100";
            // with no match the table has no rows.
            var query = Rep.AsQueryable().Where(o => o.Number == code);

            var selectedData = query
                                .Select(o => new { o.Id, o.Number, o.Name })
                                .ToList()
                                .ToDataTable();

            return selectedData;
        }
    }
}
