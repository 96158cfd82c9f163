/*
 * Constants for assembly attributes; because they are const, their values are copied into any
 * assembly that references them at build time, so a change needs those assemblies rebuilt.
 */
namespace LicenseWizard {
    
    
    public static class VersionInfo {
        
        public const string AssemblyCompanyName = "Belromex Co";
        
        public const string AssemblyCopyright = "В© Belromex Co. 2004-2026";
        
        public const string AssemblyVersion = "7.0.325.0";
        
        public const string AssemblyFileVersion = "7.0.325.0";
        
        public const string AssemblyProduct = "Torlavik® Developer\'s Kit";
        
        public const string AssemblyTrademark = "TorlavikВ® is a registered trademark of Belromex Co.";
    }
}
