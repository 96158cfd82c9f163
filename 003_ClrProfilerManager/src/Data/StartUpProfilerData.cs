/*
 * Holds the launch settings for a profiled application: profiler mode, object name and working
 * directories in an abstract base, with one sealed subclass per application type. Only the desktop
 * subclass adds fields, the executable path and the command-line arguments. Create maps a stored
 * application type back to an instance when ProjectData reads a snapshot header, and ProjectData
 * writes these settings except WorkingDirRoute.
 */
using System;
using System.IO;

namespace ClrProfilerManager.Data
{
    public abstract class StartUpProfilerData
    {
        protected EApplicationType _appType;
        protected EProfilerMode _profilerMode;
        protected String _objectName;
        protected String _profilerWorkDir;
        protected String _workingDirRoute;
        /// <summary>
        /// Defaults: FUNCTION_TIME mode, a fixed object-name prefix, the system temp path as work
        /// directory, and an empty working-directory route.
        /// </summary>
        public StartUpProfilerData(EApplicationType appType)
        {
            _appType = appType;
            _profilerMode = EProfilerMode.FUNCTION_TIME;
            _objectName = "PROFILER_";
            _profilerWorkDir = Path.GetTempPath();

            _workingDirRoute = "";
        }

        /// <summary>
        /// Builds an object only for DESKTOP_APP; the web and service cases, and any other value,
        /// return null.
        /// </summary>
        internal static StartUpProfilerData Create(EApplicationType appType)
        {
            StartUpProfilerData data = null;

            switch (appType)
            {
                case EApplicationType.DESKTOP_APP:
                    data = new DesktopAppStartUpData();
                    break;
                case EApplicationType.WEB_APP:
                    break;
                case EApplicationType.WIN_SERVICE:
                    break;
            }
            return data;
        }
        public EApplicationType AppType
        {
            get { return _appType; }
        }
        public EProfilerMode ProfilerMode
        {
            get { return _profilerMode; }
            set { _profilerMode = value; }
        }
        public String ObjectName
        {
            get { return _objectName; }
            set { _objectName = value; }
        }
        public String ProfilerWorkDir
        {
            get { return _profilerWorkDir; }
            set { _profilerWorkDir = value; }
        }
        public String WorkingDirRoute
        {
            get { return _workingDirRoute; }
            set { _workingDirRoute = value; }
        }
    }
    // Desktop Application StartUpData class
    public sealed class DesktopAppStartUpData : StartUpProfilerData
    {
        private String _exeFilePath; // only in dektop application
        private String _commandLineArgs;// only in desktop application

        public DesktopAppStartUpData(String exeFileRoute) : base(EApplicationType.DESKTOP_APP)
        {
            _exeFilePath = exeFileRoute;
            _commandLineArgs = "";
        }

        /// <summary>
        /// Leaves ExeFileRoute null; when a header is read, it is filled from the file right after
        /// Create.
        /// </summary>
        public DesktopAppStartUpData() : base(EApplicationType.DESKTOP_APP)
        {
            _exeFilePath = null;
            _commandLineArgs = "";
        }
        public String ExeFileRoute
        {
            get { return _exeFilePath; }
            set { _exeFilePath = value; }
        }
        public String CommandLineArgs
        {
            get { return _commandLineArgs; }
            set { _commandLineArgs = value; }
        }
    }
    /// <summary>
    /// Carries no fields beyond the shared base settings.
    /// </summary>
    public sealed class WebAppStartUpData : StartUpProfilerData
    {
        public WebAppStartUpData() : base(EApplicationType.WEB_APP)
        {}
    }
    public sealed class WinServiceStartUpData : StartUpProfilerData
    {
        public WinServiceStartUpData() : base(EApplicationType.WIN_SERVICE)
        { }        
    }
}
