#!/usr/bin/env bash
# Sets up, builds and runs every test (xunit under Mono) against the server and printer stand-ins.
set -euo pipefail
cd "$(dirname "$0")"
scripts/setup.sh
dotnet test tests/Tests.csproj -nologo "$@"
