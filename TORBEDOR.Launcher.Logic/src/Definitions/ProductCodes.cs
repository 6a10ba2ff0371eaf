namespace TORBEDOR.Launcher.Logic.Definitions
{
    /// <summary>
    /// Third party product codes
    /// </summary>
    internal class ProductCodes
    {
        /// <summary>
        /// Product codes for Visual C++ 2010
        /// </summary>
        internal static class Vc2010ProductCodes
        {
            /// <summary>
            /// x86 RedistributablePackage
            /// </summary>
            public const string RedistributablePackageX86 = "{196BB40D-1578-3D01-B289-BEFC77A11A1E}";
            /// <summary>
            /// x64 RedistributablePackage
            /// </summary>
            public const string RedistributablePackageX64 = "{DA5E371C-6333-3D8A-93A4-6FD5B20BCC6E}";
            /// <summary>
            /// x86 RedistributablePackage Sp1
            /// </summary>
            public const string RedistributablePackageSp1X86 = "{F0C3E5D1-1ADE-321E-8167-68EF0DE699A5}";
            /// <summary>
            /// x64 RedistributablePackage Sp1
            /// </summary>
            public const string RedistributablePackageSp1X64 = "{1D8E6291-B0D5-35EC-8441-6616F567A0F7}";
        }
    }
}
