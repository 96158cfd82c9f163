/*
 * Adds state checks to the SessionSettings singleton: whether any assembly route is stored and
 * whether an IFP file route is set. Reset installs an empty assembly list before calling
 * ReInitialize.
 */
using System;
using System.Collections.Specialized;

namespace DotNetProfilerGUI
{
    internal sealed partial class SessionSettings : Singleton<SessionSettings>
    {
        public bool IsAssembliesSettled
        {
            get { return (0 != listAssemblyRouteList.Count); }
        }

        public bool IsFileSelected
        {
            get { return strOpenIFPFileRoute != null; }
        }

        //----------------------- Methods -----------------------------------------

        public void Reset()
        {
            listAssemblyRouteList = new StringCollection();
            ReInitialize();
        }
    }
}
