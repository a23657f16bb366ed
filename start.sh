#!/usr/bin/env bash
# Sets up, builds and starts the program with its console: ./start.sh [Scene]
set -euo pipefail
cd "$(dirname "$0")"
scripts/setup.sh >&2
# The player runs in its own folder, as on its Windows terminal (the games write their barcode
# images to a folder of a Windows name, which lands there).
cd bin/Debug/net48
exec mono Program.exe "$@"
