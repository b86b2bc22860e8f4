/*
 * Holds build identification as constants, which are copied into any code that reads them at
 * compile time. It also holds two values that are computed when the type is first used.
 */
using System;

namespace _calvoNor
{
    /// <summary>
    /// Sealed and internal, and never instantiated here; its members are read only as constants and
    /// static fields.
    /// </summary>
    internal sealed class VersionInformation
    {
        public const string FileVersionInfo = "3.0.0.46228";
        public const string ProductVersionInfo = "3.0.0.242836";
        public const string Company = "CALVONOR Ltd.";
        public const string Copyright = "Copyright © 2001-2025 CALVONOR Ltd. All rights reserved.";
        // MajorVersion
        public const string _MajorVersion = "3";
        public const int _MajorVersionInt = 3;
        // MinorVersion
        public const string _MinorVersion = "0";
        public const int _MinorVersionInt = 0;
        // SprintVersion
        public const string _SprintVersion = "0";
        public const int _SprintVersionInt = 0;
        // ServicePack
        public const string _ServicePackVersion = "0";
        public const int _ServicePackVersionInt = 0;
        // CompileDateYear
        public const string _CompileDateYear = "2025";
        // Module name
        public const string _ModuleName = "SlideMaster";
        // Application name
        public const string _ApplicationName = "SlideMaster";
        // OEM
        public const string _OEMShortName = "CALVONOR";
        public const string _OEMLongName = "CALVONOR Ltd.";
        // Copyright
        public const string _CopyrightCompanyShortName = "CALVONOR";
        public const string _CopyrightCompanyLongName = "CALVONOR Ltd.";
        // UserVersion
        public const string _UserVersion = "3.0.0"; // "3.MinorVersion.ServicePackVersion"
        // Stability
        public const string _StabilityFlag = "RTM"; // "Alpha", "Beta" oe "RTM"
        public const bool _StabilityIsRTM = true;
        // BuildIndex
        public const string _BuildIndex = "0";
        public const int _BuildIndexInt = 0;
        // Revision
        public const string _RevisionFull = "242836";
        /// <summary>
        /// Each numeric part exists both as text and as an int; the text form is what
        /// ProductVersionDouble parses.
        /// </summary>
        public const int _RevisionFullInt = 242836;
        public const string _RevisionMod = "46228";
        public const int _RevisionModInt = 46228;
        // SwBranch
        public const string _Branch = "^/modules/Converter/Releases/CNV_3.0_release";
        public const string _CompileRoot = "D:\\Build\\workspace\\SlideMaster_CNV_3.0_release";
        /// <summary>
        /// Packs the version into one double by scaling the parts: major by 1, minor by 0.01,
        /// sprint by 0.0001 and revision by 1e-10. For example, major 2, minor 5, sprint 1 and
        /// revision 1234 give 2.0501001234. The parsing happens once, during type initialization.
        /// </summary>
        public static readonly double ProductVersionDouble = int.Parse(VersionInformation._MajorVersion) * 1.0 + int.Parse(VersionInformation._MinorVersion) * 0.01 + int.Parse(VersionInformation._SprintVersion) * 0.0001 + int.Parse(VersionInformation._RevisionFull) * 0.0000000001;
        /// <summary>
        /// The "o" round-trip pattern with the invariant culture makes parsing independent of the
        /// machine's regional settings.
        /// </summary>
        public static readonly DateTime _CompileDateTime = DateTime.ParseExact("2025-07-10T10:56:47.5987361Z", "o", System.Globalization.CultureInfo.InvariantCulture);
    }
}
