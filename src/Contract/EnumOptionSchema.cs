/*
 * Holds one selectable option: stored value, name and display label.
 */
namespace Lanvirex.Application.Contract
{
    public class EnumOptionSchema
    {
        public object Value { get; set; }

        public string Name { get; set; }

        public string Label { get; set; }
    }
}
