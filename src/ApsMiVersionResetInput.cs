/*
 * Request body naming the saved schedule version to restore by Id, with an IsTemp flag.
 */
namespace Lanvirex.Application
{
    public class ApsMiVersionResetInput
    {
        public long Id { get; set; }
        public bool IsTemp { get; set; }
    }
}
