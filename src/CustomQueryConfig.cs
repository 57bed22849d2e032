using Lanvirex.Application.Model;
using System.Collections.Generic;

namespace Lanvirex.Application
{
    /// <summary>
    /// 客户端Crud配置
    /// </summary>
    public class CustomQueryConfig
    {
        /// <summary>
        /// 客户端Crud是否显示选择列
        /// </summary>
        public bool IsShowCheck { get; set; }
        /// <summary>
        /// 客户端Crud是否显示索引列
        /// </summary>
        public bool IsShowSeq { get; set; }
        /// <summary>
        /// 列表列
        /// </summary>
        public List<ListColumn> ListColumns { get; set; }

        /// <summary>
        /// 搜索列
        /// </summary>
        public List<LiteSearchColumn> DefaultSearchColumns { get; set; }
    }
}
