/*
 * Checks a license project against its selected dongles before a build and can rebuild the options
 * that depend on those dongles. Every method works on the one project held by
 * Singleton<LicenseWizardModel>.Instance.Project. CheckSelectedDongles and
 * CheckSelectedDongleBindings each run a private check pass with reCreate false to collect
 * messages and show them. If the user confirms, they run the same pass again with reCreate true,
 * and that second pass replaces the mismatching options with values taken from the dongles.
 * License options change only during these reCreate passes and in RecreateDongleDependentOptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrdApi;
using LicenseWizard.Model.Option;
using LicenseWizard.Properties;
using LicenseWizard.Model.Extensions;
using System.Windows;

namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// Engine, Содержащий методы для подготовки проекта к сборке 
    /// (пересоздание зависимых от донгла опций, проверка выбранного типа донгла и др.).
    /// </summary>
    internal static class CheckProjectOptionsEngine
    {
        /// <summary>
        /// Пересоздать опции, зависимые от конкретных каналов ключа.
        /// </summary>
        public static void RecreateDongleDependentOptions()
        {
            // Each license's first-algorithm option is rebuilt from its current option together
            // with the first dongle, so the option is re-derived for that dongle's channels.
            LicenseProject prj = Singleton<LicenseWizardModel>.Instance.Project;
            foreach (License lc in prj.Licenses)
            {
                lc.OptionFirstAlgorithm = new AlgorithmOption(lc.OptionFirstAlgorithm, prj.FirstDongle);
            }
            // The second-algorithm options are rebuilt only when the project type uses a second
            // dongle; otherwise they are left as they are.
            if (prj.ProjectType.SecondDongleUsed)
            {
                foreach (License lc in prj.Licenses)
                {
                    lc.OptionSecondAlgorithm = new AlgorithmOption(lc.OptionSecondAlgorithm, prj.SecondDongle);
                }
            }
        }
        /// <summary>
        /// Проверить соответствие опций проекта выбранному типу донгла.
        /// </summary>
        /// <returns>true, если правильно выбран тип донгла, false - в противном случае.</returns>
        public static bool CheckSelectedDongles()
        {
            // The check has two stages. A non-empty result from the compatibility check shows an
            // error, returns false and skips the second stage. Mismatches found by the second
            // stage only warn: OK reruns the checks with rebuilding and keeps true, while Cancel
            // returns false.
            bool result = true;
            List<string> disagreements = PerformCheckForDonglesCompatibility();
            if (disagreements.Count > 0)
            {
                // Aggregate puts a newline before each item, so the joined text starts with a line
                // break; for example ["a","b"] becomes "\na\nb".
                string disagrementString = disagreements.Aggregate(string.Empty, (current, s) => current + Environment.NewLine + s);
                MessageBox.Show(string.Format(Resources.IDS_MODEL_SELECTED_DONGLE_UNACCEPTABLE, disagrementString), Resources.IDS_ER_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
                result = false;
            }
            if (result)
            {
                disagreements = PerformCheckings();
                if (disagreements.Count > 0)
                {
                    string disagrementString = disagreements.Aggregate(string.Empty, (current, s) => current + Environment.NewLine + s);
                    if (MessageBoxResult.OK == MessageBox.Show(string.Format(Resources.IDS_MODEL_SELECTED_DONGLE_UNSUITABLE, disagrementString), Resources.IDS_ER_WARNING, MessageBoxButton.OKCancel, MessageBoxImage.Warning))
                    {
                        // This second pass finds the same mismatches again and, with reCreate
                        // true, replaces the offending options in place.
                        disagreements = PerformCheckings(true);
                        if (disagreements.Count > 0)
                        {
                            disagrementString = disagreements.Aggregate(string.Empty, (current, s) => current + Environment.NewLine + s);
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Проверить Правильность выбора каналов ключа для лицензий, т.е. проверить, чтобы опции всех каналов ключа для каждой лицензии были указаны, 
        /// если канал ключа вообще используется в этой лицензии.
        /// </summary>
        public static bool CheckSelectedDongleBindings()
        {
            // Reports which binding fields (ID, serial, program number, version, mask) disagree
            // with the first dongle, and on OK overwrites those bindings from the dongle.
            bool result = true;
            List<string> disagreements = PerformDongleBindingChecking(false);
            if (disagreements.Count > 0)
            {
                // Each field name is followed by ";", for example "ID;Serial;", and the result is
                // inserted into the warning text.
                if (MessageBoxResult.OK == MessageBox.Show(string.Format(Resources.IDS_ER_ENGINE_WRONG_DONGLE_BINDING, disagreements.Aggregate(string.Empty, (current, s) => current + s + ";")), Resources.IDS_ER_WARNING, MessageBoxButton.OKCancel, MessageBoxImage.Warning))
                {
                    disagreements = PerformDongleBindingChecking(true);
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        private static List<string> PerformCheckForDonglesCompatibility()
        {
            List<string> result = new List<string>();
            return result;
        }

        /// <summary>
        /// Runs the algorithm, ECC and LMS checks in that fixed order, passes reCreate to each of
        /// them, and keeps only the non-empty messages, so an empty list means no problems were
        /// found.
        /// </summary>
        private static List<string> PerformCheckings(bool reCreate = false)
        {
            List<string> disagreements = new List<string>();
            string disagrement = PerformAlgorithmsChecking(reCreate);
            if (!string.IsNullOrEmpty(disagrement))
            {
                disagreements.Add(disagrement);
            }
            disagrement = PerformECCAlgorithmsChecking(reCreate);
            if (!string.IsNullOrEmpty(disagrement))
            {
                disagreements.Add(disagrement);
            }
            disagrement = PerformLMSBindingChecking(reCreate);
            if (!string.IsNullOrEmpty(disagrement))
            {
                disagreements.Add(disagrement);
            }
            return disagreements;
        }

        /// <summary>
        /// Runs only when the project type is not MaskAuto. For each license, the dongle's
        /// CheckAlgorithm gets the algorithm number and question size, and a non-empty string is
        /// read as a mismatch. Each message is appended after a newline, and the first dongle's
        /// messages come before the second dongle's.
        /// </summary>
        private static string PerformAlgorithmsChecking(bool reCreate)
        {
            LicenseProject prj = Singleton<LicenseWizardModel>.Instance.Project;
            string result = string.Empty;
            if (!prj.ProjectType.MaskAuto)
            {
                foreach (var lic in prj.Licenses)
                {
                    string br = prj.FirstDongle.CheckAlgorithm(lic.OptionFirstAlgorithm.AlgorithmNumber, lic.OptionFirstAlgorithm.QuestionSize);
                    if (!string.IsNullOrEmpty(br))
                    {
                        result += Environment.NewLine + br;
                        if (reCreate)
                        {
                            // The message is recorded before the option is replaced, so the
                            // returned text describes the state before rebuilding.
                            lic.OptionFirstAlgorithm = new AlgorithmOption(lic.OptionFirstAlgorithm, prj.FirstDongle);
                        }
                    }
                }
                if (prj.ProjectType.SecondDongleUsed)
                {
                    foreach (License lic in prj.Licenses)
                    {
                        string br = prj.SecondDongle.CheckAlgorithm(lic.OptionSecondAlgorithm.AlgorithmNumber, lic.OptionSecondAlgorithm.QuestionSize);
                        if (!string.IsNullOrEmpty(br))
                        {
                            result += Environment.NewLine + br;
                            if (reCreate)
                            {
                                lic.OptionSecondAlgorithm = new AlgorithmOption(lic.OptionSecondAlgorithm, prj.SecondDongle);
                            }
                        }
                    }
                }
            }
            return result;
        }

        private static string PerformECCAlgorithmsChecking(bool reCreate)
        {
            LicenseProject prj = Singleton<LicenseWizardModel>.Instance.Project;
            string result = string.Empty;
            // Like the algorithm check, this runs only for projects that are not MaskAuto, and the
            // numbers are listed separated by ";".
            if (!prj.ProjectType.MaskAuto)
            {
                var eccAlgorithmNumbers = new SortedSet<uint>();
                if (eccAlgorithmNumbers.Count > 0)
                {
                    result += string.Format(Resources.IDS_ER_ENGINE_ECC160_ALGORITHM_ABSENT, eccAlgorithmNumbers.Aggregate(string.Empty, (current, s) => current + s + ";"));
                }
            }
            return result;
        }

        private static string PerformLMSBindingChecking(bool reCreate)
        {
            LicenseProject prj = Singleton<LicenseWizardModel>.Instance.Project;
            string result = string.Empty;
            // The MaskAuto branch checks each license's module value against the first dongle's
            // MaxNetRes. The other branch checks that the module number exists as a key in the LMS
            // module list of each dongle in use.
            if (prj.ProjectType.MaskAuto)
            {
                // A SortedSet merges duplicates and lists them in ascending order; for example,
                // values 12, 5 and 12 produce "5;12;".
                var lmsModuleValues = new SortedSet<uint>();
                foreach (var lic in prj.Licenses)
                {
                    if (lic.OptionMN.Used && lic.OptionMN.ModuleValue > prj.FirstDongle.MaxNetRes)
                    {
                        lmsModuleValues.Add(lic.OptionMN.ModuleValue);
                        if (reCreate)
                        {
                            // The option is reset to MNOption.DefaultModuleNumber and keeps its
                            // Used flag.
                            lic.OptionMN = new MNOption(lic.OptionMN.Used, lic, MNOption.DefaultModuleNumber);
                        }
                    }
                }
                if (lmsModuleValues.Count > 0)
                {
                    result += string.Format(Resources.IDS_ER_ENGINE_NET_RES_VALUE_TOO_BIG, lmsModuleValues.Aggregate(string.Empty, (current, s) => current + s + ";"));
                }
            }
            else
            {
                var lmsModuleNumbers = new SortedSet<int>();
                // Because && binds tighter than ||, a license is selected when it is Used and its
                // module number is missing from the first dongle's keys, or when a second dongle
                // is used and the number is missing from that dongle's keys.
                foreach (
                    License lic in
                        from lic in prj.Licenses
                        where lic.OptionMN.Used &&
                              (!prj.FirstDongle.LMSModules.Any(
                                  m =>
                                  m.Key == lic.OptionMN.ModuleNumber) ||
                               prj.ProjectType.SecondDongleUsed &&
                               !prj.SecondDongle.LMSModules.Any(
                                   m =>
                                   m.Key == lic.OptionMN.ModuleNumber))
                        select lic)
                {
                    lmsModuleNumbers.Add(lic.OptionMN.ModuleNumber);
                    if (reCreate)
                    {
                        // ElementAt takes the LMS module entry at position DefaultModuleNumber,
                        // not the entry whose key equals it, and uses that entry's Value for the
                        // new option.
                        lic.OptionMN = new MNOption(lic.OptionMN.Used, lic, MNOption.DefaultModuleNumber, prj.FirstDongle.LMSModules.ElementAt(MNOption.DefaultModuleNumber).Value);
                    }
                }
                if (lmsModuleNumbers.Count > 0)
                {
                    result += string.Format(Resources.IDS_ER_ENGINE_LMS_MODULE_ABSENT, lmsModuleNumbers.Aggregate(string.Empty, (current, s) => current + s + ";"));
                }
            }
            return result;
        }

        private static List<string> PerformDongleBindingChecking(bool reCreate)
        {
            LicenseProject prj = Singleton<LicenseWizardModel>.Instance.Project;
            List<string> result = new List<string>();
            // Binding checks apply only to MaskAuto projects; any other project gets an empty
            // list. Each field name is added once if any license disagrees with the first dongle.
            if (prj.ProjectType.MaskAuto)
            {
                if (prj.Licenses.Any(lic => prj.FirstDongle.DongleNumericID != lic.OptionUI.ID))
                {
                    result.Add(Resources.IDS_VIEW_PAGE_DONGLE_GENERAL_FIELDS_DONGLE_ID);
                }
                if (prj.Licenses.Any(lic => prj.FirstDongle.DongleSerial.Serial != lic.OptionUS.Serial))
                {
                    result.Add(Resources.IDS_VIEW_PAGE_DONGLE_GENERAL_FIELDS_SERIAL_NUMBER);
                }
                if (prj.Licenses.Any(lic => prj.FirstDongle.ApplicationNumber.ApplicationNumber != lic.OptionUN.ApplicationNumber))
                {
                    result.Add(Resources.IDS_VIEW_PAGE_DONGLE_GENERAL_FIELDS_PROGRAM_NUMBER);
                }
                // A version is flagged only when the license needs a higher version than the
                // dongle has; an equal or lower version passes.
                if (prj.Licenses.Any(lic => prj.FirstDongle.DongleVersion.Version < lic.OptionUV.Version))
                {
                    result.Add(Resources.IDS_VIEW_PAGE_DONGLE_GENERAL_FIELDS_VERSION);
                }
                // The license mask must be a bit subset of the dongle mask, and a zero license
                // mask is flagged when the dongle mask is non-zero. For example, dongle 0110 with
                // license 0010 passes, but license 1010 fails because 0110 & 1010 = 0010 ≠ 1010.
                if (prj.Licenses.Any(lic => ((prj.FirstDongle.DongleMask.Mask & lic.OptionUM.Mask) != lic.OptionUM.Mask) || (prj.FirstDongle.DongleMask.Mask != 0 && lic.OptionUM.Mask == 0)))
                {
                    result.Add(Resources.IDS_VIEW_PAGE_DONGLE_GENERAL_FIELDS_MASK);
                }
                // Rebuilding copies all five dongle values into every license, whichever check
                // failed, and keeps each option's Used flag.
                if (reCreate)
                {
                    foreach (License lic in prj.Licenses)
                    {
                        lic.OptionUI = new UIOption(lic.OptionUI.Used, prj.FirstDongle.DongleNumericID);
                        lic.OptionUS = new USOption(lic.OptionUS.Used, prj.FirstDongle.DongleSerial.Serial);
                        lic.OptionUN = new UNOption(lic.OptionUN.Used, prj.FirstDongle.ApplicationNumber.ApplicationNumber);
                        lic.OptionUV = new UVOption(lic.OptionUV.Used, prj.FirstDongle.DongleVersion.Version);
                        // UMOption is built from the mask alone, so Used is saved first. It is set
                        // back to true only when the dongle mask is non-zero; otherwise it stays
                        // as the constructor sets it.
                        bool currentUsed = lic.OptionUM.Used;
                        lic.OptionUM = new UMOption(
                                                    prj.FirstDongle.DongleMask.Mask);
                        if (currentUsed && prj.FirstDongle.DongleMask.Mask != 0)
                        {
                            lic.OptionUM.Used = true;
                        }
                    }
                }
            }
            return result;
        }
    }
}
