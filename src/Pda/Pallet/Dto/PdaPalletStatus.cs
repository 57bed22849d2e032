namespace Lanvirex.Application.Pda.Pallet.Dto
{
    /// <summary>
    /// Numbering starts at 1, so a default zero value matches neither In nor Out.
    /// </summary>
    public enum PdaPalletStatus
    {
        /// <summary>
        /// 进站
        /// </summary>
        In = 1,

        /// <summary>
        /// 出站
        /// </summary>
        Out = 2,
    }
}
