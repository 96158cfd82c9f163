using System;
using System.Linq;

namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// Class for msg file items. Any Item = title + message + pps
    /// </summary>
    class MsgFileItem
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="keyTitle">Title string</param>
        /// <param name="msg">Message string (with recomended style - with %d at leat once if exist in purpose string)</param>
        /// <param name="pps">Explanaition string</param>
        public MsgFileItem(string keyTitle, string msg, string pps)
        {
            Title = keyTitle;
            Message = msg;
            Purpose = pps;
            DefaultMessage = msg;
        }

        /// <summary>Key </summary>
        public string Title { get; private set; }

        /// <summary>Value </summary>
        public string Message { get; set; }
        
        /// <summary>Key commentary </summary>
        public string Purpose { get; private set; }

        /// <summary>Default message </summary>
        public string DefaultMessage {get; private set;}

        /// <summary>Going to the def settings</summary>
        public void RestoreDefaultMessage()
        {
            Message = DefaultMessage;
        }

        /// <summary>Check if i malformed which could cause bad kernel showing </summary>
        public bool IsValid
        {
            get
            {
                // The message is valid when it has a %d exactly when the default has one. The
                // number of %d placeholders is not compared.
                return Message.Contains("%d") == DefaultMessage.Contains("%d");
            }
        }

    }
}
