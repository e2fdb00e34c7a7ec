/*
 * Each test builds its own StandInWindows, runs the start script with a user's arguments and
 * checks the exit code, the printed output and the logs in TEMP. A run that gets past the argument
 * checks exits 1 after starting a copy of the program from TEMP, so the job's result is the copy's
 * code, which CopyExitCode reads from the second exit line. Runs stopped early return their own
 * code, which the shell reports as its low byte.
 */
using System.IO;
using Xunit;

// The tests share the machine's process list (tc_firehose, Info) and its display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UninstallDrivers.Tests
{
    /// <summary>
    /// One test a job, each through the start script as a user runs the program.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void HelpPrintsTheUsageAndExitsZero()
        {
            StandInWindows windows = new StandInWindows();

            Assert.Equal(0, windows.Run("--help"));
            Assert.Contains("Usage:", windows.Output);
            Assert.Contains("[-h | --help] [-f | --force]", windows.Output);
            // Taking out every "--force]" leaves any other "-force]" behind, so this catches a
            // single-dash long option in the usage line.
            Assert.DoesNotContain("-force]", windows.Output.Replace("--force]", ""));

            // A log that can't be appended to is skipped, and the help is still printed.
            StandInWindows noLog = new StandInWindows();
            // A folder named uninstall.log sits where the log file would be, so every append to
            // the log fails.
            Directory.CreateDirectory(Path.Combine(noLog.Temp, "uninstall.log"));
            Assert.Equal(0, noLog.Run("--help"));
            Assert.Contains("Usage:", noLog.Output);
        }

        [Fact]
        public void WrongArgumentIsCheckedBeforeHelp()
        {
            StandInWindows windows = new StandInWindows();

            // -4 & 0xff is 252, the code the shell reports; -x is rejected even though -h comes
            // first, where help alone would give 0.
            Assert.Equal(-4 & 0xff, windows.Run("-h", "-x"));
            Assert.Contains("Unknown argument:-x", windows.Output);
        }

        [Fact]
        public void DuplicateRunExitsWithoutRemovingAnything()
        {
            StandInWindows windows = new StandInWindows();

            // --exitduplicate is what Program.Main puts in front of a second instance's arguments;
            // the run exits -3, reported as 253.
            Assert.Equal(-3 & 0xff, windows.Run("--exitduplicate", "-s"));
            Assert.Contains("Driver Uninstaller already running.", windows.Log);
            // An empty cmd.log shows no command ran, and the missing copy in TEMP shows the
            // program never relocated.
            Assert.Equal("", windows.CmdLog);
            Assert.False(File.Exists(Path.Combine(windows.Temp, "UninstallDrivers.exe")));
        }

        [Fact]
        public void RelocationReplacesTheOldCopyAndStartsIt()
        {
            StandInWindows windows = new StandInWindows();
            string copy = Path.Combine(windows.Temp, "UninstallDrivers.exe");
            // A stale copy already sits in TEMP, and the program must overwrite it with its own
            // assembly bytes rather than start the old file.
            File.WriteAllText(copy, "old version");

            Assert.Equal(1, windows.Run("-s"));
            Assert.Equal(File.ReadAllBytes(typeof(Form1).Assembly.Location), File.ReadAllBytes(copy));
            Assert.Equal(0, windows.CopyExitCode());
        }

        [Fact]
        public void UninstallRemovesPackagesDevicesAndFolder()
        {
            StandInWindows windows = new StandInWindows();
            // Three INF files name the catalogs being searched for, one in a subfolder, so the
            // search must reach below INF; oem4 names another catalog and must be left alone.
            windows.Write("INF\\oem1.inf", "CatalogFile=tcmdm.cat");
            windows.Write("INF\\oem2.inf", "CatalogFile=tcmdm.cat");
            windows.Write("INF\\sub\\oem3.inf", "CatalogFile=qcadb.cat");
            windows.Write("INF\\oem4.inf", "CatalogFile=other.cat");
            // Two of the three instance IDs are expected to be removed and counted as ghost
            // devices; the VID_1234 line is not.
            windows.Write("disconnected.txt",
                "Instance ID:                USB\\VID_3591&PID_90E2&MI_03\\6&1a&0&0003\r\n"
                + "Device Description:         Modem\r\n"
                + "Instance ID:                SWD\\MBAE\\ghost\r\n"
                + "Instance ID:                USB\\VID_1234&PID_0001\\other\r\n");
            windows.Write("Mellalor Inc\\T62M-EA\\drivers\\FwPackages\\update.zip", "zip");

            Assert.Equal(1, windows.Run("-s"));
            Assert.Equal(0, windows.CopyExitCode());

            string cmds = windows.CmdLog;
            Assert.Contains("oem1.inf /uninstall", cmds);
            Assert.Contains("oem2.inf /uninstall", cmds);
            Assert.Contains("oem3.inf /uninstall", cmds);
            Assert.DoesNotContain("oem4.inf", cmds);
            // The MI_06 removal is expected even though disconnected.txt lists only MI_03, so it
            // does not come from that file.
            Assert.Contains("devcon64.exe\" remove \"USB\\VID_3591&PID_90E2&MI_06\"", cmds);
            Assert.Contains("devcon64.exe\" /r rescan", cmds);
            // Written to the Windows folder, which under Mono is the working folder, not to TEMP.
            Assert.Contains("\"" + Path.Combine(windows.SystemRoot, "devcon64.exe") + "\" /r rescan", cmds);
            // The trailing newline pins the whole ID, so nothing may follow it on the command
            // line.
            Assert.Contains("pnputil /remove-device \"USB\\VID_3591&PID_90E2&MI_03\\6&1a&0&0003\"\n", cmds);
            Assert.Contains("pnputil /remove-device \"SWD\\MBAE\\ghost\"\n", cmds);
            Assert.DoesNotContain("VID_1234", cmds);
            Assert.Contains("Ghost Devices count:2", windows.Log);
            // devcon64.exe is deleted from the Windows folder after use, and the folder holding
            // T62M-EA goes with everything below it.
            Assert.False(File.Exists(Path.Combine(windows.SystemRoot, "devcon64.exe")));
            Assert.False(Directory.Exists(Path.Combine(windows.SystemRoot, "Mellalor Inc")));
        }

        [Fact]
        public void UpdateInProgressRefusesTheUninstall()
        {
            StandInWindows windows = new StandInWindows();
            windows.Write("INF\\oem1.inf", "CatalogFile=tcmdm.cat");
            windows.SetUpdateState("int", "2");

            Assert.Equal(1, windows.Run("-s"));
            Assert.Equal(-2, windows.CopyExitCode());
            Assert.DoesNotContain("delete-driver", windows.CmdLog);
        }

        [Fact]
        public void ForcePassesTheUpdateGate()
        {
            StandInWindows windows = new StandInWindows();
            windows.Write("INF\\oem1.inf", "CatalogFile=tcmdm.cat");
            windows.SetUpdateState("int", "2");

            // -f replaces -s, so state 2 no longer blocks: the copy ends with 0 and oem1 is
            // uninstalled.
            Assert.Equal(1, windows.Run("-f"));
            Assert.Equal(0, windows.CopyExitCode());
            Assert.Contains("oem1.inf /uninstall", windows.CmdLog);
            // No disconnected.txt is written here, so no ghost devices are found.
            Assert.Contains("Ghost Devices count:0", windows.Log);
        }
    }
}
