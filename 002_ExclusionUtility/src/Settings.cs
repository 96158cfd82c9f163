using System.Collections.Generic;

namespace ExclusionUtility
{
    /// <summary>
    /// What the command line asks for: the mode, the assemblies or project files to open and
    /// the file the marks are saved to.
    /// </summary>
    public class Settings
    {
        private EModeType m_eModeType = EModeType.NotSelected;
        private List<string> m_listFiles = new List<string>();
        private string m_resultRoute;

        public EModeType ModeType
        {
            get { return m_eModeType; }
            set { m_eModeType = value; }
        }

        public List<string> Files
        {
            get { return m_listFiles; }
        }

        public string ResultRoute
        {
            get { return m_resultRoute; }
            set { m_resultRoute = value; }
        }
    }
}
