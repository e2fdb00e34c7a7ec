using System;

namespace UninstallDrivers
{
    /// <summary>
    /// Each flag is a bit of its own, so OR never clears another flag and HasFlag tests one flag.
    /// </summary>
    [Flags]
    public enum TcUninstallerFlag
    {
        TC_UNINSTALLER_FLAG_SILENTMODE = 1,
        TC_UNINSTALLER_FLAG_FORCE_UNINSTALL = 2,
        TC_UNINSTALLER_FLAG_CMDLINE_MODE = 4,
        TC_UNINSTALLER_FLAG_EXIT_SUCCESS = 8,
        TC_UNINSTALLER_FLAG_EXIT_PARAM_ERR = 16,
        TC_UNINSTALLER_FLAG_EXIT_DUPLICATE = 32,
    }
}
