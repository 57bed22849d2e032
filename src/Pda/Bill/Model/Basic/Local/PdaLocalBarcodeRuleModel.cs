using Magicodes.ExporterAndImporter.Core.Extension;
namespace Lanvirex.Application.Pda.Bill.Model.Basic.Local
{
    /// <summary>
    /// 条码规则
    /// </summary>
    public class PdaLocalBarcodeRuleModel : PdaLocalBasicLookupModel<SysCodeRule>
    {
        /// <inheritdoc />
        public override string LookupKey => "PdaLocalBarcodeRuleModel";

        /// <summary>
        /// 构造
        /// </summary>
        public PdaLocalBarcodeRuleModel(IServiceProvider serviceProvider, SqlSugarRepository<SysCodeRule> rep) : base(serviceProvider, rep)
        {

        }

        /// <summary>
        /// Each row becomes one list entry keyed by its id; title and subtitle both show number and
        /// name, so the table must carry Id, Number and Name columns.
        /// </summary>
        public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
        {
            List<PdaLookupOutput> list = new List<PdaLookupOutput>();
            foreach (DataRow dr in table.Rows)
            {
                PdaLookupOutput entity = new PdaLookupOutput()
                {
                    Key = $"{dr["Id"]}",
                    Title = $"{dr["Number"]} {dr["Name"]}",
                    SubTitle = $"{dr["Number"]} {dr["Name"]}"
                };
                list.Add(entity);
            }
            return list;
        }


        /// <summary>
        /// 查找本地条码规则记录，取前20条记
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override DataTable QueryBasicData(long tranId, string filter)
        {

            // The repository is cast to SimpleClient to reach its database context, which then
            // wraps the filtered query as a subquery.
            var rep = ((SimpleClient<SysCodeRule>)Rep).Context;
            var query = ((SimpleClient<SysCodeRule>)Rep).Change<SysCodeRule>().AsQueryable()
                       .WhereIF(!string.IsNullOrEmpty(filter), o => o.Number.Contains(filter) || o.Name.Contains(filter));

            // At most 20 rows are returned; a null or empty filter skips the Where and returns the
            // first 20 rules.
            var selectedData = rep.Queryable(query
                .Select(o => new { o.Id, o.Number, o.Name }))
                .Take(20).ToList().ToDataTable();

            return selectedData;
        }

        public override DataTable GetBasicData(long tranId, string filter)
        {
            // The filter is the rule id that GetLookupOutput gives as the key; a filter that does
            // not parse as a long leaves id at 0, which finds no rule.
            long.TryParse(filter, out long id);

            var rep = ((SimpleClient<SysCodeRule>)Rep).Context;
            var query = ((SimpleClient<SysCodeRule>)Rep).Change<SysCodeRule>().AsQueryable()
                            .Where(o => o.Id == id);


            // At most the one rule of that id is loaded.
            var selectedData = rep.Queryable(query
                .Select(o => new { o.Id, o.Number, o.Name }))
                .ToList().ToDataTable();

            return selectedData;
        }

        public override DataTable QueryCustomData(long tranId, string filter)
        {
            // The filter may carry two parts joined by an underscore; with no underscore the second
            // part is empty. The whole filter is matched against number and name.
            string[] ids = filter.Split("_");
            long.TryParse(ids[0], out long orgId);
            long.TryParse(ids.Length > 1 ? ids[1] : "", out long funcOption);

            var rep = ((SimpleClient<SysCodeRule>)Rep).Context;
            var query = ((SimpleClient<SysCodeRule>)Rep).Change<SysCodeRule>().AsQueryable()
                            .WhereIF(!string.IsNullOrEmpty(filter), o => o.Number.Contains(filter) || o.Name.Contains(filter));

            var selectedData = rep.Queryable(query
                .Select(o => new { o.Id, o.Number, o.Name }))
                .ToList().ToDataTable();

            return selectedData;
        }
    }
}
