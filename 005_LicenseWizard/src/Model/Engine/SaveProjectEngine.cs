/*
 * Turns a LicenseProject into an XmlProject tree and serializes it into memory, so a hash of the
 * text can be computed before anything is written to disk. When asked, SaveProject compares that
 * hash with project.HashCode and lets the user choose to save, skip or cancel. The hash is then
 * stored on the project and appended as a trailing XML comment, and the whole buffer is copied
 * over the project file. The private Create…Pattern helpers each map one part of the model
 * (settings, dongles, licenses, dependent modules, groups) onto its XML counterpart, and
 * CreateXMLProjectPattern assembles them into one document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using LicenseWizard.Model.XmlPattern;
using LicenseWizard.Properties;

namespace LicenseWizard.Model.Engine
{
    static class SaveProjectEngine
    {
        /// <summary>
        /// Key of the trailing XML comment that carries the hash, so every saved file ends with a
        /// comment such as "Hash=123456". Changing this value changes the text of every file saved
        /// afterwards.
        /// </summary>
        public static string HashElementName = "Hash";

        /// <summary>
        /// Reinterprets the signed GetHashCode result as unsigned, so the stored text holds only
        /// decimal digits. For example, a hash of -1 becomes "4294967295". Any change in the
        /// serialized text, indentation included, normally yields a different value.
        /// </summary>
        public static string CalculateHashValue(string projectFileText)
        {
            return ((uint)projectFileText.GetHashCode()).ToString();
        }

        /// <summary>
        /// Returns true when the caller may continue: either the file was written, or the user
        /// chose not to save. Returns false only when the user cancels the prompt. The prompt
        /// appears only when askUserIfChanged is set and the freshly serialized text hashes
        /// differently from project.HashCode.
        /// </summary>
        public static bool SaveProject(LicenseProject project, bool askUserIfChanged = false)
        {
            // Everything is serialized into a MemoryStream first, so the hash can be taken and the
            // user asked before the file on disk is touched.
            var xmlProject = CreateXMLProjectPattern(project);
            var memStream = new MemoryStream();
            TextWriter stringWriter = new StreamWriter(memStream);
            var settings = new XmlWriterSettings { Encoding = Encoding.UTF8, Indent = true };
            var xmlFile = XmlWriter.Create(stringWriter, settings);
            // This comment is written before the root element, so it is part of the hashed text.
            xmlFile.WriteComment(Resources.IDS_MODEL_FILE_PROJECT_COMMENT);
            var xmlSerializer = new XmlSerializer(typeof(XmlProject));
            // The single empty namespace entry keeps the serializer from adding the xsi and xsd
            // namespace declarations to the root element.
            xmlSerializer.Serialize(xmlFile, xmlProject, new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty) }));
            // Rewinding reads back the header comment and the project XML only. The hash comment
            // is added afterwards, so it never takes part in its own hash.
            memStream.Position = 0;
            var str = new StreamReader(memStream).ReadToEnd();
            var newHashCode = CalculateHashValue(str);
            // A mismatch with the stored hash means the model no longer serializes to the same
            // text that was last saved or loaded.
            if (askUserIfChanged && project.HashCode != newHashCode)
            {
                switch (MessageBox.Show(string.Format(Resources.IDS_VIEW_MAIN_WINDOW_PROJECT_CHANGED_MESSAGE, project.ProjectRoute), Resources.IDS_VIEW_MAIN_WINDOW_PROJECT_CHANGED_CAPTION, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning))
                {
                    // Yes falls through to the normal save path below.
                    case MessageBoxResult.Yes:
                        break;
                    // Returning here writes nothing and leaves project.HashCode unchanged, so the
                    // same project will be reported as changed again the next time it is checked.
                    case MessageBoxResult.No:
                        return true;
                    // A YesNoCancel box also returns Cancel when it is closed, so closing the
                    // dialog aborts the caller's operation as well.
                    case MessageBoxResult.Cancel:
                        return false;
                }
            }
            // The hash is stored before writing, so an unchanged project compares equal on the
            // next check.
            project.HashCode = newHashCode;
            // This comment is written after the root element, so it lands at the very end of the
            // document.
            xmlFile.WriteComment(string.Format("{0}={1}", HashElementName, project.HashCode));

            // Closing the XmlWriter pushes its pending output, including the hash comment, into
            // the stream before the stream is copied below. Because the writer was created over a
            // TextWriter, the memory stream stays open.
            xmlFile.Close();

            // append is false, so any existing project file is overwritten in full, written as
            // UTF-8.
            var fileForWrite = new StreamWriter(project.ProjectRoute, false, Encoding.UTF8);
            // Rewinds once more so the complete buffered document, hash comment included, is
            // copied to disk.
            memStream.Position = 0;
            fileForWrite.Write(new StreamReader(memStream).ReadToEnd());
            fileForWrite.Close();

            stringWriter.Close();
            memStream.Close();

            // The project is added to the available-projects list only after the file has been
            // written; the No and Cancel paths return earlier and skip this step.
            LoadAvailableProjectsEngine.AddNewAvailableProject(project.ProjectFile);
            return true;
        }

        /// <summary>
        /// The version is stamped with the running program's version in comma format, and licenses
        /// and groups keep the order of their project collections.
        /// </summary>
        private static XmlProject CreateXMLProjectPattern(LicenseProject project)
        {
            var xmlProject = new XmlProject
                                 {
                                     ProjectVersion = VersionEngine.GetCurrentVersionCommaFormat(),
                                     ProjectSettings = CreateProjectSettings(project),
                                     DongleData = CreateDonglesPattern(project),
                                     Licenses = project.Licenses.Select(CreateLicensePattern).ToArray()
                                 };
            var groupList = new List<XmlObfuscationGroup>();
            foreach (var group in project.ObfuscationGroups)
            {
                groupList.Add(CreateGroupPattern(group));
            }
            xmlProject.Groups = groupList.ToArray();
            return xmlProject;
        }

        /// <summary>
        /// Copies the project-type flags together with the separate-DLL usage and name taken from
        /// project.Gdpc.
        /// </summary>
        private static XmlProjectTypeSettings CreateProjectSettings(LicenseProject project)
        {
            var settings = new XmlProjectTypeSettings
                               {
                                   LocalProtection = project.ProjectType.LocalProtection,
                                   AutomaticProgramming = project.ProjectType.MaskAuto,
                                   FstDongleUsed = project.ProjectType.FirstDongleUsed,
                                   SecDongleUsed = project.ProjectType.SecondDongleUsed,
                                   CreateVirtualDongle = project.ProjectType.CreateSPDongle,
                                   ClosedProject = project.ClosedProject,
                                   FinishedProject = project.FinishedProject,
                                   UseSeparateDll = project.Gdpc.Used,
                                   SeparateDllName = project.Gdpc.StorageNameClear,
                               };
            return settings;
        }

        /// <summary>
        /// The first dongle's model is always written. Its other fields are filled only when that
        /// dongle is in use; otherwise they keep the XmlFirstDongle defaults.
        /// </summary>
        private static XmlDongles CreateDonglesPattern(LicenseProject project)
        {
            var dongles = new XmlDongles { DongleModeUsed = project.DongleMode };

            var fstDongle = new XmlFirstDongle
                                {
                                    DongleModel = (uint)project.ProjectType.FirstDongleModel
                                };
            if (project.ProjectType.FirstDongleUsed)
            {
                fstDongle.ID = project.FirstDongle.DongleID.ID;
                fstDongle.Mask = project.FirstDongle.DongleMask.Mask;
                fstDongle.SerialNumber = project.FirstDongle.DongleSerial.Serial;
                fstDongle.Version = project.FirstDongle.DongleVersion.Version;
                fstDongle.ApplicationNumber = project.FirstDongle.ApplicationNumber.ApplicationNumber;
                fstDongle.MaxNetRes = project.FirstDongle.MaxNetRes;
                fstDongle.FeaturesSupportFlag = project.FirstDongle.FeaturesSupportFlag;

                // The virtual-dongle fields need both an SP-capable model and a non-null
                // GVDFields. If either is missing, none of the VD fields are set.
                if (EDongleModelHelper.SPUsed(project.ProjectType.FirstDongleModel) && project.FirstDongle.GVDFields != null)
                {
                    fstDongle.VDSerialNumber = project.FirstDongle.GVDFields.SerialNumber.FullSerial;
                    fstDongle.VDDeveloperName = project.FirstDongle.GVDFields.DeveloperName;
                    fstDongle.VDDeveloperCo = project.FirstDongle.GVDFields.DeveloperCompany;
                    fstDongle.VDProductName = project.FirstDongle.GVDFields.DeveloperProductName;
                    fstDongle.VDDeveloperEMail = project.FirstDongle.GVDFields.DeveloperEMail;
                    fstDongle.VDUserName = project.FirstDongle.GVDFields.UserName;
                    fstDongle.VDUserCo = project.FirstDongle.GVDFields.UserCompany;

                    fstDongle.VDBindCpu = project.FirstDongle.GVDFields.BindCpu;
                    fstDongle.VDAllowReplaceCpu = project.FirstDongle.GVDFields.AllowReplaceCpu;
                    fstDongle.VDBindHdd = project.FirstDongle.GVDFields.BindHdd;
                    fstDongle.VDAllowReplaceHdd = project.FirstDongle.GVDFields.AllowReplaceHdd;
                    fstDongle.VDBindDvd = project.FirstDongle.GVDFields.BindDvd;
                    fstDongle.VDAllowReplaceDvd = project.FirstDongle.GVDFields.AllowReplaceDvd;
                    fstDongle.VDBindOs = project.FirstDongle.GVDFields.BindOs;
                    fstDongle.VDAllowReplaceOs = project.FirstDongle.GVDFields.AllowReplaceOs;
                    fstDongle.VDBindMotherboard = project.FirstDongle.GVDFields.BindMotherboard;
                    fstDongle.VDAllowReplaceMotherboard = project.FirstDongle.GVDFields.AllowReplaceMotherboard;
                    fstDongle.VDBindMacAddress = project.FirstDongle.GVDFields.BindMacAddress;
                    fstDongle.VDAllowReplaceMacAddress = project.FirstDongle.GVDFields.AllowReplaceMacAddress;
                    fstDongle.VDMaxNumberPcComponentsAllowedForChange = project.FirstDongle.GVDFields.MaxNumberPcComponentsAllowedForChange;
                    fstDongle.VDDriverOnlyMode = project.FirstDongle.GVDFields.DriverOnlyMode;
                    fstDongle.VDPreventRunningVm = project.FirstDongle.GVDFields.PreventRunningVm;
                    fstDongle.VDPreventCopyingVm = project.FirstDongle.GVDFields.PreventCopyingVm;

                    fstDongle.VDTimeFromInetOrOs = project.FirstDongle.GVDFields.TimeFromInetOrOs;
                    fstDongle.VDTimeFromInetOnly = project.FirstDongle.GVDFields.TimeFromInetOnly;
                    fstDongle.VDTimeFromOsOnly = project.FirstDongle.GVDFields.TimeFromOsOnly;
                    fstDongle.VDTimeBackProtection = project.FirstDongle.GVDFields.TimeBackProtection;
                }
            }
            dongles.FirstDongle = fstDongle;

            // An unused second dongle is still written, with model eNone and ID 0, so the element
            // is present in every saved file.
            var secDongle = project.ProjectType.SecondDongleUsed
                                ? new XmlSecondDongle
                                      {
                                          DongleModel = (uint)project.ProjectType.SecondDongleModel,
                                          ID = project.SecondDongle.DongleID.ID
                                      }
                                : new XmlSecondDongle
                                      {
                                          DongleModel = (uint)EDongleModel.eNone,
                                          ID = 0
                                      };
            dongles.SecondDongle = secDongle;
            return dongles;
        }

        /// <summary>
        /// Maps every license option onto a flat XmlLicense; each XmlLicense field takes its value
        /// from one license option in this single initializer, and each option keeps its own Used
        /// flag.
        /// </summary>
        private static XmlLicense CreateLicensePattern(License license)
        {
            // Birth and death dates are stored as DateTime tick counts in decimal text, so their
            // full precision is kept. FstAlgorithmTypeGSII64 and SecAlgorithmTypeGSII64 are true
            // only for eGSII64; every other algorithm type becomes false. The login mode is saved
            // twice: as a workstations flag and as its raw enum number, with
            // LicenseLoginModeSpecified set to true so the serializer emits that optional value.
            // Child modules are mapped in order through CreateProtectedModulePattern.
            var xmlLicense = new XmlLicense
                                 {
                                     SourceFileRoute = license.Route,
                                     FilePlatformX86 = license.X86Platform,
                                     FileFormatNative = license.PEFormat,
                                     FstAlgorithmNumber = license.OptionFirstAlgorithm.AlgorithmNumber,
                                     FstAlgorithmTypeGSII64 = license.OptionFirstAlgorithm.AlgorithmType == EAlgorithmType.eGSII64,
                                     FstQuestionSize = (uint)license.OptionFirstAlgorithm.QuestionSize,
                                     AlgorithmDeterminant = license.OptionFirstAlgorithm.AlgorithmDeterminant,
                                     SecAlgorithmNumber = license.OptionSecondAlgorithm.AlgorithmNumber,
                                     SecAlgorithmTypeGSII64 = license.OptionSecondAlgorithm.AlgorithmType == EAlgorithmType.eGSII64,
                                     SecQuestionSize = (uint)license.OptionSecondAlgorithm.QuestionSize,

                                     DecreaseCounter = license.OptionDCA.Used,
                                     CounterValue = license.OptionDCA.Count,

                                     DecreaseCounterAlgorithmNumber = license.OptionDCA.AlgNum,
                                     DecreaseCounterAlgorithmQuestionSize = (uint)license.OptionDCA.AlgQuestionSize,
                                     DecreaseCounterAlgorithmDeterminant = license.OptionDCA.AlgDeterminant,

                                     DecreaseTime = license.OptionTime.Used,
                                     BirthModeDate = license.OptionTime.BirthByDate,
                                     DeathModeDate = license.OptionTime.DeathByDate,
                                     BirthDateTime = license.OptionTime.BirthDate.Ticks.ToString(),
                                     DeathDateTime = license.OptionTime.DeathDate.Ticks.ToString(),
                                     PeriodYears = license.OptionTime.Years,
                                     PeriodMonthes = license.OptionTime.Monthes,
                                     PeriodDays = license.OptionTime.Days,
                                     DoLimitCount = license.OptionLicenseCounter.Used,
                                     LimitCountValue = license.OptionLicenseCounter.Counter,
                                     DoLimitTime = license.OptionLicenseTime.Used,
                                     LimitTimeValue = license.OptionLicenseTime.Days,
                                     DoLimitURL = license.OptionLicenseURL.Used,
                                     LimitURLString = license.OptionLicenseURL.URL,

                                     DependentFiles = license.ChildModules.Select(CreateProtectedModulePattern).ToArray(),

                                     CryptCode = license.OptionCEN.Used,

                                     CryptData = license.OptionIDEN.Used,

                                     ProtectFromViruses = license.OptionV.Used,

                                     StripApplication = license.OptionNOS.Used,

                                     PackApplication = license.OptionPACK.Used,

                                     ControlPageAttributes = license.OptionCPA.Used,

                                     ImplicitLinkingSupport = license.OptionILS.Used,

                                     AnswerTablesCount = license.OptionATR.ATRCount,

                                     DoImportHook = license.OptionPIW.Used,
                                     ImportHookModeAuto = license.OptionPIW.SelectAutomatic,
                                     ImportHookPercent = license.OptionPIW.Percent,
                                     ImportHookInstructionCount = license.OptionPIW.Count,
                                     PIWRoute = license.OptionPIW.PIWRoute,

                                     DoRipCode = license.OptionPRC.Used,
                                     RipCodeModeAuto = license.OptionPRC.SelectAutomatic,
                                     RipCodePercent = license.OptionPRC.Percent,
                                     PRCRoute = license.OptionPRC.PRCRoute,

                                     AttachToSerial = license.OptionUS.Used,
                                     AttachedToSerial = license.OptionUS.Serial,

                                     AttachToID = license.OptionUI.Used,
                                     AttachedToID = license.OptionUI.ID,

                                     AttachToVersion = license.OptionUV.Used,
                                     AttachedToVersion = license.OptionUV.Version,

                                     AttachToMask = license.OptionUM.Used,
                                     AttachedToMask = license.OptionUM.Mask,

                                     AttachToProgNumber = license.OptionUN.Used,
                                     AttachedToProgNumber = license.OptionUN.ApplicationNumber,

                                     DoExitDelay = license.OptionExitDelay.Used,
                                     DelayBeforeShutdown = license.OptionExitDelay.Delay,

                                     DoShowBanner = license.OptionSplash.Used,
                                     BannerRoute = license.OptionSplash.ImageRoute,

                                     DoSign = license.OptionSign.Used,
                                     SignAlgorithmNumber = license.OptionSign.ECC160AlgorithmNumber,
                                     SignAlgorithmPublicKey = license.OptionSign.AlgorithmPublicKey,
                                     SignAlgorithmPublicKeyFileRoute = license.OptionSign.AlgorithmPublicKeyFileRoute,
                                     SignAlgorithmDeterminant = license.OptionSign.AlgorithmDeterminant,

                                     LicenseByWorkstations = license.OptionLoginMode.Mode == Option.ELoginMode.eWorkstations,
                                     LicenseLoginMode = (uint)license.OptionLoginMode.Mode,
                                     LicenseLoginModeSpecified = true,

                                     AttachToModule = license.OptionMN.Used,
                                     LMSModuleValue = license.OptionMN.ModuleValue,
                                     LMSModuleNumber = license.OptionMN.ModuleNumber,

                                     DoPER = license.OptionPER.Used,
                                     CodeProtectability = license.OptionPER.Percent,

                                     UseCfgFile = license.OptionCFP.Used,
                                     DotNetCfgFileRoute = license.OptionCFP.CFPRoute,
                                     ThisLicenseIsGeneral = license.OptionGeneralLicense.Used,
                                     ThrowException = license.OptionExcept.Used,

                                     ThisLicenseIsActive = license.ThisLicenseIsActive,

                                     ShowMessageWhenDongleIsAbsent = license.OptionRC.Used,

                                     SPActivateUsed = license.OptionSPActivate.Used,
                                     SPActivateTemplateFileName = license.OptionSPActivate.TemplateFileName,
                                     SPTrialActivateUsed = license.OptionSPActivate.Trial.Used,
                                     SPTrialActivateSerialNumber = license.OptionSPActivate.Trial.SerialNumber,

                                     UseNetAsLocal = license.OptionUseNetAsLocal.Used,

                                     RCSOptionUsed = license.OptionRCS.Used,
                                     RCSOptionMode = (int)license.OptionRCS.Mode,
                                     RCSOptionValue = license.OptionRCS.ConfigPath,
                                 };

            return xmlLicense;
        }

        /// <summary>
        /// Only the route, platform, file format and signing flag of a dependent module are kept.
        /// </summary>
        private static XmlProtectedModule CreateProtectedModulePattern(ProtectedModule module)
        {
            var xmlProtectedModule = new XmlProtectedModule
                                         {
                                             SourceFileRoute = module.Route,
                                             FilePlatformX86 = module.X86Platform,
                                             FileFormatNative = module.PEFormat,
                                             AssemblySigned = module.AssemblySigned
                                         };

            return xmlProtectedModule;
        }

        private static XmlObfuscationGroup CreateGroupPattern(ObfuscationGroup group)
        {
            // ShowErrorMessages is the inverse of SilentMode.Used, and Files keeps only the route
            // of each assembly in the group.
            var xmlObfuscationGroup = new XmlObfuscationGroup
                                          {
                                              ObfuscateControlFlowGraphUsed = group.ObfuscateControlFlowGraph.Used,
                                              ObfuscateControlFlowGraphPercent = group.ObfuscateControlFlowGraph.Percent,
                                              SymbolObfuscate = group.ObfuscateSymbols.Used,
                                              ObfuscatePublicInterfaces = group.ObfuscatePublicInterfaces.Used,
                                              StringsEncipher = group.EncipherStrings.Used,
                                              ShowErrorMessages = !group.SilentMode.Used,
                                              IsCfoUsed = group.ConfigurationFile.Used,
                                              CfoRoute = group.ConfigurationFile.SOCFGRoute,
                                              Files = group.GroupAssemblies.Select(assembly => assembly.Route).ToArray()
                                          };
            return xmlObfuscationGroup;
        }
    }
}
