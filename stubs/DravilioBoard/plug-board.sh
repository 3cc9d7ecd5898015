#!/usr/bin/env bash
# Stand-in for plugging a Dravilio board into a USB port: runs the board stand-in (Board.cs) behind
# a pseudo-terminal that socat links at PORT, adds the board's line to the WMI_SERIAL_PORTS file
# while it runs, and takes the line out when it ends (Ctrl-C or kill).
# usage: plug-board.sh PORT SERIAL FLASH-FILE [--bootloader] [--hardware REV]
#        [--bootloader-part PN] [--bootloader-version A.B.C.D] [--firmware-part PN]
#        [--firmware-version A.B.C.D]
# (socat's address syntax: no spaces, commas or colons in the paths and values)
set -u
: "${WMI_SERIAL_PORTS:?must name the ports file of the WMI stand-in}"
port=$1 serial=$2 flash=$3
shift 3
here=$(cd "$(dirname "$0")" && pwd)
line="$port	USB\\VID_10C4&PID_81E8&MI_00\\${serial}_0"

socat PTY,link="$port",rawer EXEC:"mono $here/bin/Debug/net48/DravilioBoard.exe $serial $flash${*:+ $*}" &
board=$!

unplug()
{
    kill $board 2>/dev/null
    wait $board
    if [ -f "$WMI_SERIAL_PORTS" ]; then
        grep -vxF "$line" "$WMI_SERIAL_PORTS" > "$WMI_SERIAL_PORTS.unplug"
        mv "$WMI_SERIAL_PORTS.unplug" "$WMI_SERIAL_PORTS"
    fi
}
trap 'unplug; exit 0' INT TERM

while [ ! -e "$port" ] && kill -0 $board 2>/dev/null; do sleep 0.1; done
printf '%s\n' "$line" >> "$WMI_SERIAL_PORTS"
wait $board
unplug
