/*
 * Finds, for each given driver package name, the INF files under the Windows INF folder that
 * mention its matching catalog file. InfGit.InitInfFileStructs builds one InfFileStruct per name,
 * in input order, and hands down its ExceptionMode flag. Each constructor runs the whole search
 * itself, so every system INF file is read again for each name. SelfLog writes a timestamped line
 * to a log beside the executable only when that flag is on.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace InfSpellCard
{
    public class InfFileStruct
    {
        public string InfName;
        public string[] OemFiles;
        public string[] DeviceNames;
        public bool ExceptionMode = true;

        public InfFileStruct(string infname, bool exceptionon)
        {
            InfName = infname;
            OemFiles = new string[] { };
            DeviceNames = new string[] { };
            ExceptionMode = exceptionon;
            // The folder scan runs during construction, so any I/O error from it propagates out of
            // the constructor.
            OemFiles = Inf2Oem(InfName);
        }
        public void SelfLog(string str)
        {
            if (!ExceptionMode)
            {
                return;
            }
            str = System.DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss") + "  " + str;
            try
            {
                // The whole log is read and rewritten on every call; when the read fails, for
                // example because the log doesn't exist yet, the catch starts a new file holding
                // just this line.
                var old = File.ReadAllText(Application.StartupPath + "\\TCCaptureException.log");
                old += str + "\r\n";
                File.WriteAllText(Application.StartupPath + "\\TCCaptureException.log", old);
            }
            catch
            {
                File.WriteAllText(Application.StartupPath + "\\TCCaptureException.log", str + "\r\n");
            }
        }

        private string[] Inf2Oem(string infname)
        {
            var oeminfs = Directory.GetFiles(Environment.GetEnvironmentVariable("systemroot") + "\\INF\\", "*.inf", SearchOption.AllDirectories);
            var oems = new string[] { };
            for (int i = 0; i < oeminfs.Length; i++)
            {
                // A plain case-sensitive substring test: for "net.inf" each file is searched for
                // "net.cat", and Replace changes every ".inf" in the name, not only the extension.
                if (File.ReadAllText(oeminfs[i]).Contains(infname.Replace(".inf", ".cat")))
                {
                    var fullpath = oeminfs[i];
                    // Keeps the last backslash-separated segment, so "C:\Windows\INF\oem12.inf"
                    // yields "oem12.inf".
                    var filename = fullpath.Replace("\\", "\x7f").Split('\x7f')[fullpath.Replace("\\", "\x7f").Split('\x7f').Length - 1];
                    AddElement(ref oems, filename);
                }
            }
            return oems;
        }
        /// <summary>
        /// Grows the array by one with a full copy and puts obj last, so results keep scan order.
        /// </summary>
        private void AddElement(ref string[] objs, string obj)
        {
            var tmpoldobjs = (string[])objs.Clone();
            objs = new string[tmpoldobjs.Length + 1];
            for (int i = 0; i < tmpoldobjs.Length; i++)
            {
                objs[i] = tmpoldobjs[i];
            }
            objs[objs.Length - 1] = obj;
        }

    }
    public class InfGit
    {
        public bool ExceptionMode = true;

        /// <summary>
        /// An empty input yields an empty array.
        /// </summary>
        public InfFileStruct[] InitInfFileStructs(string[] inffilenames)
        {
            var infs = new InfFileStruct[] { };
            for (int i = 0; i < inffilenames.Length; i++)
            {
                string infname = inffilenames[i];
                if (ExceptionMode)
                {
                    AddElement(ref infs, new InfFileStruct(infname, true));
                }
                else
                {
                    AddElement(ref infs, new InfFileStruct(infname, false));
                }
            }
            return infs;
        }

        public void AddElement(ref InfFileStruct[] objs, InfFileStruct obj)
        {
            var tmpoldobjs = (InfFileStruct[])objs.Clone();
            objs = new InfFileStruct[tmpoldobjs.Length + 1];
            for (int i = 0; i < tmpoldobjs.Length; i++)
            {
                objs[i] = tmpoldobjs[i];
            }
            objs[objs.Length - 1] = obj;
        }

    }
}
