#!/usr/bin/env bash
# Sets up, builds and starts the program with its console: ./start.sh [Scene]
set -euo pipefail
cd "$(dirname "$0")"
scripts/setup.sh >&2
export MONO_IOMAP=all
exec mono bin/Debug/net48/Program.exe "$@"
