#!/usr/bin/env bash
# Sets up, builds and starts the program with its console: ./start.sh [Scene]
set -euo pipefail
cd "$(dirname "$0")"
scripts/setup.sh >&2
# The player runs in its data folder: the games write their barcode images to a folder of a
# Windows name (C:\TeltaTec_Barcodes), which lands there, away from the sources (the build's
# globs stop at a folder name holding a backslash, even under bin/).
exe=$PWD/bin/Debug/net48/Program.exe
data=${PROGRAM_DATA:-$HOME/.config/unity3d/Program}
mkdir -p "$data"
cd "$data"
exec mono "$exe" "$@"
