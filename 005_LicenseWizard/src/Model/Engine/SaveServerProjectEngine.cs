/*
 * Builds a server-side copy of a license project: the license files, their dependent modules,
 * optional PRC files and a message file are copied into the folder named by FileServerProject, and
 * an XML description that names them is written there in code page 1251. SaveServerProject drives
 * the mapping. CreateXMLServerProject decides from FirstDongleUsed whether the dongle-specific
 * properties, license options and parameters are produced, and that flag is passed down to each
 * helper. CleanServerFolder removes the files already in that folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using LicenseWizard.Model.Option;
using LicenseWizard.Model.XmlPattern.Server;
using LicenseWizard.Model.XmlPattern.OldVersion;
using LicenseWizard.Properties;

namespace LicenseWizard.Model.Engine
{
    static class SaveServerProjectEngine
    {
        /// <summary>
        /// Code page passed to Encoding.GetEncoding for the server project XML.
        /// </summary>
        private const int cWin1251Encoding = 1251;

        /// <summary>
        /// Deletes every file directly inside the server folder; subfolders and the folder itself
        /// are kept. Attributes are reset to Normal first so that read-only files do not make
        /// Delete throw. If the folder does not exist, nothing happens.
        /// </summary>
        public static void CleanServerFolder(LicenseProject project)
        {
            var fileServerProject = new FileServerProject(project.ProjectRoute);
            var directory = new DirectoryInfo(fileServerProject.Dir);
            if (directory.Exists)
            {
                var files = directory.GetFiles();
                foreach (var file in files)
                {
                    file.Attributes = FileAttributes.Normal;
                    file.Delete();
                }
            }
        }

        /// <summary>
        /// Unlike SaveProject, this writes straight to the target file, with no memory buffer, hash
        /// or prompt. FileVersion is always "1.0".
        /// </summary>
        public static void SaveServerProject(LicenseProject project)
        {
            var xmlProject = new XmlServerProject { FileVersion = "1.0", ProtectionProject = CreateXMLServerProject(project) };
            var settings = new XmlWriterSettings { Indent = true };

            settings.Encoding = Encoding.GetEncoding(cWin1251Encoding);
            var xmlName = new FileServerProject(project.ProjectRoute).Route;
            var xmlFile = XmlWriter.Create(xmlName, settings);
            xmlFile.WriteComment(Resources.IDS_ENGINE_SAVE_SERVER_PROJECT_FILE_COMMENT);

            var xmlSerializer = new XmlSerializer(typeof(XmlServerProject));
            // The empty namespace entry stops xsi and xsd declarations from being added to the
            // root element.
            xmlSerializer.Serialize(xmlFile, xmlProject, new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty) }));
            xmlFile.Close();
        }

        private static XmlServerProtectionProject CreateXMLServerProject(LicenseProject project)
        {
            // This one flag drives the whole dongle branch: ProjectFormat becomes 1 when the first
            // dongle is used and 0 when it is not, and it is passed on to the property and license
            // builders.
            var useDongles = project.ProjectType.FirstDongleUsed;
            var xmlServerProject = new XmlServerProtectionProject
            {
                Name = project.ProjectFile.NameClear,
                ProjectFormat = (uint)(useDongles ? 1 : 0),
                ProtectionProperties = CreateXMLProtectionProperties(project, useDongles),
                Licenses = CreateXMLServerLicenses(project, useDongles)
            };
            return xmlServerProject;
        }

        private static XmlServerProtectionProperties CreateXMLProtectionProperties(LicenseProject project, bool useDongles)
        {
            // The separate-DLL entry is always written, with the platform text chosen from
            // PlatformIsX86.
            var xmlServerProtectionProperties = new XmlServerProtectionProperties
                                                    {
                                                        SeparateDll =
                                                            new XmlServerOptionSeparateDll
                                                                {
                                                                    Used = project.Gdpc.Used,
                                                                    Platform =  project.Gdpc.PlatformIsX86 ? "x86" : "x64",
                                                                    Value = project.Gdpc.StorageNameFull,
                                                                }
                                                    };
            if (useDongles)
            {
                // Local and Remote are always opposites: a network model gives Remote yes and
                // Local no, and any other model gives the reverse.
                xmlServerProtectionProperties.Local = (YesNoValue)!EDongleModelHelper.NetUsed(project.FirstDongle.DongleModelType);
                xmlServerProtectionProperties.Remote = (YesNoValue)EDongleModelHelper.NetUsed(project.FirstDongle.DongleModelType);
                // The list holds one model name, or two when the second dongle is used, with the
                // first dongle's name always first.
                xmlServerProtectionProperties.DongleModels =
                    project.ProjectType.SecondDongleUsed
                        ? new[] { project.FirstDongle.DongleModelServerName, project.SecondDongle.DongleModelServerName }
                        : new[] { project.FirstDongle.DongleModelServerName };
                xmlServerProtectionProperties.RepeatCounter = 3;
                xmlServerProtectionProperties.SilentMode = (YesNoValue)false;

                // The message file is copied into the server folder under its own name,
                // overwriting any existing copy. The setting entry records only that name, so it
                // is resolved relative to the server folder.
                if (BinRoutes.MsgFile.Exists())
                {
                    var originMsgFile = BinRoutes.MsgFile;
                    var commonMsgFile = new FileServerProject(project.ProjectRoute, originMsgFile.Name);
                    File.Copy(originMsgFile.Route, commonMsgFile.Route, true);

                    xmlServerProtectionProperties.SettingFile = new XmlServerOptionSettingFile
                                                                            {
                                                                                Type = "Msg",
                                                                                FileName = BinRoutes.MsgFile.Name
                                                                            };
                } 
            }
            return xmlServerProtectionProperties;
        }

        private static XmlServerLicense[] CreateXMLServerLicenses(LicenseProject project, bool useDongles)
        {
            // The array length equals the license count, and slot i holds the i-th license in
            // enumeration order.
            var xmlServerLicenseList = new XmlServerLicense[project.Licenses.Count()];
            var i = 0;
            foreach(var license in project.Licenses)
            { 
                xmlServerLicenseList.SetValue(CreateXMLServerLicense(project, license, useDongles), i);
                i++;
            }
            return xmlServerLicenseList;
        } 

        private static XmlServerLicense CreateXMLServerLicense(LicenseProject project, License license, bool useDongles)
        {
            var xmlServerLicense = new XmlServerLicense();

            var originFile = license.Route;
            var commonFile = new FileServerProject(project.ProjectRoute, license.Name);
            // The license's own file is copied under license.Name, and a file of that name already
            // in the folder is overwritten.
            File.Copy(originFile, commonFile.Route, true);

            // Without dongles, none of these options, parameters or the Qat entry are set, so only
            // the PRC entry and ProtectFiles below can be filled.
            if (useDongles)
            {
                xmlServerLicense.ModuleLMS = (uint)license.OptionMN.ModuleNumber;
                xmlServerLicense.LoginFlags = (uint)license.OptionLoginMode.Mode;
                xmlServerLicense.ProgramNumber = new XmlServerSelectableOption<uint>
                                                 {
                                                     Used = license.OptionUN.Used,
                                                     Value = license.OptionUN.ApplicationNumber
                                                 };
                xmlServerLicense.Version = new XmlServerSelectableOption<uint>
                                           {
                                               Used = license.OptionUV.Used,
                                               Value = license.OptionUV.Version
                                           };
                xmlServerLicense.Mask = new XmlServerSelectableOption<uint>
                                        {
                                            Used = license.OptionUM.Used,
                                            Value = license.OptionUM.Mask
                                        };
                xmlServerLicense.SerialNumber = new XmlServerSelectableOption<uint>
                                                {
                                                    Used = license.OptionUS.Used,
                                                    Value = license.OptionUS.Serial
                                                };
                xmlServerLicense.ID = new XmlServerSelectableOption<uint>
                                      {
                                          Used = license.OptionUI.Used,
                                          Value = license.OptionUI.ID
                                      };
                xmlServerLicense.LicenseTime = new XmlServerSelectableOption<uint>
                                               {
                                                   Used = license.OptionLicenseTime.Used,
                                                   Value = license.OptionLicenseTime.Days
                                               };
                xmlServerLicense.LicenseCounter = new XmlServerSelectableOption<uint>
                                                  {
                                                      Used = license.OptionLicenseCounter.Used,
                                                      Value = license.OptionLicenseCounter.Counter
                                                  };
                xmlServerLicense.LicenseURL = new XmlServerSelectableOption<string>
                                              {
                                                  Used = license.OptionLicenseURL.Used,
                                                  Value = license.OptionLicenseURL.URL
                                              };
                xmlServerLicense.Parameters = CreateXMLServerLicenseParameters(project, license);

                // The Qat entry only names the key-table file for this license; this method does
                // not copy it.
                var aesKeyTable = new FileAESKeyTable(project.ProjectRoute, license.Name);
                var settingFile = new XmlServerOptionSettingFile
                                  {
                                      Type = "Qat",
                                      FileName = aesKeyTable.Name
                                  };
                xmlServerLicense.SettingFiles = new[] { settingFile };
            }

            // A PRC file is taken only when the option is on and its route is not empty; the file
            // is copied under its own file name.
            if (license.OptionPRC.Used && license.OptionPRC.PRCRoute != string.Empty)
            {
                var originFilePrc = license.OptionPRC.PRCRoute;
                var commonFilePrc = new FileServerProject(project.ProjectRoute, Path.GetFileName(license.OptionPRC.PRCRoute));
                File.Copy(originFilePrc, commonFilePrc.Route, true);

                var settingFile = new XmlServerOptionSettingFile
                                  {
                                      Type = "Prc",
                                      FileName = Path.GetFileName(license.OptionPRC.PRCRoute)
                                  };


                // When the Qat entry exists, the PRC entry is appended after it, giving Qat then
                // Prc. Without dongles, the PRC entry is the only one.
                if (xmlServerLicense.SettingFiles != null)
                {
                    xmlServerLicense.SettingFiles = xmlServerLicense.SettingFiles.Concat(new[] { settingFile }).ToArray();
                }
                else
                {
                    xmlServerLicense.SettingFiles = new[] { settingFile };
                }
            }

            // Slot 0 holds the license file name, followed by each child module's name. With two
            // child modules, for example, the array has three entries.
            xmlServerLicense.ProtectFiles = new string[license.ChildModules.Count + 1];
            var j = 0;
            xmlServerLicense.ProtectFiles.SetValue(license.Name, j);
            j++;
            foreach(var protectedModule in license.ChildModules)
            {
                var originFileMod = protectedModule.Route;
                var commonFileMod = new FileServerProject(project.ProjectRoute, protectedModule.Name);
                // Each module is copied under its bare name, so a later module with the same name
                // overwrites an earlier copy.
                File.Copy(originFileMod, commonFileMod.Route, true);
                xmlServerLicense.ProtectFiles.SetValue(protectedModule.Name, j);    
                j++;
            }

            return xmlServerLicense;
        }

        /// <summary>
        /// Result shapes: only the first dongle's parameters gives a one-element array, a second
        /// dongle gives two elements with the first one first, and no second dongle and no
        /// first-dongle parameters gives null.
        /// </summary>
        private static XmlServerLicenseParameters[] CreateXMLServerLicenseParameters(LicenseProject project, License license)
        {
            XmlServerLicenseParameters firstDongeParams = null;
            if( EDongleModel.eNone != project.FirstDongle.DongleModelType)
            {
                firstDongeParams = new XmlServerLicenseParameters
                {
                    DongleModel = project.FirstDongle.DongleModelServerName,
                    SignAlgorithmName = new XmlServerSelectableOption<uint>
                    {
                        Used = license.OptionSign.Used,
                        Value = license.OptionSign.ECC160AlgorithmNumber
                    },
                    SignPublicKey = new XmlServerSelectableOption<string>
                    {
                        Used = license.OptionSign.Used,
                    }
                };

                // The public key value is filled only when signing is on. With MaskAuto it comes
                // from the key stored on the license; otherwise it is read from the key file.
                if (firstDongeParams.SignPublicKey.Used)
                {
                    if (project.ProjectType.MaskAuto)
                    {
                        firstDongeParams.SignPublicKey.Value = license.OptionSign.AlgorithmPublicKey;
                    }
                    else
                    {
                        var bytes = File.ReadAllBytes(license.OptionSign.AlgorithmPublicKeyFileRoute);
                        // The first four bytes of the key file are dropped, and the remaining
                        // bytes are turned into text by DumpStringConverter.Dump2String.
                        firstDongeParams.SignPublicKey.Value = DumpStringConverter.Dump2String(bytes.Skip(4).ToArray());
                    }
                }
            }

            XmlServerLicenseParameters secondDonge = null;
            if (EDongleModel.eNone != project.SecondDongle.DongleModelType)
            {
                // The second dongle never carries signing data; both options are written with Used
                // set to false.
                secondDonge = new XmlServerLicenseParameters
                {
                    DongleModel = project.SecondDongle.DongleModelServerName,
                    SignAlgorithmName = new XmlServerSelectableOption<uint> { Used = false },
                    SignPublicKey = new XmlServerSelectableOption<string> { Used = false }
                };
            }

            if (firstDongeParams != null && secondDonge == null)
            {
                return new[] { firstDongeParams };
            }

            return secondDonge != null ? new[] { firstDongeParams, secondDonge } : null;
        }
    }
}
