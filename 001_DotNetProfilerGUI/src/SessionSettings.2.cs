using System;
using System.Collections.Specialized;

namespace DotNetProfilerGUI
{
    /// <summary>
    /// Process-wide session state handed from the settings wizard to the rest of the profiler,
    /// reached through Singleton&lt;SessionSettings&gt;.Instance.
    /// </summary>
    internal sealed class SessionSettings : Singleton<SessionSettings>
    {
        private StringCollection m_Assemblies;
        private string m_strStartFileRoute;
        private string m_strWorkingDirRoute;
        private string m_strCommandLineArgs;
        private bool m_bIsFromFileUsed;
        private bool m_bIsArgsUsed;
        private string m_strOpenIFPFileRoute;
        private bool m_bIsFileOpened;

        //Session Data
        //----------------------- Initial Settings -----------------------------------------
        
        public StringCollection Assemblies
        {
            get { return m_Assemblies; }
        }

        public string StartFileRoute
        {
            get { return m_strStartFileRoute; }
            set { m_strStartFileRoute = value; }
        }

        public string WorkingDirRoute
        {
            get { return m_strWorkingDirRoute; }
            set { m_strWorkingDirRoute = value; }
        }

        public string CommandLineArgs
        {
            get { return m_strCommandLineArgs; }
            set { m_strCommandLineArgs = value; }
        }

        public bool IsFromFileUsed
        {
            get { return m_bIsFromFileUsed; }
            set { m_bIsFromFileUsed = value; }
        }

        public bool IsArgsUsed
        {
            get { return m_bIsArgsUsed; }
            set { m_bIsArgsUsed = value; }
        }

        public string OpenIFPFileRoute
        {
            get { return m_strOpenIFPFileRoute; }
            set { m_strOpenIFPFileRoute = value; }
        }

        public bool IsFileOpened
        {
            get { return m_bIsFileOpened; }
            set { m_bIsFileOpened = value; }
        }

        /// <summary>
        /// True once at least one checked assembly was copied in by the wizard.
        /// </summary>
        public bool IsAssembliesSettled
        {
            get { return (0 != m_Assemblies.Count); }
        }

        public bool IsFileSelected
        {
            get { return m_strOpenIFPFileRoute != null; }
        }

        /// <summary>
        /// Any of these being set means the session was already filled in, so the wizard shows the
        /// stored assemblies checked and hides Add and Delete.
        /// </summary>
        public bool IsCmdLineMode
        {
            get
            {
                return m_bIsArgsUsed ||
                    (m_strOpenIFPFileRoute != null) ||
                    (m_strStartFileRoute != null);
            }
        }

        //----------------------- Methods -----------------------------------------

        public void ReInitialize()
        {
            // Clears the existing collection in place, so a reference held elsewhere sees it empty
            // rather than keeping stale entries.
            m_Assemblies.Clear();
            m_strStartFileRoute = null;
            m_strWorkingDirRoute = null;
            m_strCommandLineArgs = null;
            m_bIsFromFileUsed = false;
            m_bIsArgsUsed = false;
            m_strOpenIFPFileRoute = null;
            m_bIsFileOpened = false;
        }

        /// <summary>
        /// Unlike ReInitialize, swaps in a fresh collection, so references taken earlier keep the
        /// old contents.
        /// </summary>
        public void Reset()
        {
            m_Assemblies = new StringCollection();
            ReInitialize();
        }

        private SessionSettings()
        {
            m_Assemblies = new StringCollection();
            m_strStartFileRoute = null;
            m_strWorkingDirRoute = null;
            m_strCommandLineArgs = null;
            m_bIsFromFileUsed = false;
            m_bIsArgsUsed = false;
            m_strOpenIFPFileRoute = null;
            m_bIsFileOpened = false;
        }
    }
}
