/*
 * Serves a user lookup from the local SysUser table instead of the remote system. Each query
 * method reads matching users through the SqlSugar repository and keeps only Id, Account and
 * RealName. It copies them into a DataTable of string columns. GetLookupOutput then turns that
 * table into entries keyed by Id, titled by account and subtitled by real name. GetBasicData and
 * QueryCustomData also match on the id, while QueryBasicData matches only on text. The tranId
 * argument does not change any result here.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DependencyInjection;
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using System.Data;
using System.Linq.Expressions;

namespace Lanvirex.Application.Service.Pda.Bill.Model.Basic
{
    /// <summary>
    /// ITransient registers the class for dependency injection, with a new instance each time it is
    /// resolved.
    /// </summary>
    public class PdaSysUserLookupModel : IPdaBasicLookupModel, ITransient
    {
        protected IServiceProvider ServiceProvider { get; }
        public string LookupKey { get; } = "PdaSysUserLookupModel";
        public LookupType LookupType { get; } = LookupType.basic;

        /// <summary>
        /// With an empty filter every user is returned. A non-empty filter also compares the id to
        /// the filter read as a number, when the filter is a number; otherwise only account and
        /// real name are matched.
        /// </summary>
        public DataTable GetBasicData(long tranId, string filter)
        {
            // Example: the filter 1024 parses, so a user with Id 1024 matches even if neither text
            // field contains 1024. The filter ad does not parse, so the id clause is always false.
            // An empty filter skips the Where entirely.
            var isId = long.TryParse(filter, out var filterId);
            var user = App.GetService<SqlSugarRepository<SysUser>>(ServiceProvider).AsQueryable()
                .WhereIF(!string.IsNullOrEmpty(filter), u => u.Account.Contains(filter) || u.RealName.Contains(filter) || (isId && u.Id == filterId))
                .Select(u => new { u.Id, u.Account, u.RealName }).ToList();
            var table = new DataTable();

            // 添加列
            table.Columns.Add("Id", typeof(string));
            table.Columns.Add("Account", typeof(string));
            table.Columns.Add("RealName", typeof(string));

            // 添加数据
            foreach (var item in user)
            {
                DataRow row = table.NewRow();
                row["Id"] = item.Id;
                row["Account"] = item.Account;
                row["RealName"] = item.RealName;
                table.Rows.Add(row);
            }
            // AcceptChanges leaves every row in the Unchanged state, so the returned table carries
            // no pending additions.
            table.AcceptChanges();
            return table;
        }

        public List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
        {
            List<PdaLookupOutput> output = new();

            foreach (DataRow row in table.Rows)
            {
                var item = new PdaLookupOutput
                {
                    Key = $"{row["Id"]}",
                    Title = $"{row["Account"]}",
                    SubTitle = $"{row["RealName"]}",
                };
                output.Add(item);
            }

            return output;
        }

        public DataTable QueryBasicData(long tranId, string filter)
        {
            // Unlike GetBasicData, this never compares the id, so a numeric filter only finds
            // users whose account or real name contains it.
            var user = App.GetService<SqlSugarRepository<SysUser>>(ServiceProvider).AsQueryable()
                .WhereIF(!string.IsNullOrEmpty(filter), u => u.Account.Contains(filter) || u.RealName.Contains(filter))
                .Select(u => new { u.Id, u.Account, u.RealName }).ToList();
            var table = new DataTable();

            // 添加列
            table.Columns.Add("Id", typeof(string));
            table.Columns.Add("Account", typeof(string));
            table.Columns.Add("RealName", typeof(string));

            // 添加数据
            foreach (var item in user)
            {
                DataRow row = table.NewRow();
                row["Id"] = item.Id;
                row["Account"] = item.Account;
                row["RealName"] = item.RealName;
                table.Rows.Add(row);
            }
            table.AcceptChanges();
            return table;
        }

        /// <summary>按编码(账号, 姓名或 Id)查询, 同 GetBasicData</summary>
        public DataTable QueryCustomData(long tranId, string filter) => GetBasicData(tranId, filter);
    }
}
