/*
 * Request body for saving a snapshot under a Version label, with IsTemp choosing the source table.
 */
using System;

namespace Lanvirex.Application
{
    public class ApsMiVersionSaveInput
    {
        public string Version { get; set; }
        public bool IsTemp { get; set; }
    }
}
