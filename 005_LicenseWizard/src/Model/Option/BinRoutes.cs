/*
 * Creates one shared descriptor per external utility and hands out the same instances through
 * static read-only properties. The static constructor builds every field from a resource name
 * before any member of the class is first used, so no property ever returns null. Three entries
 * use FileBinUtility, one uses FileBinMsg and four use FileBinCompulsory; callers reach a
 * utility's file through these properties rather than building descriptors of their own.
 */
using ResourcesPattern = LicenseWizard.Properties.Resources;

namespace LicenseWizard.Model.Option
{
    internal static class BinRoutes
    {
        private static readonly FileBinUtility  _nvkey32Util;
        private static readonly FileBinUtility  _codeProtectUtil;
        private static readonly FileBinUtility  _codeObfuscatorUtil;
        private static readonly FileBinMsg      _messageFile;
        private static readonly FileBinCompulsory _grdutilUtil;
        private static readonly FileBinCompulsory _nativeProfGUIUtil;
        private static readonly FileBinCompulsory _dotNetProfGUIUtil;
        private static readonly FileBinCompulsory _exclusionUtil;

        /// <summary>
        /// Runs exactly once, before the first access. If any constructor here throws, each later
        /// access to the type throws TypeInitializationException.
        /// </summary>
        static BinRoutes()
        {
            _nvkey32Util = new FileBinUtility(ResourcesPattern.IDS_MODEL_UTILITY_NAME_NWKEY32_EXE);
            _codeProtectUtil = new FileBinUtility(ResourcesPattern.IDS_MODEL_UTILITY_NAME_CODEPROTECT_EXE);
            _codeObfuscatorUtil = new FileBinUtility(ResourcesPattern.IDS_MODEL_UTILITY_NAME_CODEOBFUSCATOR_EXE);
            // Unlike the others, the message file descriptor is built without a resource name.
            _messageFile = new FileBinMsg();

            _grdutilUtil = new FileBinCompulsory(ResourcesPattern.IDS_MODEL_UTILITY_NAME_GRDUTIL_EXE);
            _nativeProfGUIUtil = new FileBinCompulsory(ResourcesPattern.IDS_MODEL_UTILITY_NAME_NATIVEPROFILERGUI_EXE);
            _dotNetProfGUIUtil = new FileBinCompulsory(ResourcesPattern.IDS_MODEL_UTILITY_NAME_DOTNETPROFILERGUI_EXE);
            _exclusionUtil = new FileBinCompulsory(ResourcesPattern.IDS_MODEL_UTILITY_NAME_EXCLUSIONUTILITY_EXE);
        }

        public static FileBinUtility Nvkey32
        {
            get { return _nvkey32Util; }
        }

        public static FileBinUtility CodeProtect
        {
            get { return _codeProtectUtil; }
        }

        public static FileBinUtility CodeObfuscator
        {
            get { return _codeObfuscatorUtil; }
        }

        public static FileBinMsg MsgFile
        {
            get { return _messageFile; }
        }

        public static FileBinCompulsory GrdUtil
        {
            get { return _grdutilUtil; }
        }

        public static FileBinCompulsory NativeProfilerGUI
        {
            get { return _nativeProfGUIUtil; }
        }

        public static FileBinCompulsory DotNetProfilerGUI
        {
            get { return _dotNetProfGUIUtil; }
        }

        public static FileBinCompulsory ExclusionUtility
        {
            get { return _exclusionUtil; }
        }
    }
}
