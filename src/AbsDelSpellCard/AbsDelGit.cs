using System;
using System.IO;
using System.Threading;

namespace AbsDelSpellCard
{
    public class AbsDelGit
    {
        /// <summary>
        /// The read-only attribute is cleared first, so a read-only file is removed too. A file
        /// that still cannot be removed throws.
        /// </summary>
        public void DeleteFile(string path)
        {
            File.SetAttributes(path, FileAttributes.Normal);
            File.Delete(path);
        }

        /// <summary>
        /// Removes a file or a folder, a folder with all it holds when recursive. A refused try is
        /// repeated up to retryTimes tries; the last failure throws only in exceptionMode.
        /// </summary>
        public void KillFile(string path, int retryTimes, bool recursive, bool exceptionMode)
        {
            for (int i = 1; i <= retryTimes; i++)
            {
                try
                {
                    if (Directory.Exists(path))
                    {
                        // Read-only entries would refuse the delete, so their attributes are
                        // cleared first.
                        foreach (string entry in Directory.GetFileSystemEntries(path, "*",
                            recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                        {
                            File.SetAttributes(entry, FileAttributes.Normal);
                        }
                        Directory.Delete(path, recursive);
                    }
                    else if (File.Exists(path))
                    {
                        DeleteFile(path);
                    }
                    return;
                }
                catch (Exception)
                {
                    if (i >= retryTimes)
                    {
                        if (exceptionMode)
                        {
                            throw;
                        }
                        return;
                    }
                    Thread.Sleep(200);
                }
            }
        }
    }
}
