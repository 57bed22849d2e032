using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Dto
{
    /// <summary>
    /// Holds the material, operation and version resolved from a document file name.
    /// </summary>
    public class FileNameParsingResult
    {
        /// <summary>
        /// 物料
        /// </summary>
        public BdMaterial Material { get; set; }
        /// <summary>
        /// 工序
        /// </summary>
        public EngOper Oper { get; set; }
        /// <summary>
        /// 版本
        /// </summary>
        public decimal? Version { get; set; }
    }
}
