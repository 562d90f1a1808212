#!/usr/bin/env bash
# Starts the program: the example host loads the add-in and opens the design file named (run
# ./test.sh once first: it installs, sets up the database and the settings, and builds).
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
host="$here/example/bin/Release/net48/Example.exe"
[ -f "$host" ] || dotnet build "$here/example" -c Release -nologo -v q
if [ -n "${DISPLAY:-}" ]; then
    exec mono "$host" "$@"
fi
exec xvfb-run -a mono "$host" "$@"
