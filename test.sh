#!/usr/bin/env bash
# Builds the program, the stand-ins and the tests, starts the cable and the device stand-in
# and runs the tests under Xvfb on a new card image.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/DeviceStub
dotnet build tests
rm -f run/test/card.img
source stubs/link.sh run/test
# A cable with nothing on its far end, for the timeout test
pty_pair "$run/dead" "$run/dead-far"
export FDD_EMU_DEADPORT=$run/dead
# A cable whose far end the late-reply test answers itself
pty_pair "$run/late" "$run/late-far"
export FDD_EMU_LATEPORT=$run/late FDD_EMU_LATEFAR=$run/late-far
xvfb-run -a dotnet test tests --no-build
