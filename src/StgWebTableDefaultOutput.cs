/*
 * Returns a table's default list and search columns.
 */
using Lanvirex.Application.Model;

namespace Lanvirex.Application
{
    /// <summary>
    /// 默认列
    /// </summary>
    public class StgWebTableDefaultOutput
    {
        /// <summary>
        /// Both lists start empty, so a new output never holds null collections.
        /// </summary>
        public List<DefaultListColumn> ListColumns { get; set; } = new List<DefaultListColumn>();
        public List<LiteSearchColumn> SearchColumns { get; set; } = new List<LiteSearchColumn>();
    }
}
