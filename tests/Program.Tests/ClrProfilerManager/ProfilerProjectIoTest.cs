/*
 * Exercises the snapshot format end to end against the program and session set up by
 * SnapshotFixture, using a file in that program's directory.
 */
using System;
using System.IO;
using ClrProfilerManager.Kernel;
using Program.Tests.ClrProfilerManagerTests;
using Xunit;

namespace ClrProfilerManager.Data
{
    public class TestFailedException : Exception
    { 
        public TestFailedException():base()
        {}
    }
    /// <summary>
    /// Writes a session's snapshot with SnapShotWriter and reads it into another session with
    /// SnapShotReader; a damaged file is refused.
    /// </summary>
    public class ProfilerProjectIoTest : IClassFixture<SnapshotFixture>
    {
        private readonly String _snapShotFilePath;
        private readonly ProfiledProgram _program;

        public ProfilerProjectIoTest(SnapshotFixture fixture)
        {
            _program = fixture.Program;
            _snapShotFilePath = Path.Combine(_program.Dir, "testSnapshot.dat");
        }

        [Fact]
        public void SnapshotFileRoundTripsAndDamageIsRefused()
        {
            ProfilerProjectData saved = _program.Session.Data;
            saved.Write(_snapShotFilePath);

            // The new session must have the executable's assembly loaded before Read, because the
            // reader only fills assemblies it can find by name.
            ProfilerProjectData loaded = _program.Manager.CreateSession().Data;
            loaded.AddAssembly(_program.Exe);
            loaded.Read(_snapShotFilePath);
            Assert.Equal(saved.GetMaxCallCount(), loaded.GetMaxCallCount());
            Assert.Equal(saved.GetMaxFirstCallCount(), loaded.GetMaxFirstCallCount());
            // Three is the number of profiled methods expected in the fixture's program after its
            // statistics are read back.
            Assert.Equal(3, loaded.GetMethodCount(EMethodFlags.PROFILED));

            byte[] bytes = File.ReadAllBytes(_snapShotFilePath);
            // The file starts with a 4-byte length and then the UTF-16 signature, so byte 4 is the
            // low byte of its first character; XOR with 0x20 flips an ASCII letter's case.
            bytes[4] ^= 0x20; // a letter of the signature
            File.WriteAllBytes(_snapShotFilePath + ".1", bytes);
            Assert.Throws<InvalidFileFormatException>(() => _program.Manager.CreateSession().Data.Read(_snapShotFilePath + ".1"));
            // Undoes the first change so that only the unit type differs in the second file.
            bytes[4] ^= 0x20;
            // The seven-character signature takes 4 + 14 = 18 bytes, so index 18 is the first byte
            // of the project header, where WriteType begins.
            bytes[18] = 9; // the type of the project data unit
            File.WriteAllBytes(_snapShotFilePath + ".2", bytes);
            Assert.Throws<InvalidSnapshotUnitException>(() => _program.Manager.CreateSession().Data.Read(_snapShotFilePath + ".2"));
        }
    }
}
