/*
 * Pairs a table id with a search JSON string for that table.
 */
namespace Lanvirex.Application
{
    public class StgWebTableSearchInput
    {
        public string TableId { get; set; }

        public string SearchJson { get; set; }
    }
}
