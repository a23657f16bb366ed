#!/usr/bin/env bash
# Sets up, builds and starts the program with its console: ./start.sh [Scene]
set -euo pipefail
cd "$(dirname "$0")"
scripts/setup.sh >&2
cd bin/Debug/net48  # the printers write their barcode files beside the program
exec mono Program.exe "$@"
