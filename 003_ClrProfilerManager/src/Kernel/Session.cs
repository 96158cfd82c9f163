using System;
using System.IO;
using System.Threading;
using System.Security.AccessControl;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using ClrProfilerManager.Data;
using ClrProfilerManager.Properties;
using ClrProfilerManager.StatProcessing;
using ClrProfilerManager.Xml;
using ProjectModel.BL;
using ProjectModel.TypeSystem;
using Mono.Cecil;
using ProfilerKernelStub;


namespace ClrProfilerManager.Kernel
{
    /// <summary>
    /// This implementation of ISession interface provides the tools for profiling process management
    /// </summary>
    public class Session : ISession, ISelectable
    {
        #region Fields
        private const int _startAppTimeOut = 1000;
        private const int _terminateAppTimeOut = 2000;
        private const string _profilerStartUpFileName= "profilerStartUpData.dat";
        private const string _profilerSnapshotFileName = "profilerSnapshot.dat";
        private const string _debugLogFileName = "profilerDebugLog.txt";
        private const string _xmlFileName = "profilerDecision.xml";

        private const string _profierEnableOption = "COR_ENABLE_PROFILING";
        private const string _profierComOption = "COR_PROFILER";
        private const string _profilerInputVar = "PROFILER_INPUT_FILE_PATH";
        private const string _profilerOutputVar = "PROFILER_OUTPUT_FILE_PATH";
        private const string _profilerDebugVar = "PROFILER_DEBUG_PATH";
        private const string _COMPLUS_ProfAPI_ProfilerCompatibilitySetting = "COMPLUS_ProfAPI_ProfilerCompatibilitySetting";

        private const string _profRegistrator32FileName = "RegisterProfiler32.exe";
        private const string _profRegistrator64FileName = "RegisterProfiler64.exe";

        private const string _kernelExistanceEventName = "Torlavik_Kernel";

        private const int _snapshotWaitInterval = 100;

        //The relative number of final result selection intervals
        private const int _intervalCount = 100;

        //Default recommended method percent
        private const int _recommendedCallCount = 100000;
        //Default recommended first call count
        private const int _recommendedFirstCallCount = 500;

        /// <summary>
        /// These are the predefined Win32 root key handles, passed to RegOpenKeyExW.
        /// </summary>
        public static UIntPtr HKEY_CLASSES_ROOT = (UIntPtr)0x80000000u;
        public static UIntPtr HKEY_CURRENT_USER = (UIntPtr)0x80000001u;
        public static UIntPtr HKEY_LOCAL_MACHINE = (UIntPtr)0x80000002u;

        /// <summary>
        /// KEY_READ can be combined with one WOW64 flag to choose the 32-bit or 64-bit registry
        /// view.
        /// </summary>
        public static int KEY_READ = 0x20019;
        public static int KEY_WOW64_64KEY = 0x0100;
        public static int KEY_WOW64_32KEY = 0x0200;

        private string _startAppEventNamePrefix = "Pelviza_Profiler_Start_";
        private string _pauseWaitEventNamePrefix = "Pelviza_Profiler_Pause_";
        private string _snapshotEventNamePrefix = "Pelviza_Profiler_Snapshot_";

        //Result code for success
        public const int Success = 0;

        //Reference to main global manager object
        private ProfilerManager _profMan;

        //Used for manipulations withAssembly data:loads dynamic method stat
        private NamedPipeManager _pipeManager;

        //Proccess data from kernel
        private RuntimeDataManager _dataManager;

        //Reference to profiler data, restricts the interaction with this session
        private ProfilerProjectData _profilerData;

        //Reference to protection project api
        private IProtectionProjectApi _project;

        //Contains the file path to startUpProjectData for profiler kernel DLLs
        private string _profilerStartUpFilePath;

        //Contains the file path to profiler snapshot file, where the profiler kernel dll saves collected data
        private string _profilerSnapshotFilePath;

        //Contains the file path to the result XML file, where the methods of the last selection are written
        private string _profilerXmlFilePath;

        //It is used for multithreading synchronization(status property synchronization)
        private string _syncObject;

        //Indicates the initialaion status(for profiler registration process)
        private bool _isInitialized;

        //Reference to a profiled process object
        private Process _profiledProcess;

        //Defines the session status
        private ESessionStatus _profilerStatus;
        #endregion

        //Synchronization properties and fields
        #region Synchronization

        //Global event that exports in profiler kernel, need to understand, if kernel is available
        private EventWaitHandle _kernelExEvent;

        //Global event that exports in profiler kernel, notifies the kernel, that application is connected
        private EventWaitHandle _profAppEvent;

        //Global event that exports in profiler kernel, notifies the kernel that application is paused
        private EventWaitHandle _pauseWaitEvent;

        //Global event that exports in profiler kernel, notifies the kernel that snapshot was sent
        private EventWaitHandle _snapshotEvent;

        //Wrapper for inner events
        //Local event that exports an global profiler event, notifies the session that application is connected
        private EventWaitHandle _threadProfEvent;

        //Local event that exports an global profiler event, notifies the Pause() method that application is paused
        private EventWaitHandle _threadPauseWaitEvent;

        //Local event that exports an global profiler event, notifies the session that status ss SAVING_END
        private EventWaitHandle _threadSnapshotEvent;
        

        //Contain unique names of events
        private string _startAppEventName;
        private string _pauseWaitEventName;
        private string _snapshotAppEventName;
        #endregion

        /// <summary>
        /// Used for method selection control, contains the specific logic to select a suitable method for table and XML methods
        /// </summary>
        private MethodSelector _methodSelector;

        /// <summary>
        /// Used for automatic session termination control
        /// </summary>
        bool _bNotifyAboutTermination;

        //Fields for control the operations on method selection page
        //The prev value of method count param, that was trasmitted for session
        private int _prevCallCountParam;

        //The prev value of first call count param, that was trasmitted for session
        private int _prevFirstCallCountParam;

        //The last result of automatic method selection
        private int _prevMethodPercent;

        #region Methods
        /// <summary>
        /// Needs to understand which method could be selected on a results page by default
        /// </summary>
        /// <returns>Int value of iteration count</returns>
        public int GetRecommendedCallCount()
        {
            // The default is 100000 calls, capped at the largest call count in the snapshot.
            int iResult = 0;
            int maxIterationCount = GetMaxCallCount();

            if (_recommendedCallCount > maxIterationCount)
            {
                iResult = maxIterationCount;
            }
            else
            {
                iResult = _recommendedCallCount;
            }

            return iResult;
        }

