/*
 * Request input that adds a new file name to the fields inherited from IdInput.
 */
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Dto
{
    public class EngDocumentUpdateFileNameInput:IdInput
    {
        public string FileName { get; set; }
    }
}
