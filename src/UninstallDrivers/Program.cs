using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace UninstallDrivers
{
    static class Program
    {
        /// <summary>
        /// Form1's constructor does the work and ends the process itself. A second instance is
        /// handed "--exitduplicate" in front of the original arguments.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool createdNew;
            using (Mutex mutex = new Mutex(true, "UninstallDrivers", out createdNew))
            {
                if (!createdNew)
                {
                    args = new string[] { "--exitduplicate" }.Concat(args).ToArray();
                }
                Application.Run(new Form1(args));
            }
        }
    }
}