        /// <summary>
        /// Needs to understand which first call level method could be selected on a results 
        /// page by default
        /// </summary>
        /// <returns>Int value of first call iteration count</returns>
        public int GetRecommendedFirstCallCount()
        {
            // The default is 500 first calls, capped at the largest first-call count in the
            // snapshot.
            int iResult = 0;
            int maxFirstCallCount = GetMaxFirstCallCount();

            if (_recommendedFirstCallCount > maxFirstCallCount)
            {
                iResult = maxFirstCallCount;
            }
            else
            {
                iResult = _recommendedFirstCallCount;
            }

            return iResult;
        }

        /// <summary>
        /// Saves data, that was profiled for the current special method
        /// </summary>
        /// <param name="snapshotFielPath"></param>
        public void SaveToFile(string snapshotFielPath)
        {
            //Unavailable in this version
            throw new ProfilerException("The method is unavailable in the current version");
        }

        /// <summary>
        /// Loads data file, that was profiled for the current special method
        /// </summary>
        /// <param name="snapshotFilePath"></param>
        public void LoadFromFile(string snapshotFilePath)
        {
            //Unavailable in this version
            throw new ProfilerException("The method is unavailable in the current version");
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Adds assembly, that need to be protected, to the protection list
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns>ProfilerAssembly data</returns>
        public AssemblyData AddAssembly(string filePath)
        {
            AssemblyData newAssembly = null;

            //Voldiate session state
            ValidState(ESessionStatus.NOT_RUNNED);

            if (null == filePath)
                throw new ProfilerException("filePath");

            //Profiler not need a file path validation
            if (!File.Exists(filePath)) //File not found
                throw new UserProfilerException(Resources.FILE_NOT_FOUND_ERROR + filePath);

            try
            {
                //Adds new assembly and returns it
                newAssembly = _profilerData.AddAssembly(filePath);
            }
            catch (BadImageFormatException)
            {
                // A file that is not a valid .NET image is reported to the user. Other errors are
                // wrapped as internal profiler errors.
                throw new UserProfilerException(Resources.BAD_IMAGE_ERROR + filePath);
            }
            catch (Exception e)
            {
                throw new ProfilerException(e);
            }

            return newAssembly;
        }

        /// <summary>
        /// Removes assembly, that need to be protected, form the protection list
        /// </summary>
        /// <param name="assembly"></param>
        public void DeleteAssembly(AssemblyData assembly)
        {
            if (assembly == null)
                throw new ProfilerException("Param 'assembly' is null");

            //Voldiate session state
            ValidState(ESessionStatus.NOT_RUNNED);

            //Remove assemblies setting from the profiler data container
            bool bDeleted = _profilerData.DeleteAssembly(assembly);

            // A false result means the assembly was not in this session's list.
            if(bDeleted == false)
                throw new ProfilerException("Assembly was not removed from the list");
        }

        /// <summary>
        /// Selects all types and assemblies from profiler assembly list
        /// </summary>
        public void Select()
        {
            //Voldiate session state
            ValidStates(ESessionStatus.PAUSED, ESessionStatus.TERMINATED);

            foreach (AssemblyData assembly in _profilerData.AssemblyDataList)
            {
                assembly.Select();
            }
        }

        /// <summary>
        /// Unselects all types and assemblies from profiler assembly list
        /// </summary>
        public void Unselect()
        {
            //Voldiate session state
            ValidStates(ESessionStatus.PAUSED, ESessionStatus.TERMINATED, ESessionStatus.SAVING_END);

            foreach (AssemblyData assembly in _profilerData.AssemblyDataList)
            {
                assembly.Unselect();
            }
        }

        /// <summary>
        /// Start method, must be called be UI to start profiling
        /// </summary>
        /// <param name="startUpSettings"></param>
        public void Start(StartUpProfilerData startUpSettings)
        {
            //Voldiate session state
            ValidState(ESessionStatus.NOT_RUNNED);

            //Checks application path
            CheckStartUpSettings(startUpSettings);

            //Check assembly count
            if (_profilerData.AssemblyCount == 0)
                throw new ProfilerException("There are no profiling assemblies!");

            // Each local handle must be a separate object from its global counterpart. Closing one
            // must not close the other, and Clear closes both.
            if (_profAppEvent.Handle == _threadProfEvent.Handle)
                throw new Exception();

            if (object.ReferenceEquals(_profAppEvent, _threadProfEvent))
                throw new Exception();

            if (object.ReferenceEquals(_snapshotEvent, _threadSnapshotEvent))
                throw new Exception();

            if (object.ReferenceEquals(_pauseWaitEvent, _threadPauseWaitEvent))
                throw new Exception();

            //Validate current active session status and try to terminate it
            if (_profMan.ActiveSession != null)
            {
                //Throws an exception, if application is not terminated
                _profMan.ActiveSession.ValidState(ESessionStatus.TERMINATED);
                _profMan.ActiveSession.Clear();
            }

            //Looks for the kernel file
            if (CheckProfilerExistance())
                throw new UserProfilerException(Resources.ANOTHER_SESSION_ERROR);

            //Create kernel event
            _kernelExEvent = new EventWaitHandle(false, EventResetMode.ManualReset, _kernelExistanceEventName);

            //Getting general profiler structs
            _profilerStartUpFilePath = startUpSettings.ProfilerWorkDir + _profilerStartUpFileName;
            _profilerSnapshotFilePath = startUpSettings.ProfilerWorkDir + _profilerSnapshotFileName;
            _profilerXmlFilePath = startUpSettings.ProfilerWorkDir + _xmlFileName;

            //Create profiler data
            _profilerData.CreateProjectData(startUpSettings);

            //Saving manager data
            _profilerData.WriteStartUpData(_profilerStartUpFilePath);

            //Open the server pipe
            _pipeManager.InitializeServer();

            _dataManager.Initialize(_profilerData.AssemblyCount);

            //Downcasting for getting specified startUpSettings object
            if (startUpSettings is DesktopAppStartUpData)
            {
                DesktopAppStartUpData castObject = startUpSettings as DesktopAppStartUpData;

                //Register profiler COM
                RegisterProfilerComponent(castObject.ExeFileRoute);

                //Launch app
                LaunchApplication(castObject);

            }
            else if (startUpSettings is WebAppStartUpData)
            {
                //Profile web application
                LaunchWebService(startUpSettings as WebAppStartUpData);


            }
            else if (startUpSettings is WinServiceStartUpData)
            {
                //Profile windows service
                LaunchWindowsService(startUpSettings as WinServiceStartUpData);
            }
            else
            {
                throw new Exception("Invalid argument exception");
            }

            //Mark the session as active
            _profMan.ActiveSession = this;
        }

        /// <summary>
        /// Method must terminate the profiled app
        /// </summary>
        public void Terminate()
        {
            Terminate(ETerminationCause.USER_CAUSE);
        }

        /// <summary>
        /// Method must pause execution of profiling application
        /// </summary>
        public void Pause()
        {
            //Voldiate kernel existance
            CheckKernelExistance();

            //Voldiate session state
            ValidState(ESessionStatus.PROFILING);

            if (_profMan.ActiveSession == null)
            {
                throw new ProfilerException("There is no active session!");
            }

            //Send command
            bool bCommandSent = _pipeManager.SendCommand(EManagerCommand.PAUSE_PROFILER);

            if (bCommandSent == false)
                throw new ProfilerException(Resources.INVALID_OPERATION_ERROR);

            // This blocks until the kernel reports PAUSED. There is no timeout, so a kernel that
            // never answers blocks the caller.
            _pauseWaitEvent.WaitOne();
        }

        /// <summary>
        /// Method must return status of a profiling session
        /// </summary>
        /// <returns>Session status</returns>
        public ESessionStatus GetStatus()
        {
            //Multithreadind safely works in next code section
            lock (_syncObject)
            {
                //Returns profiler status
                return _profilerStatus;
            }
        }

        /// <summary>
        /// Method must be called every time when workflow needs to resume execution of a profiling application
        /// </summary>
        public void Continue()
        {
            //Voldiate kernel existance
            CheckKernelExistance();

            //Voldiate session state
            ValidState(ESessionStatus.PAUSED);

            if (_profMan.ActiveSession == null)
            {
                throw new ProfilerException("There is no active session!");
            }

            //Sending command
            bool bCommandSent = _pipeManager.SendCommand(EManagerCommand.START_PROFILER);

            if (bCommandSent == false)
                throw new ProfilerException(Resources.INVALID_OPERATION_ERROR);

            // This blocks until the kernel reports PROFILING again.
            _profAppEvent.WaitOne();
        }

        /// <summary>
        /// Launch method, that snaps current state
        /// of a profiler
        /// </summary>
        public int MakeSnapshot()
        {
            //Voldiate kernel existance
            CheckKernelExistance();

            //Voldiate session state
            ValidStates(ESessionStatus.PROFILING, ESessionStatus.PAUSED);

            if (_profMan.ActiveSession == null)
            {
                throw new ProfilerException("There is no active session!");
            }

            //Sending command
            bool bCommandSent = _pipeManager.SendCommand(EManagerCommand.GET_SNAPSHOT);

            if (bCommandSent == false)
                throw new ProfilerException(Resources.INVALID_OPERATION_ERROR);
            
            //Wait until snapshot event will be sent
            _snapshotEvent.WaitOne();
            _pauseWaitEvent.WaitOne();

            return _prevMethodPercent;
        }

        /// <summary>
        /// Launches saving of the file
        /// </summary>
        /// <param name="methodCount"></param>
        /// <param name="filePath"></param>
        public void SaveInclusionXmlFile(int methodCount, string filePath)
        {
            if (filePath == null)
                throw new ProfilerException("Invalid path was received!");

            //Voldiate session state
            ValidStates(ESessionStatus.PAUSED, ESessionStatus.TERMINATED);

            //Select methods for protection
            SelectMethods(methodCount);

            _project.SaveXmlFile(filePath);

            //Calculate hash for a new saved file
            CalculateHash();
        }

        /// <summary>
        /// Unselects methods, that are reletively called for first call count and relative
        /// called for call count
        /// </summary>
        /// <param name="callCountParam"></param>
        /// <param name="firstCallParam"></param>
        public int SelectMethods(int callCountParam, int firstCallParam)
        {
            int iResult = 0;

            //Voldiate common state
            CheckCommonState();

            ValidateCallCount(callCountParam);
            ValidateFirstCallCount(firstCallParam);

            int allMethodNumber = _profilerData.GetMethodCount(EMethodFlags.PROTECTABLE);

            // This keeps the previous percent if a later step throws.
            iResult = _prevMethodPercent;

            //Ввдение такого поведения алгоитма предусмотрено изначально. Это необходимо для изменения алгоритма
            Unselect();

            //Creates the method selector instance
            _methodSelector = new MethodSelector(_profilerData.DynamicMethodStat);

            //select methods by the method call param
            int methodSelected = _methodSelector.SelectMethods(callCountParam, firstCallParam);

            //Writes the selected methods to the result XML file
            if (_profilerXmlFilePath != null)
                new ResultXmlWriter(_profilerXmlFilePath, _profilerData, _methodSelector.InclusionMethodList).WriteXmlFile();

            // The percent is taken over protectable methods, not over profiled methods.
            iResult = GetPercent(methodSelected, allMethodNumber);

            //Save method call param and the previous result percent
            _prevCallCountParam = callCountParam;
            _prevFirstCallCountParam = firstCallParam;
            _prevMethodPercent = iResult;
            
            return iResult;
        }

        /// <summary>
        /// Unselects methods, according to the recommended values of call counters
        /// </summary>
        /// <returns>Method percent</returns>
        public int SelectMethods()
        {
            //Caller must validate state

            // calls a method that initiates recomended selection
            int iResult = SelectMethods(GetRecommendedCallCount(), GetRecommendedFirstCallCount());

            return iResult;
        }

        /// <summary>
        /// Select such methods, that will be sufficient to further XML generation
        /// Unselects methods that are not used to generate XML file
        /// </summary>
        /// <param name="methodCount">The count of necessary-to-select methods</param> 
        internal void SelectMethods(int methodCount)
        {
            // if haven't enough method or methodCount is 0 
            int allProfiledMethodCount = _profilerData.GetMethodCount(EMethodFlags.PROFILED);
            // The request is limited by the number of profiled methods. Zero is allowed and
            // unselects everything the recommended pass chose.
            if (methodCount > allProfiledMethodCount)
                throw new ProfilerException(Resources.INVALID_VALUE_ERROR + "methodCount");

            //Ввдение такого поведения алгоитма предусмотрено изначально. Это необходимо для изменения алгоритма
            Unselect();

            //Creates the method selector instance
            _methodSelector = new MethodSelector(_profilerData.DynamicMethodStat);
            
            //select methods by the method call param
            int methodSelected = _methodSelector.SelectMethods(_recommendedCallCount, _recommendedFirstCallCount);
            

            //selects methods, users sets
            if (methodSelected > methodCount)
                _profilerData.UnselectMethods(methodSelected - methodCount);
            else if (methodSelected < methodCount)
                _profilerData.SelectMethods(methodCount - methodSelected);

        }

        /// <summary>
        /// Returns count of all protectable methods in the loaded assemblies
        /// </summary>
        /// <returns></returns>
        public int GetProtectedMethodCount()
        {
            return _profilerData.GetMethodCount(EMethodFlags.PROTECTABLE);
        }

        /// <summary>
        /// Returns count of profiled methods
        /// </summary>
        /// <returns></returns>
        public int GetProfiledMethodCount()
        {
            //Voldiate common state
            CheckCommonState();

            return _profilerData.GetMethodCount(EMethodFlags.PROFILED);
        }

        /// <summary>
        /// Returns count of methods, that are selected by profiler methodSelector
        /// </summary>
        /// <returns></returns>
        public int GetSelectedMethodCount()
        {
            //Voldiate common state
            CheckCommonState();

            return _profilerData.GetMethodCount(EMethodFlags.PROFILER_SELECTED);
        }

        /// <summary>
        /// Returns the max iteration count, that can be used for selection
        /// </summary>
        /// <returns></returns>
        public int GetMaxCallCount()
        {
            //Voldiate common state
            CheckCommonState();

            //delegates procesingto profiler data
            return _profilerData.GetMaxCallCount();
        }

        /// <summary>
        /// Returns the max iteration first call count, that can be used for selection
        /// </summary>
        /// <returns></returns>
        public int GetMaxFirstCallCount()
        {
            //Voldiate common state
            CheckCommonState();

            //delegates procesingto profiler data
            return _profilerData.GetMaxFirstCallCount();
        }

        /// <summary>
        /// Returns the current value of call count param
        /// </summary>
        /// <returns></returns>
        public int GetCurrentCallCount()
        {
            CheckCommonState();

            return _prevCallCountParam;
        }

        /// <summary>
        /// Returns the current value of first call count param
        /// </summary>
        /// <returns></returns>
        public int GetCurrentFirstCallCount()
        {
            CheckCommonState();

            return _prevFirstCallCountParam;
        }
        #endregion

        //Internal methods
        #region Internal Methods
        /// <summary>
        /// Init method, which is called from profilerManager class to fill the session 
        /// with data from an file
        /// </summary>
        /// <param name="filePath"></param>
        internal void Fill(string filePath)
        {
            // Only .ifp and .gpp project files are accepted. Other extensions are rejected before
            // any file is opened.
            if (Path.GetExtension(filePath) != ".ifp" &&
                Path.GetExtension(filePath) != ".gpp")
                throw new UserProfilerException(Resources.BAD_XML_FORMAT_ERROR + filePath);

            try
            {
                //Load project settings
                OpenFileSettings openFileSettings = new OpenFileSettings();
                openFileSettings.LoadAssemblies = true;
                // The format is taken from the extension rather than guessed.
                openFileSettings.GuessFormat = false;
                //set context type
                openFileSettings.ContextType = EContextType.ProtectionProfiler;

                //Create a new protection project
                _project = ApiFactory.CreateInstance();
                //open an existing Xml file
                _project.OpenXmlFile(filePath, openFileSettings);
                //import assemblies
                foreach (IAssemblyDef assembly in _project.RootElement.Assemblies)
                {
                    _profilerData.AddAssembly(assembly);
                }

                //View terminated status
                SetProfilerStatus(ESessionStatus.TERMINATED);

            }
            catch (Exception)
            {
                //Clears existed assemby list
                _profilerData.DeleteAllAssemblies();

                throw new UserProfilerException(Resources.XML_FILE_OPEN_ERROR + filePath);
            }
        }

        public bool ContainsSnapshot
        {
            get
            {
                return _profilerData.ContainsSnapshot;
            }
        }

        public bool IsActive
        {
            get
            {
                // A session is active only when it is the manager's current session, compared by
                // reference.
                return object.ReferenceEquals(_profMan.ActiveSession, this);
            }
        }

        public bool IsSaved
        {
            get
            {
                //Compares hash
                return _profilerData.CompareHash();
            }
        }

        public AssemblyData[] Assemblies
        {
            get
            {
                // A copy is returned, so callers cannot change the session's list.
                return _profilerData.AssemblyDataList.ToArray();
            }
        }

        internal ProfilerProjectData Data
        {
            get
            {
                return _profilerData;
            }
        }

        internal void CalculateHash()
        {
            _profilerData.CalculateHash();
        }

        internal IProtectionProjectApi Project
        {
            get
            {
                return _project;
            }
        }

        /// <summary>
        /// Validates profiler sessionstatus
        /// </summary>
        /// <param name="sessionStatus"></param>
        internal void ValidState(ESessionStatus sessionStatus)
        {
            if (sessionStatus != GetStatus())
                throw new ProfilerException(Resources.INVALID_OPERATION_ERROR);
        }

        /// <summary>
        /// Validates profiler sessionstatuses
        /// </summary>
        /// <param name="firstStatus"></param>
        /// <param name="secStatus"></param>
        internal void ValidStates(ESessionStatus firstStatus, ESessionStatus secStatus)
        {
            ESessionStatus checkedStatus = GetStatus();

            if (firstStatus != checkedStatus && secStatus != checkedStatus)
                throw new ProfilerException(Resources.INVALID_OPERATION_ERROR);
        }

        /// <summary>
        /// Validates profiler sessionstatuses
        /// </summary>
        /// <param name="firstStatus"></param>
        /// <param name="secStatus"></param>
        internal void ValidStates(ESessionStatus firstStatus, ESessionStatus secStatus, ESessionStatus thirdStatus)
        {
            ESessionStatus checkedStatus = GetStatus();

            if (firstStatus != checkedStatus && secStatus != checkedStatus
                && thirdStatus != checkedStatus)
                throw new ProfilerException(Resources.INVALID_OPERATION_ERROR);
        }

        /// <summary>
        /// Validates profiler sessionstatuses
        /// </summary>
        /// <param name="firstStatus"></param>
        /// <param name="secStatus"></param>
        internal void ValidStates(ESessionStatus firstStatus, ESessionStatus secStatus, ESessionStatus thirdStatus, ESessionStatus fourthStatus)
        {
            ESessionStatus checkedStatus = GetStatus();

            if (firstStatus != checkedStatus && secStatus != checkedStatus
                && thirdStatus != checkedStatus && fourthStatus != checkedStatus)
                throw new ProfilerException(Resources.INVALID_OPERATION_ERROR);
        }

        internal void Clear()
        {
            //Dispose synchronization objects
            if (_kernelExEvent != null)
                _kernelExEvent.Close();

            if (_snapshotEvent != null)
                _snapshotEvent.Close();

            if (_profAppEvent != null)
                _profAppEvent.Close();

            //Processed app will be terminate automatically
            _profiledProcess = null;

            //Clears pipe manager's inner data
            _pipeManager.Clear();

            //Clears local synchronization objects
            _threadProfEvent.Close();
            _threadPauseWaitEvent.Close();
            _threadSnapshotEvent.Close();

            //Deinitialize runtime data
            _dataManager.Deinitialize();
        }
        #endregion

        #region Private Methods
        private bool CheckProfilerExistance()
        {
            bool bExists = false;
            try
            {
                EventWaitHandle openKernelEvent = EventWaitHandle.OpenExisting(_kernelExistanceEventName);
                bExists = true;
                openKernelEvent.Close();
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                bExists = false;
            }

            return bExists;
        }

        private void CheckStartUpSettings(StartUpProfilerData startUpSettings)
        {
            if (startUpSettings == null)
                throw new ProfilerException("startUpSettings");

            if (startUpSettings is DesktopAppStartUpData)
            {
                DesktopAppStartUpData castSettings = startUpSettings as DesktopAppStartUpData;

                if (File.Exists(castSettings.ExeFileRoute) == false)
                {
                    throw new UserProfilerException(Resources.FILE_NOT_FOUND_ERROR + castSettings.ExeFileRoute);
                }
            }
            else
            {
                throw new ProfilerException("Unsupported application type");
            }
        }

        internal void Terminate(ETerminationCause termCause)
        {
            // The status is read before validation, so the branch below uses the same value that
            // was checked.
            ESessionStatus sessionStatus = GetStatus();

            //Voldiate session state
            ValidStates(ESessionStatus.RUNNING, ESessionStatus.PROFILING, ESessionStatus.PAUSED);

            if (_profiledProcess == null)
            {
                throw new ProfilerException("Profiled process was not started!");
            }

            if (termCause == ETerminationCause.CLEAR_CAUSE)
            {
                //The property should work only for profiled process termination event
                _bNotifyAboutTermination = false;
            }

            // In the RUNNING state the kernel has not connected, so the process is killed
            // directly. In later states the kernel is asked to end the process through the pipe.
            if (sessionStatus == ESessionStatus.RUNNING)
            {
                //We don't have to apply pipe method because we haven't even started it
                _profiledProcess.Kill();
            }
            else
            {
                //We have to notify the profiler kernel lib about possibility to exit by
                //sending command
                bool bCommandSent = _pipeManager.SendCommand(EManagerCommand.KILL_THREAD);

                if (bCommandSent == false)
                    throw new ProfilerException(Resources.INVALID_OPERATION_ERROR);
            }
        }

        /// <summary>
        /// Looks for profiler kernel existance
        /// </summary>
        internal void CheckKernelExistance()
        {
            ESessionStatus sessionStatus = GetStatus();

            // In the RUNNING state the process has started but the kernel has not yet reported in,
            // so no commands can be sent to it.
            if (sessionStatus == ESessionStatus.RUNNING)
            {
                throw new UserProfilerException(Resources.PROFILER_KERNEL_WARN);
            }
        }

        /// <summary>
        /// Gets percent for two values
        /// </summary>
        /// <param name="partCount"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        private int GetPercent(int partCount, int totalCount)
        {
            // The percent is rounded up, so any non-zero fraction counts as a whole percent, but
            // the result never rounds past 100. For example, 1 of 300 gives 0.33, which becomes 1,
            // and 299 of 300 gives 99.67, which becomes 100. A totalCount of 0 gives infinity or
            // NaN before the int conversion.
            double dResult = ((double)partCount / totalCount) * 100;
            double dIntergetPart = Math.Truncate(dResult);

            double dFraction = dResult - dIntergetPart;

            int iResult = (int)dIntergetPart;

            // The 100 check stops a value such as 100.4 from becoming 101.
            if(dFraction > 0 && iResult != 100)
            {
                ++iResult;
            }

            return iResult;

        }

        private void ValidateCallCount(int val)
        {
            // Valid values run from 0 to the largest call count in the current snapshot.
            if(val < 0 || val > GetMaxCallCount())
                throw new ProfilerException(Resources.INVALID_VALUE_ERROR + "callCountParam");
        }


        private void ValidateFirstCallCount(int val)
        {
            // Valid values run from 0 to the largest first-call count in the current snapshot.
            if(val < 0 || val > GetMaxFirstCallCount())
                throw new ProfilerException(Resources.INVALID_VALUE_ERROR + "firstCallParam");
        }

        /// <summary>
        /// Validates indexer settings and throws an apropriate exception
        /// </summary>
        private void CheckCommonState()
        {
            // Statistics can be used only when a snapshot exists and the session is paused,
            // terminated or has just finished saving.
            CheckKernelExistance(); 
            ValidStates(ESessionStatus.PAUSED, ESessionStatus.TERMINATED, ESessionStatus.SAVING_END);

            if (_profMan.ActiveSession == null)
            {
                throw new ProfilerException(Resources.NO_ACTIVE_SESSION_ERROR);
            }

            if (_profilerData.ContainsSnapshot == false)
            {
                throw new ProfilerException(Resources.NO_SNAPSHOT_ERROR);
            }

        }

        private void LaunchApplication(DesktopAppStartUpData startUpSettings)
        {
            ProcessStartInfo processInfo = CreateProcessInfo(startUpSettings);
            // The working directory comes from the settings, not from the folder of the
            // executable.
            processInfo.WorkingDirectory = startUpSettings.WorkingDirRoute;

            //Start the process
            _profiledProcess = Process.Start(processInfo);

            _profiledProcess.EnableRaisingEvents = true;
            // Exited is raised only because EnableRaisingEvents is true. The handler sets
            // TERMINATED when the process ends.
            _profiledProcess.Exited += new EventHandler(ProfiledProcessExited);

            if ( _profiledProcess == null)
            {
                throw new UserProfilerException(Resources.APP_START_ERROR);
            }

            //Set new profiler status
            SetProfilerStatus(ESessionStatus.RUNNING);

            // RUNNING means the process was started and the kernel has not yet connected to the
            // pipe.
            NotifyAboutSessionStatus(new NewProfilerStatusEventArgs((int)ESessionStatus.RUNNING));
        }

        private void ProfiledProcessExited(object sender, System.EventArgs e)
        {
            SetProfilerStatus(ESessionStatus.TERMINATED);

            // Terminate(CLEAR_CAUSE) sets the flag to false, so a termination asked for while
            // clearing is not reported as an unexpected exit. The flag is then restored to true,
            // so a later exit is reported again.
            if (_bNotifyAboutTermination)
                NotifyAboutTermintation(ETerminationCause.UNKNOWN_APP_CAUSE);
            else
                _bNotifyAboutTermination = true;
        }


        private void LaunchWebService(WebAppStartUpData startUpSettings)
        {
        }

        private void LaunchWindowsService(WinServiceStartUpData startUpSettings)
        {
        }

        private ProcessStartInfo CreateProcessInfo(DesktopAppStartUpData startUpSettings)
        {
            //Create and fill startUp information
            ProcessStartInfo processInfo = new ProcessStartInfo(startUpSettings.ExeFileRoute);

            //Setting environment variables
            processInfo.EnvironmentVariables[_profierEnableOption] = "0x1";
            // COR_ENABLE_PROFILING and COR_PROFILER make the CLR load the profiler whose CLSID is
            // given here. This must be the same CLSID that CallRegistrator32 and CallRegistrator64
            // look up in the registry.
            processInfo.EnvironmentVariables[_profierComOption] = "{3F96A5EA-C725-482A-B525-4FA2EE53AA33}";

            // The kernel reads the startup data from this path and writes snapshots to the output
            // path. Start must set both paths before the process is launched.
            processInfo.EnvironmentVariables[_profilerInputVar] = _profilerStartUpFilePath;
            processInfo.EnvironmentVariables[_profilerOutputVar] = _profilerSnapshotFilePath;
            processInfo.EnvironmentVariables[_profilerDebugVar] = startUpSettings.ProfilerWorkDir + _debugLogFileName;
            // This asks a CLR 4 runtime to also load a profiler written for the version 2
            // profiling API.
            processInfo.EnvironmentVariables[_COMPLUS_ProfAPI_ProfilerCompatibilitySetting] = "EnableV2Profiler";
 
            // UseShellExecute must be false for EnvironmentVariables to be passed to the child
            // process.
            processInfo.UseShellExecute = false;

            return processInfo;
        }

        private bool RegisterProfilerComponent(string exeFilePath)
        {
            CheckRegistratorExistance();

            try
            {
                if (_isInitialized == false)
                {
                    AssemblyDefinition obj = AssemblyDefinition.ReadAssembly(exeFilePath);
                    ModuleDefinition image = obj.MainModule;

                    // The platform is decided in this order. A 32-bit-required flag in the CLI
                    // header means 32-bit. Otherwise a PE32+ image means 64-bit. An AnyCPU image
                    // runs with the host's bitness, so on a 64-bit host both registrations are
                    // checked.
                    if ((image.Attributes & ModuleAttributes.Required32Bit) != 0)
                    {
                        CallRegistrator32();
                    }
                    else if (image.Architecture == TargetArchitecture.AMD64 || image.Architecture == TargetArchitecture.IA64)
                    {
                        CallRegistrator64();
                    }
                    else if (IntPtr.Size == 4)
                    {
                        CallRegistrator32();
                    }
                    else if (IntPtr.Size == 8)
                    {
                        CallRegistrator32();
                        CallRegistrator64();
                    }
                }
            }
            catch(Exception)
            {
                if (IsPE32(exeFilePath))
                {
                    CallRegistrator32();
                }
                else
                {
                    CallRegistrator64();
                }
            }

            return _isInitialized;
        }

        private bool IsPE32(string exeFilePath)
        {
            bool result = true;

            BinaryReader fs = new BinaryReader(File.Open(exeFilePath, FileMode.Open, FileAccess.Read));
            try
            {
                //gets _IMAGE_DOS_HEADER - last 4 bytes defines offset of PE header
                //and checks the struct validity
                byte[] iCoffAddr = fs.ReadBytes(60);
                uint offset = fs.ReadUInt32();

                //gets _IMAGE_NT_HEADERS.Signature for PE32, must be 17744
                fs.BaseStream.Position = offset;
                if ((fs.ReadUInt16() != 0x4550) || ((fs.ReadUInt16() != 0x0000)))
                {
                    throw new Exception("File is not a pe type executable");
                }

                //gets _IMAGE_NT_HEADERS.FileHeader
                fs.ReadUInt16(); //Machine
                fs.ReadUInt16(); //NumberOfSections
                fs.ReadUInt32(); //TimeDateStamp
                fs.ReadUInt32(); //PointerToSymbolTable
                fs.ReadUInt32(); //NumberOfSymbols
                fs.ReadUInt16(); //SizeOfOptionalHeader
                fs.ReadUInt16(); //Characteristics

                //gets _IMAGE_NT_HEADERS.Magic(like __int16 WORD)
                ushort iOptionalHeaderMagic = fs.ReadUInt16();

                //The executable defines the image type
                if (iOptionalHeaderMagic == 0x20B)
                {
                    result = false;//x64
                }
                else if(iOptionalHeaderMagic == 0x10B)
                {
                    result = true;//x32
                }

            }
            catch(Exception)
            {
                throw new ProfilerException("File has bad image format!");
            }
            finally
            {
                fs.Close();
            }

            return result;

        }


        private void CheckRegistratorExistance()
        {
        }

        // The advapi32 registry lookups, served here by the stand-in in stubs/ProfilerKernel.
        public static int RegOpenKeyExW(
            UIntPtr hKey,
            String subKey,
            UInt32 options,
            Int32 sam,
            out UIntPtr phkResult
            )
        {
            return ComRegistry.RegOpenKeyExW(hKey, subKey, options, sam, out phkResult);
        }

        public static int RegQueryValueW(
            UIntPtr hKey,
            String subKey,
            StringBuilder Value,
            out UInt32 Length
            )
        {
            return ComRegistry.RegQueryValueW(hKey, subKey, Value, out Length);
        }



        private void CallRegistrator32()
        {
            UIntPtr hkey;
            string subKey = @"CLSID\{3F96A5EA-C725-482a-B525-4FA2EE53AA33}\InprocServer32";
            string strValue;
            uint length = 1024*4;

            //Call registrator
            if (RegOpenKeyExW(HKEY_CLASSES_ROOT, subKey, 0, KEY_READ | KEY_WOW64_32KEY, out hkey) == Success)
            {
                StringBuilder Value = new StringBuilder(4096);
                length = 4096;
                // An empty subkey name queries the default value of InprocServer32, which holds
                // the DLL path. The DLL file must exist, not just be registered.
                if (RegQueryValueW(hkey, "", Value, out length) == Success)
                {
                    //looks for the file
                    strValue = Value.ToString();

                    if (File.Exists(Value.ToString()) == false)
                    {
                        throw new ProfilerException("ClrProfilerDLL32 is not found.");
                    }
                }
                else
                {
                    throw new ProfilerException("ClrProfilerDLL32 is not registrated.");
                }
            }
            else
            {
                throw new ProfilerException("ClrProfilerDLL32 is not registrated.");
            }
        }

        private void CallRegistrator64()
        {
            UIntPtr hkey;
            string subKey = @"CLSID\{3F96A5EA-C725-482a-B525-4FA2EE53AA33}\InprocServer32";
            string strValue;
            uint length = 1024 * 4;

            //Call registrator
            if (RegOpenKeyExW(HKEY_CLASSES_ROOT, subKey, 0, KEY_READ | KEY_WOW64_64KEY, out hkey) == Success)
            {
                StringBuilder Value = new StringBuilder(4096);
                length = 4096;
                if (RegQueryValueW(hkey, "", Value, out length) == Success)
                {
                    //looks for the file
                    strValue = Value.ToString();

                    if (File.Exists(Value.ToString()) == false)
                    {
                        throw new ProfilerException("ClrProfilerDLL64 is not found.");
                    }
                }
                else
                {
                    throw new ProfilerException("ClrProfilerDLL64 is not registrated.");
                }
            }
            else
            {
                throw new ProfilerException("ClrProfilerDLL64 is not registrated.");
            }
        }
        /// <summary>
        /// Returns Manager.dll directory
        /// </summary>
        /// <returns>Path of the file</returns>
        private string GetAppDirectory()
        {
            System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();

            return Path.GetDirectoryName(executingAssembly.Location);
        }

        private void CallRegistrator(string registerFilePath)
        {
            //Create and fill startUp information
            ProcessStartInfo processInfo = new ProcessStartInfo(registerFilePath);

            //Starts profiler registrator, but not shows it
            processInfo.UseShellExecute = false;
            processInfo.CreateNoWindow = true;

            //Start the registrator process
            Process regRroccess = Process.Start(processInfo);

            //Waits for registrator end
            regRroccess.WaitForExit();
        }

        /// <summary>
        /// Updates selection data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProcessNewMethodPercent(object sender, NewMethodPercentEventArgs e)
        {
            _dataManager.UpdateData(e.AssemblyIndex, e.NewMethodPercent);
            // The runtime view and the project data are updated with the same index and percent,
            // so they stay in step.
            _profilerData.UpdateMethodPercent(e.AssemblyIndex, e.NewMethodPercent);
        }

        private void ProcessNewProfilerKernelError(object sender, ProfilerKernelErrorArgs e)
        {
        }

        private void ProcessNewStatusEvent(object sender, NewProfilerStatusEventArgs e)
        {
            ESessionStatus stNativeStatus = (ESessionStatus)e.StatusCode;

            //Updates the main values
            ProcessSessionStatus(stNativeStatus);

            //Notifies l=the session owner
            if (stNativeStatus != ESessionStatus.SAVING_BEGIN && stNativeStatus != ESessionStatus.SAVING_END)
                    NotifyAboutSessionStatus(e);

            //If status has been TERMINATED, clear the server buffer
            if (stNativeStatus == ESessionStatus.TERMINATED)
            {
                _pipeManager.Clear();
            }
        }

        private void ProcessSessionStatus(ESessionStatus profilerStatus)
        {
            // TERMINATED is not stored here. For a desktop launch, the process Exited handler sets
            // it, so the status changes only once the process has actually gone.
            if (profilerStatus != ESessionStatus.TERMINATED)
            {
                SetProfilerStatus(profilerStatus);
            }

            // Each status from the kernel releases the matching local handle, which shares a named
            // event with the handle a public method is blocked on. PAUSED releases Pause(),
            // PROFILING releases Continue(), and SAVING_END releases MakeSnapshot().
            switch (profilerStatus)
            {
                case ESessionStatus.PAUSED:
                    try
                    {
                        _threadPauseWaitEvent.Set();
                    }
                    catch (IOException)
                    {
                        //Try opening event
                        _threadPauseWaitEvent = NamedEvents.OpenExisting(_pauseWaitEventName,
                                                    EventWaitHandleRights.Synchronize | EventWaitHandleRights.Modify);
                        _threadPauseWaitEvent.Set();
                    }
                    break;
                // The snapshot file is read under the status lock, so GetStatus callers wait while
                // the data is replaced. The snapshot event is set last, after the data has been
                // read, a pause has been requested and the recommended selection has run.
                // MakeSnapshot therefore returns only once the data is ready.
                case ESessionStatus.SAVING_END:
                    //Read binary file

                    lock (_syncObject)
                    {
                        _profilerData.Read(_profilerSnapshotFilePath);
                    }

                    //Sends commadn to pause
                    bool bCommandSent = _pipeManager.SendCommand(EManagerCommand.PAUSE_PROFILER);

                    //Automaically select methods
                    SelectMethods(GetRecommendedCallCount(), GetRecommendedFirstCallCount());

                    // If Set throws an IOException, the handle is reopened by name and set again.
                    // The name comes from the constructor, so the reopened handle refers to the
                    // same event that MakeSnapshot waits on.
                    try
                    {
                        _threadSnapshotEvent.Set();
                    }
                    catch (IOException)
                    {
                        //Try opening event
                        _threadSnapshotEvent = NamedEvents.OpenExisting(_snapshotAppEventName,
                                           EventWaitHandleRights.Synchronize | EventWaitHandleRights.Modify);
                        _threadSnapshotEvent.Set();
                    }
                    break;
                case ESessionStatus.PROFILING:
                    try
                    {
                        _threadProfEvent.Set();
                    }
                    catch (IOException)
                    {
                        //Try opening event
                        _threadProfEvent = NamedEvents.OpenExisting(_startAppEventName, 
                                                EventWaitHandleRights.Synchronize | EventWaitHandleRights.Modify);
                        _threadProfEvent.Set();
                    }
                    break;
                case ESessionStatus.TERMINATED:
                    break;
                case ESessionStatus.SAVING_BEGIN:
                    break;
            }
        }

        private void NotifyAboutTermintation(ETerminationCause termCause)
        {
            _profMan.OnProfiledAppTermination(new ProfiledAppTerminationEventArgs(termCause));
        }

        private void NotifyAboutSessionStatus(NewProfilerStatusEventArgs e)
        {
        }
        #endregion

        private void SetProfilerStatus(ESessionStatus newProfilerStatus)
        {
            //Multithreadind safely works in next code section
            lock (_syncObject)
            {
                //Changes profiler status
                _profilerStatus = newProfilerStatus;
            }
        }


        #region AutoProperties
        private string GetUniqueName(string prefix)
        {
            // Tick counts make the event names differ between sessions. The same prefix used twice
            // within one tick would give the same name.
            return prefix + DateTime.Now.Ticks.ToString();
        }
        #endregion

        #region ConstructorDestructor
        internal Session(ProfilerManager profManager)
        {
            _profMan = profManager;
            // Status reads and writes lock on this object.
            _syncObject = "";

            //Creates profiler data object
            _profilerData = new ProfilerProjectData(this);

            //Profiler start up file path is null by default
            _profilerStartUpFilePath = null;

            //Profiler snapshot file path is null by default
            _profilerSnapshotFilePath = null;

            _isInitialized = false;

            //Sets profiled process object to null
            _profiledProcess = null;

            //Sets profiler status
            _profilerStatus = ESessionStatus.NOT_RUNNED;

            //Initialize event names
            //Global event that exports in profiler kernel, notifies the kernel that application is connected
            _startAppEventName = GetUniqueName(_startAppEventNamePrefix);
            //Global event that exports in profiler kernel, notifies the kernel that snapshot was sent
            _snapshotAppEventName = GetUniqueName(_snapshotEventNamePrefix);
            //Global event that exports in profiler kernel, notifies the kernel that application is paused
            _pauseWaitEventName = GetUniqueName(_pauseWaitEventNamePrefix);
            
            //Initialize global events
            //Global event that exports in profiler kernel, notifies the kernel that application is connected
            _profAppEvent = new EventWaitHandle(false, EventResetMode.AutoReset, _startAppEventName);
            //Global event that exports in profiler kernel, notifies the kernel that snapshot was sent
            _snapshotEvent = new EventWaitHandle(false, EventResetMode.AutoReset, _snapshotAppEventName);
            //Global event that exports in profiler kernel, notifies the kernel that application is paused
            _pauseWaitEvent = new EventWaitHandle(false, EventResetMode.AutoReset, _pauseWaitEventName);

            //Initialize inner events
            //Local event that exports an global profiler event, notifies the session that application is connected
            _threadProfEvent = NamedEvents.OpenExisting(_startAppEventName,
                                    EventWaitHandleRights.Synchronize | EventWaitHandleRights.Modify);
            //Local event that exports an global profiler event, notifies the session that status ss SAVING_END
            _threadSnapshotEvent = NamedEvents.OpenExisting(_snapshotAppEventName,
                                    EventWaitHandleRights.Synchronize | EventWaitHandleRights.Modify);
            //Local event that exports an global profiler event, notifies the Pause() method that application is paused
            _threadPauseWaitEvent = NamedEvents.OpenExisting(_pauseWaitEventName,
                                    EventWaitHandleRights.Synchronize | EventWaitHandleRights.Modify);

            //Global event that exports in profiler kernel, need to understand, if kernel is available
            _kernelExEvent = null;

            //Creates pipe manager
            _pipeManager = new NamedPipeManager();
            // Pipe callbacks arrive on the pipe manager's side and drive status changes and the
            // event signals through ProcessSessionStatus.
            _pipeManager.NewMethodPercentEvent += new EventHandler<NewMethodPercentEventArgs>(ProcessNewMethodPercent);
            _pipeManager.NewProfilerKernelStatus += new EventHandler<NewProfilerStatusEventArgs>(ProcessNewStatusEvent);
            _pipeManager.ProfilerKernelError += new EventHandler<ProfilerKernelErrorArgs>(ProcessNewProfilerKernelError);

            //Creates runtime data manager
            _dataManager = new RuntimeDataManager(profManager);

            //Initialize default method select parameters
            _prevCallCountParam = -1;
            _prevFirstCallCountParam = -1;
            _prevMethodPercent = 0;

            //Set this property always true
            _bNotifyAboutTermination = true;

            //Get the project api instance
            _project = ApiFactory.CreateInstance();
            // The project API is switched to the profiler context at construction, before any file
            // is opened or assemblies are added.
            _project.SwitchToContext(EContextType.ProtectionProfiler);
        }

        ~Session()
        {
        }
        #endregion
    }
}
