/*
 * Request bodies for package operations: building empty or barcode-filled packages, printing,
 * disusing, unpacking, looking packages up, binding barcodes to a package or packages to a pallet,
 * and writing package logs. They carry only ids, counts and flags, with no logic of their own.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application
{
    public class BuildEmptyInput
    {
        public long CodeRuleId { get; set; }
        /// <summary>
        /// Validation rejects a PackageCount below 1, so an empty-package request asks for at least
        /// one package.
        /// </summary>
        [Range(1, int.MaxValue)]
        public int PackageCount { get; set; }
        /// <summary>
        /// Nullable, so the pallet choice can be left unset, which differs from an explicit true or
        /// false.
        /// </summary>
        public bool? IsPallet { get; set; }
    }
    public class BarPackageBuildInput
    {
        public long CodeRuleId { get; set; }
        /// <summary>
        /// Zero or negative quantities fail validation.
        /// </summary>
        [Range(1, int.MaxValue)]
        public int QtyPerPackage { get; set; }
        /// <summary>
        /// Id lists start empty, so a list that is never assigned reads as empty rather than null.
        /// </summary>
        public List<long> BarcodeIds { get; set; } = new List<long>();
    }

    public class BarPackageUpdatePrintedQtyInput
    {
        public List<long> PackageIds { get; set; } = new List<long>();
    }

    public class BarPackageDisuseInput
    {
        public List<long> PackageIds { get; set; } = new List<long>();
    }

    public class BarPackagePrintDataInput
    {
        public List<long> PackageIds { get; set; } = new List<long>();
    }

    public class GetPackageByBarcodeInput
    {
        public List<long> BarcodeIds { get; set; } = new List<long>();
    }

    public class UnPackageInput
    {
        public long OpTranId { get; set; }
        public List<long> BarcodeIds { get; set; } = new List<long>();
    }

    public class GetPackageByPackageBarcodeInput
    {
        public string PackageBarcode { get; set; }
    }

    public class BarPackageBindBarcodeInput
    {
        public long PackageId { get; set; }
        public List<long> BarcodeIds { get; set; } = new List<long>();
        public BarcodeBindMethodType MethodType { get; set; }
    }

    public class AddPackageLogInput
    {
        /// <summary>
        /// Carries the whole package entity rather than only its id.
        /// </summary>
        public BarPackage Package { get; set; }
        public long OpTranId { get; set; }
        public PackageLogType? Type { get; set; }
        public List<long> BarcodeIds { get; set; } = new List<long>();
    }

    public class PalletBindPackagesInput
    {
        public long? PalletId { get; set; }
        public List<long> PackageIds { get; set; } = new List<long>();
    }
}
