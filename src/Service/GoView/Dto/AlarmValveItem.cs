/*
 * Holds one alarm valve entry: a name plus background and font colour strings.
 */
namespace Lanvirex.Application.Service.GoView.Dto
{
    public class AlarmValveItem
    {
        public string Name { get; set; }
        public string BackgroundColor { get; set; }
        public string FontColor { get; set; }
    }
}
