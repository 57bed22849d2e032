/*
 * Lookup query input that adds a function type to LookupInput.
 */
namespace Lanvirex.Application
{
    public class DeliveryLookupInput : LookupInput
    {
        public string FunctionType { get; set; }
    }
}
