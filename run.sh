#!/bin/bash
# Starts UninstallDrivers here, under Mono, on the stand-ins for Windows in stubs/ (README).
# Builds the program and the kernel32 stand-in when they are missing, then passes the
# program's exit code on.
root="$(cd "$(dirname "$0")" && pwd)"
exe="$root/src/UninstallDrivers/bin/Debug/net48/UninstallDrivers.exe"
if [ ! -f "$exe" ]; then
    dotnet build "$root/src/UninstallDrivers" -v q >&2 || exit 1
fi
if [ ! -f "$root/stubs/libkernel32.so" ]; then
    # Built under a name of its own and moved in whole: runs started together don't load a half.
    gcc -shared -fPIC -o "$root/stubs/libkernel32.so.$$" "$root/stubs/kernel32.c" || exit 1
    mv -f "$root/stubs/libkernel32.so.$$" "$root/stubs/libkernel32.so"
fi
export TEMP="${TEMP:-${TMPDIR:-/tmp}}"
# The stand-in Windows folder: INF holds the OEM infs, and "Mellalor Inc" is taken from the
# working folder, since under Mono the Windows folder is "".
if [ -z "$systemroot" ]; then
    export systemroot="$TEMP/windows"
    mkdir -p "$systemroot/INF"
fi
if [ -z "$DISPLAY" ]; then
    # Left up: the copy that the program starts in %TEMP% outlives this process. -noreset: a
    # server that resets when its last client leaves refuses the copy that connects meanwhile.
    n=90
    while [ -e "/tmp/.X11-unix/X$n" ] || [ -e "/tmp/.X$n-lock" ]; do
        n=$((n + 1))
    done
    Xvfb ":$n" -nolisten tcp -noreset < /dev/null > /dev/null 2>&1 &
    export DISPLAY=":$n"
    for i in $(seq 50); do
        [ -e "/tmp/.X11-unix/X$n" ] && break
        sleep 0.1
    done
fi
cd "$systemroot" || exit 1
MONO_IOMAP=all PATH="$root/stubs:$PATH" LD_PRELOAD="$root/stubs/libkernel32.so" \
    mono "$exe" "$@"
