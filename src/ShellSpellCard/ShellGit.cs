/*
 * Runs a shell command through a hidden cmd.exe and returns its standard output, logging the
 * command and part of the reply. Debug prefixes a 24-hour timestamp and appends the line to
 * uninstall.log in the TEMP folder through WriteLog. WriteLog's static lock serializes writers
 * from every ShellGit instance in the process, and write failures are swallowed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace ShellSpellCard
{
    public class ShellGit
    {
        static ReaderWriterLockSlim LogWriteLock = new ReaderWriterLockSlim();
        const bool DebugMode = true;

        public void Debug(string str)
        { 
            string logdir = System.Environment.GetEnvironmentVariable("TEMP");
            string logfilename = "uninstall.log";
            str = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + str;
            WriteLog(logdir + "\\" + logfilename, (str + "\r\n"));
        }
        
        public void WriteLog(string logFilePath, string logContent)
        {
            try
            {
                LogWriteLock.EnterWriteLock();
                File.AppendAllText(logFilePath, logContent);
            }
            catch (Exception)
            {

            }
            finally
            {
                LogWriteLock.ExitWriteLock();
            }
        }
        public string RunCmd(string cmd)
        {
            Debug(cmd);
            Process pc = new Process();
            pc.StartInfo.FileName = "cmd.exe";
            pc.StartInfo.UseShellExecute = false;
            pc.StartInfo.RedirectStandardError = true;
            pc.StartInfo.RedirectStandardInput = true;
            pc.StartInfo.RedirectStandardOutput = true;
            pc.StartInfo.CreateNoWindow = true;
            pc.Start();
            // The error stream is drained in the background and dropped, so a command that writes
            // much to it can't fill the pipe and block before ReadToEnd returns.
            pc.BeginErrorReadLine();

            // cmd reads commands from the redirected input, so the trailing "exit" ends it and
            // lets ReadToEnd below return; the extra "\r\n" sends a blank line after the command.
            pc.StandardInput.WriteLine(cmd + "\r\n");
            pc.StandardInput.WriteLine("exit");
            Debug("===========    echo   ============");
            string response = pc.StandardOutput.ReadToEnd();
            try
            {
                // Only the fifth line of output is logged; a reply with fewer lines throws, and
                // the catch skips that log entry.
                Debug(response.Split('\n')[4] + "\n.....");
            }
            catch
            {

            }
            pc.StandardInput.AutoFlush = true;
            pc.WaitForExit(1000);//关键，等待外部程序退出后才能往下执行
            pc.Close();
            // The caller gets the full output followed by two line breaks.
            return response + "\r\n\r\n";
        }
    }
}
