# Stand-ins for the serial cable and the device, sourced by test.sh and start.sh with a folder
# as $1: installs Mono, socat, Xvfb and gcc when missing, builds the modem-line shim
# (ptyshim.c), links two pseudo-terminals with socat and runs the device stand-in on the card
# image in that folder. Exports FDD_EMU_PORT, the program's end of the cable, and LD_PRELOAD;
# what it starts is stopped when the sourcing script exits.
if ! command -v mono >/dev/null || ! command -v socat >/dev/null || ! command -v xvfb-run >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel libmono-system-windows-forms4.0-cil socat xvfb xauth gcc
fi
run=$(mkdir -p "$1" && cd "$1" && pwd)
gcc -shared -fPIC -o "$run/ptyshim.so" stubs/ptyshim.c -ldl
pids=()
trap 'kill "${pids[@]}" 2>/dev/null' EXIT

# pty_pair PROGRAM_END FAR_END
pty_pair() {
    rm -f "$1" "$2"
    socat pty,raw,echo=0,link="$1" pty,raw,echo=0,link="$2" &
    pids+=($!)
    for i in $(seq 50); do
        [ -e "$1" ] && [ -e "$2" ] && return 0
        sleep 0.1
    done
    echo "socat did not link $1 and $2" >&2
    return 1
}

pty_pair "$run/com" "$run/dev"
mono stubs/DeviceStub/bin/Debug/net48/DeviceStub.exe "$run/dev" "$run/card.img" &
pids+=($!)
export FDD_EMU_PORT=$run/com
export LD_PRELOAD=$run/ptyshim.so
