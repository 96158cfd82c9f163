namespace LanvoNor
{
    /// <summary>
    /// These constants feed the assembly attributes, so changing them changes the product, company
    /// and version stamped into the built file.
    /// </summary>
    public static class VersionInfo
    {
        public const string AssemblyCompanyName = "Belromex Co";
        public const string AssemblyCopyright = "В© Belromex Co. 2004-2026";
        public const string AssemblyVersion = "7.0.327.0";
        public const string AssemblyFileVersion = "7.0.327.0";
        public const string AssemblyProduct = "Torlavik® Developer's Kit";
        public const string AssemblyTrademark = "TorlavikВ® is a registered trademark of Belromex Co.";
    }
}
