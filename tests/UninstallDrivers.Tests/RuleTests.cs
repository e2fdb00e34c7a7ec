/*
 * Each test checks one rule that the jobs depend on. It either runs the start script under a
 * chosen update state, process list or folder layout, or calls ShellGit.RunCmd and AbsDelGit
 * directly. Helper processes are copies of sleep under a chosen name, and any that should survive
 * is killed at the end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using AbsDelSpellCard;
using ShellSpellCard;
using Xunit;

namespace UninstallDrivers.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: the update gate, KillProcess, the folder removal, the
    /// relocation's error path and AbsDelGit.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void IdleStateAllowsWhileTcFirehoseRunsAndKillsOnlyThatName()
        {
            StandInWindows windows = new StandInWindows();
            windows.SetUpdateState("int", "0");
            using (Process firehose = StandInWindows.StartProcessNamed("tc_firehose"))
            using (Process longer = StandInWindows.StartProcessNamed("xtc_firehosex"))
            {
                Assert.Equal(1, windows.Run("-s"));
                Assert.Equal(0, windows.CopyExitCode());
                // tc_firehose must be gone within 5 seconds, while xtc_firehosex, whose name only
                // contains it, keeps running: the kill matches the whole process name.
                Assert.True(firehose.WaitForExit(5000));
                Assert.False(longer.HasExited);
                longer.Kill();
            }
        }

        [Fact]
        public void UnknownStateIsRefusedOnlyWhileTcFirehoseRuns()
        {
            StandInWindows noValue = new StandInWindows();
            using (Process firehose = StandInWindows.StartProcessNamed("tc_firehose"))
            {
                // With no TcUpdateState value, a running tc_firehose makes the copy exit -2 and is
                // left running.
                Assert.Equal(1, noValue.Run("-s"));
                Assert.Equal(-2, noValue.CopyExitCode());
                Assert.False(firehose.HasExited);
                firehose.Kill();
            }

            StandInWindows notANumber = new StandInWindows();
            // A string value that is not a number is logged as a conversion failure, and with no
            // tc_firehose running the uninstall goes ahead.
            notANumber.SetUpdateState("string", "busy");
            Assert.Equal(1, notANumber.Run("-s"));
            Assert.Equal(0, notANumber.CopyExitCode());
            Assert.Contains("Failed to convert registry data to int", notANumber.Log);
        }

        [Fact]
        public void OtherFolderBesideT62MEAIsKept()
        {
            StandInWindows windows = new StandInWindows();
            windows.Write("Mellalor Inc\\T62M-EA\\drivers\\readme.txt", "driver");
            // A sibling of T62M-EA under the same parent must survive the folder removal.
            windows.Write("Mellalor Inc\\Other\\keep.txt", "other");

            Assert.Equal(1, windows.Run("-s"));
            Assert.Equal(0, windows.CopyExitCode());
            // Under Mono the Windows folder is "", and Directory.Exists does not map the relative
            // "Mellalor Inc\T62M-EA": the log shows that T62M-EA alone was chosen.
            Assert.Contains("Deleting directory: Mellalor Inc\\T62M-EA", windows.Log);
            Assert.True(File.Exists(Path.Combine(windows.SystemRoot, "Mellalor Inc", "Other", "keep.txt")));
        }

        [Fact]
        public void CopyThatCannotBeWrittenExitsMinusOne()
        {
            StandInWindows windows = new StandInWindows();
            // A folder with a child blocks TEMP\UninstallDrivers.exe, so the copy cannot be
            // written; -1 comes back as 255.
            Directory.CreateDirectory(Path.Combine(windows.Temp, "UninstallDrivers.exe", "in-the-way"));

            Assert.Equal(-1 & 0xff, windows.Run("-s"));
            Assert.Contains("UninstallDrivers.exe failed.", windows.Log);
        }

        [Fact]
        public void RunCmdReturnsWhenTheCommandWritesMuchToItsErrorStream()
        {
            // bash under the name cmd.exe, first on PATH, runs the lines that RunCmd sends.
            string folder = StandInWindows.NewFolder();
            // bash named cmd.exe and put first on PATH runs whatever RunCmd sends; PATH uses ':'
            // as its separator here.
            File.Copy("/bin/bash", Path.Combine(folder, "cmd.exe"));
            string path = Environment.GetEnvironmentVariable("PATH");
            string temp = Environment.GetEnvironmentVariable("TEMP");
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            // Without MONO_IOMAP the log "TEMP\uninstall.log" is one file in this folder.
            Environment.SetEnvironmentVariable("TEMP", Path.Combine(folder, "log"));
            try
            {
                string output = null;
                // seq writes 200000 lines to the error stream before done is echoed, and the
                // trailing # makes bash ignore anything after it on that line.
                Thread run = new Thread(() => output = new ShellGit().RunCmd("seq 200000 >&2; echo done #"));
                // With a background thread and a 30-second Join, a hang in RunCmd becomes a failed
                // assertion, and a hung thread does not keep the test process alive.
                run.IsBackground = true;
                run.Start();
                Assert.True(run.Join(30000));
                Assert.Contains("done", output);
            }
            finally
            {
                // PATH and TEMP are process-wide, so they are restored even when an assertion
                // fails.
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("TEMP", temp);
            }
        }

        [Fact]
        public void AbsDelGitRemovesReadOnlyFileAndWholeFolder()
        {
            string folder = StandInWindows.NewFolder();
            string file = Path.Combine(folder, "update.zip");
            File.WriteAllText(file, "zip");
            File.SetAttributes(file, FileAttributes.ReadOnly);
            Directory.CreateDirectory(Path.Combine(folder, "T62M-EA", "drivers"));
            File.WriteAllText(Path.Combine(folder, "T62M-EA", "drivers", "a.inf"), "inf");

            AbsDelGit absDelGit = new AbsDelGit();
            absDelGit.DeleteFile(file);
            Assert.False(File.Exists(file));
            // With exceptionMode false, a failed removal would not throw, so only the next
            // assertion detects it; recursive lets the nested T62M-EA\drivers go too.
            absDelGit.KillFile(folder, 5, true, false);
            Assert.False(Directory.Exists(folder));
        }
    }
}
