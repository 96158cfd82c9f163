/*
 * Runs three independent probes on an XML file path. The first two catch every exception and
 * return false: one only opens a reader, and the other scans for a comment node with an exact
 * text. The version check lets open and parse errors reach the caller and reports, through its out
 * flag, whether the file's major version differs.
 */
using System;
using System.Xml;

namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// Проверка на открытие файла Xml
    /// </summary>
    internal static class XmlCheckLoadingEngine
    {
        /// <summary>
        /// Проверяет является ли выбранный файл пригодным для работы с ним. 
        /// Возможно это предварительная проверка.
        /// </summary>
        /// <param name="fileRoute">Маршрут к файлу</param>
        /// <returns>Возвращает проверку</returns>
        public static bool IsThisProperFileFormat(string fileRoute)
        {
            bool result = false;
            XmlReader reader = null;
            try
            {
                // No Read call is made, so true means only that a reader could be created for the
                // path; the content is not parsed.
                reader = XmlReader.Create(fileRoute);
                result = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            return result;
        }

        public static bool IsThisProperFile(string fileRoute, string comment)
        {
            bool result = false;
            XmlReader reader = null;
            try
            {
                reader = XmlReader.Create(fileRoute);
                // Reads nodes until a comment whose text equals comment exactly. A parse error
                // partway through ends the scan with false.
                while (reader.Read())
                {
                    if (XmlNodeType.Comment == reader.NodeType && comment == reader.Value)
                    {
                        result = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Проверка на версию файла
        /// </summary>
        /// <param name="fileRoute">Маршрут к файлу</param>
        /// <param name="tagVersion">Тег источника информации о версии</param>
        /// <returns>Если версия верна то возвращает True</returns>
        public static bool IsFileVersionCorrect(string fileRoute, string tagVersion, out bool oldFile)
        {
            bool result = false;
            oldFile = true;
            // This probe has no try block, so a missing or malformed file throws to the caller.
            XmlReader reader = XmlReader.Create(fileRoute);
            if (reader.ReadToFollowing(tagVersion))
            {
                // Read moves from the version element to its text node, whose Value is the version
                // string.
                if (reader.Read())
                {
                    Version fileVersion = VersionEngine.GetShorterVersion(reader.Value);
                    Version appVersion = VersionEngine.GetCurrentShorterVersion();

                    // With app 7.x: a 6.x file gives true and oldFile false through the Major == 6
                    // case, a 5.x file gives true with oldFile true, and an 8.x file gives false.
                    if (appVersion >= fileVersion)
                    {
                        if (appVersion.Major == fileVersion.Major || fileVersion.Major == 6)
                        {
                            oldFile = false;
                        }
                        result = true;
                    }
                }
            }

            reader.Close();
            return result;
        }
    }
}
