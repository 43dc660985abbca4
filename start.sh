#!/usr/bin/env bash
# Starts the program with the stand-ins: the cable and the device (stubs/link.sh, card image
# run/card.img, kept between starts) and the WMI description stubs/disks.txt. What it started
# is stopped when the window closes.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/DeviceStub
dotnet build src
source stubs/link.sh run
export FDD_EMU_WMI=$PWD/stubs/disks.txt
echo "Port to type into the window: $FDD_EMU_PORT"
mono src/bin/Debug/net48/FDD_emu.exe
