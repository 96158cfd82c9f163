/*
 * Wraps a full file path: ToString shows only the file name, while FullRoute returns the whole
 * path.
 */
using System.IO;

namespace DotNetProfilerGUI
{
    class RouteStringPair
    {
        string m_strRoute;

        public RouteStringPair(string strRoute)
        {
            m_strRoute = strRoute;
        }

        public override string ToString()
        {
            return Path.GetFileName(m_strRoute);
        }

        public string FullRoute
        {
            get { return m_strRoute; }
        }
    }
}
