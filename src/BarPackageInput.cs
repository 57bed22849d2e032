/*
 * Paged package query that adds a package barcode filter, an open-ended creation-time range and a
 * creator name filter.
 */
using Admin.NET.Core;
using System;

namespace Lanvirex.Application
{
    public class BarPackageInput:BasePageInput
    {
        public String PackageBarcode { get; set; }
        public virtual DateTime? CreateTimeBegin { get; set; }
        public virtual DateTime? CreateTimeEnd { get; set; }
        public virtual string CreateUserName { get; set; }
    }
}
