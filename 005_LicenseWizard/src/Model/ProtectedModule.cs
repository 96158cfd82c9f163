/*
 * Describes one file to protect, with platform, PE-format and signing flags fixed at construction;
 * as an option it adds its quoted path to a command line.
 */
using System;
using LicenseWizard.Model.Option;
using LicenseWizard.Properties;

namespace LicenseWizard.Model
{
    public class ProtectedModule : FileBase, Adapter.IObfuscatedAssemblyDescription, IOption
    {
        public ProtectedModule(string fileRoute, bool x86Platform, bool peFormat, bool signedAssembly)
            : base(fileRoute)
        {
            X86Platform    = x86Platform;
            PEFormat       = peFormat;
            AssemblySigned = signedAssembly;
        }


        public bool X86Platform
        {
            get;
            private set;
        }

        public bool PEFormat
        {
            get;
            private set;
        }

        public bool AssemblySigned
        {
            get;
            private set;
        }

        public string GetCommandLine()
        {
            return String.Format(@" ""{0}""", this._fileRoute);
        }

        /// <summary>
        /// Always reports itself as used, so it is never skipped; assigning throws an Exception
        /// carrying a resource message.
        /// </summary>
        public bool Used
        {
            get
            {
                return true;
            }
            set
            {
                throw new Exception(Properties.Resources.IDS_ER_SET_NOT_IMPLEMENTED);
            }
        }
    }
}
