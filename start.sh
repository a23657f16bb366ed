#!/usr/bin/env bash
# Sets up, builds and starts the program with its console: ./start.sh [Scene]
set -euo pipefail
cd "$(dirname "$0")"
scripts/setup.sh >&2
# From beside the exe: the games save barcode images under a Windows path, a relative folder here.
cd bin/Debug/net48
exec mono Program.exe "$@"
