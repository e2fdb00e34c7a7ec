/* Stand-in for kernel32's AttachConsole(int), for running UninstallDrivers under Mono.
 * Mono maps kernel32.dll to its own process, where this symbol is found when the library is
 * given by LD_PRELOAD (run.sh). It returns true: the process already writes to the terminal
 * that started it.
 * Build: gcc -shared -fPIC -o stubs/libkernel32.so stubs/kernel32.c */
int AttachConsole(int dwProcessId)
{
    (void)dwProcessId;
    return 1;
}
