using System;

namespace ClrProfilerManager.Data
{
    public class TestFailedException : Exception
    { 
        public TestFailedException():base()
        {}
    }
    /// <summary>
    /// Holds only the path of the snapshot file used for testing; no tests run from this class.
    /// </summary>
    public class ProfilerProjectIoTest
    {
        private const String _snapShotFilePath = @"C:\Paint.Net\testSnapshot.dat";
        public ProfilerProjectIoTest()
        {
        }
    }
}
