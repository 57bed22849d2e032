/*
 * Carries an image's identifier and path as two settable string properties.
 */
namespace Lanvirex.Application
{
    public class DadImageOutput
    {
        public string  ImageId { get; set; }
        public string  ImagePath { get; set; }
    }
}
