#!/bin/bash
# Device stand-in launcher, not part of the program. Builds the pty shim (ptyshim.so) and the
# device stand-in (Device/), then starts socat with a pty pair, /dev/ttyUSB9 for the program and
# /tmp/device-end for the device, and the device on its end; both keep running in the background
# (the device's log: /tmp/device.log). Running it again restarts them. Needs root for /dev.
# Usage: bash stubs/device.sh [image file the device writes, default /tmp/device-image.bin]
set -e
here=$(cd "$(dirname "$0")" && pwd)
gcc -shared -fPIC -o "$here/ptyshim.so" "$here/ptyshim.c" -ldl
dotnet build "$here/Device" -nologo -v quiet "-clp:ErrorsOnly;NoSummary"
[ -f /tmp/device.pids ] && kill -9 $(cat /tmp/device.pids) 2>/dev/null || true
rm -f /dev/ttyUSB9 /tmp/device-end
socat pty,raw,echo=0,link=/dev/ttyUSB9 pty,raw,echo=0,link=/tmp/device-end >/dev/null 2>>/tmp/device.log &
socat_pid=$!
while [ ! -e /dev/ttyUSB9 ] || [ ! -e /tmp/device-end ]; do sleep 0.1; done
mono "$here/Device/bin/Debug/net48/Device.exe" /tmp/device-end "${1:-/tmp/device-image.bin}" >/dev/null 2>>/tmp/device.log &
echo "$socat_pid $!" > /tmp/device.pids
