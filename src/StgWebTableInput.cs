/*
 * Pairs a table id with a JSON string for that table.
 */
namespace Lanvirex.Application
{
    public class StgWebTableInput
    {
        public string TableId { get; set; }

        public string Json { get; set; }
    }
}
