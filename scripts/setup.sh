#!/usr/bin/env bash
# The set-up that test.sh and start.sh share: installs what is missing (Debian's packages, npm's),
# starts cupsd with the default printer "PDF" and the game server stand-in unless they are up, and
# builds the program. Safe to run again.
set -euo pipefail
cd "$(dirname "$0")/.."

need=()
for p in mono-runtime mono-devel libmono-system-drawing4.0-cil libgdiplus cups printer-driver-cups-pdf poppler-utils curl; do
  dpkg -s "$p" >/dev/null 2>&1 || need+=("$p")
done
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q "${need[@]}"
fi

if [ ! -d stubs/server/node_modules ] || [ stubs/server/package-lock.json -nt stubs/server/node_modules ]; then
  (cd stubs/server && npm ci --no-audit --no-fund --loglevel=error)
fi

if ! lpstat -r 2>/dev/null | grep -q "is running"; then
  /usr/sbin/cupsd </dev/null >/dev/null 2>&1
  for _ in $(seq 50); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.2; done
fi
if ! lpstat -p PDF >/dev/null 2>&1; then
  lpadmin -p PDF -v cups-pdf:/ -E -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd
fi
lpadmin -d PDF

port=${PORT:-80}
host=${HOST:-127.0.0.1}
if ! curl -s -o /dev/null "http://$host:$port/standin/state"; then
  (cd stubs/server && HOST=$host PORT=$port exec nohup node server.js) >"/tmp/program-server-$host-$port.log" 2>&1 </dev/null &
  for _ in $(seq 50); do curl -s -o /dev/null "http://$host:$port/standin/state" && break; sleep 0.2; done
fi

dotnet build Program.csproj -nologo -v q -clp:ErrorsOnly
