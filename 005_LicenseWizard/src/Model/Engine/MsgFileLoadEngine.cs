/*
 * Keeps a fixed list of message items, built from resource strings, and reads and writes them as a
 * plain text file with one message per line. The constructor loads from the standard location.
 * Loading starts Messages from the built-in DefaultMessages array and overwrites the item texts in
 * order from the file's lines. SaveToFile checks every item before opening the file, then writes
 * each message on its own line. Reading and writing both use the current culture's ANSI code page,
 * so load and save agree on the encoding.
 */
using LicenseWizard.Model.Option;
using LicenseWizard.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// MsgFile load from file
    /// </summary>
    internal class MsgFileLoadEngine
    {
        #region Properties
        public readonly MsgFileItem[] DefaultMessages = new MsgFileItem[] 
        { 
            new MsgFileItem(Resources.IDS_MSG_TYPE_DONGLE_NOT_FOUND,
                            Resources.IDS_MSG_STR_DONGLE_NOT_FOUND,
                            Resources.IDS_MSG_PURPOSE_DONGLE_NOT_FOUND),

            new MsgFileItem(Resources.IDS_MSG_TYPE_WRONG_DONGLE,
                            Resources.IDS_MSG_STR_WRONG_DONGLE,
                            Resources.IDS_MSG_PURPOSE_WRONG_DONGLE),

            new MsgFileItem(Resources.IDS_MSG_TYPE_COUNTER_EXHAUSTED,
                            Resources.IDS_MSG_STR_COUNTER_EXHAUSTED,
                            Resources.IDS_MSG_PURPOSE_COUNTER_EXHAUSTED),

            new MsgFileItem(Resources.IDS_MSG_TYPE_SYSTEM_ERROR,
                            Resources.IDS_MSG_STR_SYSTEM_ERROR,
                            Resources.IDS_MSG_PURPOSE_SYSTEM_ERROR),

            new MsgFileItem(Resources.IDS_MSG_TYPE_SERVER_NOT_FOUND,
                            Resources.IDS_MSG_STR_SERVER_NOT_FOUND,
                            Resources.IDS_MSG_PURPOSE_SERVER_NOT_FOUND),

            new MsgFileItem(Resources.IDS_MSG_TYPE_NO_FREE_LICENSES,
                            Resources.IDS_MSG_STR_NO_FREE_LICENSES,
                            Resources.IDS_MSG_PURPOSE_NO_FREE_LICENSES),

            new MsgFileItem(Resources.IDS_MSG_TYPE_LICENSE_EXPIRED,
                            Resources.IDS_MSG_STR_LICENSE_EXPIRED,
                            Resources.IDS_MSG_PURPOSE_LICENSE_EXPIRED),

            new MsgFileItem(Resources.IDS_MSG_TYPE_RTC_ERROR,
                            Resources.IDS_MSG_STR_RTC_ERROR,
                            Resources.IDS_MSG_PURPOSE_RTC_ERROR),

            new MsgFileItem(Resources.IDS_MSG_TYPE_DONGLE_BUSY,
                            Resources.IDS_MSG_STR_DONGLE_BUSY,
                            Resources.IDS_MSG_PURPOSE_DONGLE_BUSY),

            new MsgFileItem(Resources.IDS_MSG_TYPE_DRIVER_BUSY,
                            Resources.IDS_MSG_STR_DRIVER_BUSY,
                            Resources.IDS_MSG_PURPOSE_DRIVER_BUSY),

            new MsgFileItem(Resources.IDS_MSG_TYPE_CLOSE_APPLICATION,
                            Resources.IDS_MSG_STR_CLOSE_APPLICATION,
                            Resources.IDS_MSG_PURPOSE_CLOSE_APPLICATION),

            new MsgFileItem(Resources.IDS_MSG_TYPE_DAYS_LEFT,
                            Resources.IDS_MSG_STR_DAYS_LEFT,
                            Resources.IDS_MSG_PURPOSE_DAYS_LEFT),

            new MsgFileItem(Resources.IDS_MSG_TYPE_LAUNCHES_REMAINS,
                            Resources.IDS_MSG_STR_LAUNCHES_REMAINS,
                            Resources.IDS_MSG_PURPOSE_LAUNCHES_REMAINS),

            new MsgFileItem(Resources.IDS_MSG_TYPE_HYPERLINK,
                            Resources.IDS_MSG_STR_HYPERLINK,
                            Resources.IDS_MSG_PURPOSE_HYPERLINK),

            new MsgFileItem(Resources.IDS_MSG_TYPE_CODE_DONGLE,
                            Resources.IDS_MSG_STR_CODE_DONGLE,
                            Resources.IDS_MSG_PURPOSE_CODE_DONGLE),

            new MsgFileItem(Resources.IDS_MSG_TYPE_WRONG_SP_LICENSE,
                            Resources.IDS_MSG_STR_WRONG_SP_LICENSE,
                            Resources.IDS_MSG_PURPOSE_WRONG_SP_LICENSE),

            new MsgFileItem(Resources.IDS_MSG_TYPE_UNABLE_SAVE_GNCLIENT_INI,
                            Resources.IDS_MSG_STR_UNABLE_SAVE_GNCLIENT_INI,
                            Resources.IDS_MSG_PURPOSE_UNABLE_SAVE_GNCLIENT_INI)
        };
        #endregion

        #region properties

        /// <summary>
        /// After any load this points at DefaultMessages, so enumerating it walks the same 17 items
        /// in file order. Setting it to another sequence changes what save, check and reset operate
        /// on.
        /// </summary>
        public IEnumerable<MsgFileItem> Messages { get; set; }
        #endregion

        #region Constructors

        public MsgFileLoadEngine()
        {
            // Loading here means Messages is set as soon as the object exists; a missing file
            // leaves the built-in texts.
            LoadFromFile();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Restore default messages
        /// </summary>
        public void ResetToDefaultMessages()
        {
            // Restoration is left to each item; the list and its order stay unchanged.
            foreach (MsgFileItem item in Messages)
                item.RestoreDefaultMessage();
        }

        /// <summary>
        /// Load file from standard folder
        /// </summary>
        /// <returns></returns>
        public bool LoadFromFile()
        {
            return LoadFromFile(BinRoutes.MsgFile.Route);
        }

        /// <summary>
        /// Load file from specific route
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool LoadFromFile(String filePath)
        {
            // Assigns the shared array rather than a copy, so the lines read below overwrite the
            // texts of DefaultMessages itself. A second load therefore starts from whatever the
            // previous load left.
            Messages = DefaultMessages;

            // With no file, the items keep their current texts and the method still reports
            // success.
            if (File.Exists(filePath))
            {
                // The code page comes from the current thread's culture, for example 1252 for many
                // Western European cultures. SaveToFile uses the same rule, so a file reads back
                // as written only under a culture with the same ANSI code page.
                Encoding msgFile = Encoding.GetEncoding(Thread.CurrentThread.CurrentCulture.TextInfo.ANSICodePage);
                StreamReader reader = new StreamReader(filePath, msgFile);
                // Line i of the file replaces the text of item i; if the file has fewer lines than
                // there are items, the later items are left untouched.
                for (int i = 0; !reader.EndOfStream; i++)
                    Messages.ElementAt(i).Message = reader.ReadLine();
                reader.Close();
            }

            // Always true; failures surface as exceptions instead.
            return true;
        }

        /// <summary>
        /// Save file to standard folder
        /// </summary>
        /// <returns></returns>
        public bool SaveToFile()
        {
            return SaveToFile(BinRoutes.MsgFile.Route);
        }

        /// <summary>
        /// Save file to specific route
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool SaveToFile(String filePath)
        {
            // Checking runs before the writer is created, so an invalid message throws and the
            // existing file is not truncated.
            CheckMessages();

            Encoding unicode = Encoding.Unicode;
            Encoding ansi = Encoding.GetEncoding(Thread.CurrentThread.CurrentCulture.TextInfo.ANSICodePage);
            // append is false, so the file is overwritten rather than extended.
            StreamWriter writer = new StreamWriter(filePath, false, ansi);

            foreach (MsgFileItem item in Messages)
            {
                byte[] unicodeBytes = unicode.GetBytes(item.Message);
                // The round trip through the ANSI encoding replaces characters the code page
                // cannot hold with that encoding's fallback before the line is written.
                byte[] ansiBytes = Encoding.Convert(unicode, ansi, unicodeBytes);
                writer.WriteLine(ansi.GetString(ansiBytes));
            }
            writer.Close();

            return true;
        }

        /// <summary>
        /// Check all messages
        /// </summary>
        public void CheckMessages()
        {
            foreach (MsgFileItem item in this.Messages)
                MsgFileLoadEngine.CheckMessage(item);
        }

        /// <summary>
        /// Check correct message
        /// </summary>
        /// <param name="mfi"></param>
        public static void CheckMessage(MsgFileItem mfi)
        {
            // Throws a plain Exception whose text is the resource format filled with the offending
            // message, so the caller can show which message failed.
            if (!mfi.IsValid)
                throw new Exception(String.Format(Resources.IDS_ENGINE_MSG_FILE_MESSAGE_FORMAT_ERROR, mfi.Message));
        }
        #endregion
    }
}
