using System;
using System.Collections.Generic;
using System.Linq;
using LicenseWizard.Model.XmlPattern.OldVersion;
using LicenseWizard.Properties;
using GrdApi;
using LicenseWizard.Model.Option;
using LicenseWizard.Model.GrdUtility;
using LicenseWizard.Model.Adapter;

namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// Engine, ответственный за создание проекта версии 6.
    /// </summary>
    internal static class CreateOldVersionProjectEngine
    {
        /// <summary>
        /// Создать проект старой версии.
        /// </summary>
        /// <param name="projectPattern">Полная информация о проекте старой версии.</param>
        /// <param name="projectRoute">Маршрут файла проекта.</param>
        public static void CreateProject(XmlOldProject projectPattern, string projectRoute)
        {
            // The dongle model is converted through int, so the old and new enumerations must use
            // the same numbers. StartCause 0 sets the third flag, and the second-dongle arguments
            // are set to none.
            var projectType = new ProjectType(Resources.IDS_MODEL_PROJECT_TYPE_DEFAULT_NAME,
                                              true, projectPattern.ProtectorData.StartCause == 0, true,
                                              (EDongleModel)(int)projectPattern.DongleData.DongleModel
                                              , false, EDongleModel.eNone, false, string.Empty);
            LicenseProject pr = CreateProjectEngine.CreateProject(projectType, projectRoute);
            Singleton<LicenseWizardModel>.Instance.Project = pr;
            pr.DongleMode = projectPattern.DongleData.DongleModeUsed;
            // A project whose type is MaskAuto is marked as finished.
            pr.FinishedProject = projectType.MaskAuto;
            foreach (XmlOldLicense licenseP in projectPattern.Licenses.Where(licensePattern => (bool)licensePattern.ThisFileIsLicense))
            {
                pr.AddLicense(CreateLicense(licenseP, pr.FirstDongle, pr.SecondDongle));
            }
            var groups = new List<ObfuscationGroup>();
            // Groups are numbered by their position in the old array, starting at 0.
            for (uint i = 0; i < projectPattern.ObfustcationGroups.Length; i++)
            {
                groups.Add(CreateObfuscationGroup(projectPattern.ObfustcationGroups[i], i, pr.Licenses));
            }
            if (!groups.Any())
            {
                pr.ObfuscationIsEnabled = false;
            }
            pr.SetGroups(groups);
        }

        /// <summary>
        /// Создать лицензию.
        /// </summary>
        /// <param name="lp">Информация о лицензии.</param>
        /// <param name="fstDongle">Аппаратное обеспечение защиты, используемое в проекте.</param>
        /// <param name="secDongle">Дополнительное аппаратное обеспечение защиты, используемое в проекте.</param>
        /// <returns>Новая лицензиия.</returns>
        private static License CreateLicense(XmlOldLicense lp, Dongle fstDongle, Dongle secDongle)
        {
            // FileKind 0 sets the third constructor flag; the new license is bound to both project
            // dongles.
            var resultLicense = new License(lp.SourceFileRoute, true, lp.FileKind == 0, false, fstDongle, secDongle);
            XmlOldMainAlgorithm algorithm = lp.MainAlgorithm;
            // Decrement mode 2 turns on the time option and mode 1 turns on DCA, so at most one of
            // them is used. The birth and death times are stored as Windows file-time strings:
            // long.Parse throws on text that is not a number, and FromFileTime converts the result
            // to local time.
            resultLicense.OptionTime = new TimeOption(
                                                      algorithm.AlgorithmDecrementMode == 2,
                                                      resultLicense,
                                                      algorithm.LicenseBirthDateTimeMode != 0,
                                                      (bool)algorithm.LicenseHasExactTerminationDateTime,
                                                      DateTime.FromFileTime(long.Parse(algorithm.LicenseBirthDateTime)),
                                                      DateTime.FromFileTime(long.Parse(algorithm.LicenseDeathDateTime)),
                                                      (uint)algorithm.LicensePeriod.LicensePeriodYears,
                                                      (uint)algorithm.LicensePeriod.LicensePeriodMonthes,
                                                      (uint)algorithm.LicensePeriod.LicensePeriodDays);
            resultLicense.OptionDCA = new DCAOption(algorithm.AlgorithmDecrementMode == 1, resultLicense, algorithm.AlgorithmDecrementValue, string.Empty);
            resultLicense.OptionLicenseCounter = new LicenseCounterOption((bool)algorithm.DoLimitCount, resultLicense, (byte)algorithm.LimitCountValue);
            resultLicense.OptionLicenseTime = new LicenseTimeOption((bool)algorithm.DoLimitTime, resultLicense, (byte)algorithm.LimitTimeValue);
            // The URL limit is used only when it is switched on and the URL is not empty; the
            // splash option below follows the same rule.
            resultLicense.OptionLicenseURL = new LicenseURL((bool)algorithm.DoLimitURL && !string.IsNullOrEmpty(algorithm.LimitURLString), resultLicense, algorithm.LimitURLString);
            resultLicense.ThisLicenseIsActive = (bool)algorithm.Active;
            // Algorithm type 5 maps to eXorCode and every other value maps to eFast; the question
            // size is converted through int into EQuestionSize.
            resultLicense.OptionFirstAlgorithm = new AlgorithmOption(resultLicense.OptionFirstAlgorithm,
                                                                    lp.MainAlgorithmNumber,
                                                                    algorithm.AlgorithmType == 5
                                                                        ? EAlgorithmType.eXorCode
                                                                        : EAlgorithmType.eFast, (EQuestionSize)(int)algorithm.QuestionSize, string.Empty,
                                                                    algorithm.MaskFieldNumber);
            foreach (string dependentFile in lp.DependentFiles)
            {
                resultLicense.AddDependentModule(CreateDependentModule(dependentFile));
            }
            resultLicense.OptionCEN = new CENOption((bool)lp.CryptCode, resultLicense);
            resultLicense.OptionIDEN = new IDENOption((bool)lp.CryptData, resultLicense);
            resultLicense.OptionV = new VOption((bool)lp.ProtectFromViruses, resultLicense);
            resultLicense.OptionNOS = new NOSOption((bool)lp.StripApplication, resultLicense);
            resultLicense.OptionPACK = new PACKOption((bool)lp.PackApplication, resultLicense);
            resultLicense.OptionCPA = new CPAOption((bool)lp.ControlPageAttributes, resultLicense);
            resultLicense.OptionILS = new ImplicitLinkingSupportOption((bool)lp.ImplicitLinkingSupport, resultLicense);
            resultLicense.OptionATR = new ATROption(resultLicense, (byte)lp.AnswerTablesCount);
            // Import hook mode 0 turns the option off and mode 2 sets the second flag; rip code
            // mode 0 turns PRC off and mode 1 sets its flag.
            resultLicense.OptionPIW = new PIWOption(lp.ImportHookMode != 0, resultLicense, lp.ImportHookMode == 2, (byte)lp.ImportHookPercent,
                                                    (byte)lp.ImportHookInstructionCount, lp.PIWRoute, true);
            resultLicense.OptionPRC = new PRCOption(lp.RipCodeMode != 0, resultLicense, lp.RipCodeMode == 1, (byte)lp.RipCodePercent, lp.PRCRoute, true);
            resultLicense.OptionUI = new UIOption((bool)lp.AttachToID, lp.AttachedToID);
            resultLicense.OptionUS = new USOption((bool)lp.AttachToSerial, (ushort)lp.AttachedToSerial);
            resultLicense.OptionUV = new UVOption((bool)lp.AttachToVersion, (byte)lp.AttachedToVersion);
            // UMOption takes only the mask, so Used is set separately from the old AttachToMask
            // flag.
            resultLicense.OptionUM = new UMOption(lp.AttachedToMask) { Used = (bool)lp.AttachToMask };
            resultLicense.OptionUN = new UNOption((bool)lp.AttachToProgNumber, (byte)lp.AttachedToProgNumber);
            resultLicense.OptionExitDelay = new ExitDelayOption((bool)lp.DoExitDelay, resultLicense, (ushort)lp.DelayBeforeShutdown, true);
            resultLicense.OptionSplash = new SplashOption((bool)lp.ShowBanner && !string.IsNullOrEmpty(lp.BannerRoute), resultLicense, lp.BannerRoute);
            resultLicense.OptionSign = new SIGNOption((bool)lp.UseHardwareDSA, resultLicense, lp.HardwareDSANumber, lp.DSAPublicKeyRoute);
            resultLicense.OptionGeneralLicense = new GeneralLicenseOption((bool)lp.ThisLicenseIsGeneral, resultLicense);
            resultLicense.OptionLoginMode =
                new LoginModeOption(resultLicense,
                                    (bool)lp.LicenseByWorkstations
                                        ? ELoginMode.eByStation
                                        : ELoginMode.eByDifferentStations);
            // The rule for Used depends on the license kind. A general license uses MN when the
            // module number is negative, and any other license uses it when the number is 0 or
            // higher; for example, a module number of -1 gives true for a general license and
            // false otherwise.
            resultLicense.OptionMN = new MNOption((bool)lp.ThisLicenseIsGeneral ? lp.LMSModuleNumber < 0 : lp.LMSModuleNumber >= 0,
                                                  resultLicense,
                                                  lp.LMSModuleNumber,
                                                  (byte)lp.LMSModuleValue);
            resultLicense.OptionPER = new PEROption(true, resultLicense, lp.CodeProtectability);
            // The CFP option is set only when the route is not the empty string; otherwise it
            // keeps whatever the License constructor gave it.
            if (lp.DotNetExcFileRoute != string.Empty)
            {
                resultLicense.OptionCFP = new CFPOption(true, resultLicense, lp.DotNetExcFileRoute);
            }
            resultLicense.OptionExcept = new ExceptOption((bool)lp.ThrowException, resultLicense);
            resultLicense.OptionRC = new RCOption((bool)lp.AbsenceMessagesShown, (byte)lp.AbsenceMessagesCount);
            return resultLicense;
        }

        /// <summary>
        /// Создать защищенный модуль.
        /// </summary>
        /// <param name="moduleRoute">Маршрут к файлу защищенного модуля.</param>
        /// <returns>Новый защищенный модуль.</returns>
        private static ProtectedModule CreateDependentModule(string moduleRoute)
        {
            // Dependent files become protected modules with the first flag true and the other two
            // false.
            return new ProtectedModule(moduleRoute, true, false, false);
        }

        /// <summary>
        /// Создать группу сборок для обфусцирования.
        /// </summary>
        /// <param name="gr">Информация о группе сборок.</param>
        /// <param name="number">Номер группы.</param>
        /// <param name="projectLicenses">Лицензии, расположенные в проекте.</param>
        /// <returns>Новая группа сборок.</returns>
        private static ObfuscationGroup CreateObfuscationGroup(XmlOldObfuscationGroup gr, uint number, IEnumerable<License> projectLicenses)
        {
            var resultGroup = new ObfuscationGroup(number)
                                {
                                    ObfuscateSymbols = { Used = (bool)gr.SymbolObfuscate },
                                    EncipherStrings = { Used = (bool)gr.StringsEncipher },
                                    ObfuscatePublicInterfaces = { Used = (bool)gr.ObfuscatePublicInterfaces },
                                    SilentMode = { Used = !(bool)gr.ShowObfuscatorMessages }
                                };
            resultGroup.ConfigurationFile = new SOCFGOption((bool)gr.IsCFOUsed, resultGroup, gr.CFORoute);
            foreach (string file in gr.Files)
            {
                // Routes are compared case-insensitively through ToLower. Licenses are searched
                // first, then the child modules of all licenses, and when nothing matches, null is
                // passed to AddAssembly.
                IObfuscatedAssemblyDescription iobf = projectLicenses.FirstOrDefault(lic => 0 == lic.Route.ToLower().CompareTo(file.ToLower()))
                                                      ?? projectLicenses.SelectMany(lic => lic.ChildModules).FirstOrDefault(pm => 0 == pm.Route.ToLower().CompareTo(file.ToLower()));
                resultGroup.AddAssembly(iobf);
            }
            return resultGroup;
        }
    }
}
