#!/usr/bin/env bash
# Sets up, builds and starts the program with its console: ./start.sh [Scene]
set -euo pipefail
cd "$(dirname "$0")"
scripts/setup.sh >&2
# From the exe's folder: the games save their barcode images under a Windows path (C:\TeltaTec_Barcodes),
# which Mono makes a folder of that name in the current one.
cd bin/Debug/net48
exec mono Program.exe "$@"
