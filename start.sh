#!/usr/bin/env bash
# Sets up, builds and starts the program with its console: ./start.sh [Scene]
set -euo pipefail
cd "$(dirname "$0")"
scripts/setup.sh >&2
# From the exe's folder: the printers write their barcode images under the working directory.
cd bin/Debug/net48
exec mono Program.exe "$@"
