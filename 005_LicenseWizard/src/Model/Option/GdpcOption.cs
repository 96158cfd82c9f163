namespace LicenseWizard.Model.Option
{
    using System;
    using System.Linq;
    using LicenseWizard.Model.Engine;
    using LicenseWizard.Properties;

    public class GdpcOption
    {
        private static readonly int GDPCStorageNameMinLength = 3;
        private static readonly int GDPCStorageNameMaxLength = 50;

        /// <summary>
        /// An empty name falls back to the last saved name, then to the built-in default; only an
        /// explicit name is validated.
        /// </summary>
        public GdpcOption(bool used, string storageNameClear = "")
        {
            Used = used;
            if (String.IsNullOrEmpty(storageNameClear))
            {
                if (String.IsNullOrEmpty(Settings.Default.LatestGdpcStorageClearName))
                    StorageNameClear = Resources.IDS_MODEL_GDPC_OPTION_DEFAULT_FILENAME;
                else
                    StorageNameClear = Settings.Default.LatestGdpcStorageClearName;
            }
            else
            {
                // Allowed length is 3 to 50 characters inclusive.
                if ((storageNameClear.Length < GDPCStorageNameMinLength) || (storageNameClear.Length > GDPCStorageNameMaxLength))
                    throw new ArgumentException(Resources.IDS_ER_VALIDATION_FILE_NAME_LENGTH);

                // Any character listed in the forbidden-symbols resource rejects the name.
                if (-1 != storageNameClear.IndexOfAny(Resources.IDS_ER_VALIDATION_FILE_NAME_FORBIDDEN_SYMBOLS.ToCharArray()))
                    throw new ArgumentException(Resources.IDS_ER_VALIDATION_FILE_NAME_SYMBOLS);
                StorageNameClear = storageNameClear;
            }
        }

        public bool Used { get; set; }
        /// <summary>
        /// True only when no licence and none of its child modules targets a non-x86 platform.
        /// </summary>
        public bool PlatformIsX86 { get { return !Singleton<LicenseWizardModel>.Instance.Project.Licenses.Any(lic => lic.ChildModules.Any(m => !m.X86Platform) || !lic.X86Platform); } }
        public bool Visible
        {
            get
            {
                ProjectType templatePrjType = Singleton<LicenseWizardModel>.Instance.ProjectTemplate;
                return !templatePrjType.LocalProtection;
            }
        }
        public string StorageNameClear { get; private set; }
        public bool Enabled
        {
            get 
            {
                ProjectType templatePrjType = Singleton<LicenseWizardModel>.Instance.ProjectTemplate;
                return !templatePrjType.FirstDongleUsed;
            }
        }
        /// <summary>
        /// The clear name plus the DLL extension.
        /// </summary>
        public string StorageNameFull { get { return string.Format("{0}{1}", StorageNameClear, Resources.IDS_MODEL_EXTENSION_DLL); } }
    }
}
