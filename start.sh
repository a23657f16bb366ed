#!/usr/bin/env bash
# Sets up, builds and starts the program with its console: ./start.sh [Scene]
set -euo pipefail
cd "$(dirname "$0")"
scripts/setup.sh >&2
# The program runs in its output folder, where the tickets' barcode PNGs are written (their
# Windows folder name, C:\TeltaTec_Barcodes, is a plain folder name under Mono).
cd bin/Debug/net48
exec mono Program.exe "$@"
