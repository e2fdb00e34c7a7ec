using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using AbsDelSpellCard;


namespace UninstallDrivers
{
    public partial class Form1 : Form
    {
        //2024.12.19 added support for Console mode.
        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int dwProcessId);
        /// <summary>
        /// The Win32 value that makes AttachConsole attach to the console of the parent process, so
        /// output from a command-line run appears in the terminal that started the uninstaller.
        /// </summary>
        private const int ATTACH_PARENT_PROCESS = -1;
        /// <summary>
        /// Bit set of TcUninstallerFlag values. It starts with no flags set, is filled by
        /// ParseArguments through TcUninstallerSetFlag, and is read by the constructor, SelfLog,
        /// KillProcess, uninstall and IsDriverUninstallable. HasFlag is true only when every bit of
        /// the tested value is set.
        /// </summary>
        public TcUninstallerFlag UninstallerFlagG;

        // Lock object for log file writing
        private static System.Threading.ReaderWriterLockSlim LogWriteLock =
            new System.Threading.ReaderWriterLockSlim();

        // devcon64.exe runs with this process's rights, so it is written to the Windows folder,
        // which only administrators can change, and not to the user's %TEMP%.
        private static readonly string DevconPath = Path.GetFullPath(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Windows), "devcon64.exe"));

        // Update state definition for the module firmware update
        public enum ModuleUpdateState
        {
            /// <summary>
            /// The integer values must match those stored in the TcUpdateState registry value,
            /// because GetUpdateState casts the stored number directly. Enum.IsDefined there
            /// accepts exactly the values listed here, -1 through 5, so adding a member widens what
            /// counts as a known state.
            /// </summary>
            UPDATE_STATE_UNKNOWN = -1,
            /// <summary>
            /// Only this state, besides the force flag, lets IsDriverUninstallable allow
            /// uninstalling without looking at running processes.
            /// </summary>
            UPDATE_STATE_IDLE = 0,
            UPDATE_STATE_DEZIPING,
            UPDATE_STATE_PUT_DUT_TO_EDL,
            UPDATE_STATE_FLASHING,
            UPDATE_STATE_BOOTING,
            UPDATE_STATE_RECOVERING,
        };

        // Processes that must not be running.
        private readonly List<string> processNameMustNotRun = new List<string>
        {

                        "tc_firehose",
                        "tc_firehorse" //For T62M
        };



        /// <summary>
        /// Decides the whole run. Exits come in this order: a bad switch gives -4, help gives 0, a
        /// duplicate marker gives -3, a failed uninstall gives -1 and a blocked one -2, a completed
        /// uninstall gives 0, and a successful copy-and-relaunch gives 1. For example, "-h -x" sets
        /// both the help and the bad-switch flags, and because the bad-switch check runs first the
        /// process exits with -4.
        /// </summary>
        public Form1(string[] args)
        {
            // Runs before ParseArguments has set any flags, so this line goes only to the log file
            // and never to the console.
            SelfLog("Uninstaller is started by:" + Application.ExecutablePath);
            InitializeComponent();
            //2024.12.19 added support for Console mode.
            ParseArguments(args);
            // The exit checks come before any window setup or uninstall work, so help and bad
            // switches never touch drivers.
            if (UninstallerFlagG.HasFlag(
                    TcUninstallerFlag
                        .TC_UNINSTALLER_FLAG_EXIT_PARAM_ERR))
            {
                SelfLog("Exit uninstaller with code -> " + (-4));
                Environment.Exit(-4);
                return;
            }

            if (UninstallerFlagG.HasFlag(
                    TcUninstallerFlag.TC_UNINSTALLER_FLAG_EXIT_SUCCESS))
            {
                SelfLog(
                    "Exit uninstaller with code -> " + 0);
                Environment.Exit(0);
                return;
            }

            if (UninstallerFlagG.HasFlag(
                    TcUninstallerFlag
                        .TC_UNINSTALLER_FLAG_EXIT_DUPLICATE))
            {
                // A message box appears only when neither the silent nor the command-line flag is
                // set. A lone "--exitduplicate" argument sets neither flag, so that run shows the
                // box. DefaultDesktopOnly shows it on the default desktop even though this form is
                // never made visible.
                if ((!UninstallerFlagG.HasFlag(
                     TcUninstallerFlag
                            .TC_UNINSTALLER_FLAG_SILENTMODE))
                     && !UninstallerFlagG.HasFlag(
                    TcUninstallerFlag.TC_UNINSTALLER_FLAG_CMDLINE_MODE))
                {
                    MessageBox.Show(
                        "Driver Uninstaller already running.",
                        "Tips",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);
                }
                SelfLog("Driver Uninstaller already running.");
                SelfLog("Exit uninstaller with code -> " + (-3));
                Environment.Exit(-3);
                return;
            }
            //becasue icon is setting
            this.Opacity = 0;
            // Together with the zero opacity, this keeps the form out of sight and out of the
            // taskbar while the constructor does its work.
            this.ShowInTaskbar = false;
            //ini text
            string textRichTextBox1 = "";

            // One INF file name per line, with no trailing newline after the last name, so
            // richTextBox1.Lines in uninstall yields exactly one entry per name and no empty
            // entry. Adding a name here adds it to the pnputil deletion pass.
            textRichTextBox1
                = "qc5gnrcoexmgr.inf" + "\n"
                + "tcgnss.inf" + "\n"
                + "qcwdfmdm.inf" + "\n"
                + "qcwdfserial.inf" + "\n"
                + "qcpsautoreg.inf" + "\n"
                + "tcmbbnetadapter.inf" + "\n"
                + "qcmbbnetadapter.inf" + "\n"
                + "qcadb.inf" + "\n"
                + "tcmdm.inf" + "\n"
                + "tcser.inf" + "\n"
                + "tdloader.inf" + "\n"
                + "qdbusb.inf" + "\n"
                + "TCMBFWUpdateDriver.inf" + "\n"
                // remove duplicate filter driver in services list
                + "qcfilter.inf" + "\n"
                + "QmuxMdm.inf" + "\n"
                + "qcude.inf" + "\n"
                //added support for T62M product
                + "tc_t62m_setup.inf" + "\n"
                + "MhiHost.inf"
                ;

            richTextBox1.Text = textRichTextBox1;
            // Kept read-only until button2 turns editing on. When uninstall runs from the
            // constructor, the box still holds exactly this default list.
            richTextBox1.Enabled = false;
            //if running in temp devolope no change
            if (Application.ExecutablePath.Contains(
                Environment.GetEnvironmentVariable("TEMP")))
            {
                // Running from a path that contains the TEMP folder path as a substring is treated
                // as the relaunched copy, so the uninstall happens here. uninstall ends with
                // Environment.Exit on both success and refusal, and any exception is logged and
                // turned into exit code -1.
                try
                {
                    uninstall();
                }
                catch (Exception ex)
                {
                    // Log the exception or handle it as needed
                    SelfLog("Exception in uninstall -> " + ex.ToString());
                    SelfLog("Exit uninstaller with code -> " + (-1));
                    Environment.Exit(-1);
                }
            }
            else //If not running in tempfile will restart in tempfile.
            {
                //delete the file
                try
                {
                    // A stale copy from an earlier run is removed first. If it cannot be deleted,
                    // for example because that copy is still running, the process exits with -1
                    // before copying.
                    if (File.Exists(
                        Environment.GetEnvironmentVariable("TEMP")
                         + "\\UninstallDrivers.exe"))
                    {
                        SelfLog(
                            "Found existing UninstallDrivers.exe, Delete "
                            + Environment.GetEnvironmentVariable("TEMP")
                            + "\\UninstallDrivers.exe");
                        File.Delete(Environment.GetEnvironmentVariable("TEMP")
                                    + "\\UninstallDrivers.exe");
                    }
                }
                catch (Exception ex)
                {
                    SelfLog(ex.ToString());
                    SelfLog(
                        "Delete Old version -> "
                        + Environment.GetEnvironmentVariable("TEMP")
                        + "\\UninstallDrivers.exe failed."
                        );
                    //show warning
                    if (!UninstallerFlagG.HasFlag(
                        TcUninstallerFlag
                            .TC_UNINSTALLER_FLAG_SILENTMODE))
                    {
                        // Shown only outside silent mode. A command-line run sets the silent flag,
                        // so it only gets the log lines.
                        MessageBox.Show(
                            "Delete old version UninstallDrivers.exe failed. ",
                             "Error", MessageBoxButtons.OK,
                             MessageBoxIcon.Error);
                    }
                    SelfLog("Exit uninstaller with code -> " + (-1)); //copy error
                    Environment.Exit(-1);
                }
                //copy uninstaller file to temp path. then run the new file.
                try
                {
                    // The overwrite argument is true, so an existing file at the target is
                    // replaced even if the delete above found none.
                    File.Copy(Application.ExecutablePath,
                              Environment.GetEnvironmentVariable("TEMP")
                              + "\\UninstallDrivers.exe",
                              true);
                    //get string args
                    String arg_string = String.Join(" ", args);
                    // Arguments are passed on joined by single spaces. The new process starts from
                    // %TEMP%, so it takes the uninstall branch above and does not copy itself
                    // again. This process does not wait for it.
                    Process.Start(Environment.GetEnvironmentVariable("TEMP")
                                  + "\\UninstallDrivers.exe",
                                  arg_string);
                }
                catch (Exception ex)
                {
                    SelfLog(ex.ToString());
                    SelfLog("Copy to "
                            + Environment.GetEnvironmentVariable("TEMP")
                            + "\\UninstallDrivers.exe failed.");
                    SelfLog("Exit uninstaller with code -> " + (-1)); //copy error
                    Environment.Exit(-1);
                }
                //done
                SelfLog("Exit uninstaller with code -> " + 1); //coopy success
                // Exit code 1 means only that the copy was started. The uninstall result belongs
                // to the relaunched process and its own exit code.
                Environment.Exit(1);
            }
        }

        // 2024.12.19 for console help
        private void PrintHelpMessage()
        {
            // Goes through SelfLog, so the text is always written to the log file and reaches the
            // console only when the command-line flag is set. ParseArguments sets that flag before
            // the loop, for every argument list except a lone "--exitduplicate".
            SelfLog(
                "\n"
                + "Usage:\n"
                + "\tUninstallDrivers.exe [-s | --silent] [-h | --help] [-f | --force]\n"
                + "\n"
                + "\tUninstallDrivers.exe [-s | --silent] \n"
                + "\t  Note: Uninstaller will run in silent mode, there will be no pop-up windows.\n"
                + "\n"
                + "\tUninstallDrivers.exe [-f | --force] \n"
                + "\t  Note: Uninstaller will bypass all condition checks and uninstall all drivers.\n"
                + "\n"
                + "\tUninstallDrivers.exe [-h | --help] \n"
                + "\t  Note: Print this help information.\n"
                + "\n");

        }

        /// <summary>
        /// Turns each argument into flags and never stops early: an unknown argument sets the
        /// bad-switch flag, prints help and the loop goes on. Matching is case-insensitive because
        /// each argument is lowered first. Example: {"-F", "--silent"} gives the command-line,
        /// silent and force flags, while {"--exitduplicate"} gives only the duplicate flag.
        /// </summary>
        public void ParseArguments(string[] args)
        {
            if (args.Length == 0 || args == null)
            {
                // With no arguments, no flags are set, so the run is interactive and message boxes
                // may appear.
                SelfLog("No arguments.");
                return;
            }
            //when run in duplicate mode, will use a new process to run this program.
            //so the args will be ((--exitduplicate) and (originArgs)),
            //we don't want enter cmdline mode in this mode.
            if (!(args.Length == 1
                && args[args.Length - 1].ToLower().Equals("--exitduplicate")))
            {
                //args will force enter cmdline mode.
                AttachConsole(ATTACH_PARENT_PROCESS);
                // Any argument list other than a lone "--exitduplicate" forces command-line mode,
                // which also implies silent mode. After this call SelfLog also writes to the
                // attached console.
                TcUninstallerSetFlag(
                    TcUninstallerFlag
                        .TC_UNINSTALLER_FLAG_CMDLINE_MODE
                    | TcUninstallerFlag
                        .TC_UNINSTALLER_FLAG_SILENTMODE);
                SelfLog(
                    "Detect args, Uninstaller is started by cmdline(Silent) mode.");
            }
            SelfLog(String.Format(
                    "ParseArguments, Total number of parameters:{0}",
                    args.Count()));
            // Flags accumulate with a bitwise OR, so repeated or combined switches are harmless
            // and their order does not matter.
            foreach (var arg in args)
            {
                SelfLog("Parse argument: " + arg);
                switch (arg.ToLower())
                {
                    case "-s":
                    case "--silent":
                        TcUninstallerSetFlag(
                            TcUninstallerFlag
                                .TC_UNINSTALLER_FLAG_SILENTMODE);
                        break;
                    case "-f":
                    case "--force":
                        TcUninstallerSetFlag(
                            TcUninstallerFlag
                                .TC_UNINSTALLER_FLAG_FORCE_UNINSTALL);
                        break;
                    case "-h":
                    case "--help":
                        PrintHelpMessage();
                        TcUninstallerSetFlag(
                            TcUninstallerFlag
                                .TC_UNINSTALLER_FLAG_EXIT_SUCCESS);
                        break;
                    // When combined with other arguments, this case still runs, but command-line
                    // mode was already set above, so the duplicate exit in the constructor skips
                    // its message box.
                    case "--exitduplicate":
                        TcUninstallerSetFlag(
                            TcUninstallerFlag
                                .TC_UNINSTALLER_FLAG_EXIT_DUPLICATE);
                        break;
                    default:
                        SelfLog("Unknown argument:" + arg);
                        PrintHelpMessage();
                        TcUninstallerSetFlag(
                            TcUninstallerFlag
                                .TC_UNINSTALLER_FLAG_EXIT_PARAM_ERR);
                        break;
                }
            }
        }



        /// <summary>
        /// For each INF entry, deletes every matching OEM driver package with "pnputil
        /// /delete-driver &lt;name&gt; /uninstall" and logs what pnputil returns. An entry with no
        /// OEM files only produces log lines. Every command is followed by a 500 ms pause, so an
        /// entry with three OEM files adds at least 1.5 s.
        /// </summary>
        public void UninstallByInfs(InfSpellCard.InfFileStruct[] infStructs)
        {
            ShellSpellCard.ShellGit shellGit = new ShellSpellCard.ShellGit();
 
            for (int i = 0; i < infStructs.Length; i++)
            {
                string tempOemFileString = "";
                // Builds a comma-separated list of the OEM files for the log only; it has the same
                // result as String.Join(",", ...). With {"a.inf", "b.inf"} it gives "a.inf,b.inf".
                for (int j = 0; j < infStructs[i].OemFiles.Length; j++)
                {
                    if (j == 0)
                    {
                        tempOemFileString = tempOemFileString
                                          + infStructs[i].OemFiles[j];
                    }
                    else
                    {
                        tempOemFileString = tempOemFileString + ","
                                          + infStructs[i].OemFiles[j];
                    }
                }

                SelfLog(infStructs[i].InfName + "→" + infStructs[i].OemFiles.Length);
                string searchLogLine = "[Searching Oemxx.inf]" + i + ":"
                                       + infStructs[i].InfName + " -> "
                                       + tempOemFileString + "\n";
                SelfLog(searchLogLine);
                for (int j = 0; j < infStructs[i].OemFiles.Length; j++)
                {
                    string oeminf = infStructs[i].OemFiles[j];
                    // Keeps only the text after the last backslash by turning each backslash into
                    // the 0x7F character and splitting on it. Example: "C:\Windows\INF\oem12.inf"
                    // becomes "oem12.inf". A value with no backslash is used whole.
                    string[] oemPathParts
                          = oeminf.Replace("\\", "\x7F").Split('\x7F');
                    string strOemFile = oemPathParts[
                                        oemPathParts.Length - 1];
                    oeminf = "pnputil /delete-driver "
                                    + strOemFile +" /uninstall";
                    // The command text built from the OEM name is passed to ShellGit.RunCmd, and
                    // the string it returns is what gets logged.
                    SelfLog(shellGit.RunCmd(oeminf));
                    // uninstaller by pnputil need some time to wait.
                    System.Threading.Thread.Sleep(500 );
                }
            }
        }

        /// <summary>
        /// Only subdirectories are deleted; files directly inside the given folder stay. A missing
        /// folder, such as one that was already deleted, is left as it is.
        /// </summary>
        public void ForceDeletePath(string srcpath)
        {
            DirectoryInfo dir = new DirectoryInfo(srcpath);
            if (!dir.Exists)
            {
                return;
            }
            DirectoryInfo[] dirinfos = dir.GetDirectories();
            for (int j = 0; j < dirinfos.Length; j++)
            {
                // The recursive flag removes each subdirectory with all of its contents. An
                // exception here stops the loop and reaches the caller.
                dirinfos[j].Delete(true);
            }
        }



        // kill process
        public bool IsVarLetter(char ch)
        {
            // Counts ASCII letters, digits, underscore and every character at or above 128 as word
            // characters, so a non-ASCII neighbour also blocks a whole-word match. Example: 'A',
            // '7', '_' and 'é' give true, while '-', ' ' and '.' give false.
            if (ch >= 'a' && ch <= 'z' || ch >= 'A' && ch <= 'Z'
                || ch >= '0' && ch <= '9' || ch == '_' || ch >= 128)
            {
                return true; //Variable letters are returned true.
            }
            return false; //Not variable letters false is returned
        }
        //Determine if the string contains a keyword.
        public bool WholeContain(string str, string keyword)
        {
            // The three cases are checked in order, and only the first one that fits decides the
            // result. A prefix match is judged only by the character after it, a suffix match only
            // by the character before it, and otherwise only the first occurrence is examined. A
            // keyword longer than str makes Substring throw, and the outer catch returns false.
            try
            {
                if (str.Substring(0, keyword.Length) == keyword)
                {
                    try
                    {
                        // Example with keyword "INFO": "INFO" alone indexes past the end, and the
                        // catch returns true. "INFO-X" has '-' next to the match, giving true.
                        // "INFORMATION" has 'R' next to it, giving false.
                        return !IsVarLetter(str[keyword.Length]);
                    }
                    catch
                    {
                        return true;
                    }
                }
                else if (str.Substring(str.Length - keyword.Length,
                        keyword.Length) == keyword)
                {
                    try
                    {
                        // Reached only when str does not start with the keyword. "MY-INFO" checks
                        // '-' and gives true, while "MYINFO" checks 'Y' and gives false.
                        return !IsVarLetter(
                            str[str.Length - keyword.Length - 1]);
                    }
                    catch
                    {
                        return true;
                    }
                }
                else
                {
                    // Example: in "A-INFO-B" the keyword is found at index 2, both neighbours are
                    // '-', and the result is true. With no occurrence, IndexOf returns -1 and the
                    // result is false.
                    int temps = str.IndexOf(keyword, 0);
                    if (temps == -1)
                    {
                        return false;
                    }
                    else
                    {
                        try
                        {
                            bool left = !IsVarLetter(str[temps - 1]);
                            bool right = !IsVarLetter(
                                str[temps + keyword.Length]);
                            return left && right;
                        }
                        catch //only in middle char var letter
                        {       
                               //temps-1 or temps + keyword.Length out of range
                            return true;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// The match is case-insensitive and must be a whole word as judged by WholeContain. The
        /// method returns after the first match, so at most one process is killed per call, and it
        /// returns true even when the kill throws.
        /// </summary>
        public bool KillProcess(string strProcessesByName)
        {
            // Both sides are upper-cased, so "info" matches a process named "Info". Contains is a
            // cheap pre-filter, and WholeContain then rejects names where the text is only part of
            // a longer word, such as "InfoCenter". ProcessName has no ".exe" suffix.
            foreach (Process p in Process.GetProcesses())
            {
                if ((p.ProcessName.ToUpper()).Contains(
                    strProcessesByName.ToUpper()))
                {
                    if (WholeContain(
                            p.ProcessName.ToUpper(), strProcessesByName.ToUpper()))
                    {
                        try
                        {
                            // WaitForExit has no timeout, so the call blocks until the killed
                            // process has really ended before the method returns.
                            p.Kill();
                            p.WaitForExit();
                        }
                        //When the kill process cannot be killed by the task manager,
                        //for example: kill the csrss process
                        catch (System.ComponentModel.Win32Exception e)
                        {
                            // A process that cannot be killed, for example because access is
                            // denied, reaches here. Its message is shown only outside silent mode,
                            // and the method still reports success below.
                            if (!UninstallerFlagG.HasFlag(
                                TcUninstallerFlag
                                    .TC_UNINSTALLER_FLAG_SILENTMODE))
                            {
                                MessageBox.Show(e.Message);
                            }
                        }
                        //When the kill process has exited,
                        //which is available for killing a process that has already exited
                        catch (System.InvalidOperationException e)
                        {
                            // Covers a process that exited between the listing and the kill. Its
                            // message is shown only outside silent mode.
                            if (!UninstallerFlagG.HasFlag(
                                TcUninstallerFlag
                                    .TC_UNINSTALLER_FLAG_SILENTMODE))
                            {
                                MessageBox.Show(e.Message);
                            }
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        //write to log in the temp folder and output on terminal.
        public void SelfLog(string str)
        {
            string rootDisk = Environment.GetEnvironmentVariable("TEMP");
            string logFile = "uninstall.log";
            //日期格式添加
            str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + str;
            //写入磁盘日志
            WriteLog(rootDisk + "\\" + logFile, str + "\r\n");
            //2024.12.19 added support for Console mode.
            if (UninstallerFlagG.HasFlag(TcUninstallerFlag.TC_UNINSTALLER_FLAG_CMDLINE_MODE))
                Console.WriteLine(str);
        }
        //Addd the Log Writer
        public void WriteLog(string logFilePath, string logContent)
        {
            // The static write lock keeps appends from threads of this process from interleaving.
            // It does not coordinate with the relaunched process, which holds its own lock.
            try
            {
                LogWriteLock.EnterWriteLock();
                File.AppendAllText(logFilePath, logContent);
            }
            catch (Exception e)
            {
                // Not SelfLog: it would call WriteLog again while the lock is held.
                Debug.WriteLine(e.ToString());
                // The return still passes through the finally block, so the lock is released on a
                // failed write too.
                return;
            }
            finally
            {
                LogWriteLock.ExitWriteLock();
            }

        }

        /// <summary>
        /// Removes present devices by hardware ID, one devcon call per ID. Specific interface IDs
        /// come before the whole-device ID of the same product. The text returned by these RunCmd
        /// calls is not logged. Every call depends on devcon64.exe already having been written to
        /// DevconPath by uninstall.
        /// </summary>
        private void delete_remain_devices_connected()
        {
            SelfLog("[Function]delete_remain_devices_connected");
            ShellSpellCard.ShellGit tempShellGit = new ShellSpellCard.ShellGit();
            // This listing is run but its output is discarded. The removals below do not depend on
            // it.
            string tempStrings = "pnputil /enum-devices /connected";
            tempShellGit.RunCmd(tempStrings);

            // The executable path is quoted because its folder may contain spaces.
            string quotedDevconPath = "\"" + DevconPath + "\"";
            // Each command text holds two lines, a cd into the startup folder and the devcon call.
            // The hardware ID is quoted so that the shell does not treat its '&' characters as
            // command separators.
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"MBFW\\{CDD821CA-A5E2-1FFF-386F-68D9146DEAAE}\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_90E2&MI_06\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_90E2&MI_07\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_90E2&MI_0b\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_90E2&MI_03\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_90E2&MI_05\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_90E2&MI_08\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_90E2&MI_09\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_90E2&MI_0C\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_90E2&MI_20\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_90E2\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"{7DCB3244-C836-4A0C-A1E9-BD68D385AA2B}\\QcGnss_Mellalor\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"{7DCB3244-C836-4A0C-A1E9-BD68D385AA2B}\\QcPsAutoReg_Mellalor\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"{7DCB3244-C836-4A0C-A1E9-BD68D385AA2B}\\Qc5GNRCoexMgr_Mellalor\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"{7DCB3244-C836-4A0C-A1E9-BD68D385AA2B}\\QcMbbNetAdapter_Mellalor\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"{3a4d657c-0a42-4501-9627-ba1b76ffc39d}\\QcUde_Mellalor\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"{3a4d657c-0a42-4501-9627-ba1b76ffc39d}\\QcQmux_Mellalor\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            // The trailing '*' is a devcon wildcard, so every device whose ID starts with this
            // prefix is removed.
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"PCI\\VEN_17CB&DEV_0308*\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            // addded support for T62M
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_901F&MI_00\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            // From here on the same pattern repeats for a second group of hardware IDs. Those run
            // after the first group and end with the whole-device and loader IDs.
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_901F&MI_01\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_901F&MI_02\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_901F&MI_03\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_901F&MI_04\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_901F&MI_05\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_3591&PID_901F\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_05C6&PID_901F&MI_00\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_05C6&PID_901F&MI_01\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_05C6&PID_901F&MI_02\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);
            tempStrings
                = "cd \""+ Application.StartupPath + "\"\n"
                + quotedDevconPath
                + " remove \"USB\\VID_05C6&PID_9008\"\n"
                ;
            tempShellGit.RunCmd(tempStrings);

        }


        /// <summary>
        /// Lists disconnected devices with pnputil, picks the lines that contain one of the known
        /// ID fragments, and runs "pnputil /remove-device" for the instance ID found on each such
        /// line. Carriage returns are stripped first, so splitting on '\n' leaves clean lines.
        /// </summary>
        private void delete_ghost_devices()
        {
            SelfLog("[Function]delete_ghost_devices");
            ShellSpellCard.ShellGit tempShellGit = new ShellSpellCard.ShellGit();
            string tempStrings = "pnputil /enum-devices /disconnected";
            string[] tempdisconnectdevice
                = tempShellGit.RunCmd(tempStrings).Replace("\r", "").Split('\n');
            string ghostDeviceCommands = "";

            // 2024.12.06 added support for T62M
            for (int i = 0; i < tempdisconnectdevice.Length; i++)
            {
                // Lines with the vendor text and either product fragment take this branch and skip
                // the other checks through continue. Other lines are tested against the fragments
                // below in order, and the first match wins.
                if (tempdisconnectdevice[i].Contains("3591"))
                {
                    if (tempdisconnectdevice[i].Contains("90E2")
                        || tempdisconnectdevice[i].Contains("901F"))
                    {
                        // Cuts away everything before the ID. The inner Replace marks the first
                        // occurrence with 0x7F, Split[0] is the text before it, and the outer
                        // Replace removes that text. Example: "Label:
                        // USB\VID_3591&PID_90E2&MI_00\X" becomes "USB\VID_3591&PID_90E2&MI_00\X".
                        // The outer Replace removes every occurrence of that leading text, not
                        // only the first.
                        ghostDeviceCommands
                            = ghostDeviceCommands + "pnputil /remove-device \""
                            + tempdisconnectdevice[i].Replace(tempdisconnectdevice[i].Replace("USB\\VID_3591&PID_90", "\x7F").Split('\x7F')[0], "")
                            + "\"\n";
                        continue;
                    }
                }
                if (tempdisconnectdevice[i].Contains(
                    "{7DCB3244-C836-4A0C-A1E9-BD68D385AA2B}\\QcGnss_Mellalor"))
                {
                    ghostDeviceCommands
                        = ghostDeviceCommands + "pnputil /remove-device \""
                        + tempdisconnectdevice[i].Replace(tempdisconnectdevice[i].Replace("{7DCB3244-C836-4A0C-A1E9-BD68D385AA2B}\\QcGnss_Mellalor", "\x7F").Split('\x7F')[0], "")
                        + "\"\n";
                }
                else if (tempdisconnectdevice[i].Contains(
                    "{7DCB3244-C836-4A0C-A1E9-BD68D385AA2B}\\QcPsAutoReg_Mellalor"))
                {
                    ghostDeviceCommands
                        = ghostDeviceCommands + "pnputil /remove-device \""
                        + tempdisconnectdevice[i].Replace(tempdisconnectdevice[i].Replace("{7DCB3244-C836-4A0C-A1E9-BD68D385AA2B}\\QcPsAutoReg_Mellalor", "\x7F").Split('\x7F')[0], "")
                        + "\"\n";
                }
                else if (tempdisconnectdevice[i].Contains(
                    "{7DCB3244-C836-4A0C-A1E9-BD68D385AA2B}\\Qc5GNRCoexMgr_Mellalor"))
                {
                    ghostDeviceCommands
                        = ghostDeviceCommands + "pnputil /remove-device \""
                        + tempdisconnectdevice[i].Replace(tempdisconnectdevice[i].Replace("{7DCB3244-C836-4A0C-A1E9-BD68D385AA2B}\\Qc5GNRCoexMgr_Mellalor", "\x7F").Split('\x7F')[0], "")
                        + "\"\n";
                }
                else if (tempdisconnectdevice[i].Contains(
                    "{7DCB3244-C836-4A0C-A1E9-BD68D385AA2B}\\QcMbbNetAdapter_Mellalor"))
                {
                    ghostDeviceCommands
                        = ghostDeviceCommands + "pnputil /remove-device \""
                        + tempdisconnectdevice[i].Replace(tempdisconnectdevice[i].Replace("{7DCB3244-C836-4A0C-A1E9-BD68D385AA2B}\\QcMbbNetAdapter_Mellalor", "\x7F").Split('\x7F')[0], "")
                        + "\"\n";
                }
                else if (tempdisconnectdevice[i].Contains(
                    "{3a4d657c-0a42-4501-9627-ba1b76ffc39d}\\QcUde_Mellalor"))
                {
                    ghostDeviceCommands
                        = ghostDeviceCommands + "pnputil /remove-device \""
                        + tempdisconnectdevice[i].Replace(tempdisconnectdevice[i].Replace("{3a4d657c-0a42-4501-9627-ba1b76ffc39d}\\QcUde_Mellalor", "\x7F").Split('\x7F')[0], "")
                        + "\"\n";
                }
                else if (tempdisconnectdevice[i].Contains(
                    "{3a4d657c-0a42-4501-9627-ba1b76ffc39d}\\QcQmux_Mellalor"))
                {
                    ghostDeviceCommands
                        = ghostDeviceCommands + "pnputil /remove-device \""
                        + tempdisconnectdevice[i].Replace(tempdisconnectdevice[i].Replace("{3a4d657c-0a42-4501-9627-ba1b76ffc39d}\\QcQmux_Mellalor", "\x7F").Split('\x7F')[0], "")
                        + "\"\n";
                }
                else if (tempdisconnectdevice[i].Contains(
                    "PCI\\VEN_17CB&DEV_030"))
                {
                    // The same extraction as above, keyed on a PCI ID prefix, so the kept instance
                    // ID starts with the prefix text.
                    ghostDeviceCommands
                        = ghostDeviceCommands + "pnputil /remove-device \""
                        + tempdisconnectdevice[i].Replace(tempdisconnectdevice[i].Replace("PCI\\VEN_17CB&DEV_030", "\x7F").Split('\x7F')[0], "")
                        + "\"\n";
                }
                else if (tempdisconnectdevice[i].Contains(
                    "USB\\ROOT_HUB30"))
                {
                    ghostDeviceCommands
                        = ghostDeviceCommands + "pnputil /remove-device \""
                        + tempdisconnectdevice[i].Replace(tempdisconnectdevice[i].Replace("USB\\ROOT_HUB30", "\x7F").Split('\x7F')[0], "")
                        + "\"\n";
                }
                else if (tempdisconnectdevice[i].Contains(
                    "SWD\\SMSDEVICE"))
                {
                    ghostDeviceCommands
                        = ghostDeviceCommands + "pnputil /remove-device \""
                        + tempdisconnectdevice[i].Replace(tempdisconnectdevice[i].Replace("SWD\\SMSDEVICE", "\x7F").Split('\x7F')[0], "")
                        + "\"\n";
                }
                else if (tempdisconnectdevice[i].Contains(
                    "SWD\\MBAE"))
                {
                    ghostDeviceCommands
                        = ghostDeviceCommands + "pnputil /remove-device \""
                        + tempdisconnectdevice[i].Replace(tempdisconnectdevice[i].Replace("SWD\\MBAE", "\x7F").Split('\x7F')[0], "")
                        + "\"\n";
                }
                else if (tempdisconnectdevice[i].Contains(
                    "SWD\\UICCISO"))
                {
                    ghostDeviceCommands
                        = ghostDeviceCommands + "pnputil /remove-device \""
                        + tempdisconnectdevice[i].Replace(tempdisconnectdevice[i].Replace("SWD\\UICCISO", "\x7F").Split('\x7F')[0], "")
                        + "\"\n";
                }
                else if (tempdisconnectdevice[i].Contains(
                    "SWD\\RADIO"))
                {
                    ghostDeviceCommands
                        = ghostDeviceCommands + "pnputil /remove-device \""
                        + tempdisconnectdevice[i].Replace(tempdisconnectdevice[i].Replace("SWD\\RADIO", "\x7F").Split('\x7F')[0], "")
                        + "\"\n";
                }
                else if (tempdisconnectdevice[i].Contains(
                    "SWD\\MBFW"))
                {
                    ghostDeviceCommands
                        = ghostDeviceCommands + "pnputil /remove-device \""
                        + tempdisconnectdevice[i].Replace(tempdisconnectdevice[i].Replace("SWD\\MBFW", "\x7F").Split('\x7F')[0], "")
                        + "\"\n";
                }
            }
            // Each collected command ends with a newline, so the empty entries are dropped and
            // one command stays per entry. An empty collection skips the loop below.
            string[] ghostDeviceCmdlines = ghostDeviceCommands.Split(
                new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // The count comes from the split array, so with no matches it logs 0.
            SelfLog("Ghost Devices count:" + ghostDeviceCmdlines.Count());

            // The string is non-empty exactly when at least one command was collected, because
            // each appended command contains text besides its newline.
            if (ghostDeviceCommands.Length > 0)
            {
                //uninstaller while running stop it
                foreach (string cmdline in ghostDeviceCmdlines)
                {
                    SelfLog("execute command -> " + cmdline.Trim());
                    // Each command is trimmed and run separately, in the order the devices
                    // appeared in the pnputil listing.
                    tempShellGit.RunCmd(cmdline.Trim());
                }
            }
            else
            {
                SelfLog("No Ghost Devices found...");
            }

        }

        /// <summary>
        /// Deletes the specified directory if it exists, including all subdirectories and files.
        /// </summary>
        /// <param name="path">The path of the directory to delete.</param>
        /// <returns>True if the directory was deleted, false if the path is empty,
        /// the directory does not exist or the deletion failed.</returns>
        public bool DeleteDriverPackagePath(string path)
        {
            // Null and empty paths are refused before Directory.Exists, so the method never tries
            // to delete the current or an unnamed directory.
            if (string.IsNullOrEmpty(path))
            {
                SelfLog("Attempted to delete directory with null or empty path");
                return false;
            }

            try
            {
                SelfLog("Deleting directory: " + path);
                if (Directory.Exists(path))
                {
                    // The recursive delete removes all files and subdirectories. A file that is
                    // open elsewhere usually makes it throw IOException, which the catch below
                    // logs before returning false.
                    Directory.Delete(path, recursive: true);
                    SelfLog("Successfully deleted directory: " + path);
                    return true;
                }
                else
                {
                    SelfLog("Directory does not exist: " + path);
                    return false;
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                SelfLog("Access denied to directory: " + path + ". Error: " + ex.Message);
                return false;
            }
            catch (IOException ex)
            {
                SelfLog("I/O error occurred while deleting directory: " + path + ". Error: " + ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                SelfLog("Unexpected error occurred while deleting directory: " + path + ". Error: " + ex.Message);
                return false;
            }
        }

        //* Addedd a new method for deletion by using bat
        public void DeleteItselfByCMD()
        {
            // Tries three ways to remove the whole installed folder under the Windows directory,
            // then ends the process with exit code 0 whatever the outcome. Each attempt only logs
            // its failure, so later attempts still run.
            AbsDelSpellCard.AbsDelGit absDelGit = new AbsDelSpellCard.AbsDelGit();
            ShellSpellCard.ShellGit shellGit = new ShellSpellCard.ShellGit();

            // 1. delete the directory directly
            try
            {
                // Directory.Delete and ForceDeletePath share one try block. If the recursive
                // delete succeeds, the folder is gone and ForceDeletePath returns at once. If it
                // throws, ForceDeletePath is skipped and the exception is logged.
                Directory.Delete(
                     Environment.GetEnvironmentVariable("systemroot") + "\\Mellalor Inc", recursive: true);
                ForceDeletePath(Environment.GetEnvironmentVariable("systemroot") + "\\Mellalor Inc");
                SelfLog("Delete Success !!!");
            }
            catch (Exception ex)
            {
                SelfLog(ex.ToString());
            }

            // 2. kill the directory
            try
            {
                // A second attempt through AbsDelGit.KillFile on the same folder. Any exception is
                // logged and ignored.
                absDelGit.KillFile(Environment.GetEnvironmentVariable("systemroot") + "\\Mellalor Inc", 5, true, false);
                SelfLog("killfile:MellaLor Inc");
            }
            catch (Exception ex)
            {
                //don't care
                SelfLog(ex.ToString());
            }

            // 3. wait, then delete again by cmd
            String tempCmdStrings = "timeout /t 3\nrd /s /q " + "\"%SystemRoot%\\Mellalor Inc\"";
            // The shell waits three seconds, then "rd /s /q" removes the tree without asking.
            // %SystemRoot% is expanded by the shell, not by C#. The output is not checked.
            shellGit.RunCmd(tempCmdStrings);
            SelfLog("Delete MellaLor Again");
            System.Threading.Thread.Sleep(1000);

            SelfLog("The driver package has been successfully uninstalled!");
            SelfLog("Exit uninstaller with code -> " + 0);
            // Exits with 0 even when all three attempts failed, because only the log records
            // failures.
            Environment.Exit(0);
        }


        // For T62M-EA only.
        public void DeleteT62ByCMD()
        {
            // The same three attempts as DeleteItselfByCMD, aimed at one subfolder of the
            // installed folder. Unlike that method, it returns to the caller instead of exiting.
            AbsDelSpellCard.AbsDelGit absDelGit = new AbsDelSpellCard.AbsDelGit();
            ShellSpellCard.ShellGit shellGit = new ShellSpellCard.ShellGit();
            
            //try processing the deletion of the C:\WINDOWS\Mellalor Inc\T62M-EA
            try
            {
                Directory.Delete(
                     Environment.GetEnvironmentVariable("systemroot") + "\\Mellalor Inc\\T62M-EA", recursive: true);
                // Runs only if the recursive delete above did not throw, and then finds the folder
                // already gone.
                ForceDeletePath(Environment.GetEnvironmentVariable("systemroot") + "\\Mellalor Inc\\T62M-EA");
                SelfLog("Delete Success !!!");
            }
            catch (Exception ex)
            {
                SelfLog(ex.ToString());
            }
            

            //try to kill the C:\WINDOWS\Mellalor Inc\T62M-EA
            try
            {
                absDelGit.KillFile(Environment.GetEnvironmentVariable("systemroot") + "\\Mellalor Inc\\T62M-EA", 5, true, false);
                SelfLog("killfile:MellaLor Inc");
            }
            catch (Exception ex)
            {
                //don't care
                SelfLog(ex.ToString());
            }

            // wait, then delete again by cmd
            String tempCmdStrings = "timeout /t 3\nrd /s /q " + "\"%SystemRoot%\\Mellalor Inc\\T62M-EA\"";
            // The three-second wait happens in the command shell, and the one-second sleep after
            // it keeps the caller from going on straight away.
            shellGit.RunCmd(tempCmdStrings);
            SelfLog("Delete T62M-EA Again");
            System.Threading.Thread.Sleep(1000);

        }

        /// <summary>
        /// Checks if the specified path contains only the T62 directory.
        /// </summary>
        /// <param name="path">Path to the directory being checked.</param>
        /// <returns>True if the specified path contains only the T62 directory.
        /// False if the specified path does not contain T62 directories, contains other directories or cannot be read.</returns>
        public bool IsOnlyT62Path(string path)
        {

            try
            {
                // Take(2) stops after two entries, so a folder with many subdirectories is not
                // fully listed. Files are ignored. Example: a single subfolder whose full path
                // contains the expected name gives true; that subfolder plus any other gives
                // false, and no subfolders gives false.
                var dirs = Directory.EnumerateDirectories(path).Take(2).ToList();
                // Contains is tested against the full path of the subfolder, not only its last
                // name segment.
                return dirs.Count == 1 && dirs[0].Trim().Contains("T62M-EA");
            }
            catch (Exception ex)
            {
                // Log the exception or handle it as needed
                SelfLog(ex.ToString());
                // A missing or unreadable folder lands here and counts as not only-that-subfolder,
                // so uninstall then deletes only the subfolder.
                return false;
            }

        }


        //* Addedd a new method for driver uninstallation by using cmdline bat
        private void uninstall()
        {
            // Runs the full removal in a fixed order: gate check, devcon extraction, service
            // removal, driver packages, present devices, extra INF, ghost devices, rescan, process
            // kills, registry values, package files, devcon cleanup and folder removal. Waits of
            // 500 ms separate the phases. It always ends by calling Environment.Exit unless an
            // exception escapes to the caller.
            SelfLog("[Function]uninstall");
            SelfLog("Check is updating process running now...");
            // The gate runs before any change to the system. A refusal shows a message only
            // outside silent mode and ends with exit code -2.
            if (!IsDriverUninstallable())
            {
                SelfLog("Check upgrade registry... Failed");
                //show warning
                if (!UninstallerFlagG.HasFlag(
                    TcUninstallerFlag.TC_UNINSTALLER_FLAG_SILENTMODE))
                {
                    MessageBox.Show("モバイル　ブロードバンド　デバイスの設定中です。"
                                    + "\n完了してからアンインストールしてください。",
                     "Error!", MessageBoxButtons.OK,
                     MessageBoxIcon.Error,
                     MessageBoxDefaultButton.Button1,
                     MessageBoxOptions.DefaultDesktopOnly);
                }
                SelfLog("Exit uninstaller with code -> " + (-2));
                Environment.Exit(-2);
                return;
            }
            SelfLog("Check is updating process running now... OK");
            SelfLog("Start uninstalling ... Maybe take a few minutes.");
            ShellSpellCard.ShellGit shellGit = new ShellSpellCard.ShellGit();
            InfSpellCard.InfGit infGit = new InfSpellCard.InfGit();
            AbsDelSpellCard.AbsDelGit absDelGit = new AbsDelGit();
            // Quoted because DevconPath lies under the Windows folder, whose path may contain
            // spaces.
            string quotedDevconPath = "\"" + DevconPath + "\"";






            //this method in visual studio debug will cause error. 
            try
            {
                // devcon64.exe is written to the Windows folder (DevconPath). The devcon commands
                // below rely on it, and a failure here is only logged.
                File.WriteAllBytes(
            DevconPath,
                UninstallDrivers.Properties.Resources.devcon64);
            }
            catch (Exception ex)
            {
                // On failure, the devcon commands below run without the tool, and their results
                // are not checked.
                SelfLog(ex.ToString());

            }

            //will uninstall serice and remove files on regedit.
            //updated for T62M-EA
            SelfLog("stop and delete service ...");
            // The service is stopped before it is deleted. sc delete on a running service only
            // marks it for deletion until it stops.
            shellGit.RunCmd("sc stop TcT62MService");
            shellGit.RunCmd("sc delete TcT62MService");
            SelfLog("Delete drivers ...");
            // Reads the INF names currently in richTextBox1. After an interactive edit started
            // with button2 and the Uninstall button, that is the edited list, one name per line.
            InfSpellCard.InfFileStruct[] tempInfFileStructs
                = infGit.InitInfFileStructs(richTextBox1.Lines);

            UninstallByInfs(tempInfFileStructs);
            System.Threading.Thread.Sleep(500);
            SelfLog("Delete unconnected devices ...");
            // Present devices are removed only after their driver packages are gone, so Windows
            // cannot reinstall them from those packages.
            delete_remain_devices_connected();
            System.Threading.Thread.Sleep(500);
            // This file is not included in the installer.
            // Because the file can cause the uninstaller to fail in the WHQL process.
            // There are two official solutions,
            // one of which is unsigned, and the other is using "INF DriverVer directive".
            InfSpellCard.InfFileStruct[] tempInfFileStructs2
                = infGit.InitInfFileStructs(new string[] { "qc5gnrcoexmgr_ext.inf" });
            // The same pnputil pass for one INF name that is not in the editable list.
            UninstallByInfs(tempInfFileStructs2);
            System.Threading.Thread.Sleep(500);
            delete_ghost_devices();
            System.Threading.Thread.Sleep(500);
            // The rescan is the last use of devcon64.exe. It must stay before the deletion of
            // DevconPath further down.
            shellGit.RunCmd(quotedDevconPath + " /r rescan");
            SelfLog("Stop processes and service ...");
            // KillProcess ends at most one matching process per call. The taskkill line right
            // after is a second pass that force-ends every process with those image names.
            KillProcess("info");
            KillProcess("tc_firehose");
            shellGit.RunCmd("taskkill /f /im Info.exe\n" + "taskkill /f /im tc_firehose.exe");

            SelfLog("Delete registry ...");

            // remove the toast notification setting of the modem
            shellGit.RunCmd("reg delete \"HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Notifications\\Settings\\Windows.SystemToast.Wwansvc\" /v \"Enabled\" /f");

            // uninstall entry of the control panel.
            shellGit.RunCmd("reg delete \"HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\MellalorDrvInst\" /f");
            // Fixed remaining power registry.
            shellGit.RunCmd("reg delete \"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\WUDF\\Services\\QCMBFWUpdateDriver\\Parameters\" /v \"TcUpdatePackage\" /f");

            // For T62M-EA only.
            shellGit.RunCmd(
                          "reg delete \"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\WUDF\\Services\\QCMBFWUpdateDriver\\Parameters\" /v \"TcUpdateOperator\" /f"
                                                     );
            shellGit.RunCmd(
                          "reg delete \"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\WUDF\\Services\\QCMBFWUpdateDriver\\Parameters\" /v \"TcUpdateOnlySwitch\" /f"
                                                    );
            shellGit.RunCmd(
                            "reg delete \"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\TcT62MService\" /f"
                                                     );
            shellGit.RunCmd(
                           "reg delete \"HKEY_LOCAL_MACHINE\\SYSTEM\\ControlSet001\\Services\\qcude\\Parameters\" /v \"ShowAllPort\" /f"
                                                    );
            shellGit.RunCmd(
                            "reg delete \"HKEY_LOCAL_MACHINE\\SYSTEM\\ControlSet001\\Services\\qcude\\Parameters\\Wdf\" /f"
                                                     );
            // Deleting this service comes after the registry clean-up of its parameters.
            shellGit.RunCmd("sc delete t62m");
            System.Threading.Thread.Sleep(500);

            // 用于存储要检查和删除的文件的路径列表
            SelfLog("Try to delete driver files like packages or directory...");
            // Paths are relative to the Windows folder and are joined to it below. A missing file
            // is logged and skipped.
            List<string> filePath = new List<string>
            {
                "Mellalor Inc\\T62M-EA\\drivers\\FwPackages\\update_DCM.zip",
                "Mellalor Inc\\T62M-EA\\drivers\\FwPackages\\update_GEN.zip",
                "Mellalor Inc\\T62M-EA\\drivers\\FwPackages\\update_DRARINIX.zip",
                "Mellalor Inc\\T62M-EA\\drivers\\FwPackages\\update_SBM.zip",
                "Mellalor Inc\\T62M-EA\\drivers\\FwPackages\\update_RMN.zip",
                "Mellalor Inc\\T62M-EA\\drivers\\FwPackages\\update.zip",
            };

            // 获取Windows安装目录
            string windowsDirectory
                = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

            // 检查Windows目录是否有效
            if (string.IsNullOrEmpty(windowsDirectory))
            {
                SelfLog(
                    "Error: Failed to get Windows directory via environment variable.");
            }
            else
            {
                // Each file is handled on its own. A failed delete logs the exception type and
                // message, and the loop goes on with the next file.
                foreach (string file in filePath)
                {
                    string fullPath = System.IO.Path.Combine(
                                      windowsDirectory, file);
                    // 文件存在，尝试删除
                    if (!File.Exists(fullPath))
                    {
                        SelfLog("File not found-> " + fullPath);
                    }
                    else
                    {
                        try
                        {
                            absDelGit.DeleteFile(fullPath);
                            SelfLog("File deleted successfully: " + fullPath);
                        }
                        catch (Exception ex)
                        {
                            SelfLog("Warning: Failed to delete file - "
                                          + fullPath);
                            SelfLog("Specific reason: " + ex.GetType().Name + " - " + ex.Message);
                        }
                    }
                }
            }
            System.Threading.Thread.Sleep(500);
            // Comes after every devcon command above, so deleting the tool cannot break a later
            // step.
            if (File.Exists(DevconPath))
            {
                try
                {
                    File.Delete(DevconPath);
                }
                catch (Exception ex)
                {
                    SelfLog(ex.ToString());
                }
            }

            // A 32-bit copy next to the executable is removed as well if present. Failure is only
            // logged.
            if (File.Exists(Application.StartupPath + "\\devcon32.exe"))
            {
                try
                {
                    File.Delete(Application.StartupPath + "\\devcon32.exe");
                }
                catch (Exception ex)
                {
                    SelfLog(ex.ToString());
                }
            }
            string mellaLorPath = Path.Combine(
            windowsDirectory, "Mellalor Inc");
            SelfLog("Try to delete the directory -> " + mellaLorPath);

            // If the installed folder holds only the product subfolder, the whole folder is
            // removed. Otherwise only that subfolder goes, and any other subfolders stay.
            if (Directory.Exists(mellaLorPath))
            {
                if (IsOnlyT62Path(mellaLorPath))
                {
                    DeleteDriverPackagePath(mellaLorPath);
                }
                else
                {
                    DeleteDriverPackagePath(mellaLorPath + "\\T62M-EA");
                }
            }

            SelfLog("The driver package has been successfully uninstalled!");
            SelfLog("Exit uninstaller with code -> " + 0);
            // Exit code 0 is returned even when some deletions above failed. Those failures appear
            // only in the log.
            Environment.Exit(0);
        }

        /// <summary>
        /// Reads a value under HKEY_LOCAL_MACHINE, opened read-only, and converts it to int.
        /// valueOutput stays -1 on every failure path. Example: a DWORD 3 gives 3, a string "2"
        /// gives 2, and a string "abc" throws FormatException inside, which is logged and gives
        /// false.
        /// </summary>
        private bool GetRegistryValue(string key, string value, out int valueOutput)
        {
            valueOutput = -1;
            try
            {
                // The using block disposes the key on every return path, including the early
                // returns below.
                using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey(key))
                {
                    if (subKey == null)
                    {
                        SelfLog("Failed to open the registry.");
                        return false;
                    }

                    object registryValue = subKey.GetValue(value);
                    if (registryValue == null)
                    {
                        SelfLog("Failed to get registry value.");
                        return false;
                    }

                    try
                    {
                        valueOutput = Convert.ToInt32(registryValue);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        SelfLog(string.Format(
                                "Failed to convert registry data to int -> {0} ({1})",
                                registryValue, ex.Message));
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                SelfLog("Exception in GetRegistryValue -> " + ex.ToString());
                return false;
            }
        }

        /// <description> Check if any update process is running </description>
        /// <returns> True if an update process is running, false if not </returns>
        private bool IsUpdateProcessRunning()
        {
            //use hashSet to set a OrdinalIgnoreCase compare the processes
            HashSet<string> processesToCheck = new HashSet<string>(
                processNameMustNotRun, StringComparer.OrdinalIgnoreCase);

            // The match is on the exact process name, without the ".exe" suffix and ignoring case,
            // unlike KillProcess, which also matches whole words inside longer names.
            try
            {
                foreach (Process proc in Process.GetProcesses())
                {
                    if (processesToCheck.Contains(proc.ProcessName))
                    {
                        SelfLog("Detected update process -> "
                                + proc.ProcessName);
                        SelfLog("Update process is running. "
                            + "The uninstallation is NOT allowed.");
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // If the process list cannot be read, the method reports no update process, and an
                // unknown update state then allows uninstalling.
                SelfLog("Failed to get process list.");
                SelfLog(ex.ToString());
            }

            return false;
        }

        //Get the latest update state from the registry.
        private ModuleUpdateState GetUpdateState()
        {
            // Reads TcUpdateState under the driver service's Parameters key. A missing key,
            // missing value or non-numeric value maps to UNKNOWN. Example: 3 maps to
            // UPDATE_STATE_FLASHING, 9 is not defined and maps to UNKNOWN, and a stored -1 is
            // defined and is also UNKNOWN.
            int tempGetValueFromRegistry = -1;

            var getValueOK = GetRegistryValue(
                                "SYSTEM\\ControlSet001\\Services\\t62m\\Parameters",
                                "TcUpdateState",
                                out tempGetValueFromRegistry);
            if (!getValueOK)
            {
                SelfLog("Failed to get update status from registry. "
                + "Update state set to -> UPDATE_STATE_UNKNOWN");
                return ModuleUpdateState.UPDATE_STATE_UNKNOWN;
            }
            else
            {
                SelfLog(String.Format(
                    "Update state code is -> {0}", tempGetValueFromRegistry));
            }

            // IsDefined is given a boxed int, which matches the enum's underlying type, so it
            // checks the number against the declared members.
            bool isValidState = Enum.IsDefined(typeof(ModuleUpdateState),
                                tempGetValueFromRegistry);
            if (!isValidState)
            {
                SelfLog(String.Format(
                    "Unknown state value: {0}.",
                    tempGetValueFromRegistry)
                    + " Set update state to -> UPDATE_STATE_UNKNOWN");
                return ModuleUpdateState.UPDATE_STATE_UNKNOWN;
            }

            ModuleUpdateState tempState
                = (ModuleUpdateState)tempGetValueFromRegistry;
            SelfLog(String.Format(
                    "Get update state is -> {0}", tempState));
            return tempState;
        }
        //check whether driver is uninstallable or not.
        private bool IsDriverUninstallable()
        {
            // The state is read and logged even when the force flag later bypasses it, so a forced
            // run still records the state it ignored.
            ModuleUpdateState vUpdateState = GetUpdateState();
            SelfLog(String.Format(
             "The current firmware update state is -> {0}", vUpdateState));
            //CAUTION!!!!
            //With the force flag, this driver uninstaller
            //will bypass all condition checks and uninstall all drivers.
            if (UninstallerFlagG.HasFlag(
                TcUninstallerFlag.TC_UNINSTALLER_FLAG_FORCE_UNINSTALL))
            {
                SelfLog("CAUTION: The force uninstall flag has been set, " +
                    "which will bypass all condition checks. " +
                    "The uninstallation is allowed.");
                return true;
            }

            // Example outcomes: a forced run is allowed in any state; UNKNOWN is allowed only when
            // no listed process runs; IDLE is allowed without a process check; any of the states 1
            // to 5 is refused.
            if (vUpdateState == ModuleUpdateState.UPDATE_STATE_UNKNOWN)
            {
                // UNKNOW: 
                // Failed to read status value
                // or the read result is out of range
                bool tempIsUpdateRunning = IsUpdateProcessRunning();
                SelfLog(tempIsUpdateRunning
                ? "State UNKNOWN, but update process is running. -> Uninstallation NOT allowed."
                : "State UNKNOWN, update process NOT running. -> Uninstallation allowed.");
                return !tempIsUpdateRunning;
            }
            else if (vUpdateState == ModuleUpdateState.UPDATE_STATE_IDLE)
            {
                // IDLE: the processor is idle.
                // There are no update program instances running currently.
                // Uninstallation allowed regardless of detection results
                SelfLog("The current firmware update state is IDLE. "
                + "The uninstallation allowed.");
                return true;
            }
            else
            {
                // NOT in error condition, or IDLE condition. 
                // deny
                // Currently, the upgrade process is not allowed to be uninstalled
                // during any upgrade phase.
                SelfLog("State " + vUpdateState +
                    " ->The current firmware update state is Not IDLE."
                    + "The uninstallation NOT allowed.");
                return false;
            }
        }

        /// <summary>
        /// Adds bits with a bitwise OR. Setting a flag that is already set changes nothing.
        /// </summary>
        public void TcUninstallerSetFlag(TcUninstallerFlag flag)
        {
            this.UninstallerFlagG |= flag;
        }
        
        /// <summary>
        /// Clears bits with a bitwise AND of the complement. Example: clearing SILENTMODE from
        /// CMDLINE_MODE | SILENTMODE leaves CMDLINE_MODE.
        /// </summary>
        public void TcUninstallerClearFlag(TcUninstallerFlag flag)
        {
            this.UninstallerFlagG &= ~flag;
        }

        /// <summary>
        /// Gives the interactive Uninstall button the same exception handling as the constructor:
        /// any exception is logged and the process exits with -1.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                uninstall();
            }
            catch (Exception ex)
            {
                // Log the exception or handle it as needed
                SelfLog("Exception in uninstall -> " + ex.ToString());
                SelfLog("Exit uninstaller with code -> " + (-1));
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Toggles a button label between two texts. Text that matches neither is left as it is.
        /// </summary>
        public void SelfSwitch(Button button, string on, string off)
        {
            if (button.Text == on)
            {
                button.Text = off;
            }
            else if (button.Text == off)
            {
                button.Text = on;
            }
        }

        /// <summary>
        /// The box state is chosen from the label before it flips. Clicking "Edit On" enables
        /// editing and the label becomes "Edit Off", and clicking again disables it and restores
        /// "Edit On".
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            string on = "Edit On";
            string off = "Edit Off";
            if (button2.Text == on)
            {
                richTextBox1.Enabled = true;
            }
            else
            {
                richTextBox1.Enabled = false;
            }

            SelfSwitch(button2, on, off);
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // Starts Windows Explorer as a separate process; nothing waits for it.
            System.Diagnostics.Process.Start("explorer");
        }
    }
}
